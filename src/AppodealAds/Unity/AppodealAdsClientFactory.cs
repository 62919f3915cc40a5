/*
 * Creates the ads client; each call returns a new Android implementation.
 */
namespace AppodealAds.Unity
{
	using UnityEngine;
	using Common;
	using Android;

	internal class AppodealAdsClientFactory
	{

		internal static IAppodealAdsClient GetAppodealAdsClient()
		{
			return new AndroidAppodealClient();
		}
	}
}
