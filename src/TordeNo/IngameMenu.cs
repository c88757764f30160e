/*
 * Turns the in-game menu's input into game-state changes and draws the matching overlay. update
 * first handles a pending back press, then acts on the string result from MenuGenerator.RtUpdate:
 * pause toggles, state-machine jumps, zoom and control changes, or hint prompts. draw picks one
 * layer: a modal hint prompt, the end-of-level menu, the MENU button, or the pause menu. Both
 * methods share state in g (backPressed, pauseMode, endingLevel, fadeout) and the private
 * messageType. The "back", "continue" and "ingameMenu" results only set backPressed, so they take
 * effect in the back block on the following update call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Raldaren;
using Snippets;

namespace TordeNo {
	using Gui;

	static class IngameMenu {
		/// <summary>
		/// Selects which modal prompt renderAsyncMessage shows; None means no prompt.
		/// </summary>
		enum MessageType {
			None,
			AskWatchSolution,
			AskPurchaseCredits,
		}

		/// <summary>
		/// Only loadVideoFunc sets a prompt, and the dismissMessage, watchVideo and purchaseHints
		/// results clear it; while it is not None, draw shows just the prompt over the generated
		/// menu.
		/// </summary>
		static MessageType messageType;

		public static void update(TordeNoTime kgt) {
			if (g.backPressed) {
				// At level end, back only returns to the main menu once the fade has reached 255.
				if (g.endingLevel && g.fadeout >= 255) {
					g.backPressed = false;
					Sound.playSfx(g.sfx.menuBack, 1f);
					g.mainFSM.initMainMenu();
				}
				// During play, back toggles pause; fadeout 128 dims the scene behind the pause
				// menu and 0 removes the dimming.
				if (!g.endingLevel) {
					if (g.pauseMode) {
						Sound.playSfx(g.sfx.menuSelect, 1.0f);
						g.pauseMode = false;
						g.fadeout = 0f;
					}
					else {
						g.pauseMode = true;
						g.fadeout = 128f;
						Sound.playSfx(g.sfx.menuBack, 1.0f);
					}
				}
				// Cleared in every case, so a press made during an unfinished end-level fade is
				// dropped, not queued.
				g.backPressed = false;
			}

			String result;
			if (MenuGenerator.RtUpdate(out result)) {
				switch (result) {
					// These three results behave like a hardware back press one update later.
					case "back":
						g.backPressed = true;
						break;
					case "continue":
						g.backPressed = true;
						break;
					case "retry":
						Sound.playSfx(g.sfx.menuSelect, 1.0f);
						g.mainFSM.initGame();
						break;
					case "ingameMenu":
						g.backPressed = true;
						break;

					// drawEndLevelMenu offers this only while currentSubLevel < 7, and NEXT WORLD
					// only at sublevel 7 or more with currentWorld < 6.
					case "nextLevel":
						Sound.playSfx(g.sfx.menuSelect, 1.0f);
						++g.currentSubLevel;
						g.mainFSM.initGame();
						break;
					case "nextWorld":
						Sound.playSfx(g.sfx.menuSelect, 1.0f);
						++g.currentWorld;
						g.currentSubLevel = 0;
						g.mainFSM.initGame();
						break;
					case "toMainMenu":
						// Clears any back press set earlier in this frame so it is not handled
						// after the switch to the main menu.
						g.backPressed = false;
						Sound.playSfx(g.sfx.menuSelect, 1.0f);
						g.mainFSM.initMainMenu();
						break;
					case "zoomIn":
						// Zoom moves in 0.25 steps and is clamped to [1, 2]; for example 1.75 goes
						// to 2.0, and a further press stays at 2.0.
						g.zoom += .25f;
						if (g.zoom > 2f) g.zoom = 2f;
						Sound.playSfx(g.sfx.menuSelect, 1.0f);
						break;
					case "zoomOut":
						g.zoom -= .25f;
						if (g.zoom < 1f) g.zoom = 1f;
						Sound.playSfx(g.sfx.menuSelect, 1.0f);
						break;
					case "control":
						// Cycles through the first three ControlMethod values; for example 2 wraps
						// to 0.
						g.cfg.controlMethod = (ControlMethod)(((int)g.cfg.controlMethod + 1) % 3);
						Sound.playSfx(g.sfx.menuSelect, 1.0f);
						break;
					case "saveVideo":
						ReplayHelper.saveToFile();
						break;
					case "loadVideo":
						Sound.playSfx(g.sfx.menuSelect, 1.0f);
						loadVideoFunc();
						break;
					case "dismissMessage":
						Sound.playSfx(g.sfx.menuSelect, 1.0f);
						messageType = MessageType.None;
						break;
					case "watchVideo":
						Sound.playSfx(g.sfx.menuSelect, 1.0f);
						messageType = MessageType.None;
						performWatchVideo();
						break;
					case "purchaseHints":
						Sound.playSfx(g.sfx.menuSelect, 1.0f);
						messageType = MessageType.None;
						performPurchaseHints();
						break;
					// Unmatched results go to the shop only in shop mode and are otherwise
					// ignored.
					default:
						if (g.shopMode) {
							Shop.updateShopMenu(result);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Charges for the current level's solution before starting replay loading.
		/// </summary>
		static void performWatchVideo() {
			GTools.purchaseLevelSolution(g.currentLevel);
			g.mainFSM.initGameLoadingReplay();
		}

		/// <summary>
		/// Goes straight to the replay, with no prompt and no charge, if the solution is already
		/// bought or more than 1000 hints remain. With zero hints it asks the player to buy hints;
		/// otherwise it asks them to spend one (for example, 3 hints on an unbought level).
		/// </summary>
		static void loadVideoFunc() {
			int remainingHints = GTools.getRemainingHints();

			if (GTools.isLevelSolutionPurchased(g.currentLevel) || remainingHints > 1000) {
				g.mainFSM.initGameLoadingReplay();
				return;
			}


			if (remainingHints <= 0f) {
				messageType = MessageType.AskPurchaseCredits;
				return;
			}

			messageType = MessageType.AskWatchSolution;
		}

		/// <summary>
		/// Enters the main menu first, then opens its store menu from there.
		/// </summary>
		static void performPurchaseHints() {
			g.mainFSM.initMainMenu();
			g.mainFSM.enterStoreMenu();
		}

		public static void draw(TordeNoTime kgt) {
			if (messageType != MessageType.None) {
				MenuGenerator.RtDraw();
				renderAsyncMessage();
				return;
			}

			// The end-level menu appears only after the fade-out is complete.
			if (g.endingLevel) {
				if (g.fadeout >= 255f) {
					drawEndLevelMenu();
				}
			}

			if (!g.endingLevel) {
				if (!g.pauseMode) {
					// Sends "ingameMenu", which pauses the game through the back-press path.
					SmallOptionsButton.drawButton("ingameMenu", "MENU",
						g.guiSpriteBatch,
						g.guiWidth + 64 - 128, 100 / 2,
						null, 90);
				}
			}


			if (g.pauseMode && !g.endingLevel) {
				drawPauseModeMenu();
			}

		}

		static void renderAsyncMessage() {
			// Each print pre-increments y by inc, so the first line lands at 117 + 22 = 139.
			int y = 110 + 7;
			int inc = 22;
			int remainingHints = GTools.getRemainingHints();

			String sSuffix = "";
			// Plural unless exactly one hint remains, so 0 gives "hints".
			if (remainingHints != 1) sSuffix = "s";

			// Centres the container horizontally.
			int xx = g.guiWidth / 2 - g.ui.optionsContainer.Width / 2;
			g.guiSpriteBatch.Draw(g.ui.optionsContainer,
				new Vector2(xx, 100 + 4), Color.White);

			if (messageType == MessageType.AskWatchSolution) {
				g.raldarenFont.setScale(.5f);
				g.raldarenFont.print(g.guiSpriteBatch, g.guiWidth / 2,
					y += inc,
					"Watching the solution",
					Snippets.PrintFlags.Centered);
				g.raldarenFont.print(g.guiSpriteBatch, g.guiWidth / 2,
					y += inc,
					"consumes a hint.",
					Snippets.PrintFlags.Centered);
				y += 30;

				g.raldarenFont.print(g.guiSpriteBatch, g.guiWidth / 2,
					y += inc,
					String.Format("You currently have {0} hint{1}.",
						remainingHints, sSuffix),
					Snippets.PrintFlags.Centered);
				y += 30;

				g.raldarenFont.print(g.guiSpriteBatch, g.guiWidth / 2,
					y += inc,
					"Watch it?",
					Snippets.PrintFlags.Centered);

				y += 50;

				SmallOptionsButton.drawButton("watchVideo", "YES", g.spriteBatch, g.guiWidth / 2 - 50, y);
				SmallOptionsButton.drawButton("dismissMessage", "NO", g.spriteBatch, g.guiWidth / 2 + 50, y);

				y += 50;
				g.raldarenFont.setScale(.4f, .4f);
				g.raldarenFont.print(g.guiSpriteBatch, g.guiWidth / 2,
					y += inc,
					"(you'll be able to watch it",
					Snippets.PrintFlags.Centered);
				g.raldarenFont.print(g.guiSpriteBatch, g.guiWidth / 2,
					y += inc,
					"as many times as you want)",
					Snippets.PrintFlags.Centered);



			}
			if (messageType == MessageType.AskPurchaseCredits) {
				g.raldarenFont.setScale(.5f);
				// Resets y so this prompt is laid out independently of the one above.
				y = 200;
				g.raldarenFont.print(g.guiSpriteBatch, g.guiWidth / 2,
					y += inc,
					"You have no hints left.",
					Snippets.PrintFlags.Centered);

				y += 30;
				g.raldarenFont.print(g.guiSpriteBatch, g.guiWidth / 2,
					y += inc,
					"Purchase hints?",
					Snippets.PrintFlags.Centered);

				y += 50;
				SmallOptionsButton.drawButton("purchaseHints", "YES", g.spriteBatch, g.guiWidth / 2 - 50, y);
				SmallOptionsButton.drawButton("dismissMessage", "NO", g.spriteBatch, g.guiWidth / 2 + 50, y);

			}

		}

		static void drawEndLevelMenu() {
			// Left column at a quarter of the GUI width.
			int xx = g.guiWidth / 4, top = 120, row = 0, dy = 60;


			if (g.gameOver) {
				g.raldarenFont.setScale(1f);
				g.raldarenFont.print(g.guiSpriteBatch, g.guiWidth / 2, 90,
					"OUT OF ENERGY!",
					Snippets.PrintFlags.Centered);
			}

			top = 150;
			// row++ after PLAY AGAIN and again on the next line leaves an empty row. TO MENU goes
			// to row 2, at y = 150 + 2*60 = 270.
			RaldarenButton1.drawButton("retry", "PLAY AGAIN", g.guiSpriteBatch, xx, top + row++ * dy, null, 0, .55f);
			row++;
			RaldarenButton1.drawButton("back", "TO MENU", g.guiSpriteBatch, xx, top + row++ * dy, null, 0, .65f);

			int remainingHints = GTools.getRemainingHints();

			if (g.gameOver) {
				// Offered when hints remain or in-app purchase is available.
				if (remainingHints > 0 || g.inAppManager.isAvailable) {
					RaldarenButton1.drawButton("loadVideo", "WATCH SOLUTION",
						g.guiSpriteBatch, g.guiWidth / 2, 400, Color.LightBlue, 0, .45f);
				}
			}

			// The right column starts at row 1 (y = 210), level with the empty row in the left
			// column.
			top = 150;
			row = 1;
			xx = 3 * g.guiWidth / 4;
			if (!g.gameOver) {
				if (g.currentSubLevel < 7) {
					RaldarenButton1.drawButton("nextLevel", "NEXT LEVEL", g.guiSpriteBatch, xx, top + row++ * dy, null, 0, .65f);
				}
				else {
					if (g.currentWorld < 6) {
						RaldarenButton1.drawButton("nextWorld", "NEXT WORLD", g.guiSpriteBatch, xx, top + row++ * dy, null, 0, .65f);
					}
				}
			}


		}

		static void drawPauseModeMenu() {
			int xx = g.guiWidth / 4, top = 100, row = 0, dy = 80;
			// 200 - 80 / 2 = 160, so the left column's rows sit at 160, 240 and 320.
			top = 200 - dy / 2;
			RaldarenButton1.drawButton("continue", "CONTINUE", g.guiSpriteBatch, xx, top + row++ * dy, null, 0, .65f);
			RaldarenButton1.drawButton("retry", "RETRY", g.guiSpriteBatch, xx, top + row++ * dy, null, 0, .65f);
			RaldarenButton1.drawButton("toMainMenu", "MAIN MENU", g.guiSpriteBatch, xx, top + row++ * dy, null, 0, .65f);

			top = 200 - dy / 2;
			row = 0;

			// Defaults to the accelerometer label; the other two control methods override it.
			String s = "ACCELEROMETER";
			if (g.cfg.controlMethod == ControlMethod.InScreenControls) s = "SCREEN PAD";
			if (g.cfg.controlMethod == ControlMethod.Keyboard) s = "KEYBOARD";

			RaldarenButton1.drawButton("control", s, g.guiSpriteBatch, 3 * xx, top + row++ * dy, null, 0, .55f);
			// Zoom buttons are hidden on level 1.
			if (g.currentLevel != 1) {
				RaldarenButton1.drawButton("zoomIn", "ZOOM IN", g.guiSpriteBatch, 3 * xx, top + row++ * dy, null, 0, .65f);
				RaldarenButton1.drawButton("zoomOut", "ZOOM OUT", g.guiSpriteBatch, 3 * xx, top + row++ * dy, null, 0, .65f);
			}

			int remainingHints = GTools.getRemainingHints();

			if (remainingHints > 0 || g.inAppManager.isAvailable) {
				RaldarenButton1.drawButton("loadVideo", "WATCH SOLUTION",
					g.guiSpriteBatch, g.guiWidth / 2, 400, Color.LightBlue, 0, .45f);
			}
		}
	}
}
