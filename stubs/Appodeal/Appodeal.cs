// Stand-in for the ads plug-in's static API. No ads are fetched: showing a non-skippable video plays it to its end
// on a later frame; banner show/hide are only kept as state.
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        private const int NonSkippableVideo = 128;

        private static INonSkippableVideoAdListener _videoListener;

        public static bool BannerVisible { get; private set; }

        public static void disableLocationPermissionCheck()
        {
        }

        public static void disableWriteExternalStoragePermissionCheck()
        {
        }

        public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener)
        {
            _videoListener = listener;
        }

        public static void setBannerCallbacks(IBannerAdListener listener)
        {
        }

        public static void disableNetwork(string network)
        {
        }

        public static void initialize(string appKey, int adTypes)
        {
        }

        public static void onResume()
        {
        }

        public static void showBannerView(int y, int x, string placement)
        {
            BannerVisible = true;
        }

        public static void hideBannerView()
        {
            BannerVisible = false;
        }

        // A non-skippable video is watched to its end: shown, finished and closed(true) on the next frame.
        public static void show(int adTypes)
        {
            INonSkippableVideoAdListener listener = _videoListener;
            if ((adTypes & NonSkippableVideo) == 0 || listener == null)
            {
                return;
            }
            EngineHost.RunLater(() =>
            {
                listener.onNonSkippableVideoShown();
                listener.onNonSkippableVideoFinished();
                listener.onNonSkippableVideoClosed(true);
            });
        }

        internal static void Reset()
        {
            _videoListener = null;
            BannerVisible = false;
        }
    }
}
