/*
 * Runs chain-reaction explosions on a tile grid. Callers queue cells, and each
 * processExplosionTiles call advances every queued cell. At status 2, a cell clears destructible
 * tiles and detonates bombs in its eight neighbours, queuing those as new cells. One static list
 * is shared by processing and rendering, and resetExplosionTiles empties it. Every few calls, the
 * explosion volume and camera shake are set from how many tiles blew up and how close krusty is.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Snippets;
using System.Linq;

namespace TordeNo
{
	
	class Explosion
	{
		static List<ExplosionTile> explosionTileList = new List<ExplosionTile>();
		static int explFrame = 0;
		/// <summary>
		/// Pairs of dx,dy offsets for the eight neighbours of a cell, read two values at a time.
		/// </summary>
		static int[] idxList = new int[]{ -1,-1,   0,-1,   1,-1,   -1,0,    1,0,   -1,1,    0,1,   1,1 };
		/// <summary>
		/// Sprite index per pair of statuses: rendering looks it up with status shifted right by
		/// one.
		/// </summary>
		static readonly int[] explTile = {11,12,13,32,33, -1,-1,-1,-1,-1 };
		
		public static void resetExplosionTiles()
		{
			explosionTileList.Clear();
		}

		public static void addTileToExplosion(int x, int y)
		{
			ExplosionTile et = new ExplosionTile();
			et.x = x;
			et.y = y;
			// Creation time lets processExplosionTiles skip a cell during the same millisecond it
			// was queued.
			et.iniMili = g.tordeNoTime.totalMilis;
			et.explosionStatus = 0;
			
			explosionTileList.Add(et);
		}
		
		public static void addTileFromBombExplosion(int x, int y)
		{
			// Cell offsets around the bomb, read as x,y pairs until the 999 sentinel.
			int[] bombExplTileList = { 0,0,  -1,0,  -2,0,  -1,-1,  -2,-2,  -2,-3, -1,-3, 0,-3, 1,-3, 1,-2, 1,-1, 1,0, 999,999};
			
			int i = 0;
			
			while(true)
			{
				int tx = bombExplTileList[i*2];
				int ty = bombExplTileList[i*2+1];
				if(tx == 999) {break;}
				
				addTileToExplosion(x+tx, y+ty); 
				
				i++;
			}
		}
		
		static List<TileListItem> getExplotableTileList(int x, int y)
		{
			List<TileListItem> xtileList = new List<TileListItem>();
			
			// Cell coordinates shift by 11 into world units, so this queries one 2048-unit square
			// cell.
			List<TileListItem> tileList = g.map.getTileList(x<<11, y<<11, 2048, 2048, false);
			
			if(tileList.Count == 0) {return xtileList;} //vacía
			
			for(int i = 0; i < tileList.Count; i++)
			{
				TileListItem tileListItem = tileList[i];
				uint tileProp = g.map.layerList[tileListItem.nLayer].getTileProperty(tileListItem.posX, tileListItem.posY, (int)TileProp.DESTRUCTIBLE);
				if(tileProp != 0)
				{
					xtileList.Add(tileList[i]);
				}
			}
			
			return xtileList;
		}

		public static void processExplosionTiles()
		{
			if(explosionTileList.Count() == 0) {explFrame = 0; g.explosionCameraShakeAmplitude = 0; return;}
			
			int extraTilesExploded = 0;
			int minDist = 999999999;
			
			int i;
			int j;
			int tx;
			int ty;
			List<TileListItem> explotableTileList;
			for(i = 0; i < explosionTileList.Count(); i++)
			{
				// Cells queued during this loop get the current time too, so they are visited but
				// not advanced; a chain spreads one ring per tick.
				if(explosionTileList[i].iniMili == g.tordeNoTime.totalMilis) {continue;}
				
				explosionTileList[i].explosionStatus++;
				if(explosionTileList[i].explosionStatus > 7)
				{
					// Zero marks the cell for removal by the backward sweep at the end of this
					// method.
					explosionTileList[i].iniMili = 0;
				}
				
				if(explosionTileList[i].explosionStatus == 2)
				{
					for(j = 0; j < 8; j++)
					{
						tx = idxList[j*2];
						ty = idxList[j*2+1];
						
						explotableTileList = getExplotableTileList(explosionTileList[i].x+tx, explosionTileList[i].y+ty);
						
						int k;
						TileListItem tileListItem;
						Snippets.TileData td;
						for(k = 0; k < explotableTileList.Count(); k++)
						{
							tileListItem = explotableTileList[k];
							
							td = new TileData();
							
							td.bmpID = 0xFF;
							g.map.layerList[tileListItem.nLayer].setTile(tileListItem.posX, tileListItem.posY, td);
							
							// One cell is queued per destroyed tile, so a neighbour with several
							// tiles is queued several times.
							addTileToExplosion(explosionTileList[i].x+tx, explosionTileList[i].y+ty); 
							
							removeExplosionableTile(tileListItem.posX, tileListItem.posY);
							
							extraTilesExploded++;
							
							// Manhattan distance in cells from krusty to the destroyed tile; the
							// smallest is kept for the volume.
							int d = Math.Abs((g.krusty.x>>11)-tileListItem.posX) + Math.Abs((g.krusty.y>>11)-tileListItem.posY);
							if(d < minDist) {minDist = d;}
						}
						
						//busca bombas
						int rectX = explosionTileList[i].x+tx;
						int rectY = explosionTileList[i].y+ty;
						List<GameObject> objectList = gt.getObjectListAt(rectX<<11, rectY<<11, (rectX+1)<<11, (rectY+1)<<11);
						if(objectList.Count() > 0)
						{
							for(int idx = 0; idx < objectList.Count(); idx++)
							{
								if(objectList[idx].objType == ObjectType.BOMB)
								{
									// Removing the bomb from the game list stops a later query
									// from detonating it again.
									g.gameObjectList.Remove(objectList[idx]);
									addTileToExplosion(objectList[idx].x>>11, objectList[idx].y>>11);
									extraTilesExploded++;
									g.nBombsExplodedThisLevel++;
								}
							}
						}
					}
				}
			}
			
			if((explFrame & 0x07) == 0)
			{
				// Example: nearest tile 60 cells away gives 4, raised to 8; three tiles give 24,
				// raised to 32. With no tiles, the huge initial minDist goes negative, so the
				// volume clamps to 32.
				minDist = 64 - minDist;
				if(minDist < 8) {minDist = 8;}
				int volume = extraTilesExploded * minDist;
				
				if(volume > 255) {volume = 255;}
				if(volume < 32) {volume = 32;}
				
				Sound.playSfx(g.sfx.soundExplosion1, volume/255.0f);
				
				g.explosionCameraShakeAmplitude = (volume);
				
				// With a random 0..3 here plus the increment below, the next sound plays 4 to 7
				// calls later.
				explFrame = cpp.rand() & 0x03;
			}
			explFrame++;
			
			// Iterating backwards keeps the remaining indices valid while removing.
			for(i = explosionTileList.Count - 1; i >= 0; i--)
			{
				if(explosionTileList[i].iniMili == 0) {explosionTileList.RemoveAt(i);}
			}
		}
		
		public static void renderExplosions()
		{
			for(int i = 0; i < explosionTileList.Count; i++)
			{
				int expl_idx = explTile[explosionTileList[i].explosionStatus >> 1];
				if(expl_idx == -1) {return;}
				
				// Cells are 8 pixels wide, and +4 centres the sprite in the cell.
				int x = (int)(g.game.gameToScreen(new Vector2(explosionTileList[i].x*8, explosionTileList[i].y*8), true).X)+4;
				int y = (int)(g.game.gameToScreen(new Vector2(explosionTileList[i].x*8, explosionTileList[i].y*8), true).Y)+4;
				
				g.mspMan.render(g.gameSpriteBatch, gt.getObjectsMSP(), expl_idx, x, y, 0, false, 255, 1);
			}
		}
		
		public static void removeExplosionableTile(int x, int y)
		{
			if(g.explosionableTileArray == null) {return;}
			for(int i = 0; i < g.explosionableTileArray.Length; i++)
			{
				if(g.explosionableTileArray[i] != null)
				{
					if(g.explosionableTileArray[i].x == x && g.explosionableTileArray[i].y == y)
					{
						// Only the first matching entry is cleared.
						g.explosionableTileArray[i] = null;
						return;
					}
				}
			}
		}

	}
}
