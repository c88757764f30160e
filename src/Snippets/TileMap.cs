/*
 * Loads a tile map and its bitmap metadata from tag files, builds padded textures for the bitmaps,
 * and answers collision and tile-range queries across layers. In loadMap, the "tsd" tag triggers
 * loadBmpIndexFile, which fills bmpList with filenames, and loadBmpSubtileFile, which attaches
 * named subtile rectangles to those bitmaps. loadTextures turns each 8x8 tile into a 10x10 cell
 * with a one-pixel border and loads each bitmap's property table. checkSpace and getTileList walk
 * layerList in the order that loadMap's sort leaves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TordeNo;

namespace Snippets
{
	class TileMap
	{
		
		private string bmpIndexFile;
		public string ingameObjectFile;
		public List<TileLayer> layerList = new List<TileLayer>();
		public List<TileBmpInfo> bmpList = new List<TileBmpInfo>();
		/// <summary>
		/// Map offsets 0 to 9 of a padded cell to source offsets -1 to 8. processTile rewrites the
		/// first and last entries for every tile.
		/// </summary>
		private int[] conversionTableX = new int[] { -1, 0, 1, 2, 3, 4, 5, 6, 7, 8 };
		private int[] conversionTableY = new int[] { -1, 0, 1, 2, 3, 4, 5, 6, 7, 8 };

		public TileMap()
		{
			
		}

		/// <summary>
		/// Reads "bmpID" and "name" tag pairs, adding each bitmap at its name with the latest
		/// baseDir prefixed. The ids must run 0, 1, 2 and so on, or an exception is thrown. Returns
		/// false at end of file and true when another non-Ok status stops the loop.
		/// </summary>
		public bool loadBmpIndexFile(string filename)
		{
			//Es pot cridar un parell de vegades -- Si ja es ha cridat, tornem
			string actualBmpIndexFileName;
			actualBmpIndexFileName = "Content/" + filename;

			KMLReader kMLReader = new KMLReader();
			string str = "";
			KMLReaderStatus kmlStatus;
			int i = 0;
			TileBmpInfo currentTbi = null;
			string baseDir = "";
			
			if (bmpList.Count() > 0) //Si ja s'ha carregat retornem
				return true;

			bmpList.Clear();
			
			MemoryStream ms = FileIO.readContentFile(actualBmpIndexFileName);
			
			if (ms == null)
				return false;
			
			kMLReader.setInputStream(ms);
			
			for (;;)
			{
				kmlStatus = kMLReader.readHeader(out str, out i);
				if (kmlStatus == KMLReaderStatus.Eof)
				{
					return false;
				}
				if (kmlStatus != KMLReaderStatus.Ok)
					break;

				if (str == "baseDir")
				{
					baseDir = kMLReader.readString();
				}
				if (str == "bmpID")
				{
					currentTbi = new TileBmpInfo();
					currentTbi.index = kMLReader.readInteger();
					if (currentTbi.index != bmpList.Count())
						throw new System.Exception("Error: bmp list not consecutive");
				}
				if (str == "name")
				{
					currentTbi.filename = baseDir + kMLReader.readString();
					bmpList.Add(currentTbi);
				}
			}
			return true;
		}

		/// <summary>
		/// Swaps the file name's extension for .sii and clears every bitmap's subtile list before
		/// reading. A subtile is attached only when its "flags" tag arrives, to the bitmap named by
		/// the latest "bmpID", so name, bmpID and metrics must come first. An id outside bmpList
		/// drops the subtile.
		/// </summary>
		public bool loadBmpSubtileFile(string filename)
		{
			//Aquesta funció parseja un fitxer .sii, que és similar a un .TSD (format per crear el bitmapindex)
			//Especial és que ara també conté informació dels flags i un nom per cada subtile, i ens deixem els pivots i references. D'aquesta manera podem saber exactament
			//Quin element busquem sense haver de carregar-nos el bitmap sencer.
			
			string subtiledatafile;
			
			KMLReader kMLReader = new KMLReader();
			string str = "";
			KMLReaderStatus kmlStatus;
			int i = 0;
			int bmpIdx;
			int id = 0;
			TileBmpSubtileInfo currentTbi = null;

			subtiledatafile = cpp.removeExtension("Content/" + filename);
			subtiledatafile += ".sii";
			for (bmpIdx = 0; bmpIdx < bmpList.Count(); bmpIdx++)
			{
				bmpList[bmpIdx].subtileList.Clear();
			}
			MemoryStream ms = FileIO.readContentFile(subtiledatafile);
			
			if (ms == null)
				return false;
			
			kMLReader.setInputStream(ms);
			
			for (;;)
			{
				kmlStatus = kMLReader.readHeader(out str, out i);
				if (kmlStatus == KMLReaderStatus.Eof)
				{
					return false;
				}
				if (kmlStatus != KMLReaderStatus.Ok)
					break;
				
				if (str == "subImageID")
				{
					currentTbi = new TileBmpSubtileInfo();
					kMLReader.readInteger();
				}
				else if (str == "name")
				{
					currentTbi.name = kMLReader.readString();
				}
				else if (str == "bmpID")
				{
					id = kMLReader.readInteger();
				}
				else if (str == "metrics")
				{
					string[] tokens = kMLReader.readString().Split();
					currentTbi.x = cpp.atoi(tokens[0]);
					currentTbi.y = cpp.atoi(tokens[1]);
					currentTbi.w = cpp.atoi(tokens[2]);
					currentTbi.h = cpp.atoi(tokens[3]);
				}
				else if (str == "flags")
				{
					kMLReader.readInteger();
					if ((id >= 0) && (id < bmpList.Count())) //And add it to the corresponding bitmap
					{
						bmpList[id].subtileList.Add(currentTbi);
					}
				}
			}
			return true;
		}

		
		/// <summary>
		/// Clears layerList, then reads until any non-Ok status. Layer tags apply to the latest
		/// "layer" tag, and "metrics" must precede "layerData" because create sizes the grid that
		/// the binary data fills.
		/// </summary>
		public bool loadMap(string filename)
		{
			KMLReader kMLReader = new KMLReader();
			string str = "";
			KMLReaderStatus kmlStatus;
			int i = 0;
			int layercounter;
			TileLayer currentLayer = null;
			
			layerList.Clear();
			MemoryStream ms = FileIO.readContentFile(filename);
			if (ms == null)
				return false;
			kMLReader.setInputStream(ms);
			for (;;)
			{
				kmlStatus = kMLReader.readHeader(out str, out i);
				if (kmlStatus != KMLReaderStatus.Ok)
					break;

				if (str == "tsd")
				{
					bmpIndexFile = kMLReader.readString();
					bmpIndexFile = bmpIndexFile.Replace('\\', '/');
					loadBmpIndexFile(bmpIndexFile);
					loadBmpSubtileFile(bmpIndexFile);
				}
				else if (str == "ios")
				{
					ingameObjectFile = kMLReader.readString();
				}
				else if (str == "layer")
				{
					layercounter = kMLReader.readInteger();
					currentLayer = new TileLayer();
					currentLayer.id = layercounter;
					layerList.Add(currentLayer);
				}
				else if (str == "name")
				{
					currentLayer.name = kMLReader.readString();
				}
				else if (str == "speed")
				{
					string[] tokens;
					tokens = kMLReader.readString().Split();
					currentLayer.speedX = cpp.atoi(tokens[0]);
					currentLayer.speedY = cpp.atoi(tokens[1]);
				}
				else if (str == "metrics")
				{
					string[] tokens;
					tokens = kMLReader.readString().Split();
					int[] vec = new int[4];
					int c;
					for (c = 0; c < 4; c++)
					{
						vec[c] = Int32.Parse(tokens[c]);
					}
					currentLayer.create(vec[0], vec[1], vec[2], vec[3]);
				}
				else if (str == "zValue")
				{
					currentLayer.zValue = kMLReader.readInteger();
				}
				else if (str == "layerData")
				{
					byte[] buff;
					// The extra integer from the header gives the byte count of the layer data.
					buff = new byte[i];
					kMLReader.readBinaryData(buff, i);
					currentLayer.loadFromBinary(buff);
				}
				else
				{
					kMLReader.skip();
				}
			}

			// Sorts by descending zValue, with ties broken by descending name. Layers with z 3 and
			// 1 come out 3 first, so index 0 has the highest z.
			layerList.Sort(delegate(TileLayer layer1, TileLayer layer2)
			               {
				if (layer2.zValue != layer1.zValue)
					return layer2.zValue.CompareTo(layer1.zValue);
				else
					return layer2.name.CompareTo(layer1.name);
			}
			               );
			return true;
		}
		
		/// <summary>
		/// Turns a lightmap pixel into an overlay colour. Magenta or fully transparent pixels
		/// become transparent, and red 128 becomes transparent black. Lower red values become black
		/// with alpha (128 - R) * 3 capped at 255: R 100 gives 84 and R 0 gives 255. Red above 128
		/// becomes opaque red.
		/// </summary>
		private Color getLightmappedColor(Color col)
		{
			if ((col.R == 0xff) && (col.G == 0) && (col.B == 0xff) || (col.A == 0))
			{
				col = new Color(0, 0, 0, 0);
			}
			else if (col.R == 128)
			{
				col.A = 0;
				col.R = 0;
				col.G = 0;
				col.B = 0;
			}
			else if (col.R < 128)
			{
				int alpha = ((128 - col.R) * 3);
				if (alpha < 0)
					alpha = 0;
				if (alpha > 0xff)
					alpha = 0xff;
				col.A = (byte) alpha;
				col.R = 0;
				col.G = 0;
				col.B = 0;
			}
			else
			{
				//Luz al reves
				col.A = 0xff;
				col.R = 0xff;
				col.G = 0;
				col.B = 0;
			}
			
			return col;
		}
		
		/// <summary>
		/// Copies one 8x8 source tile into a 10x10 cell at (tileX * 10, tileY * 10), so tile column
		/// 3 reads source x 23 to 32 into destination x 30 to 39. On an edge of the containing
		/// subtile, the border repeats the edge pixel instead of a neighbour's. Source pixels off
		/// the texture become magenta.
		/// </summary>
		private void processTile(Texture2D srcTex, Color[] texturaIn,
		                         Texture2D dstTex, Color[] texturaOut,
		                         int tileX, int tileY, bool isLightmap, int nBmp)
		{
			int dstX, srcY;
			int i, j;
			int srcX;
			Color c;
			
			TileBmpSubtileInfo tbsi = bmpList[nBmp].buscaBlocContinent(tileX * 8, tileY * 8);

			// Outside any subtile the border takes the neighbours.
			conversionTableX[0] = conversionTableY[0] = -1;
			conversionTableX[9] = conversionTableY[9] = 8;
			if (tbsi != null)
			{
				//Si estem en el borde del continent:
				if (tbsi.x == tileX * 8)
					conversionTableX[0] = 0;
				else
					conversionTableX[0] = -1;
				if (tbsi.x + tbsi.w - 8 == tileX * 8)
					conversionTableX[9] = 7;
				else
					conversionTableX[9] = 8;
				
				if (tbsi.y == tileY * 8)
					conversionTableY[0] = 0;
				else
					conversionTableY[0] = -1;
				if (tbsi.y + tbsi.h - 8 == tileY * 8)
					conversionTableY[9] = 7;
				else
					conversionTableY[9] = 8;
			}
			for (j = 0; j < 10; j++)
			{
				for (i = 0; i < 10; i++)
				{
					srcX = conversionTableX[i] + tileX * 8;
					srcY = conversionTableY[j] + tileY * 8;
					dstX = i + tileX * 10;
					int dstY = j + tileY * 10;
					
					if ((srcX < 0) || (srcY < 0) || (srcX >= srcTex.Width) || (srcY >= srcTex.Height))
					{
						c = Color.Magenta;
					}
					else
					{
						c = texturaIn[srcX + srcY * srcTex.Width];
					}
					if (isLightmap)
					{
						c = this.getLightmappedColor(c);
					}
					texturaOut[dstX + dstY * dstTex.Width] = c;
				}
			}
		}

		/// <summary>
		/// Loads each bitmap whose tex is still null, except indices 6, 7, 15, 16 and 17. Each is
		/// replaced by a texture twice as wide and high, which holds the 10/8 growth of the padded
		/// cells. A filename containing "ightma" marks the bitmap as a lightmap. A
		/// ContentLoadException is logged and leaves that bitmap without a texture.
		/// </summary>
		public void loadTextures(GraphicsDevice gd, List<TileBmpInfo> bmpList)
		{
			int i, j, k;
			Texture2D ta, tb;
			Color[] ca = null;
			Color[] cb = null;

			for (i = 0; i < bmpList.Count(); i++)
			{
				if (bmpList[i].filename.IndexOf("ightma") != -1)
					bmpList[i].isLightmap = true;
				
				if (bmpList[i].tex == null && i != 6 && i != 7 && i != 15 && i != 16 && i != 17)
				{
					try
					{
						bmpList[i].tex = null;
						ta = Tools.safeLoadTexture2D(cpp.removeExtension(bmpList[i].filename));
						ca = new Color[ta.Width * ta.Height];
						ta.GetData (ca);

						tb = new Texture2D(gd, ta.Width * 2, ta.Height * 2);
						cb = new Color[tb.Width * tb.Height];

						for (j = 0; j < ta.Height / 8; j++)
						{
							for (k = 0; k < ta.Width / 8; k++)
							{
								processTile(ta, ca, tb, cb, k, j, bmpList[i].isLightmap, i);
							}
						}
						tb.SetData(cb);
						
						
						bmpList[i].tex = tb;
						// These sizes must be set before loadTileProperties, which sizes its table
						// from them.
						bmpList[i].originalWidth = ta.Width;
						bmpList[i].originalHeight = ta.Height;
						
						bmpList[i].loadTileProperties(cpp.removeExtension(bmpList[i].filename) + ".tpr");
					}
					catch (Microsoft.Xna.Framework.Content.ContentLoadException ex)
					{
						g.log(ex.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Treats (x, y) as the bottom centre of a w by h box. For example, x 10000, y 5000, w 4096
		/// and h 2048 test x 7952 to 12048 and y 2952 to 5000. Only layers at normal speed are
		/// tested, and the first blocking layer returns false.
		/// </summary>
		public bool checkSpace(int x, int y, int w, int h, int oldX, int oldY)
		{
			int x1, x2, y1, y2;
			int i;
			
			x1 = x - (w >> 1);
			x2 = x + (w >> 1);
			y1 = y - h;
			y2 = y;
			
			for (i = 0; i < layerList.Count(); i++)
			{
				TileLayer tl;
				tl = this.layerList[i];
				
				//Only collide layers with normal speed
				if (tl.speedX != 0x10000)
					continue;
				if (tl.speedY != 0x10000)
					continue;
				
				if (tl.checkSpace(x1, y1, x2, y2, oldX, oldY) == false) //If there's a collision, return that
					return false;
			}
			return true;
		}

		/// <summary>
		/// Reused across calls like the per-layer list. Each item records its layer's index in the
		/// sorted layerList.
		/// </summary>
		List<TileListItem> gtl_workList = new List<TileListItem>();
		public List<TileListItem> getTileList(int x, int y, int w, int h, bool includeVoidTiles = false)
		{
			gtl_workList.Clear();
			for (int i = 0; i < layerList.Count(); i++)
			{
				foreach (TileListItem ti in this.layerList[i].getTileList(x, y, w, h, i, includeVoidTiles))
				{
					gtl_workList.Add(ti);
				}				
			}
			
			return gtl_workList;
		}

		/// <summary>
		/// Gives the same order as the sort in loadMap: descending zValue, then descending name.
		/// </summary>
		private static int compareLayers(TileLayer layer1, TileLayer layer2)
		{
			if (layer2.zValue != layer1.zValue)
				return layer2.zValue.CompareTo(layer1.zValue);
			else
				return layer2.name.CompareTo(layer1.name);
		}
	}
}
