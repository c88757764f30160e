/*
 * Shows the credits screen: a header, four credit rows and a back button, all drawn in one GUI
 * sprite batch. Draw registers tap areas by key through InvisibleButton.place, and Update reacts
 * to the key MenuGenerator.RtUpdate reports. Back is handled through the shared g.backPressed
 * flag, so the hardware back key and the on-screen back button end in the same place. Tapping a
 * hidden area above the rows ten times replaces the credits with a log and user-ID readout.
 */
namespace TordeNo.Menu {
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input.Touch;
    using TordeNo.Gui;
    using Snippets;
    using System.Linq;

    class MenuCredits : GenericMenu {
        /// <summary>
        /// Counts taps on the hidden "debug" area; once it reaches 10, renderOptions shows the log
        /// view instead of the credit rows, and it never goes back down while this menu instance
        /// lives.
        /// </summary>
        private int debugCount;

        public override void Initialize() {
        }

        public override void Update(TordeNoTime gameTime) {

            // Checked before the tap results, so a "back" tap only sets the flag, and the menu is
            // left on the next Update.
            if (g.backPressed) {
                g.backPressed = false;
                Sound.playSfx(g.sfx.menuBack);
                g.menuManager.back();
            }

            string result;
            if (MenuGenerator.RtUpdate(out result)) {
                switch (result) {
                    case "back":
                        g.backPressed = true;
                        break;
                    case "music":
                        Tools.openBrowser("http://www.composer-site.example");
                        break;
                    case "debug":
                        debugCount++;
                        Sound.playSfx(g.sfx.soundQuack);
                        break;
                }

            }


            base.Update(gameTime);
        }

        /// <summary>
        /// Draws one credit row; index 0 sits at y 180 and each later row is 70 px lower (index 3
        /// at y 390), centred horizontally with the container texture's own size.
        /// </summary>
        private void outputOption(string key, string text, int index) {
            int w = g.ui.creditsContainer.Width;
            int h = g.ui.creditsContainer.Height;
            int liney = 180 + index * 70;
            Rectangle rect = new Rectangle(g.guiWidth / 2 - w / 2, liney, w, h);
            g.guiSpriteBatch.Draw(g.ui.creditsContainer, rect, Color.White);

            // Grows the tap area by 2 px on each side, so the hit box is 4 px wider and taller
            // than the drawn container.
            rect.Inflate(2, 2);
            InvisibleButton.place(key, g.guiSpriteBatch, rect);

            g.adiFont.setScale(.55f);
            g.adiFont.print(g.guiSpriteBatch, g.guiWidth / 2, liney + 18, text, PrintFlags.Centered | PrintFlags.LetterSpacing);


        }

        /// <summary>
        /// Must be called between the sprite batch Begin in Draw and its End, because every element
        /// here is drawn into g.guiSpriteBatch.
        /// </summary>
        private void renderOptions(TordeNoTime gameTime) {
            MenuGenerator.RtDraw();

            //our options
            if (this.debugCount < 10) {
                // Only the "music" key has a case in Update; the other rows are registered with an
                // empty key.
                outputOption("music", "Music: Velvet Harbor Collective", 0);
                outputOption("", "Background art: Brenno Valt", 1);
                outputOption("", "Character sprite art: Tomas Reyd", 2);
                outputOption("", "UI: Lira Okonda", 3);
            }
            else {
                g.defaultFont.setScale(1f);
                // Log lines are stacked 19 px apart starting at y 160.
                for (int i = 0; i < g.logText.Count(); i++) {
                    g.defaultFont.print(g.spriteBatch, 40, 160 + i * 19, g.logText[i]);
                }
                g.defaultFont.print(g.spriteBatch, 0, 84, string.Format("ID: {0} (online {1})", g.anonymousUserId, g.cfg.onlineID));
            }

            //let's add back
            Texture2D backButton = g.ui.backButton;
            Rectangle backRect = new Rectangle(g.guiWidth - backButton.Width - 4, 8, backButton.Width, backButton.Height);
            g.guiSpriteBatch.Draw(backButton, backRect, Color.White);
            InvisibleButton.place("back", g.guiSpriteBatch, backRect);

            // Hidden tap area over the header region that feeds debugCount; nothing is drawn for
            // it.
            InvisibleButton.place("debug", g.guiSpriteBatch, new Rectangle(260, 100, 200, 60));

        }

        public override void Draw(TordeNoTime gt) {
            GTools.beginGuiSpriteBatch();

            Rectangle bgRect = new Rectangle(0, 0, g.guiWidth, g.guiHeight);
            // The grey tint of 64 darkens the shared menu background so the text stands out.
            g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, bgRect, new Color(64, 64, 64));

            g.guiSpriteBatch.Draw(g.ui.header, new Rectangle(0, 104, g.guiWidth, g.ui.header.Height), Color.White);
            g.adiFont.setScale(.7f, .7f);
            g.adiFont.print(g.guiSpriteBatch, g.guiWidth / 2, 117, "CREDITS", PrintFlags.Centered | PrintFlags.LetterSpacing);

            renderOptions(g.tordeNoTime);

            g.guiSpriteBatch.End();
        }

    }


}
