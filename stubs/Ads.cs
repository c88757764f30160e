// Stand-in for the advert services: the AdMob banner (Com.Google.Ads) and AppBrain
// (Com.Appbrain). On desktop they show nothing; interstitial requests are only counted.
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;

namespace Com.Google.Ads
{
	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();

		AdSize()
		{
		}
	}

	public class AdRequest
	{
		public static readonly string TestEmulator = "TEST_EMULATOR";

		public void SetTesting(bool testing)
		{
		}

		public void AddTestDevice(string deviceId)
		{
		}
	}

	public class AdView : View
	{
		public AdView(Activity activity, AdSize adSize, string adUnitId)
		{
		}

		/// <summary>
		/// Loads nothing: the banner stays empty.
		/// </summary>
		public void LoadAd(AdRequest request)
		{
		}
	}
}

namespace Com.Appbrain
{
	public static class AppBrain
	{
		public static AdService Ads { get; } = new AdService();

		public static void InitApp(Context context)
		{
		}
	}

	public class AdService
	{
		/// <summary>
		/// How many times an interstitial was asked for, so a test can see it.
		/// </summary>
		public static int interstitialRequests;

		/// <summary>
		/// Counts the request and shows nothing; returns false, "no interstitial shown".
		/// </summary>
		public bool MaybeShowInterstitial(Context context)
		{
			Interlocked.Increment(ref interstitialRequests);
			return false;
		}
	}

	public class AppBrainBanner : View
	{
		public AppBrainBanner(Context context)
		{
		}

		public void RequestAd()
		{
		}
	}
}
