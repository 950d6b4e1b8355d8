/*
 * Plays short clips by name on a pool of five AudioSources created in Awake. Each play takes the
 * first idle source, or the last one when all are busy, and then moves that source to the front.
 * This keeps the list ordered from most to least recently started, so the oldest sound is the one
 * cut off. The on/off flag persists in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Branovia.BitcoinDealer.Library.Common {
    /// <summary>
    /// Player for sunds
    /// </summary>
    public class SoundPlayer : MonoBehaviour {
        /// <summary>
        /// Preferences setting name
        /// </summary>
        public const string PrefName = "SoundPlayer_enabled";

        /// <summary>
        /// List of available sounds
        /// </summary>
        [SerializeField]
        private AudioClip[] _clips;

        /// <summary>
        /// Value indicating if sounds enabled
        /// </summary>
        private bool _enabled;

        private List<AudioSource> _sources = new List<AudioSource>();

        void Awake() {
            _enabled = PlayerPrefs.GetInt(PrefName, 1) == 1;
            // Five sources allow at most five overlapping sounds; a sixth interrupts the oldest.
            for (int i = 0; i < 5; i++) {
                _sources.Add(gameObject.AddComponent(typeof(AudioSource)) as AudioSource);
            }
        }

        /// <summary>
        /// Player sound
        /// </summary>
        /// <param name="soundName">name of sound</param>
        /// <param name="volume">Volume</param>
        public void PlaySound(string soundName, float volume = 1f) {
            if (_enabled) {
                try {
                    AudioSource source = GetSource();
                    if (source.isPlaying) {
                        source.Stop();
                    }
                    // An unknown name leaves clip null. Exceptions in this block are logged as
                    // warnings and never propagate.
                    source.clip = _clips.FirstOrDefault(clip => clip.name.Equals(soundName));
                    // Volume is doubled and then clamped to 0..1; e.g. the default 1 plays at 1,
                    // and 0.3 plays at 0.6.
                    source.volume = Mathf.Clamp01(volume * 2);
                    source.Play();
                    OnSourceUsed(source);
                }
                catch (Exception ex) {
                    Debug.LogWarning(ex.Message);
                }
            }
        }

        /// <summary>
        /// Get source for playing
        /// </summary>
        private AudioSource GetSource() {
            foreach (AudioSource source in _sources) {
                if (!source.isPlaying) {
                    return source;
                }
            }
            // The last source is the least recently started one, because OnSourceUsed keeps new
            // ones at the front.
            return _sources.Last();
        }

        private void OnSourceUsed(AudioSource source) {
            if (_sources[0] != source) {
                _sources.Remove(source);
                _sources.Insert(0, source);
            }
        }

        public void SetEnabled(bool enabled) {
            _enabled = enabled;

            PlayerPrefs.SetInt(PrefName, enabled ? 1 : 0);
            PlayerPrefs.Save();

            // Disabling stops current sounds; enabling plays nothing until the next PlaySound.
            if (!enabled) {
                StopPlayingSounds();
            }
        }

        public bool IsEnabled() {
            return _enabled;
        }

        /// <summary>
        /// Stop all playing sounds
        /// </summary>
        public void StopPlayingSounds() {
            foreach (AudioSource source in _sources) {
                if (source.isPlaying) {
                    source.Stop();
                }
            }
        }
    }
}
