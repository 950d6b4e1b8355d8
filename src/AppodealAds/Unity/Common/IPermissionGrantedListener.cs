/*
 * Receives the results of storage and coarse-location permission requests as integer codes.
 */
namespace AppodealAds.Unity.Common
{
public interface IPermissionGrantedListener
{
    void writeExternalStorageResponse(int result);
    void accessCoarseLocationResponse(int result);
}
}
