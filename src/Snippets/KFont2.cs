/*
 * Draws strings with a bitmap font whose glyph table holds, for each character from space (code
 * 32) upward, a source rectangle in one texture plus left and right kerning offsets. Loading
 * fetches the texture through the ContentManager, then fills the table from a companion
 * "Content/<resource>.txt" description or, when that file is absent, by scanning the texture for
 * columns that differ from its top-left pixel. print maps each character to its table entry and
 * draws it at a running horizontal offset, using the scale, default colour and alpha set earlier
 * through the setters. getTextWidth uses the same character mapping, so centring, right alignment
 * and line splitting follow the drawn layout. Until a load succeeds, printing and measuring return
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	public class KFont2
	{
		public Texture2D fontTex;
		public int interletterSpace;

		public int spaceWidth = 8;
		public int fontHeight = 8;
		/// <summary>
		/// Subtracted from the y of every print; it is fixed at construction.
		/// </summary>
		int yCut;
		public int fixedFontSize = 12;

		/// <summary>
		/// Entry i describes character (char)(i + 32); null until a load call fills it.
		/// </summary>
		CharacterInfo[] charList;

		Color defaultColor;

		Color actualPrintColor;

		/// <summary>
		/// Kept within 0..1 by setAlpha and applied only when print gets PrintFlags.Alpha.
		/// </summary>
		float alphaValue;

		public KFont2(int _yCut)
		{
			this.yCut = _yCut;
		}

		public void setDefaultColor(Color col)
		{
			this.defaultColor = col;
		}

		/// <summary>
		/// Out-of-range values are clamped rather than rejected, e.g. 1.4 becomes 1 and -0.2
		/// becomes 0; print later turns the value into a byte by multiplying by 255.
		/// </summary>
		public void setAlpha(float _alphaValue)
		{
			this.alphaValue = _alphaValue;
			if (this.alphaValue < 0)
			{
				this.alphaValue = 0;
			}
			if (this.alphaValue > 1)
			{
				this.alphaValue = 1;
			}
		}

		/// <summary>
		/// The character is mapped to a table index by subtracting 32, e.g. 'A' (65) gives 33;
		/// calls made before a load, or for characters below space, are silently ignored.
		/// </summary>
		public void setCharacterDelta(char ch, int left, int right)
		{
			int index = ch;
			index -= 32;
			if (this.charList == null)
			{
				return;	
			}
			if (index < 0 || index >= this.charList.Count())
			{
				return;
			}
			this.charList[index].leftDelta = left;
			this.charList[index].rightDelta = right;
		}

		/// <summary>
		/// Scans the texture in horizontal bands of bitmapRowHeight pixels (-1 means one band as
		/// tall as the texture). A column counts as inked when any pixel of the band differs from
		/// the background and, unless minAlpha is -1, its top byte exceeds minAlpha. Each run of
		/// inked columns becomes one glyph, and glyphs are stored in scan order, band by band, so
		/// the texture must lay characters out in code order starting at space.
		/// </summary>
		void extractCharacterInformation(int bitmapRowHeight, int minAlpha)
		{
			List<CharacterInfo> theList = new List<CharacterInfo>();
			uint[] fontColors = new uint[this.fontTex.Width * this.fontTex.Height];
			this.fontTex.GetData<uint>(fontColors);
			if (bitmapRowHeight == -1)
			{
				bitmapRowHeight = this.fontTex.Height;
			}
			// The texture's top-left pixel is taken as the background for every band.
			var searchingColor = fontColors[0];
			EstatCerca state;

			// Integer division drops any partial band at the bottom, e.g. a 50-pixel texture with
			// 20-pixel bands scans two bands.
			for (int row = 0; row < fontTex.Height / bitmapRowHeight; row++)
			{
				// A band starts as if a run were open at column 0, so its first blank column
				// closes a run from 0; the check below keeps such a run only in the first band.
				state = EstatCerca.EsperantFinal;
				var startRow = row * bitmapRowHeight;
				int beginX = 0;
				for (int x = 1; x < fontTex.Width; x++)
				{
					bool isColor = false;
					for (int y = startRow; y < startRow + bitmapRowHeight; y++)
					{
						var pixel = fontColors[x + y * fontTex.Width];
						if (pixel != searchingColor)
						{
							if ((minAlpha == -1) || (((pixel >> 24) & 0xFF) > minAlpha))
							{
								isColor = true;
								break;
							}
						}
					}
					if (state == EstatCerca.BuscantInici)
					{
						if (isColor == true)
						{
							state = EstatCerca.EsperantFinal;
							beginX = x;
						}
					}
					else//EsperantFinal
					{
						if (isColor == false)
						{
							bool exclude = false;
							if ((row > 0) && (beginX == 0))
							{
								exclude = true;
							}
							if (!exclude)
							{
								var newChar = new CharacterInfo();
								// Width is the run length, e.g. inked columns 10..15 closed by a
								// blank at 16 give width 6; height is two pixels less than the
								// band.
								newChar.rect = new Rectangle(beginX, startRow, x - beginX, bitmapRowHeight - 2);
								newChar.leftDelta = 0;
								newChar.rightDelta = 0;
								theList.Add(newChar);
							}
							state = EstatCerca.BuscantInici;
						}
					}
				}
			}
			this.charList = theList.ToArray();
		}

		void extractCharacterInformationFromFile(System.IO.MemoryStream ms)
		{
			var theList = new List<CharacterInfo>();
			// The table is emptied first, so a missing or unparsable description leaves an empty
			// table rather than a null or earlier one.
			this.charList = theList.ToArray();
			var kml = KMLTree.createKMLTree(ms);
			if (kml == null)
			{
				return;
			}
			var charListTree = kml.getSubtree("charList");
			if (charListTree == null)
			{
				return;
			}
			var finalList = charListTree.findAll("char");
			foreach (var elem in finalList)
			{
				var chdt = new CharacterInfo();
				chdt.leftDelta = elem.getInt("ld", 0);
				chdt.rightDelta = elem.getInt("rd", 0);
				// A rect is given as "x,y,width,height"; a char element without one gets an empty
				// rectangle.
				var r = elem.getString("rect", "0,0,0,0");

				var rectParts = r.Split(new char[]{ ',' });
				chdt.rect = new Rectangle();
				chdt.rect.X = cpp.atoi(rectParts[0]);
				chdt.rect.Y = cpp.atoi(rectParts[1]);
				chdt.rect.Width = cpp.atoi(rectParts[2]);
				chdt.rect.Height = cpp.atoi(rectParts[3]);
				theList.Add(chdt);
			}
			this.charList = theList.ToArray();
		}

		/// <summary>
		/// Returns false only when the texture cannot be loaded; once it loads the result is true
		/// even if the glyph table ends up empty. fontHeight changes only after the texture has
		/// loaded.
		/// </summary>
		public bool loadDorrarenFont(ContentManager content, string resourceName, int bitmapRowHeight, int _fontHeight, int minAlpha = -1)
		{
			try
			{
				fontTex = content.Load<Texture2D>(resourceName);
				if (fontTex == null)
				{
					return false;
				}			
			}
			catch
			{
				return false;
			}
			this.fontHeight = _fontHeight;

			var fontCaractersFileName = "Content/" + resourceName + ".txt";
			var ms = FileIO.readContentFile(fontCaractersFileName);
			if (ms == null)
			{
				this.extractCharacterInformation(bitmapRowHeight, minAlpha);
			}
			else
			{
				extractCharacterInformationFromFile(ms);
			}
			return true;
		}
		#region scale

		/// <summary>
		/// One scale is shared by every later print and by getTextWidth(text, flags).
		/// </summary>
		Vector2 scale = new Vector2(1, 1);

		public void setScale(float scaleX, float scaleY)
		{
			scale.X = scaleX;
			scale.Y = scaleY;
		}

		public void setScale(Vector2 vect)
		{
			scale = vect;
		}

		public void setScale(float _scale)
		{
			scale.X = scale.Y = _scale;
		}

		#endregion scale

		#region changeColor

		/// <summary>
		/// Any character that is not a hex digit counts as 0, e.g. 'B' gives 11 and 'g' gives 0.
		/// </summary>
		int hexToInt(char ch)
		{
			if (ch >= 0x30 && ch <= 0x39)
			{
				return ch - 0x30;
			}
			if (ch >= 'a' && ch <= 'f')
			{
				return ch - 'a' + 10;
			}
			if (ch >= 'A' && ch <= 'F')
			{
				return ch - 'A' + 10;
			}
			return 0;
		}

		/// <summary>
		/// index points at the marker before the code; a 'c' must be followed by eight hex digits
		/// in RRGGBBAA order, e.g. "~cff000080~" yields red with alpha 128.
		/// </summary>
		void parseControlCode(string str, int index)
		{
			index++;
			if (str[index] == 'c')
			{
				var red = hexToInt(str[index + 1]) * 0x10 + hexToInt(str[index + 2]);
				var green = hexToInt(str[index + 3]) * 0x10 + hexToInt(str[index + 4]);
				var blue = hexToInt(str[index + 5]) * 0x10 + hexToInt(str[index + 6]);
				var alpha = hexToInt(str[index + 7]) * 0x10 + hexToInt(str[index + 8]);

				this.actualPrintColor = new Color(red, green, blue, alpha);
			}
		}

		#endregion changeColor

		#region printing

		public int print(SpriteBatch batch, int x, int y, string text)
		{
			return print(batch, x, y, text, PrintFlags.None);
		}

		/// <summary>
		/// Returns the horizontal advance after the last character, truncated to int, in screen
		/// pixels.
		/// </summary>
		public int print(SpriteBatch batch, int x, int y, string text, PrintFlags printFlags)
		{
			Rectangle destRc = new Rectangle();
			if (text == null)
			{
				return 0;
			}

			if (charList == null)
			{
				return 0;
			}

			// The scale set last applies to every print.
			Vector2 locScale = this.scale;

			y -= this.yCut;
			if ((printFlags & PrintFlags.Middle) != 0)
			{
				// Middle lifts the text by half the scaled font height, e.g. fontHeight 8 at scale
				// 2 moves it up 8 pixels.
				y -= (int)(this.fontHeight * locScale.Y) / 2;
			}


			if ((printFlags & PrintFlags.Centered) != 0)
			{
				// Centered takes precedence over RightAlign; the width already includes the
				// current scale.
				x -= getTextWidth(text, printFlags) / 2;
			}
			else 
			{
				if ((printFlags & PrintFlags.RightAlign) != 0)
				{
					x -= getTextWidth(text, printFlags);
				}
			}

			// The colour is rebuilt on each call: white, or defaultColor with Colorize, then its
			// alpha replaced when Alpha is set, e.g. alpha 0.5 gives A = 127.
			this.actualPrintColor = Color.White;
			if ((printFlags & PrintFlags.Colorize) != 0)
			{
				this.actualPrintColor = this.defaultColor;
			}
			if ((printFlags & PrintFlags.Alpha) != 0)
			{
				this.actualPrintColor.A = (byte)(this.alphaValue * 255);
			}

			float offset = 0;
			for (int i = 0; i < text.Length; i++)
			{

				char letter = text[i];
				if (letter == '\r')
					continue;

				// Characters outside the table are drawn as '?', so the table must reach '?' (code
				// 63).
				if (letter < 0x20 || letter >= charList.Length + 32)
				{
					letter = '?';
				}

				if (letter == ' ')
				{
					offset += this.spaceWidth * locScale.X;
					continue;
				}

				var index = letter - 32;
				if (index >= this.charList.Count())
				{
					offset += this.interletterSpace * locScale.X;
					continue;
				}
				var ch = charList[index];

				// Kerning offsets are unscaled: leftDelta pulls this glyph left before drawing,
				// and rightDelta pulls the next one left after advancing.
				offset -= ch.leftDelta;

				destRc.X = (int)(x + offset);
				destRc.Y = y;
				destRc.Width = (int)(ch.rect.Width * locScale.X);
				destRc.Height = (int)(ch.rect.Height * locScale.Y);

				if ((printFlags & PrintFlags.FixedFont) != 0)
				{
					// FixedFont centres the glyph in a cell of fixedFontSize, e.g. cell 12, width
					// 6, interletterSpace 2 at scale 1 shifts it right by (12 - 8) / 2 = 2.
					destRc.X += (int)(this.fixedFontSize * locScale.X - (ch.rect.Width + this.interletterSpace) * locScale.X) / 2;
				}
				batch.Draw(this.fontTex, destRc, ch.rect, this.actualPrintColor);

				if ((printFlags & PrintFlags.FixedFont) != 0)
				{
					offset += this.fixedFontSize * locScale.X;
				}
				else
				{
					// Proportional advance, e.g. width 6, interletterSpace 2 and LetterSpacing
					// with fontHeight 20 give 6 + 2 + 2 = 10, times scale.X.
					offset += (ch.rect.Width + this.interletterSpace + letterSpacing(printFlags)) * locScale.X;
				}
				offset -= ch.rightDelta;
			}

			return (int)offset;
		}

		#endregion printing

		#region widthMstuff

		public int getTextWidth(string text, PrintFlags flags)
		{
			// Scale is always added, so this overload measures in screen pixels at the current
			// scale.
			return getTextWidth(text, flags | PrintFlags.Scale, this.scale);
		}

		/// <summary>
		/// LetterSpacing widens the gap between letters by a tenth of the font height.
		/// </summary>
		int letterSpacing(PrintFlags flags)
		{
			return (flags & PrintFlags.LetterSpacing) != 0 ? this.fontHeight / 10 : 0;
		}

		/// <summary>
		/// Sums unscaled advances, with spaceWidth for spaces, then removes the gap after the last
		/// letter; kerning offsets are not counted. For example, widths 5 and 6 with
		/// interletterSpace 1 give (5+1)+(6+1)-1 = 12, multiplied by scale.X only when Scale is
		/// set.
		/// </summary>
		public int getTextWidth(string text, PrintFlags flags, Vector2 scale)
		{
			if (text == null)
			{
				return 0;
			}

			if (charList == null)
			{
				return 0;
			}

			int i;
			int widthSum = 0;
			for (i = 0; i < text.Length; i++)
			{
				char letter = text[i];
				// As in print: carriage returns take no room, and other characters it cannot
				// draw are measured as the '?' it draws.
				if (letter == '\r')
					continue;
				if (letter < 0x20 || letter >= charList.Count() + 32)
					letter = '?';
				if (letter == ' ')
				{
					widthSum += this.spaceWidth;
					continue;
				}
				var index = letter - 32;
				if (index >= this.charList.Count())
				{
					widthSum += fixedFontSize;
					continue;
				}


				var ch = charList[index];
				if ((flags & PrintFlags.FixedFont) != 0)
				{
					widthSum += this.fixedFontSize;
				}
				else
				{
					widthSum += ch.rect.Width + this.interletterSpace + letterSpacing(flags);
				}
			}
			widthSum -= this.interletterSpace + letterSpacing(flags);

			if ((flags & PrintFlags.Scale) != 0)
			{
				return (int)(widthSum * scale.X);
			}
			return widthSum;
		}

		/// <summary>
		/// Drops words from the end at the last space until the rest fits. When a single word is
		/// still too wide, its full length is returned, so an overlong word gets a line of its own.
		/// </summary>
		int getFittingIndex(string text, int width, Vector2 textScale)
		{
			while (true)
			{
				if (getTextWidth(text, PrintFlags.Scale, textScale) <= width)
				{
					return text.Length;
				}

				var spaceIndex = text.LastIndexOf(' ');
				if (spaceIndex == -1)
				{
					return text.Length;
				}
				text = text.Substring(0, spaceIndex);
			}
		}

		/// <summary>
		/// Each line is the longest word-prefix that fits, and the one space after it is skipped,
		/// e.g. "aa bb cc" where only "aa bb" fits gives "aa bb" and "cc"; an empty text gives an
		/// empty array.
		/// </summary>
		public string[] splitText(string text, int width, Vector2 textScale)
		{
			var strList = new List<string>();

			while (true)
			{
				var idx = this.getFittingIndex(text, width, textScale);
				if (idx == 0)
				{
					break;
				}
				strList.Add(text.Substring(0, idx));
				if (idx == text.Length)
				{
					break;
				}
				text = text.Substring(idx + 1);
			}

		
			return strList.ToArray();
		}
		#endregion widthMstuff

		#region convenienceMethods
		/// <summary>
		/// Writes R, G, B, A in that order, the order in which parseControlCode reads them back.
		/// </summary>
		public static string changeColor(Color col)
		{
			// Each component becomes two lowercase hex digits between '~' markers.
			return String.Format("~c{0:x2}{1:x2}{2:x2}{3:x2}~",
				col.R, col.G, col.B, col.A);
		}

		public static string underline(bool activate)
		{
			if (activate)
			{
				return "~u~";
			}
			return "~!u~";
		}
		#endregion convenienceMethods




		/// <summary>
		/// True only when every character falls in the table's range of 32 to 32 + length - 1; null
		/// text or an unloaded table gives false, and an empty string gives true.
		/// </summary>
		public bool allCharactersPrintable(string str)
		{
			if (str == null || charList == null)
			{
				return false;
			}
			for (var i = 0; i < str.Length; i++)
			{
				var ch = str[i];
				if (ch < ' ')
				{
					return false;
				}
				if (ch >= 32 + this.charList.Count())
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// index is a table index (character code minus 32), not a character.
		/// </summary>
		public CharacterInfo getCharacterInfo(int index)
		{
			return this.charList[index];
		}

		public void setCharacterInfo(int index, CharacterInfo inf)
		{
			this.charList[index] = inf;
		}

		#region inerclass

		enum EstatCerca {
			EsperantFinal = 1,
			BuscantInici = 0
		}
		#endregion
	}
}
