/*
 * Passes values from one scene to the next. Add* calls write into _nextBundle, and when a scene
 * finishes loading that bundle becomes _activeBundle, which Get* calls read; a fresh empty bundle
 * takes its place. So data added in one scene can be read only in the scene loaded next.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Branovia.BitcoinDealer.Library.Common {
    public class SceneData : MonoBehaviour {
        private Bundle _activeBundle;

        private Bundle _nextBundle;

        void OnEnable() {
            _activeBundle = new Bundle();
            _nextBundle = new Bundle();
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }

        void OnDisable() {
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        }

        void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode) {
            // Because of this swap, reads never see values added during the same scene, and values
            // expire at the following load.
            _activeBundle = _nextBundle;
            _nextBundle = new Bundle();
        }

        public string GetString(string key) {
            return _activeBundle.GetString(key);
        }

        public void AddString(string key, string value) {
            _nextBundle.AddString(key, value);
        }

        public object GetObject(string key) {
            return _activeBundle.GetObject(key);
        }

        public void AddObject(string key, object value) {
            _nextBundle.AddObject(key, value);
        }

        public class Bundle {
            private readonly Dictionary<string, string> _stringData = new Dictionary<string, string>();

            private readonly Dictionary<string, object> _arbitraryData = new Dictionary<string, object>();

            /// <summary>
            /// Missing keys give string.Empty for strings and null for objects; adding an existing
            /// key overwrites it.
            /// </summary>
            public string GetString(string key) {
                return _stringData.ContainsKey(key) ? _stringData[key] : string.Empty;
            }

            public void AddString(string key, string value) {
                _stringData[key] = value;
            }

            public object GetObject(string key) {
                return _arbitraryData.ContainsKey(key) ? _arbitraryData[key] : null;
            }

            public void AddObject(string key, object value) {
                _arbitraryData[key] = value;
            }
        }
    }
}
