using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo.Gui
{
	/// <summary>
	/// A tappable area over something already drawn; it draws nothing itself.
	/// </summary>
	class InvisibleButton
	{
		public static void place(string menuID, SpriteBatch spr, Rectangle rect)
		{
			MenuGenerator.addRectangle(rect, menuID);
		}

		public static void place(string menuID, SpriteBatch spr, int x, int y, int w, int h)
		{
			place(menuID, spr, new Rectangle(x, y, w, h));
		}
	}
}
