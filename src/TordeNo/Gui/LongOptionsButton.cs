/*
 * Draws a long menu button texture with its centered label in the shared font, and registers a
 * slightly larger hit rectangle for it under the menu ID.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo.Gui
{
	class LongOptionsButton
	{
		public static void drawButtonShape(string menuID, SpriteBatch spr, int x, int y, int width)
		{
			Texture2D tex = g.ui.optionsLongButton;
			var r = new Rectangle(x, y, tex.Width, tex.Height);
			r.Inflate(2,2);
			spr.Draw(tex,r,Color.White);
			// A second inflate makes the registered hit area 4 pixels wider than the texture on
			// each side.
			r.Inflate(2,2);
			MenuGenerator.addRectangle(r, menuID);
		}

		public static void drawButton(string menuID, string text, SpriteBatch spr, int x, int y, Color? textColor = null, int forcedSize = 0)
		{
			var fnt = g.adiFont;
			
			float txtScale = 0.33f;
			
			int w = g.ui.optionsLongButton.Width;
			if (forcedSize > 0)
				w = forcedSize;
			// The caller's x is the button's center; this converts it to the left edge.
			x -= w/2;
			drawButtonShape(menuID, spr,x,y, w);

			if (textColor != null)
				fnt.setDefaultColor(textColor.Value);

			// For a fontHeight of 30, the int cast truncates 19.1 to 19 before halving, giving 9,
			// then 15.
			int holderCenterVOffset = ((int)(29 - fnt.fontHeight * txtScale) / 2);
			holderCenterVOffset += 6;
			fnt.setScale(txtScale, 0.4f);

            var flags = Snippets.PrintFlags.Centered | Snippets.PrintFlags.Middle;
            if (textColor != null)
                flags = flags | Snippets.PrintFlags.Colorize;

			fnt.print(spr, x + w/2, y + holderCenterVOffset+1, text, flags);
			
		}

	}
}
