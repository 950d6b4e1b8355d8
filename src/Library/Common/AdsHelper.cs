/*
 * Wraps the Appodeal SDK for a banner and a non-skippable video. Start registers this component
 * for both kinds of events and initializes the SDK. SetBannerVisible shows or hides the banner,
 * and PlayVideo shows a video and stores a callback. When the video closes, that callback is
 * queued on the sibling ThreadHelper and runs only if the video finished.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Branovia.BitcoinDealer.Library.Common {
    public class AdsHelper : MonoBehaviour, INonSkippableVideoAdListener, IBannerAdListener {
        /// <summary>
        /// Callback for video listener.
        /// </summary>
        public delegate void VideoShownHandler();

        [SerializeField]
        private string _iosAppodealId;

        [SerializeField]
        private string _androidAppodealId;

        /// <summary>
        /// Pending video callback. PlayVideo sets it, and it is cleared after a close event or on
        /// any scene load, so a handler from a previous scene is never invoked.
        /// </summary>
        private VideoShownHandler _onVideoShown;

        private volatile ThreadHelper _threadHelper;

        private bool _initialized;
        private bool _bannerVisible;

        private void Start() {
            Debug.Log("[AdsHelper] Start : ");

            Appodeal.disableLocationPermissionCheck();
            Appodeal.disableWriteExternalStoragePermissionCheck();

            Appodeal.setNonSkippableVideoCallbacks(this);
            Appodeal.setBannerCallbacks(this);

            Appodeal.disableNetwork("startapp");
            Appodeal.initialize(_androidAppodealId, 192);
            _initialized = true;
            // Replays any banner state requested before initialization; e.g. an earlier
            // SetBannerVisible(true) only stored true, and this call now shows the banner.
            SetBannerVisible(_bannerVisible);
        }

        void OnEnable() {
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }

        void OnApplicationFocus(bool hasFocus) {
            // The SDK is resumed each time the app regains focus; losing focus triggers nothing
            // here.
            if (hasFocus)
                Appodeal.onResume();
        }

        void OnDisable() {
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        }

        void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode) {
            _onVideoShown = null;
        }

        public void SetBannerVisible(bool bannerVisible) {
            Debug.Log("[AdsHelper] SetBannerVisible : " + bannerVisible);
            // Before Start has run, only the flag below is stored and no SDK call is made.
            if (_initialized) {
                if (bannerVisible) {
                    Appodeal.showBannerView(Screen.currentResolution.height, -1, string.Empty);
                }
                else {
                    Appodeal.hideBannerView();
                }
            }
            _bannerVisible = bannerVisible;
        }

        public void PlayVideo(VideoShownHandler callback) {
            if (_threadHelper == null) {
                _threadHelper = GetComponent<ThreadHelper>();
            }
            Appodeal.show(128);

            // The callback replaces any earlier pending one, so only the most recent caller can be
            // rewarded.
            _onVideoShown = callback;
        }

        public void onNonSkippableVideoLoaded() {
            Debug.Log("[Appodeal] onNonSkippableVideoLoaded : ");
        }

        public void onNonSkippableVideoFailedToLoad() {
            Debug.Log("[Appodeal] onNonSkippableVideoFailedToLoad : ");
        }

        public void onNonSkippableVideoShown() {
            Debug.Log("[Appodeal] onNonSkippableVideoShown : ");
        }

        public void onNonSkippableVideoFinished() {
            Debug.Log("[Appodeal] onNonSkippableVideoFinished : ");
        }

        public void onNonSkippableVideoClosed(bool finished) {
            Debug.Log("[Appodeal] onNonSkippableVideoClosed : " + finished);
            // The handler is passed to ThreadHelper's queue instead of being run inside the SDK
            // callback. It fires only when finished is true, and the pending callback is cleared
            // either way, so one video rewards at most once.
            _threadHelper.Enqueue(() => {
                if (_onVideoShown != null && finished) {
                    _onVideoShown.Invoke();
                }
                _onVideoShown = null;
            });
        }

        public void onBannerLoaded(bool isPrecache) {
            Debug.Log("[Appodeal] onBannerLoaded : " + isPrecache);
        }

        public void onBannerFailedToLoad() {
            Debug.Log("[Appodeal] onBannerFailedToLoad : ");
        }

        public void onBannerShown() {
            Debug.Log("[Appodeal] onBannerShown : ");
        }

        public void onBannerClicked() {
            Debug.Log("[Appodeal] onBannerClicked : ");
        }
    }
}
