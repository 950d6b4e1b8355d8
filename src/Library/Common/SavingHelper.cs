/*
 * Saves and loads the game's data dictionary as one JSON string in the cloud key-value store.
 * SaveGame and LoadGame first check GameServices availability, then make sure the local user is
 * authenticated and cloud services are initialised. If authentication is needed, they return and
 * are called again from the authentication callback. Only one operation runs at a time: _inAction
 * is set when a synchronise starts and cleared in OnGameSaved or OnGameLoaded, which unsubscribe
 * themselves and invoke the stored handler once.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Debug = UnityEngine.Debug;

namespace Branovia.BitcoinDealer.Library.Common {
    public class SavingHelper : MonoBehaviour {
        /// <summary>
        /// Core action intent
        /// </summary>
        private enum Intent {
            Save,
            Load
        }

        /// <summary>
        /// Callback for operation
        /// </summary>
        /// <param name="success">Value indicating success</param>
        public delegate void OperationCompletedHandler(bool success);

        /// <summary>
        /// Callback for operation
        /// </summary>
        private OperationCompletedHandler _operationCompletedHandler;

        /// <summary>
        /// Single cloud key under which the whole serialized dictionary is stored.
        /// </summary>
        private const string DataKey = "data";

        private OperationCompletedHandler _completeHandler;

        /// <summary>
        /// Set in OnEnable; when false, every call fails at once with false.
        /// </summary>
        private bool _available;

        private bool _initialized;

        /// <summary>
        /// True between starting a synchronise and its completion event. A second call in that
        /// window gets false, and its handler is not stored.
        /// </summary>
        private bool _inAction;

        void OnEnable() {
            _available = NPBinding.GameServices.IsAvailable();
        }

        void OnDisable() {
            CloudServices.KeyValueStoreDidSynchroniseEvent -= OnGameSaved;
            CloudServices.KeyValueStoreDidSynchroniseEvent -= OnGameLoaded;
        }

        /// <summary>
        /// Save game data
        /// </summary>
        public void SaveGame(OperationCompletedHandler completedHandler) {
            if (!_available) {
                completedHandler.Invoke(false);
                return;
            }
            // A false return means authentication is in progress or has failed; the authentication
            // callback will call SaveGame again or report false itself.
            if (!InitializeServicesIfNeeded(Intent.Save, completedHandler)) {
                return;
            }
            if (!_inAction) {
                _inAction = true;
                _completeHandler = completedHandler;
                CloudServices.KeyValueStoreDidSynchroniseEvent += OnGameSaved;
                // The snapshot is written under DataKey before Synchronise is called, so the
                // synchronise that follows includes it.
                Dictionary<string, string> data = StaticContainer.DataHelper.GetData();
                string dataJson = JsonConvert.SerializeObject(data);
                NPBinding.CloudServices.SetString(DataKey, dataJson);
                NPBinding.CloudServices.Synchronise();
            }
            else {
                completedHandler.Invoke(false);
            }
        }

        /// <summary>
        /// Load game data
        /// </summary>
        public void LoadGame(OperationCompletedHandler completedHandler) {
            Debug.Log("[SavingHelper] LoadGame: ");
            if (!_available) {
                completedHandler.Invoke(false);
                return;
            }
            if (!InitializeServicesIfNeeded(Intent.Load, completedHandler)) {
                return;
            }
            if (!_inAction) {
                _inAction = true;
                _completeHandler = completedHandler;
                CloudServices.KeyValueStoreDidSynchroniseEvent += OnGameLoaded;
                NPBinding.CloudServices.Synchronise();
            }
            else {
                completedHandler.Invoke(false);
            }
        }

        /// <summary>
        /// Returns true when services are ready now. If the user is not authenticated, it starts
        /// Authenticate and returns false; on success it initialises cloud services and replays the
        /// saved intent, and on failure the handler gets false.
        /// </summary>
        private bool InitializeServicesIfNeeded(Intent intent, OperationCompletedHandler completedHandler) {
            if (_initialized) {
                return true;
            }
            if (!NPBinding.GameServices.LocalUser.IsAuthenticated) {
                NPBinding.GameServices.LocalUser.Authenticate((bool _success, string _error) => {
                    if (_success) {
                        NPBinding.CloudServices.Initialise();
                        _initialized = true;
                        switch (intent) {
                            case Intent.Save: {
                                    SaveGame(completedHandler);
                                    break;
                            }
                            case Intent.Load: {
                                    LoadGame(completedHandler);
                                    break;
                            }
                        }
                    }
                    else {
                        completedHandler.Invoke(false);
                    }
                });
                return false;
            }
            NPBinding.CloudServices.Initialise();
            _initialized = true;
            return true;
        }

        private void OnGameSaved(bool success) {
            CloudServices.KeyValueStoreDidSynchroniseEvent -= OnGameSaved;
            Debug.Log("[SavingHelper] OnGameSaved: " + success);
            if (_completeHandler != null) {
                _completeHandler.Invoke(success);
                _completeHandler = null;
            }
            _inAction = false;
        }

        private void OnGameLoaded(bool success) {
            Debug.Log("[SavingHelper] OnGameLoaded: " + success);
            CloudServices.KeyValueStoreDidSynchroniseEvent -= OnGameLoaded;
            // A load counts as successful only when the sync succeeded and a non-empty string
            // exists under DataKey; e.g. a successful sync on a fresh account reports false and
            // applies nothing.
            bool dataExist = success && !string.IsNullOrEmpty(NPBinding.CloudServices.GetString(DataKey));
            if (dataExist) {
                Dictionary<string, string> data = JsonConvert.DeserializeObject<Dictionary<string, string>>(NPBinding.CloudServices.GetString(DataKey));
                StaticContainer.DataHelper.ApplyData(data);
            }
            if (_completeHandler != null) {
                _completeHandler.Invoke(dataExist);
                _completeHandler = null;
            }
            _inAction = false;
        }
    }
}
