/*
 * Starts the Android side of the game. OnCreate publishes the activity, its assets and the package
 * version through the static g class. It then stacks the XNAMain game window and an AdMob banner
 * in one FrameLayout, starts AppBrain, and runs the game. The layout and banner live in static
 * fields so removeAdvertControl can later take the banner out without an instance.
 * maybeShowAppBrain shows an AppBrain interstitial unless g.cfg records the no-adverts purchase.
 */
using System.Drawing;
using System.Runtime;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Microsoft.Xna.Framework;
using Com.Google.Ads;
using Com.Appbrain;
using Android;
using Java;
using OpenTK;

namespace TordeNo
{
	/// <summary>
	/// Because keyboard, orientation and screen-size changes are listed, Android keeps this
	/// activity alive through them instead of recreating it with a new game. SingleTask keeps a
	/// single instance.
	/// </summary>
	[Activity (Label = "Super Duck!", MainLauncher = true, Icon = "@drawable/ic_launcher", Theme="@android:style/Theme.NoTitleBar", ScreenOrientation=ScreenOrientation.Landscape, ConfigurationChanges=(ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize), LaunchMode=Android.Content.PM.LaunchMode.SingleTask, AlwaysRetainTaskState=true)]
	public class Activity1 : Microsoft.Xna.Framework.AndroidGameActivity
	{
		/// <summary>
		/// Both stay null until OnCreate runs, so removeAdvertControl does nothing before then.
		/// </summary>
		static FrameLayout layout = null;
		static AdView adView;

		public static void removeAdvertControl()
		{
			if (layout != null && adView != null)
			{
				layout.RemoveView(adView);
			}
		}

		private AdView createAdmobAd(Activity activity, string appID)
		{
			return new AdView(activity, AdSize.Banner, appID);
		}

		private void requestAdmobAd(AdView adView)
		{
			AdRequest adRequest;
			adRequest = new AdRequest();
			// Marks the request as a test request and names the emulator and one device as test
			// devices.
			adRequest.SetTesting(true);
			adRequest.AddTestDevice(AdRequest.TestEmulator);
			adRequest.AddTestDevice("99A047A4078E44A85BFB8906947D99DE");
			adView.LoadAd(adRequest);
		}

		private RelativeLayout.LayoutParams getLayoutParams(LayoutRules vertical, LayoutRules horizontal)
		{
			RelativeLayout.LayoutParams layoutParams;
			layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			layoutParams.AddRule(vertical);
			layoutParams.AddRule(horizontal);
			return layoutParams;
		}

		public static void maybeShowAppBrain()
		{
			if (!g.cfg.noAdvertsPurchased) {
				AppBrain.Ads.MaybeShowInterstitial(g.activity);
			}
		}

		protected override void OnCreate (Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);
			g.AndroidAssets = this.Assets;
			g.activity = this;
			PackageInfo pInfo = PackageManager.GetPackageInfo(PackageName, 0);
			if (pInfo != null) {
				g.packageVersion = pInfo.VersionName;
			}
			// These globals and Game.Activity are set before XNAMain is constructed, so code run
			// from its constructor can already reach them.
			Microsoft.Xna.Framework.Game.Activity = this;
			
			var game = new XNAMain ();

			var paramXNAMain = getLayoutParams(LayoutRules.AlignParentTop, LayoutRules.AlignParentLeft);
			// Both views get the same top-left rules. In a FrameLayout a later child draws over an
			// earlier one, so the banner covers the game's top-left corner.
			var paramAdvert = getLayoutParams(LayoutRules.AlignParentTop, LayoutRules.AlignParentLeft);

			layout = new FrameLayout (this);
			layout.AddView (game.Window, paramXNAMain);

			adView = createAdmobAd(this, "ADMOB_AD_UNIT_ID");
			requestAdmobAd(adView);
			
			layout.AddView (adView, paramAdvert);

			//For appbrain ads
			AppBrain.InitApp(this);

			SetContentView (layout);
			game.Run ();
		}

		public void addAppBrainBanner(ViewGroup parent) {
			AppBrainBanner appBrainBanner = new AppBrainBanner(BaseContext);
			parent.AddView(appBrainBanner);
			appBrainBanner.RequestAd();
		}
	}
}
