/*
 * Loads a two-part sprite description file into three lists: bitmaps, macro sprites built from
 * sub-rectangles, and frame sequences. loadSpriteData reads tags with KMLReader. Its first loop
 * collects textures and macro sprites until the "/macroSpriteList" tag. Its second loop then
 * collects sequences until the reader reports a status other than Ok.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Snippets
{
	class Animation2D
	{
		public List<MacroSprite> spriteList;
		public List<Sequence> seqList;
		/// <summary>
		/// Each bitmap is added with batchTexIndex set to -1.
		/// </summary>
		public List<Texture2DWithIndex> bmpList;

		public Animation2D()
		{
			spriteList = new List<MacroSprite>();
			bmpList = new List<Texture2DWithIndex>();
			seqList = new List<Sequence>();
		}

		/// <summary>
		/// Returns false when the file cannot be read or when either loop reaches end of file.
		/// Returns true only once the sequence section ends on a status other than Ok or Eof. A
		/// version tag other than 2 throws. Tags are case-sensitive: sprites take "Name", sequences
		/// take "name".
		/// </summary>
		public bool loadSpriteData(string filename)
		{
			KMLReader kmlr = new KMLReader();
			string tag = "";
			string str;
			int extraints = 0;
			Texture2DWithIndex t2d;
			KMLReaderStatus ks;
			MacroSprite currSprite = null;
			Sequence currSeq = null;
			MemoryStream ms = FileIO.readContentFile(filename);
			if (ms == null)
				return false;
			
			kmlr.setInputStream(ms);

			for (;;)
			{
				ks = kmlr.readHeader(out tag, out extraints);
				if (ks == KMLReaderStatus.Eof)
					return false;
				if (ks != KMLReaderStatus.Ok)
					return false;

				// Unreachable, since any non-OK status already returned above.
				if (ks == KMLReaderStatus.Error)
					return false;
				
				// Ends the sprite section, so parsing moves on to the sequence loop.
				if (tag == "/macroSpriteList")
					break;
				else if (tag == "version")
				{
					if (kmlr.readInteger() != 2)
						throw new Exception("La versio del fitxer .sas no es la 2. Convertir!");
				}
				else if (tag == "bitmap")
				{
					kmlr.readInteger();
				}
				else if (tag == "filename")
				{
					str = kmlr.readString();
					// A path that begins with one of two fixed absolute prefixes loses the prefix
					// and its extension, so the texture loads by a content-relative name. Other
					// paths pass on unchanged.
					if (str.StartsWith("O:/ppcfiles/krusty/"))
					{
						str = str.Substring(19);
						str = cpp.removeExtension(str);
					}
					if (str.StartsWith("T:/"))
					{
						str = str.Substring(3);
						str = cpp.removeExtension(str);
					}
					t2d.tex = Tools.safeLoadTexture2D(str);
					t2d.filename = str;
					t2d.batchTexIndex = -1;
					bmpList.Add(t2d);
				}
				else if (tag == "macroSprite")
				{
					kmlr.readInteger();
					currSprite = new MacroSprite();
				}
				else if (tag == "/macroSprite")
				{
					// A sprite is stored only at its closing tag, so its Name and subSprite tags
					// must come after "macroSprite" and before "/macroSprite".
					spriteList.Add(currSprite);
				}
				else if (tag == "Name")
				{
					currSprite.name = kmlr.readString();
				}
				else if (tag == "subSprite")
				{
					// The string is split on whitespace into eight integers in fixed order: x, y,
					// w, h, tx, ty, flipInfo, texIndex. Fewer tokens throw an index exception.
					string[] tokens = kmlr.readString().Split();
					SubSprite ss = new SubSprite();
					ss.x = cpp.atoi(tokens[0]);
					ss.y = cpp.atoi(tokens[1]);
					ss.w = cpp.atoi(tokens[2]);
					ss.h = cpp.atoi(tokens[3]);
					ss.tx = cpp.atoi(tokens[4]);
					ss.ty = cpp.atoi(tokens[5]);
					ss.flipInfo = cpp.atoi(tokens[6]);
					ss.texIndex = cpp.atoi(tokens[7]);
					currSprite.subspriteList.Add(ss);
				}
				else
				{
					kmlr.skip();
				}
			}
			for (;;)
			{
				ks = kmlr.readHeader(out tag, out extraints);
				if (ks == KMLReaderStatus.Eof)
					return false;
				if (ks == KMLReaderStatus.Error)
					break;
				if (ks != KMLReaderStatus.Ok)
					break;
				
				if (tag == "seq")
				{
					currSeq = new Sequence();
					kmlr.readInteger();
				}
				else if (tag == "/seq")
				{
					seqList.Add(currSeq);
				}
				else if (tag == "name")
				{
					currSeq.name = kmlr.readString();
				}
				else if (tag == "frame")
				{
					// Three integers in order: sprite number, time to the next frame, flags.
					string[] tokens = kmlr.readString().Split();
					FrameData f = new FrameData();
					f.nSprite = cpp.atoi(tokens[0]);
					f.timeToNext = cpp.atoi(tokens[1]);
					f.flags = cpp.atoi(tokens[2]);
					currSeq.frame.Add(f);
				}
				else
				{
					kmlr.skip();
				}
			}

			return true;
		}
		
	}
}
