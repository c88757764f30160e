/*
 * Shows the eight levels of the world in g.currentWorld as thumbnail buttons in a 4×2 grid.
 * Thumbnails are loaded once in Initialize. Each world-and-slot pair is mapped to a real level
 * number that names its image file. Locked levels are drawn dimmed with a lock icon. Tapping an
 * unlocked one stores g.currentSubLevel and starts the game through g.mainFSM.
 */
namespace TordeNo.Menu {
    using System;
    using TordeNo.Gui;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input.Touch;
    using Snippets;

    class MenuSelectSublevel : GenericMenu {

        /// <summary>
        /// One thumbnail per slot, indexed 0 to 7 like the buttons; renderOptions reads it without
        /// a null check.
        /// </summary>
        private Texture2D[] sublevelImages;

        /// <summary>
        /// Depends on g.currentWorld already holding the chosen world, because the thumbnails come
        /// from it.
        /// </summary>
        public override void Initialize() {

            sublevelImages = new Texture2D[8];

            for (int currentOption = 0; currentOption < 8; currentOption++) {

                // The slot index is not the level number; getRealLevel maps the world and slot to
                // the number used in the thumb file name.
                int realLevel = g.mainFSM.getRealLevel(g.currentWorld, currentOption);

                string fName = string.Format("Content/thumbs/thumb{0}.jpg", realLevel);

                sublevelImages[currentOption] = Tools.safeLoadRawTexture2D(fName);
            }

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
                if (result.StartsWith("world")) {

                    // Keys are "world0" to "world7" here too, even though they stand for levels
                    // inside the current world.
                    g.currentSubLevel = cpp.atoi(result.Substring(5));
                    // Rechecks the lock at tap time, so a locked level only plays the back sound
                    // and the game never starts.
                    if (GTools.isLevelLocked(g.currentWorld, g.currentSubLevel)) {
                        Sound.playSfx(g.sfx.menuBack);
                    }
                    else {
                        Sound.playSfx(g.sfx.menuSelect);

                        g.mainFSM.initGame();
                    }
                }
            }


            base.Update(gameTime);
        }

        /// <summary>
        /// Four columns 180 px apart and two rows 140 px apart from y 175, so slot 6 is column 2 on
        /// the second row at y 315.
        /// </summary>
        private Point getOptionPosition(int nOption) {
            int spacing = 180;
            int gridWidth = 3 * spacing + g.ui.levelButton.Width;
            int xpos = (g.guiWidth - gridWidth) / 2 + (nOption % 4) * spacing;
            int ypos = 175 + (nOption / 4) * 140;

            return new Point(xpos, ypos);
        }

        private void renderOptions(TordeNoTime gameTime) {

            Texture2D levelsButton = g.ui.levelButton;

            //our options
            MenuGenerator.RtDraw();
            for (int currentOption = 0; currentOption < 8; currentOption++) {

                Color colorMask = Color.White;
                bool locked = GTools.isLevelLocked(g.currentWorld, currentOption);
                if (locked) {
                    // A mid-grey mask halves the colour channels of the thumbnail and its frame
                    // for locked levels.
                    colorMask = new Color(128, 128, 128);
                }

                Point pt = getOptionPosition(currentOption);

                Rectangle backRect = new Rectangle(pt.X, pt.Y, levelsButton.Width, levelsButton.Height);
                g.guiSpriteBatch.Draw(levelsButton, backRect, Color.White);

                //let's put thumb pic
                Rectangle thumbCont = new Rectangle(pt.X + 22, pt.Y + 32, g.ui.thumbContainer.Width, g.ui.thumbContainer.Height);
                g.guiSpriteBatch.Draw(g.ui.thumbContainer, thumbCont, colorMask);

                // Inset 3 px on every side so the thumbnail sits inside the container's border;
                // hence the width and height shrink by 6.
                Rectangle thumbRect = new Rectangle(pt.X + 22 + 3, pt.Y + 32 + 3, g.ui.thumbContainer.Width - 6, g.ui.thumbContainer.Height - 6);
                g.guiSpriteBatch.Draw(sublevelImages[currentOption], thumbRect, colorMask);

                string key = string.Format("world{0}", currentOption);
                // The world and level are shown 1-based, so world 0, slot 0 reads "LEVEL 1-1".
                string text = string.Format("LEVEL {0}-{1}", g.currentWorld + 1, currentOption + 1);

                InvisibleButton.place(key, g.guiSpriteBatch, backRect);

                g.adiFont.setScale(.4f, .4f);
                g.adiFont.print(g.guiSpriteBatch, pt.X + levelsButton.Width / 2, pt.Y + 15, text, PrintFlags.Centered|PrintFlags.LetterSpacing);


                if (locked) {
                    g.guiSpriteBatch.Draw(g.ui.levelLock, new Rectangle(pt.X + 54, pt.Y + 32, g.ui.levelLock.Width, g.ui.levelLock.Height), Color.White);
                }

            }

            //let's add back
            levelsButton = g.ui.backButton;
            Rectangle back1Rect = new Rectangle(g.guiWidth - levelsButton.Width - 4, 8, levelsButton.Width, levelsButton.Height);
            g.guiSpriteBatch.Draw(levelsButton, back1Rect, Color.White);
            InvisibleButton.place("back", g.guiSpriteBatch, back1Rect);

        }

        public override void Draw(TordeNoTime gt) {
            GTools.beginGuiSpriteBatch();

            Rectangle bgRect = new Rectangle(0, 0, g.guiWidth, g.guiHeight);
            g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, bgRect, Color.Gray);

            g.guiSpriteBatch.Draw(g.ui.header, new Rectangle(0, 104, g.guiWidth, g.ui.header.Height), Color.White);
            g.adiFont.setScale(.7f, .7f);
            g.adiFont.print(g.guiSpriteBatch, g.guiWidth / 2, 117, string.Format("LEVEL {0}", g.currentWorld + 1), PrintFlags.Centered | PrintFlags.LetterSpacing);

            renderOptions(g.tordeNoTime);

            g.guiSpriteBatch.End();
        }
    }


}
