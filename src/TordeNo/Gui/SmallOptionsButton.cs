using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo.Gui
{
	/// <summary>
	/// The short options button: x is the centre and y the top, like LongOptionsButton.
	/// </summary>
	class SmallOptionsButton
	{
		public static void drawButton(string menuID, string text, SpriteBatch spr, int x, int y, Color? textColor = null, int forcedSize = 0)
		{
			drawTextButton(g.ui.optionsButton, g.adiFont, 0.33f, menuID, text, spr, x, y, textColor, forcedSize);
		}

		/// <summary>
		/// Draws a button (a texture, or a dark box sized to the text when tex is null), registers
		/// it with MenuGenerator and centres the label on it.
		/// </summary>
		internal static void drawTextButton(Texture2D tex, KFont2 fnt, float textScale, string menuID, string text, SpriteBatch spr,
			int x, int y, Color? textColor, int forcedSize)
		{
			fnt.setScale(textScale);
			int w = tex != null ? tex.Width : fnt.getTextWidth(text, PrintFlags.None) + fnt.fontHeight;
			int h = tex != null ? tex.Height : (int)(fnt.fontHeight * textScale * 1.6f);
			if (forcedSize > 0)
				w = forcedSize;
			Rectangle r = new Rectangle(x - w / 2, y, w, h);
			if (tex != null)
				spr.Draw(tex, r, Color.White);
			else
				RectangleDrawer.draw(spr, r, new Color(0, 0, 0, 192));
			MenuGenerator.addRectangle(r, menuID);

			PrintFlags flags = PrintFlags.Centered | PrintFlags.Middle;
			if (textColor != null)
			{
				fnt.setDefaultColor(textColor.Value);
				flags |= PrintFlags.Colorize;
			}
			fnt.print(spr, x, y + h / 2, text, flags);
		}
	}
}
