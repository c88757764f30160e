/*
 * Runs the main menu: a panel of three or four stacked buttons, plus a tile on the right that
 * promotes another game. Each time the menu opens or regains focus from a child menu, the promoted
 * game advances and its texture is reloaded. Draw lays out buttons whose keys Update matches. Most
 * keys push a child menu onto g.menuManager, while back exits the main state machine.
 */
namespace TordeNo.Menu {
	using System;
	using System.Linq;
	using TordeNo.Gui;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Snippets;

	/// <summary>
	/// Pairs a texture asset path with the marketplace id that is opened when its promo tile is
	/// tapped.
	/// </summary>
	class InMenuAds {
		public string file;
		public string id;
	}

	class MenuMain : GenericMenu {

		private InMenuAds[] adInfo = new InMenuAds[] {
			new InMenuAds() { file="adsMenu/bc", id="<marketplace-app-id-1>"},
			new InMenuAds() { file="adsMenu/dicexy", id="<marketplace-app-id-2>"},
			new InMenuAds() { file="adsMenu/snake", id="<marketplace-app-id-3>"},
			new InMenuAds() { file="adsMenu/wnb", id="<marketplace-app-id-4>"},
		};

		/// <summary>
		/// -1 until the first call to handleOurAdvert picks a random start; after that it is a
		/// valid index into adInfo.
		/// </summary>
		private int currentAd = -1;
		private Texture2D ourGameAd;

		/// <summary>
		/// Rotates the promoted game: a random index on first use, then the next one with
		/// wraparound, so with four entries index 3 is followed by 0.
		/// </summary>
		private void handleOurAdvert() {

			if (currentAd == -1) {
				currentAd = cpp.randBetween(0, adInfo.Count());
			}
			else {
				currentAd = (currentAd + 1) % adInfo.Count();
			}

			ourGameAd = Tools.safeLoadTexture2D(adInfo[currentAd].file);
		}

		public override void Initialize() {
			handleOurAdvert();
			Sound.stopDuckSound();
		}

		/// <summary>
		/// Called when a child menu is popped, so returning from, for example, Options also shows
		/// the next promoted game.
		/// </summary>
		public override void gotFocusFromBack() {
			handleOurAdvert();
			Sound.stopDuckSound();
			base.gotFocusFromBack();
		}

		private bool canAskPlayerToRate() {
			if (g.progress.beatenLevels < 8) {
				return false;
			}
			if (g.cfg.ratedUs) {
				return false;
			}
			if (g.cfg.sessions < 3) {
				return false;
			}
			if (g.cfg.askedToRate) {
				return false;
			}

			return true;
		}

		public override void Update(TordeNoTime gameTime) {

			if (g.dorrarenAdvertManager != null) {
				g.dorrarenAdvertManager.setCanChangeProvider(true);
			}

			// On the main menu, back exits through g.mainFSM instead of popping a menu; the "back"
			// and "exit" taps only set this flag and reach here on the following Update.
			if (g.backPressed) {
				g.backPressed = false;
				Sound.playSfx(g.sfx.menuBack);
				g.mainFSM.Exit();
			}

			string result;
			if (MenuGenerator.RtUpdate(out result)) {


				switch (result) {
					case "play":
						Sound.playSfx(g.sfx.menuSelect);
						g.menuManager.addMenu(new MenuSelectLevel());
						break;
					case "removeAds":
						Sound.playSfx(g.sfx.menuSelect);
						g.menuManager.addMenu(new MenuStore());
						break;
					case "options":
						Sound.playSfx(g.sfx.menuSelect);
						g.menuManager.addMenu(new MenuOptions());
						break;
					case "credits":
						Sound.playSfx(g.sfx.menuSelect);
						g.menuManager.addMenu(new MenuCredits());
						break;
					case "downloadGame":
						Sound.playSfx(g.sfx.menuSelect);
						// The event label carries the index of the game currently shown, so it
						// matches the marketplace id opened on the next line.
						g.googleTracker.trackEvent("gameClick2", "main_" + currentAd);
						Tools.openMarketplace(adInfo[currentAd].id);
						break;
					case "back":
						g.backPressed = true;
						break;
					case "exit":
						g.backPressed = true;
						break;
					case "rateUs":
						GTools.rateGame(g.androidPackageName);
						break;
				}
			}

			base.Update(gameTime);
		}

		private void renderGameAd() {


			// Tile is a 156 px square placed 32 px from the right edge; its frame is stretched
			// from a 90×90 region of the misc button sheet.
			int w = 156;
			int x = g.guiWidth - w - 32;
			int y = 8;


			g.guiSpriteBatch.Draw(g.img.miscButtons, new Rectangle(x, y, w, w), new Rectangle(197, 3, 90, 90), Color.White);

			InvisibleButton.place("downloadGame", g.guiSpriteBatch, x, y, w, w);

			g.guiSpriteBatch.Draw(ourGameAd, new Vector2(x + 13, y + 12), Color.White);
			g.ingameFont.setScale(1f);
			g.ingameFont.print(g.guiSpriteBatch, x + w / 2, y, "NOW FREE!", PrintFlags.Centered);
		}

		/// <summary>
		/// Default layout is three buttons starting at y 145 and spaced 82 px apart. With the rate
		/// button it grows to four, starting 40 px higher at y 105, so the extra row fits.
		/// </summary>
		private void renderOptions(TordeNoTime gameTime) {
			int nOption = 0;
			int ystep = 82;
			int menuLines = 4;
			int menuY = 105;

			MenuGenerator.RtDraw();

			//let's put our menu
			menuLines = 3;
			menuY += 40;

			bool useRateUs = false;

			if (g.cfg.sessions > 2 && g.cfg.minutesPlayed > 10 && !g.cfg.ratedUs) {
				useRateUs = true;
			}
			if (useRateUs) {
				menuLines++;
				menuY -= 40;
			}

			// The panel height is scaled by menuLines/4, so three lines use three quarters of the
			// texture height and four lines use all of it.
			g.guiSpriteBatch.Draw(g.ui.mainMenuContainer, new Rectangle(g.guiWidth / 2 - g.ui.mainMenuContainer.Width / 2, menuY - 12, g.ui.mainMenuContainer.Width, g.ui.mainMenuContainer.Height * menuLines / 4), Color.White);

			AdiButton1.drawButton("play", "PLAY", g.guiSpriteBatch,
				g.guiWidth / 2, menuY + (ystep * nOption++), scale: .65f);

			AdiButton1.drawButton("options", "OPTIONS", g.guiSpriteBatch,
				g.guiWidth / 2, menuY + (ystep * nOption++), scale: .65f);

			// The third slot shows REMOVE ADS when in-app purchases are available and adverts are
			// showing; otherwise it shows CREDITS. The slot position is the same either way.
			if (g.inAppManager.isAvailable && g.advertsShown) {
				AdiButton1.drawButton("removeAds", "REMOVE ADS", g.guiSpriteBatch,
					g.guiWidth / 2, menuY + (ystep * nOption++), scale: .5f);
			}
			else {
				AdiButton1.drawButton("credits", "CREDITS", g.guiSpriteBatch,
					g.guiWidth / 2, menuY + (ystep * nOption++), scale: .65f);
			}


			if (useRateUs) {
				AdiButton1.drawButton("rateUs", "RATE GAME", g.guiSpriteBatch,
					  g.guiWidth / 2, menuY + (ystep * nOption++), scale: .65f);
			}

		}

		public override void Draw(TordeNoTime gt) {
			GTools.beginGuiSpriteBatch();

			Rectangle bgRect = new Rectangle(0, 0, g.guiWidth, g.guiHeight);
			g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, bgRect, Color.White);

			renderOptions(g.tordeNoTime);
			renderGameAd();

			g.guiSpriteBatch.End();
		}

	}


}
