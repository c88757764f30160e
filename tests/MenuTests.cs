/*
 * Boots to the main menu through GameDriver and checks each screen reached by tapping. top() reads
 * the menu on top; back() raises the back flag and steps twice so the menu handles it. Some tests
 * change the config, store availability or the exit hook, and set them back at the end because
 * later tests start from the same state.
 */
using System;
using System.Linq;
using Android.App;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using play.billing.v3;
using Snippets;
using TordeNo;
using TordeNo.Menu;
using Xunit;

/// <summary>
/// The boot, the main menu and its screens, options, credits and the store, driven by taps at
/// the GUI positions the menus draw their buttons.
/// </summary>
public class MenuTests
{
	static GenericMenu top()
	{
		return g.menuManager.getCurrentMenu();
	}

	static void back()
	{
		g.backPressed = true;
		GameDriver.step(2);
	}

	[Fact]
	public void bootLoadsContentAndReachesMainMenu()
	{
		GameDriver.mainMenu();
		Assert.Equal(FSMStatus.FSM_MENU, g.status);
		Assert.IsType<MenuMain>(top());
		Assert.True(g.loadPassed);
		Assert.NotNull(g.sfx.coin);
		Assert.NotNull(g.currentSong);
		// The first object sheet holds 39 sprites.
		Assert.Equal(39, g.objects1Anim.spriteList.Count);
		Assert.Equal(MediaState.Playing, MediaPlayer.State);
	}

	[Fact]
	public void mainMenuButtonsOpenTheirScreensAndBackReturns()
	{
		GameDriver.mainMenu();
		// The main menu buttons sit at x 400 and y 181, 263 and 345; back after each must return
		// to MenuMain.
		var buttons = new (int y, Type menu)[] { (181, typeof(MenuSelectLevel)), (263, typeof(MenuOptions)), (345, typeof(MenuStore)) };
		foreach (var b in buttons)
		{
			GameDriver.tap(400, b.y);
			Assert.IsType(b.menu, top());
			back();
			Assert.IsType<MenuMain>(top());
		}
		// Once the store is unavailable the third button is CREDITS; RATE GAME shows for a player
		// of several sessions who has not rated.
		g.inAppManager.isAvailable = false;
		g.cfg.sessions = 5;
		g.cfg.minutesPlayed = 20;
		g.cfg.ratedUs = false;
		GameDriver.step();
		// With the store unavailable the buttons below shift: CREDITS is at 305 and RATE GAME at
		// 387.
		GameDriver.tap(400, 305);
		Assert.IsType<MenuCredits>(top());
		back();
		GameDriver.tap(400, 387);
		// Rating sets ratedUs and starts an Android activity on the store's details page.
		Assert.True(g.cfg.ratedUs);
		Assert.StartsWith("market://details?id=", Activity.startedActivities.Last().Data.ToString());
		g.inAppManager.isAvailable = true;
	}

	[Fact]
	public void backFromMainMenuQuitsThroughTheGamesExit()
	{
		GameDriver.mainMenu();
		Action exit = g.mainFSM.Exit;
		bool quit = false;
		// Back on the main menu must reach mainFSM.Exit, which a swapped hook catches here.
		g.mainFSM.Exit = () => quit = true;
		back();
		g.mainFSM.Exit = exit;
		Assert.True(quit);
	}

	[Fact]
	public void worldAndLevelMenusRespectLocksAndStartTheLevel()
	{
		GameDriver.mainMenu();
		g.progress.beatenLevels = 0;
		GameDriver.tap(400, 181);
		// With nothing beaten, (372, 248) leaves MenuSelectLevel on top; (252, 248) opens the
		// first world, where (310, 239) stays put and (130, 239) starts level 1.
		GameDriver.tap(372, 248);
		Assert.IsType<MenuSelectLevel>(top());
		GameDriver.tap(252, 248);
		Assert.IsType<MenuSelectSublevel>(top());
		GameDriver.tap(310, 239);
		Assert.IsType<MenuSelectSublevel>(top());
		GameDriver.tap(130, 239);
		Assert.Equal(1, g.currentLevel);
		Assert.True(GameDriver.waitFor(() => g.status == FSMStatus.FSM_PLAYING));
	}

	[Fact]
	public void optionsChangeTheSettingsAndTheyLoadAgain()
	{
		GameDriver.mainMenu();
		g.cfg.musicVolume = .66f;
		g.cfg.sfxVolume = .66f;
		g.cfg.controlMethod = ControlMethod.InScreenControls;
		g.cfg.sensitivity = 2;
		g.cfg.duckSound = true;
		GameDriver.tap(400, 263);
		// From .66, the first tap raises music to 1 and MediaPlayer follows; the next tap wraps it
		// to 0.
		GameDriver.tap(430, 136);
		Assert.Equal(1f, g.cfg.musicVolume);
		Assert.Equal(1f, MediaPlayer.Volume);
		GameDriver.tap(430, 136);
		Assert.Equal(0f, g.cfg.musicVolume);
		GameDriver.tap(430, 202);
		Assert.Equal(1f, g.cfg.sfxVolume);
		// Each tap moves the control method along InScreenControls, Keyboard, Accelerometer and
		// back.
		GameDriver.tap(460, 258);
		Assert.Equal(ControlMethod.Keyboard, g.cfg.controlMethod);
		GameDriver.tap(460, 258);
		Assert.Equal(ControlMethod.Accelerometer, g.cfg.controlMethod);
		GameDriver.tap(460, 258);
		Assert.Equal(ControlMethod.InScreenControls, g.cfg.controlMethod);
		GameDriver.tap(510, 324);
		Assert.Equal(0, g.cfg.sensitivity);
		GameDriver.tap(480, 390);
		Assert.False(g.cfg.duckSound);

		// The new settings must survive OnDeactivated and a reload into a fresh GameConfig.
		g.mainFSM.OnDeactivated();
		g.cfg = new GameConfig();
		GameStorage.loadData();
		Assert.Equal(0f, g.cfg.musicVolume);
		Assert.Equal(0, g.cfg.sensitivity);
		Assert.False(g.cfg.duckSound);
		// Sound and music values are set back for later tests.
		g.cfg.duckSound = true;
		g.cfg.musicVolume = .66f;
	}

	[Fact]
	public void creditsHandTheComposerLinkToAndroidAndBack()
	{
		GameDriver.mainMenu();
		GameDriver.tap(400, 263);
		// (680, 42) on the options screen opens credits; (400, 212) hands a view intent to
		// Android, and (760, 44) returns to options.
		GameDriver.tap(680, 42);
		Assert.IsType<MenuCredits>(top());
		GameDriver.tap(400, 212);
		Android.Content.Intent intent = Activity.startedActivities.Last();
		Assert.Equal(Android.Content.Intent.ActionView, intent.Action);
		Assert.Equal("http://www.composer-site.example", intent.Data.ToString());
		GameDriver.tap(760, 44);
		Assert.IsType<MenuOptions>(top());
	}

	[Fact]
	public void storeListsProductsAndAnUnpaidPurchaseUnlocksNothing()
	{
		GameDriver.mainMenu();
		BillingService.clearPaid();
		g.mainFSM.enterStoreMenu();
		GameDriver.step(2);
		Assert.Equal(GTools.productIDs, g.inAppManager.getInAppPurchaseList().Select(p => p.productID));
		int hints = GTools.getRemainingHints();
		// With nothing marked paid, BUY on the first row changes no setting, and adverts keep
		// showing.
		GameDriver.tap(560, 196);
		GameDriver.step(5);
		Assert.False(g.cfg.noAdvertsPurchased);
		Assert.True(g.advertsShown);
		Assert.Equal(hints, GTools.getRemainingHints());
	}

	[Fact]
	public void aConfirmedPurchaseIsAppliedOnceAndSaved()
	{
		GameDriver.mainMenu();
		int bought = g.cfg.boughtHints;
		// Marking the no-ads product and a hint pack paid, then refreshing, must apply them: the
		// pack adds 10 hints, and both survive a reload.
		BillingService.markPaid(GTools.PRODUCT_NO_ADS);
		BillingService.markPaid("hints.0");
		g.inAppManager.refreshPurchasedItems();
		GameDriver.waitFor(() => g.cfg.noAdvertsPurchased && g.cfg.boughtHints > bought);
		GameDriver.step(5);
		Assert.False(g.advertsShown);
		Assert.Equal(bought + 10, g.cfg.boughtHints);
		g.cfg = new GameConfig();
		GameStorage.loadData();
		Assert.True(g.cfg.noAdvertsPurchased);
		Assert.Equal(bought + 10, g.cfg.boughtHints);

		// The purchases are cleared before the settings, so no late refresh applies them again.
		BillingService.clearPaid();
		g.inAppManager.refreshPurchasedItems();
		GameDriver.waitFor(() => !g.inAppManager.isPurchased(GTools.PRODUCT_NO_ADS));
		g.cfg.noAdvertsPurchased = false;
		g.cfg.boughtHints = bought;
		g.cfg.llistaComprats.Clear();
		g.inAppManager.setComprats(g.cfg.llistaComprats);
	}

	[Fact]
	public void nowFreeAfterALevelIsDrawnAsAtBoot()
	{
		// The strip above the game advert's picture, where "NOW FREE!" begins.
		Color[] strip()
		{
			Color[] shot = LevelTests.screen();
			return Enumerable.Range(0, 20 * g.screenHeight / g.guiHeight)
				.SelectMany(y => shot.Skip(y * g.screenWidth + 540 * g.screenWidth / g.guiWidth).Take(260 * g.screenWidth / g.guiWidth)).ToArray();
		}
		GameDriver.mainMenu();
		// The loading screen leaves the in-game font at its own size.
		g.ingameFont.setScale(1f);
		GameDriver.step();
		Color[] atBoot = strip();
		// Level 2 draws its title at twice the size; MENU, then MAIN MENU.
		GameDriver.startLevel(2);
		GameDriver.step(5);
		GameDriver.tap(736, 66);
		GameDriver.tap(200, 351);
		Assert.IsType<MenuMain>(top());
		Assert.Equal(atBoot, strip());
	}
}
