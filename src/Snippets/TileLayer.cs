/*
 * Stores one map layer as a grid of TileData, each naming a tile bitmap (255 means void) and a
 * tile position inside it. World positions become grid cells by subtracting posX/posY and shifting
 * right by 11, so each cell spans 2048 world units. create must run before loadFromBinary or
 * setTile, because it allocates data and sets the grid size. Collision checks and tile listing
 * read bit properties from bitmaps found through g.map.bmpList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using TordeNo;

namespace Snippets
{
	[DebuggerDisplay("id:{id} name:{name} ZVal:{zValue}")]
	class TileLayer
	{
		public int id;
		public string name;
		public int posX;
		public int posY;
		public int sizeX;
		public int sizeY;
		public int speedX;
		public int speedY;
		public int zValue;
		private int color;
		/// <summary>
		/// Row-major: cell (x, y) sits at index x + y * sizeX.
		/// </summary>
		public TileData[] data;

		public TileLayer()
		{
		}

		/// <summary>
		/// The data array is shared with the copy, not duplicated, so setTile on either layer
		/// changes both.
		/// </summary>
		public TileLayer clone()
		{
			TileLayer newTileLayer = new TileLayer();
			newTileLayer.id = id;
			newTileLayer.name = name;
			newTileLayer.posX = posX;
			newTileLayer.posY = posY;
			newTileLayer.sizeX = sizeX;
			newTileLayer.sizeY = sizeY;
			newTileLayer.speedX = speedX;
			newTileLayer.speedY = speedY;
			newTileLayer.zValue = zValue;
			newTileLayer.color = color;
			newTileLayer.data = data;
			return newTileLayer;
		}

		public bool create(int x, int y, int sx, int sy)
		{
			posX = x;
			posY = y;
			sizeX = sx;
			sizeY = sy;
			data = new TileData[sx * sy];
			return true;
		}

		public TileData getTileAt(int x, int y)
		{
			// Reads outside the grid return a void tile instead of throwing.
			if ((x < 0) || (y < 0) || (x >= sizeX) || (y >= sizeY))
			{
				
				//Return void tile (kakuros need this)
				TileData tileRet;
				tileRet.bmpID = 255;
				tileRet.flags = 0;
				tileRet.index = 0;
				return tileRet;
			}
			return data[x + (y * sizeX)];
		}
		
		public void setTile(int x, int y, TileData td)
		{
			if ((x < 0) || (y < 0) || (x >= sizeX) || (y >= sizeY))
				return;

			data[x + (y * sizeX)].bmpID = td.bmpID;
			data[x + (y * sizeX)].flags = td.flags;
			data[x + (y * sizeX)].index = td.index;
		}

		/// <summary>
		/// Expects exactly 4 bytes per cell in row order: a flags byte of which only the low two
		/// bits are kept, the bitmap id byte, then a 16-bit index. A length mismatch throws; a 3x2
		/// layer needs 24 bytes.
		/// </summary>
		public bool loadFromBinary(byte[] binaryData)
		{
			ByteStream bs = new ByteStream();
			
			if (binaryData.Count() != sizeX * sizeY * 4)
				throw new System.Exception("Error loading binary data from layers");
			
			bs = new ByteStream(binaryData);
			
			for (int j = 0; j < sizeY; j++)
			{
				for (int i = 0; i < sizeX; i++)
				{
					data[i + j * sizeX].flags = (byte) (bs.readU8() & 3);
					data[i + j * sizeX].bmpID = bs.readU8();
					data[i + j * sizeX].index = bs.readU16();
				}
			}
			return true;
		}

		public UInt32 getTileProperty(int x, int y, int nBit)
		{
			return this.getTileProperty(x, y, nBit, 1);
		}

		public UInt32 getTileProperty(int x, int y, int nBit, int nBits)
		{
			TileData td = getTileAt(x, y);
			if (td.bmpID == 255)
				return 0;
			
			TileBmpInfo tbi = g.map.bmpList[td.bmpID];
			int subTileX;
			int subTileY;
			// The low byte of the index is the tile column in the bitmap and the high byte is its
			// row, so index 0x0203 selects column 3, row 2.
			subTileX = td.index & 0xff;
			subTileY = (td.index >> 8) & 0xff;
			return tbi.getTileProperty(subTileX, subTileY, nBit, nBits);
		}
		
		public bool checkSpace(int x1, int y1, int x2, int y2, int oldX, int oldY)
		{
			// The upper bounds arrive exclusive, so one is subtracted before converting to cells.
			// With posX 0, x1 5000 and x2 9000 cover cells 2 to 4.
			x2--;
			y2--;
			x1 -= posX;
			x2 -= posX;
			y1 -= posY;
			y2 -= posY;
			x1 >>= 11;
			x2 >>= 11;
			y1 >>= 11;
			y2 >>= 11;
			for (int j = y1; j <= y2; j++)
			{
				for (int i = x1; i <= x2; i++)
				{
					int subTileX;
					int subTileY;
					UInt32 ret;
					TileData td = getTileAt(i, j);
					if (td.bmpID == 255)
						continue;
					
					TileBmpInfo tbi = g.map.bmpList[td.bmpID];
					subTileX = td.index & 0xff;
					subTileY = (td.index >> 8) & 0xff;
					// Bit 0 of the property word marks a collidable tile.
					ret = tbi.getTileProperty(subTileX, subTileY, 0, 1);
					if (ret != 0)
					{
						//Check bit 7 of .flags - if on allways check
						if ((td.flags & 0x80) != 0)
						{
							return false;
						}
						//It's collidable
						ret = tbi.getTileProperty(subTileX, subTileY, 3, 1);
						// Bit 3 marks a one-way platform: it blocks only when the previous Y lies
						// at or above the tile's top, in world coordinates like oldY.
						if ((ret == 0) || (oldY <= (j << 11) + posY))
						{
							return false; //It's a wall
						}
					}
				}
			}
			return true; //No collision
		}

		/// <summary>
		/// The list is reused on every call and cleared by the next one, so callers must consume a
		/// result before calling again.
		/// </summary>
		List<TileListItem> gtl_workList = new List<TileListItem>();
		public List<TileListItem> getTileList(int px, int py, int w, int h, int layerIndex, bool includeVoidTiles)
		{
			gtl_workList.Clear();
			if (speedX != 0x10000) //Only layers at normal speed are taken into account
				return gtl_workList;

			if (speedY != 0x10000) //Only layers at normal speed are taken into account
				return gtl_workList;
			
			px -= posX;
			py -= posY;

			int i, j;
			int startX;
			int startY;
			int endX;
			int endY;
			// The list holds grid cell coordinates, not world positions.
			startX = (px) >> 11;
			startY = (py) >> 11;
			endX = (px + w - 1) >> 11;
			endY = (py + h - 1) >> 11;
			for (j = startY; j <= endY; j++)
			{
				for (i = startX; i <= endX; i++)
				{
					TileData td = getTileAt(i, j);
					if ((includeVoidTiles == false) && (td.bmpID == 255))
						continue; //Void tile

					TileListItem ti = new TileListItem();
					ti.nLayer = layerIndex;
					ti.posX = i;
					ti.posY = j;			
					
					gtl_workList.Add(ti);
				}
			}

			return gtl_workList;
		}

		
		
	}
}
