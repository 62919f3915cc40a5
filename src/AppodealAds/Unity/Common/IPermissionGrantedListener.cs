/*
 * Declares callbacks that receive an integer result for storage-write and coarse-location
 * permission requests.
 */
namespace AppodealAds.Unity.Common {
	public interface IPermissionGrantedListener {
		void writeExternalStorageResponse(int result);
		void accessCoarseLocationResponse(int result);
	}
}
