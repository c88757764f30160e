/*
 * Holds one tile bitmap, a table of 32-bit property words with one word per 8x8 tile read from a
 * separate file, and the named subtile regions inside the bitmap. loadTileProperties needs
 * originalWidth and originalHeight set first, because they size the table. getTileProperty then
 * extracts bit fields from that table.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	class TileBmpInfo
	{
		public int index;
		public string filename;
		public Texture2D tex;
		public int originalWidth;
		public int originalHeight;
		private uint[] tileProperties;
		public List<TileBmpSubtileInfo> subtileList = new List<TileBmpSubtileInfo>();
		public bool isLightmap;

		/// <summary>
		/// Returns the first subtile whose rectangle contains the pixel, with right and bottom
		/// edges excluded, or null if none does.
		/// </summary>
		public TileBmpSubtileInfo buscaBlocContinent(int x, int y)
		{
			for (int i = 0; i < subtileList.Count(); i++)
				if ((subtileList[i].x <= x) && (subtileList[i].y <= y) &&
				    (subtileList[i].x + subtileList[i].w > x) && (subtileList[i].y + subtileList[i].h > y))
					return subtileList[i];
			
			return null;
		}

		public void loadTileProperties(string filename)
		{
			int numberOfProperties;
			// One word per 8x8 tile: a 64x32 bitmap gives 8 * 4 = 32 words. If the file is
			// missing, the table stays all zero.
			numberOfProperties = originalWidth / 8 * (originalHeight / 8);
			tileProperties = new uint[numberOfProperties];
			System.IO.Stream tprFile = FileIO.readContentFile(filename);
			if (tprFile == null)
				return;
			byte[] buf = new byte[4];
			tprFile.Read(buf, 0, 4); //Capçalera
			tprFile.Read(buf, 0, 4); //Longitud en bytes
			for (int i = 0; i < numberOfProperties; i++)
			{
				// Four bytes are combined little-endian, so bytes 01 02 00 00 give 513.
				tprFile.Read(buf, 0, 4);
				tileProperties[i] = buf[0];
				tileProperties[i] += (buf[1] * 256u);
				tileProperties[i] += (buf[2] * 256u * 256u);
				tileProperties[i] += (buf[3] * 256u * 256u * 256u);
			}
		}

		public uint getTileProperty(int x, int y, int nbit)
		{
			return this.getTileProperty(x, y, nbit, 1);
		}

		//Use nBits to return a decimal instead of logic, values 1-n
		public uint getTileProperty(int x, int y, int nbit, int nBits)
		{
			if ((x < 0) || (x >= originalWidth >> 3))
				return 0;

			if ((y < 0) || (y >= originalHeight >> 3))
				return 0;

			//a16fb (tiles a 8x8 - amplada 2048 = 0x100) 
			int tilesPerRow;
			tilesPerRow = originalWidth >> 3;
			// Example: width 2048 gives 256 tiles per row, so tile (3,2) uses word 515. With nbit
			// 4 and nBits 2 the mask is 3, so bits 4 and 5 are returned.
			uint aux = tileProperties[x + y * tilesPerRow];
			uint mask;
			mask = (uint) ((1 << nBits) - 1);
			return (aux >> nbit) & mask;
		}
	}
}
