/*
 * Shows the options screen and stores every change directly in g.cfg: music and effect volume,
 * control method, pad sensitivity and duck sound. Each tap advances one setting to its next value
 * in a fixed cycle. Draw shows the current value on the button, read straight from g.cfg. The
 * label rows and their buttons share one vertical layout through getOptionYPos. Back returns to
 * the previous menu, and a corner button opens the credits screen.
 */
namespace TordeNo.Menu {
    using System;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input.Touch;
    using TordeNo.Gui;
    using Snippets;

    class MenuOptions : GenericMenu {
        /// <summary>
        /// Labels are drawn in array order, so index n must line up with the button drawn at
        /// getOptionYPos(n) in renderOptions.
        /// </summary>
        private String[] optionList = {
            "MUSIC:",
            "SFX:",
            "CONTROL:",
            "PAD SENSITIVITY:",
            "DUCK SOUND:",
        };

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

                switch (result) {
                    case "music":
                        // Cycles OFF → 33% → 66% → 100% → OFF. The thresholds sit between the
                        // steps, so an odd stored value such as 0.5 also lands on the next step
                        // (1.0).
                        if (g.cfg.musicVolume < 0.1f) {
                            g.cfg.musicVolume = .33f;
                        }
                        else if (g.cfg.musicVolume < 0.35f) {
                            g.cfg.musicVolume = .66f;
                        }
                        else if (g.cfg.musicVolume < 0.69f) {
                            g.cfg.musicVolume = 1f;
                        }
                        else {
                            g.cfg.musicVolume = 0;
                        }
                        // Music volume is pushed to the playing song at once; effect volume only
                        // needs the confirmation sound played below.
                        Music.changeSongVolume();
                        break;
                    case "sfx":
                        if (g.cfg.sfxVolume < 0.1f) {
                            g.cfg.sfxVolume = .33f;
                        }
                        else if (g.cfg.sfxVolume < 0.35f) {
                            g.cfg.sfxVolume = .66f;
                        }
                        else if (g.cfg.sfxVolume < 0.69f) {
                            g.cfg.sfxVolume = 1f;
                        }
                        else {
                            g.cfg.sfxVolume = 0;
                        }
                        Sound.playSfx(g.sfx.menuSelect);
                        break;
                    case "control":
                        // Advances through the first three ControlMethod values by their integer
                        // codes, wrapping from 2 back to 0.
                        g.cfg.controlMethod = (ControlMethod)(((int)g.cfg.controlMethod + 1) % 3);
                        Sound.playSfx(g.sfx.menuSelect);
                        break;
                    case "sensitivity":
                        // Sensitivity cycles 0 → 1 → 2 → 0, shown as LOW, MID and HI.
                        g.cfg.sensitivity = (g.cfg.sensitivity + 1) % 3;
                        Sound.playSfx(g.sfx.menuSelect);
                        break;
                    case "linkMusica":
                        Sound.playSfx(g.sfx.menuSelect);
                        Tools.openBrowser("http://www.composer-site.example");
                        break;
                    case "flock":
                        Sound.playSfx(g.sfx.menuSelect);
                        g.cfg.duckSound = !g.cfg.duckSound;
                        break;
                    case "pin":
                        g.googleTracker.trackEvent("pin", "pinned_from_options");
                        Tools.pinToStart("Super Duck", "/Background.png");
                        break;
                    case "credits":
                        Sound.playSfx(g.sfx.menuSelect);
                        g.menuManager.addMenu(new MenuCredits());

                        break;
                    // Only sets the flag; the check at the top of the next Update plays the sound
                    // and pops the menu.
                    case "back":
                        g.backPressed = true;
                        break;
                    case "restoreInapps":
                        Sound.playSfx(g.sfx.menuSelect);
                        break;
                }



            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Anything below 0.01 reads OFF; otherwise the value is scaled and truncated, so 0.66
        /// shows as 66%.
        /// </summary>
        private string getPercentageString(float value) {
            if (value < 0.01f) {
                return "OFF";
            }
            else {
                return string.Format("{0}%", ((int)(value * 100)));
            }
        }

        /// <summary>
        /// Rows start at y 130 and are 66 px apart, so the fifth option (index 4) sits at y 394.
        /// </summary>
        private int getOptionYPos(int nOption) {

            return 130 + nOption * 66;
        }

        private void renderOptions(TordeNoTime gameTime) {
            MenuGenerator.RtDraw();

            // Left edge of the centred container; labels and separators are offset 32 px from it.
            int cx = (g.guiWidth / 2 - g.ui.optionsContainer.Width / 2);
            g.guiSpriteBatch.Draw(g.ui.optionsContainer, new Vector2(cx, 104), Color.White);

            //our options
            int currentOption;
            for (currentOption = 0; currentOption < optionList.Count(); currentOption++) {
                int yposition = getOptionYPos(currentOption);

                g.adiFont.setScale(.55f, .6f);
                g.adiFont.print(g.guiSpriteBatch, cx + 32, yposition, optionList[currentOption], PrintFlags.Scale);
                g.guiSpriteBatch.Draw(g.ui.optionsMenuSeparator, new Vector2(cx + 32, yposition + 36), Color.White);
            }

            // Buttons are placed 10 px above their label's baseline y so that they line up with
            // the text row.
            SmallOptionsButton.drawButton("music",
                getPercentageString(g.cfg.musicVolume), g.guiSpriteBatch, 430, getOptionYPos(0) - 10);
            SmallOptionsButton.drawButton("sfx", getPercentageString(g.cfg.sfxVolume), g.guiSpriteBatch,
               430, getOptionYPos(1) - 10);
            // Any control method other than the screen pad or keyboard falls back to this label.
            string controlName = "ACCELEROMETER";
            if (g.cfg.controlMethod == ControlMethod.InScreenControls) {
                controlName = "SCREEN PAD";
            }
            if (g.cfg.controlMethod == ControlMethod.Keyboard) {
                controlName = "KEYBOARD";
            }
            LongOptionsButton.drawButton("control", controlName, g.guiSpriteBatch, 460, getOptionYPos(2) - 10);
            string sensitivity = "LOW";
            if (g.cfg.sensitivity == 1) {
                sensitivity = "MID";
            }
            if (g.cfg.sensitivity == 2) {
                sensitivity = "HI";
            }
            SmallOptionsButton.drawButton("sensitivity", sensitivity, g.guiSpriteBatch, 510, getOptionYPos(3) - 10);

            SmallOptionsButton.drawButton("flock", g.cfg.duckSound ? "YES" : "NO", g.guiSpriteBatch, 480, getOptionYPos(4) - 10);

            //let's add back
            Texture2D backButton = g.ui.backButton;
            Rectangle backRect = new Rectangle(16, g.guiHeight - backButton.Height - 8, backButton.Width, backButton.Height);
            g.guiSpriteBatch.Draw(backButton, backRect, Color.White);
            InvisibleButton.place("back", g.guiSpriteBatch, backRect);

            // The CREDITS button sits in the top-right corner, 120 px in from the right edge.
            LongOptionsButton.drawButton("credits", "CREDITS", g.guiSpriteBatch, g.guiWidth - 120, 26);


        }

        public override void Draw(TordeNoTime gt) {
            GTools.beginGuiSpriteBatch();

            Rectangle bgRect = new Rectangle(0, 0, g.guiWidth, g.guiHeight);
            // The tint of 64 darkens the menu background behind the options panel.
            g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, bgRect, new Color(64, 64, 64));

            renderOptions(g.tordeNoTime);

            g.guiSpriteBatch.End();
        }

    }


}
