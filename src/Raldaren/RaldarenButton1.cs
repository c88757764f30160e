using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TordeNo;
using TordeNo.Gui;

namespace Raldaren
{
	/// <summary>
	/// The in-game menus' button: its own dark box around a label in the raldaren font.
	/// </summary>
	class RaldarenButton1
	{
		public static void drawButton(string menuID, string text, SpriteBatch spr, int x, int y, Color? textColor = null, int forcedSize = 0, float scale = 1f)
		{
			SmallOptionsButton.drawTextButton(null, g.raldarenFont, scale, menuID, text, spr, x, y, textColor, forcedSize);
		}
	}
}
