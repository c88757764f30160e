/*
 * Shows the world picker: seven numbered buttons in a grid of four columns. A world is locked
 * until enough levels are beaten, eight per world. Tapping an unlocked world stores its index in
 * g.currentWorld and pushes the sublevel menu, which reads that value.
 */
namespace TordeNo.Menu {
	using System;
	using TordeNo.Gui;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input.Touch;
	using Snippets;

	class MenuSelectLevel : GenericMenu {

		public override void Initialize() {
		}

		public override void Update(TordeNoTime gameTime) {

			if (g.backPressed) {
				g.backPressed = false;
				Sound.playSfx(g.sfx.menuBack);
				g.menuManager.back();
			}

			string result;
			if (MenuGenerator.RtUpdate(out result)) {

				if (result == "back") {
					g.backPressed = true;
				}
				// The keys are "world0" to "world6"; Substring(5) drops the five-letter prefix and
				// leaves the index.
				if (result.StartsWith("world")) {

					g.currentWorld = cpp.atoi(result.Substring(5));

					// Uses the same unlock rule as the lock icon: world n needs at least 8·n
					// beaten levels, so world 2 opens at 16. World 0 is never locked.
					if (g.currentWorld*8 > g.progress.beatenLevels) {
						Sound.playSfx(g.sfx.menuBack);
					}
					else {
						Sound.playSfx(g.sfx.menuSelect);
						g.menuManager.addMenu(new MenuSelectSublevel());
					}
				}
			}


			base.Update(gameTime);
		}


		/// <summary>
		/// Four columns 120 px apart, centred as one block; rows are 120 px apart from y 200.
		/// Option 5 gives column 1, row 1, so y is 320.
		/// </summary>
		private Point getOptionPosition(int nOption) {
			int spacing = 120;
			int gridWidth = 3 * spacing + g.ui.worldButton.Width;
			int xpos = (g.guiWidth - gridWidth) / 2 + (nOption % 4) * spacing + 32;
			int ypos = 200 + (nOption / 4) * 120;

			return new Point(xpos, ypos);
		}

		private void renderOptions(TordeNoTime gameTime) {

			bool locked;
			int currentOption;
			Texture2D levelsButton = g.ui.worldButton;
			Rectangle backRect;

			//our options
			MenuGenerator.RtDraw();
			// Seven worlds, so the second row holds only three buttons.
			for (currentOption = 0; currentOption < 7; currentOption++) {

				Point pt = getOptionPosition(currentOption);

				backRect = new Rectangle(pt.X, pt.Y, levelsButton.Width, levelsButton.Height);

				g.guiSpriteBatch.Draw(levelsButton, backRect, Color.White);

				string key = string.Format("world{0}", currentOption);
				string text = string.Format("{0}", currentOption + 1);

				locked = false;
				if (currentOption*8 > g.progress.beatenLevels) locked = true;

				InvisibleButton.place(key, g.guiSpriteBatch, backRect);
				g.adiFont.print(g.guiSpriteBatch, backRect.X+backRect.Width/2, backRect.Y+26, text, PrintFlags.Centered);

				if (locked) {
					g.guiSpriteBatch.Draw(g.ui.levelLock, new Rectangle(pt.X + 24, pt.Y + 8, g.ui.levelLock.Width, g.ui.levelLock.Height), Color.White);
				}
			}


			//let's add back
			levelsButton = g.ui.backButton;
			backRect = new Rectangle(g.guiWidth - levelsButton.Width - 4, 8, levelsButton.Width, levelsButton.Height);
			g.guiSpriteBatch.Draw(levelsButton, backRect, Color.White);

			InvisibleButton.place("back", g.guiSpriteBatch, backRect);
		}


		public override void Draw(TordeNoTime gt) {
			GTools.beginGuiSpriteBatch();

			Rectangle bgRect = new Rectangle(0, 0, g.guiWidth, g.guiHeight);
			g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, bgRect, Color.Gray);


			g.guiSpriteBatch.Draw(g.ui.header, new Rectangle(0, 104, g.guiWidth, g.ui.header.Height), Color.White);
			g.adiFont.setScale(.7f, .7f);
			g.adiFont.print(g.guiSpriteBatch, g.guiWidth / 2, 117, "SELECT LEVEL", PrintFlags.Centered | PrintFlags.LetterSpacing);

			renderOptions(g.tordeNoTime);

			g.guiSpriteBatch.End();
		}

	}


}
