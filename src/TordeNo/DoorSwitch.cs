/*
 * Finds the level's switch tiles and animates them. scanLevel rebuilds the static list from
 * DOOR_SWITCH tiles on layers whose speedX and speedY both equal 65536. It pairs each tile with
 * the single object in its 4-by-8-tile area and sets which door type that object switches. Each
 * frame, live rewrites the switch's 4-by-2 block of tiles in its layer, and draw paints a 32-by-16
 * frame from g.img.spritesAlone. Both cycle four frames until the object's switchStatus is 1, then
 * show a fixed frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TordeNo
{
	class DoorSwitch
	{
		public static List<DoorSwitch> doorSwitchList;

		public Snippets.TileLayer layer;
		public int x1;
		public int y1;
		public GameObject attachedSwitch;
		public int offY;
		
		public static void init()
		{
			doorSwitchList = new List<DoorSwitch>();
		}
		
		public static void scanLevel()
		{
			init();
			int x, y;
			int infoDoorSwitchIndex = g.infoDoorSwitchIndex;
			// The index holds the tile column in its low byte and the row in its high byte, the
			// same packing liveDoorSwitch writes.
			int idxX = infoDoorSwitchIndex & 255;
			int idxY = infoDoorSwitchIndex >> 8;

			foreach (Snippets.TileLayer mainTileLayer in g.map.layerList) {
				if (mainTileLayer.speedX == 65536 && mainTileLayer.speedY == 65536) {
					for (y = 0; y < mainTileLayer.sizeY; y++) {
						for (x = 0; x < mainTileLayer.sizeX; x += 1) {
							uint property;
							
							property = mainTileLayer.getTileProperty(x, y, (int)TileProp.DOOR_SWITCH);
							if (property != 0) {
								Snippets.TileData td = mainTileLayer.getTileAt(x, y);
								int difX = (td.index & 0xFF) - idxX;
								int difY = (td.index >> 8) - idxY;
								// Only tiles in the base column and an even number of rows below
								// the base count. difY becomes the switch's row offset.
								if (difX == 0 && (difY & 1) == 0) {
									//hay un sensor!
									DoorSwitch doorSwitch = new DoorSwitch();
									doorSwitch.layer = mainTileLayer;
									doorSwitch.x1 = x;
									doorSwitch.y1 = y;
									doorSwitch.offY = difY;
									
									List<GameObject> objectList = gt.getObjectListAt((x + 0) << 11, (y + 0) << 11, (x + 4) << 11, (y + 8) << 11);
									// Exactly one object must lie in the area; otherwise forceExit
									// ends the game.
									if (objectList.Count() != 1) {
										Snippets.Tools.forceExit(string.Format("Problems looking out for switches {0},{1},{2}", g.currentLevel, x, y), null);
									}
									doorSwitch.attachedSwitch = objectList[0];
									// The colour row names the doors the switch opens: blue, then red.
									doorSwitch.attachedSwitch.switchObjectType = ObjectType.DOOR_BLUE + difY / 2;
									doorSwitchList.Add(doorSwitch);
								}
							}
						}
					}
				}
			}
			
		}

		public static void renderPortes()
		{ 
			return; 
		}
		
		public static void live()
		{
			foreach (DoorSwitch doorSwitch in doorSwitchList) {
				doorSwitch.liveDoorSwitch();
			}
		}

		public void liveDoorSwitch()
		{
			int offX, offY;
			int infoDoorSwitchIndex = g.infoDoorSwitchIndex;
			offX = infoDoorSwitchIndex & 255;
			offY = infoDoorSwitchIndex >> 8;
			if (attachedSwitch.switchStatus == 1) {
				// Once switched, offY is overwritten with 4 for good, replacing the row offset
				// from scanLevel.
				this.offY = 4;
			} else {
				// Steps 4 columns every 256 ms through 12, 8, 4, 0. For example, totalMilis 1300
				// gives (1023-276)/256 = 2, so offX rises by 8.
				offX = offX + (((1023 - (g.tordeNoTime.totalMilis & (1024 - 1)))) / 256) * 4;
			}
			
			int p, q;
			for (q = 0; q < 2; q++) {
				for (p = 0; p < 4; p++) {
					Snippets.TileData td = new Snippets.TileData();
					td.bmpID = (byte)g.infoDoorBmp;
					td.index = (ushort)((offX + (p)) + ((offY + q + this.offY) * 256));
					td.flags = 0;
					layer.setTile(x1 + p, y1 + q, td);
				}
			}
		}

		public static void draw()
		{
			foreach (DoorSwitch doorSwitch in doorSwitchList) {
				doorSwitch.drawDoorSwitch();
			}
		}
		
		/// <summary>
		/// Neither begins nor ends g.gameSpriteBatch, so draw must be called while the caller has
		/// the batch open.
		/// </summary>
		public void drawDoorSwitch()
		{
			int infoDoorSwitchIndex = g.infoDoorSwitchIndex;
			int offX = infoDoorSwitchIndex & 255;
			int offY = infoDoorSwitchIndex >> 8;

			offX = offX - 8;
			offY = offY - 14;

			if (attachedSwitch.switchStatus == 1) {
				offY = offY + 4;
			} else {
				offX = offX + ((1023 - (g.tordeNoTime.totalMilis & 1023)) / 256) * 4;
				offY = offY + this.offY;
			}
			
			
			Rectangle srcRect;
			Rectangle dsRect;
			Texture2D mSprite = g.img.spritesAlone;
			if (g.isEgypt) {
				offY += 6;
			}

			// Cells are 8 pixels, so 32 by 16 covers the 4-by-2 tile block. Egypt frames sit 6
			// rows lower.
			srcRect = new Rectangle(offX * 8, offY * 8, 32, 16);
			dsRect = new Rectangle(0, 0, 32, 16);
			Vector2 coord = GameClass.gameToScreenForLayer(new Vector2(x1 * 8, y1 * 8), layer.id);
			// The coordinate is divided by g.zoom. After the -1 and +1 adjustments, X is unchanged
			// and Y is one pixel lower.
			dsRect.X = (int)(coord.X / g.zoom) - 1;
			dsRect.Y = (int)(coord.Y / g.zoom);
			dsRect.X += 1;
			dsRect.Y += 1;

			g.gameSpriteBatch.Draw(mSprite, dsRect, srcRect, Color.White);
		}
	}
}
