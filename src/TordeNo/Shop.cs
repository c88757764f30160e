using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Snippets;
using TordeNo.Gui;

namespace TordeNo
{
	/// <summary>
	/// The shop a SHOP object opens while the game is frozen: it sells, for the coins picked up, a
	/// copy of each kind of placeable object the level holds, into the player's empty hands.
	/// </summary>
	static class Shop
	{
		/// <summary>
		/// Price in coins of a placeable object.
		/// </summary>
		static int getPrice(ObjectType type)
		{
			switch (type)
			{
				case ObjectType.PEDRA_AGAFABLE: return 1;
				case ObjectType.BOMB: return 3;
				case ObjectType.THROW_UP:
				case ObjectType.THROW_RIGHT:
				case ObjectType.THROW_DOWN:
				case ObjectType.THROW_LEFT: return 3;
				default: return 2;
			}
		}

		/// <summary>
		/// Called by the level load once the objects are in place.
		/// </summary>
		public static void fillShop()
		{
			g.shopObjectList.Clear();
			foreach (GameObject go in g.gameObjectList)
			{
				if (!go.canBeGrabbed || go.isGhost || g.shopObjectList.Exists(delegate(GameObject s) { return s.objType == go.objType; }))
					continue;
				g.shopObjectList.Add(copyOf(go));
			}
		}

		static GameObject copyOf(GameObject go)
		{
			GameObject copy = new GameObject();
			copy.setupGenericObject16x16(0, 0, go.staticSprite, go.objType);
			copy.setSeq(go.getSeq());
			return copy;
		}

		/// <summary>
		/// Keeps the money on show while the shop is open.
		/// </summary>
		public static void updateShop()
		{
			g.showMoneyTimeRemaining = 0;
		}

		static Rectangle itemPlace(int n)
		{
			return new Rectangle(g.guiWidth / 2 - g.shopObjectList.Count * 60 + n * 120 + 12, 170, 96, 120);
		}

		public static void renderShop()
		{
			RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(80, 100, g.guiWidth - 160, 300), new Color(0, 0, 0, 200));
			g.raldarenFont.setScale(.6f);
			g.raldarenFont.print(g.guiSpriteBatch, g.guiWidth / 2, 110, "SHOP", PrintFlags.Centered);
			for (int n = 0; n < g.shopObjectList.Count; n++)
			{
				Rectangle r = itemPlace(n);
				RectangleDrawer.draw(g.guiSpriteBatch, r, new Color(64, 64, 64, 255));
				int sprite = g.shopObjectList[n].getSprite(), x1, y1, x2, y2;
				gt.getSpriteMetrics(gt.getObjectsMSP(), sprite, out x1, out y1, out x2, out y2);
				g.mspMan.render(g.guiSpriteBatch, gt.getObjectsMSP(), sprite, r.X + 24 - x1 * 3, r.Y + 8 - y1 * 3, 0, false, 255, 3f);
				GameClass.renderMonedaAmbPreu(r.X + 30, r.Y + 100, getPrice(g.shopObjectList[n].objType));
				InvisibleButton.place("shop" + n, g.guiSpriteBatch, r);
			}
			SmallOptionsButton.drawButton("shopBack", "BACK", g.guiSpriteBatch, g.guiWidth / 2, 340);
		}

		/// <summary>
		/// A bought object goes to the player's hands and closes the shop; without enough coins
		/// nothing is bought.
		/// </summary>
		public static void updateShopMenu(string id)
		{
			if (id == "shopBack")
			{
				Sound.playSfx(g.sfx.menuBack, 1f);
				g.shopMode = false;
				return;
			}
			if (!id.StartsWith("shop"))
				return;
			GameObject item = g.shopObjectList[cpp.atoi(id.Substring(4))];
			int price = getPrice(item.objType);
			if (g.money < price)
			{
				Sound.playSfx(g.sfx.menuBack, 1f);
				return;
			}
			g.money -= price;
			g.krusty.maleta = copyOf(item);
			Sound.playSfx(g.sfx.coin, 1f);
			g.shopMode = false;
		}
	}
}
