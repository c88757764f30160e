using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo.Gui
{
	/// <summary>
	/// The main menu's button, labelled in the adi font at the given scale.
	/// </summary>
	class AdiButton1
	{
		public static void drawButton(string menuID, string text, SpriteBatch spr, int x, int y, Color? textColor = null, int forcedSize = 0, float scale = 1f)
		{
			SmallOptionsButton.drawTextButton(g.ui.mainMenuButton, g.adiFont, scale, menuID, text, spr, x, y, textColor, forcedSize);
		}
	}
}
