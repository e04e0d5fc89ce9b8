// Stand-in for the Appodeal ad SDK's Android side (AppodealAds.Unity.Android). The scripts name the
// namespace in their usings but call nothing from it; no ad is ever requested or shown.
namespace AppodealAds.Unity.Android
{
	/// <summary>The SDK's Android client. No member of it is called by the scripts.</summary>
	public class AndroidAppodealClient
	{
	}
}
