/*
 * Static helpers for the tile map and the game object list. fixMapLayers validates every layer in
 * two passes, then fills the g.info* globals with buscaInfoGenericWall. The first pass empties
 * tiles whose image cell lies outside their texture. The second pass flags vertical passages that
 * have solid support below them. The object queries and distance math treat positions as scaled by
 * 256. getObjectListAt hands back one shared list that each call rebuilds.
 */
using Snippets;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace TordeNo
{
	class gt
	{
		public static uint getTileProperty( TileLayer tl, int x, int y, TileProp tp )
		{
			// Reads a single-bit property; the overload below takes a wider bit count.
			return tl.getTileProperty( x, y, (int)tp, 1 );
		}
		
		public static uint getTileProperty( TileLayer tl, int x, int y, TileProp tp, int nBits )
		{
			return tl.getTileProperty( x, y, (int)tp, nBits );
		}
		
		/// <summary>
		/// Picks the first bitmap whose file name contains layerPartialName and, for each theme
		/// flag that is set, that theme's number. It then scans the bitmap's 8-pixel cells row by
		/// row for the first nonzero property. The cell is packed as column + row * 256, so cell
		/// (3,2) gives 515. nBmp is -1 if nothing is found.
		/// </summary>
		static void buscaInfoGenericWall( out int nBmp, out int baseTileIndex,
		                                   int tilePropertyToSearch, string layerPartialName )
		{
			int n, y, x;
			
			nBmp = -1;
			baseTileIndex = -1;
			
			for (n=0; n<g.map.bmpList.Count(); ++n)
			{
				TileBmpInfo ti = g.map.bmpList[n];
				if (ti.filename.Contains( layerPartialName ))
				{
					// The theme checks nest, so with several flags set, every matching number must
					// appear in the name.
					if ((g.isSpaceship == false) || (ti.filename.Contains( "01" )))
						if ((g.isEgypt == false) || (ti.filename.Contains( "02" )))
							if ((g.isIceland == false) || (ti.filename.Contains( "03" )))
							{
								nBmp = n;
								break;
							}
				}
			}
			if (nBmp == -1)
				return;
			
			// n still holds the matching index because the loop broke out.
			TileBmpInfo tbi = g.map.bmpList[n];
			nBmp = n;
			
			for (y=0; y < tbi.originalHeight/8; ++y)
				for (x=0; x < tbi.originalWidth/8; ++x )
				{
					uint value;
					value = tbi.getTileProperty( x, y, tilePropertyToSearch );
					if (value != 0)
					{
						baseTileIndex = x + y * 256;
						return;
					}
				}
			
			nBmp = -1; //no encontrada
		}
		
		static public void fixMapLayers( TileMap map )
		{
			int x, y, n;
			uint value1, value2;
			
			//comprueba que las tiles son válidas. 
			//si no lo son les cambia el número de imagen a 255
			for (n=0; n<map.layerList.Count(); ++n)
			{
				TileLayer tl = map.layerList[n];
				for (y=0; y<tl.sizeY; ++y)
					for (x=0; x<tl.sizeX; ++x)
					{
						TileData td = tl.getTileAt( x, y );
						if (td.bmpID != 255) //si es 255, sabemos que no hay tile allí, y punto
						{
							// The low byte of the index is the cell column and the next byte is
							// the row. For example, 0x0203 means column 3, row 2. A 64-pixel-wide
							// texture allows only columns 0 to 7.
							int tiIndex = td.index & 255;
							int tjIndex = (td.index >> 8) & 255;
							Texture2D bmpTexture = map.bmpList[td.bmpID].tex;
							// With no texture loaded the tile can't be bounds-checked, so it is
							// emptied.
							if (bmpTexture == null)
							{
								td.bmpID = 255;
								tl.setTile( x, y, td );
								continue;
							}
							if ((tiIndex >= bmpTexture.Width / 8) || (tiIndex <0))
							{
								td.bmpID = 255;
							}
							else if ((tjIndex >= bmpTexture.Height / 8) || (tjIndex < 0))
							{
								td.bmpID = 255;
							}
							tl.setTile( x, y, td );
						}
					}
			}
			//arregla tuberías y similares
		    for (n=0; n<map.layerList.Count(); ++n)		
			{
				TileLayer tl = map.layerList[n];
				// Rows are walked from the bottom up, and each tile looks at the one and two tiles
				// below it.
				for (y=tl.sizeY-1; y>=0; --y)
					for (x=0; x<tl.sizeX; ++x)
					{
						TileData td = tl.getTileAt( x, y );
						if (td.bmpID == 255)
							continue;
						
						// Clearing bit 7 first means the flag reflects only this run's check.
						td.flags &= 0x7f; //quita bit fix
						if (getTileProperty( tl, x, y, TileProp.VERTICAL_PASSAGE ) != 0)
						{//fixing the base in case it's wrong
							// A tile below counts as support only if it is solid, not
							// destructible, and not itself a vertical passage.
							value1 = getTileProperty( tl, x, y + 1, TileProp.SOLID );
							if (value1 != 0 && getTileProperty( tl, x, y + 1, TileProp.DESTRUCTIBLE ) != 0)
								value1 = 0;
							value2 = getTileProperty( tl, x, y + 2, TileProp.SOLID );
							if (value2 != 0 && getTileProperty( tl, x, y + 2, TileProp.DESTRUCTIBLE ) != 0)
								value2 = 0;
							
							if (value1 != 0 || value2 != 0)
							{
								if (value1 != 0)
								{
									//puede ser que solo sea una plataforma disolvente
									if (getTileProperty( tl, x, y + 1, TileProp.VERTICAL_PASSAGE ) != 0)
										value1 = 0;
								}
								if (value2 != 0)
								{
									if (getTileProperty( tl, x, y + 2, TileProp.VERTICAL_PASSAGE ) != 0)
										value2 = 0;
								}
								if (value1 != 0 || value2 != 0)
								{
									td.flags |= 0x80; //pon bit fix
								}
							}
						}
						tl.setTile( x, y, td );
					}
			}
			
			buscaInfoGenericWall( out g.infoTuberiaBmp, out g.infoTuberiaIndex,
			                    (int)TileProp.RAT_PASSAGE_UP_LEFT, "wall" );
			buscaInfoGenericWall( out g.infoLauncherBmp, out g.infoLauncherIndex,
			                    (int)TileProp.LAUNCH_UP, "wall" );
			// Both door searches look in decor bitmaps and both write g.infoDoorBmp.
			buscaInfoGenericWall( out g.infoDoorBmp, out g.infoDoorGeneratorIndex,
			                     (int)TileProp.DOOR_GENERATOR, "decor" );
			buscaInfoGenericWall( out g.infoDoorBmp, out g.infoDoorSwitchIndex,
			                     (int)TileProp.DOOR_SWITCH, "decor" );
			
		}
		
		/// <summary>
		/// The box is centered horizontally on go.x, and go.y is its bottom edge. With x=1000 and
		/// width=200, only 901 to 1099 match, because the edges are excluded. The first hit in list
		/// order is returned.
		/// </summary>
		public static GameObject getObjectAt( int x, int y )
		{
			int n;
			for (n=0; n<g.gameObjectList.Count(); ++n)
			{
				GameObject go = g.gameObjectList[n];
				int xmin = go.x - (go.width>>1);
				int xmax = go.x + (go.width>>1);
				int ymin = go.y - go.height;
				int ymax = go.y - 1;
				if (xmin < x && xmax > x &&
				    ymin < y && ymax > y )
				   return go;
			}
			return null;
		}
		
		/// <summary>
		/// The same list is cleared and refilled on every call, so callers must finish with a
		/// result before calling again.
		/// </summary>
		static List<GameObject> static_getObjectListAt__returnList = new List<GameObject>();
		public static List<GameObject> getObjectListAt( int x1, int y1, int x2, int y2 )
		{
			List<GameObject> returnList = TordeNo.gt.static_getObjectListAt__returnList;
			int n,xmax, xmin, ymax, ymin;
			returnList.Clear();
			for (n=0; n<g.gameObjectList.Count(); ++n)
			{
				xmin = g.gameObjectList[n].x - (g.gameObjectList[n].width>>1);
				xmax = g.gameObjectList[n].x + (g.gameObjectList[n].width>>1);
				ymin = g.gameObjectList[n].y - g.gameObjectList[n].height;
				ymax = g.gameObjectList[n].y - 1;
				// Strict overlap test, so boxes that only touch the query rectangle are left out.
				if (xmin < x2 && xmax > x1 &&
				    ymin < y2 && ymax > y1 )
				   returnList.Add( g.gameObjectList[n] );
			}
			return returnList;
		}
		
		public static void removeFromGameObjectsOfType( ObjectType type )
		{
			// Walking backward keeps RemoveAt from shifting entries that haven't been checked yet.
			for (int n=g.gameObjectList.Count()-1; n>=0; --n)
			{
				if (g.gameObjectList[n].objType == type)
					g.gameObjectList.RemoveAt( n );
			}
		}
		
		/// <summary>
		/// Turns a per-second speed into position units per frame, scaled by 256. For example, "50"
		/// at a FRAMERATE of 60 gives 50*256/60 = 213.33, which truncates to 213. Values of zero or
		/// less use defval.
		/// </summary>
		public static int stringToPixPerFrame( string str, float defval = 50.0f )
		{
			float val = cpp.atof( str, 0.0f );
			if (val <= 0.0f)
				val = defval;
			val *= 256.0f;
			val /= g.FRAMERATE;
			return (int)val;
		}
		
		public static Animation2D getObjectsMSP()
		{
			if (g.isEgypt)
				return g.objects2Anim;
			if (g.isIceland)
				return g.objects3Anim;
			return g.objects1Anim;
		}
				
		public static int getDistanceToObjectSQR( GameObject gameObject, int xp, int yp )
		{
			// Shifts the object's position down by 8 to compare it in whole units; returning the
			// squared distance avoids a square root.
			int xd = xp - (gameObject.x >> 8);
			int yd = yp - (gameObject.y >> 8);
			return xd*xd + yd*yd;
		}
		
		/// <summary>
		/// Returns the union box of the sprite's non-null subsprites, or all zeros when every
		/// subsprite is null.
		/// </summary>
		public static void getSpriteMetrics( Animation2D msp, int nspr, out int x1, out int y1, out int x2, out int y2 )
		{
			bool first = true;
			x1 = 0;
			x2 = 0;
			y1 = 0;
			y2 = 0;
			MacroSprite ms = msp.spriteList[nspr];
			for (int n=0; n<ms.subspriteList.Count(); ++n)
			{
				SubSprite ss = ms.subspriteList[n];
				if (ss!=null)
				{
					if (first)
					{
						x1 = ss.tx;
						y1 = ss.ty;
						x2 = ss.tx + ss.w;
						y2 = ss.ty + ss.h;
						first = false;
					}
					else
					{
						if (x1 > ss.tx)
							x1 = ss.tx;
						if (y1 > ss.ty)
							y1 = ss.ty;
						if (x2 < ss.tx + ss.w)
							x2 = ss.tx + ss.w;
						if (y2 < ss.ty + ss.h)
							y2 = ss.ty + ss.h;
					}
				}
			}
		}
		public static void fixObjectInformation()
		{
			for (int n=0; n<g.gameObjectList.Count(); ++n)
			{
				// Runs each object's grab/drop processing once with true, in list order.
				g.gameObjectList[n].grabDropObjectProcessing(true);
			}
		}
		
  		
	}
}
