/*
 * Receives non-skippable video ad events from loading to closing. The close callback reports
 * whether playback finished.
 */
namespace AppodealAds.Unity.Common
{
public interface INonSkippableVideoAdListener
{
    void onNonSkippableVideoLoaded ();
    void onNonSkippableVideoFailedToLoad ();
    void onNonSkippableVideoShown ();
    void onNonSkippableVideoFinished ();
    void onNonSkippableVideoClosed (bool finished);
}
}
