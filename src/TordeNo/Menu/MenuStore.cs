/*
 * Runs the store screen. Draw lists each product with a BUY button or an OWNED mark, and Update
 * turns button results into purchase requests. Update first handles a pending back press, then
 * reads the result of MenuGenerator.RtUpdate. The button IDs come from Draw: there, the "buy"
 * prefix is joined to a product ID, and Update strips it again.
 */
namespace TordeNo.Menu {
	using System.Collections.Generic;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using TordeNo.Gui;
	using Snippets;

	/// <summary>
	/// The in-app store: the products the billing service knows (ad removal and hint packs), each
	/// bought through g.inAppManager; what the service confirms is applied by GTools.checkPurchases.
	/// </summary>
	class MenuStore : GenericMenu {

		public override void Initialize() {
		}

		public override void Update(TordeNoTime gameTime) {

			if (g.backPressed) {
				g.backPressed = false;
				Sound.playSfx(g.sfx.menuBack);
				g.menuManager.back();
			}

			string result;
			// A "back" result only sets g.backPressed; the check at the top of the next Update
			// pops the menu.
			if (MenuGenerator.RtUpdate(out result)) {
				if (result == "back") {
					g.backPressed = true;
				}
				if (result.StartsWith("buy")) {
					Sound.playSfx(g.sfx.menuSelect);
					// Substring(3) drops the "buy" prefix that Draw added, so the ID "buyX"
					// requests product X.
					g.inAppManager.purchaseProduct(result.Substring(3));
				}
			}
			base.Update(gameTime);
		}

		public override void Draw(TordeNoTime gt) {
			GTools.beginGuiSpriteBatch();
			g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, new Rectangle(0, 0, g.guiWidth, g.guiHeight), Color.Gray);
			g.guiSpriteBatch.Draw(g.ui.header, new Rectangle(0, 104, g.guiWidth, g.ui.header.Height), Color.White);
			g.adiFont.setScale(.7f, .7f);
			g.adiFont.print(g.guiSpriteBatch, g.guiWidth / 2, 117, "STORE", PrintFlags.Centered | PrintFlags.LetterSpacing);

			MenuGenerator.RtDraw();
			List<InAppInfo> products = g.inAppManager.getInAppPurchaseList();
			// A null list is shown as an unavailable store, and no buy buttons are placed.
			if (products == null) {
				g.adiFont.setScale(.45f);
				g.adiFont.print(g.guiSpriteBatch, g.guiWidth / 2, 220, "THE STORE IS NOT AVAILABLE", PrintFlags.Centered);
			}
			else {
				for (int i = 0; i < products.Count; i++) {
					// Rows start at 180 and are 60 apart, so the third product sits at 300.
					int y = 180 + i * 60;
					g.adiFont.setScale(.45f);
					g.adiFont.print(g.guiSpriteBatch, 120, y, string.Format("{0} {1}", products[i].name, products[i].formattedPrice));
					// A product already bought gets no button, so it can't be requested again from
					// this screen.
					if (g.inAppManager.isPurchased(products[i].productID)) {
						g.adiFont.print(g.guiSpriteBatch, 560, y, "OWNED", PrintFlags.Centered);
					}
					else {
						LongOptionsButton.drawButton("buy" + products[i].productID, "BUY", g.guiSpriteBatch, 560, y);
					}
				}
			}

			Texture2D backButton = g.ui.backButton;
			Rectangle backRect = new Rectangle(g.guiWidth - backButton.Width - 4, 8, backButton.Width, backButton.Height);
			g.guiSpriteBatch.Draw(backButton, backRect, Color.White);
			// This invisible button carries the "back" ID that Update checks for.
			InvisibleButton.place("back", g.guiSpriteBatch, backRect);

			// Closes the GUI batch begun at the top of Draw, after every button has been placed.
			g.guiSpriteBatch.End();
		}
	}
}
