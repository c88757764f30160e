/*
 * Builds the level's sliding doors and animates and draws them each frame. scanLevel rebuilds the
 * static list: spaceship levels build doors from pairs of DOOR_GENERATOR tiles, and Egypt levels
 * make one door per DOOR_RED or DOOR_BLUE object. renderAllDoors then calls live and render on
 * each door in order. live moves openAmount toward open while g.krusty or a duck is close, and
 * toward shut otherwise. render turns openAmount into a scissor-clipped row of tiles or a raised
 * sprite. scanLevel must run before renderAllDoors, which reads the list it creates.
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
	class Door
	{
		/// <summary>
		/// These are squared distances, compared with getDistanceToObjectSQR results. Inside 96 a
		/// door opens and its sound plays at full volume. Between 96 and 320 the sound fades, and
		/// past 320 it is silent.
		/// </summary>
		const int DISTANCIA_OPERTURA = 96 * 96;
		const int DISTANCIA_OPERTURA_NO_SOUND = 320 * 320;
		static List<Door> doorList;
		/// <summary>
		/// Scissor testing must be on for the ScissorRectangle set by the spaceship renderers to
		/// clip anything.
		/// </summary>
		public RasterizerState rasterizerStateWithScissors = new RasterizerState() {
			 ScissorTestEnable = true, CullMode = CullMode.None,
		};

		/// <summary>
		/// These are door ends in 8-pixel tiles. A vertical door has x1 == x2 and dir 0; a
		/// horizontal one has y1 == y2 and dir 1.
		/// </summary>
		int x1;
		int y1;
		int x2;
		int y2;

		int dir;

		/// <summary>
		/// openAmount runs from 0 (shut) to longitudPorta (open) in 1/512-pixel units. For example,
		/// a 6-tile spaceship door gets 6*256*16 = 24576, and 24576 &gt;&gt; 9 = 48 pixels.
		/// flancApertura holds the last state, so the sound plays once per change.
		/// </summary>
		int openAmount;
		int longitudPorta;
		int flancApertura;
		
		List<GameObject> controlledDoorObjectList = new List<GameObject>();

		static void initialize()
		{
			doorList = new List<Door>();
		}

		public static void renderAllDoors()
		{
			for (int i = 0; i < doorList.Count(); i++) {
				doorList[i].live();
				doorList[i].render();
			}
		}

		/// <summary>
		/// Clamps the rectangle to the game area and returns an empty one if nothing remains, then
		/// scales it by screenWidth/gameWidth. With widths 480 and 960, (470,10,20,16) clamps to x
		/// 470..480 and becomes (940,20,20,32).
		/// </summary>
		Rectangle clipRectangleToGameWindow(Rectangle rect)
		{
			int x, x2, y, y2;

			x = rect.X;
			y = rect.Y;
			x2 = rect.X + rect.Width;
			y2 = rect.Y + rect.Height;

			float zoomDif = (float)g.screenWidth / g.gameWidth;

			if (x < 0) {
				x = 0;
			}
			if (y < 0) {
				y = 0;
			}
			if (x2 >= g.gameWidth) {
				x2 = g.gameWidth;
			}
			if (y2 >= g.gameHeight) {
				y2 = g.gameHeight;
			}

			if (x >= x2) {
				return new Rectangle(0, 0, 0, 0);
			} else if (y >= y2) {
				return new Rectangle(0, 0, 0, 0);
			}

			x = (int)(x * zoomDif);
			x2 = (int)(x2 * zoomDif);
			y = (int)(y * zoomDif);
			y2 = (int)(y2 * zoomDif);
			return new Rectangle(x, y, x2 - x, y2 - y);
		}

		void renderHorizontalSpaceship()
		{
			if (controlledDoorObjectList.Count() == 0) return;
			GTools.beginGameSpriteBatch(rasterizerStateWithScissors);
			int i, x, y, imStart, xf, yf;
			Vector2 p1 = g.game.gameToScreen(new Vector2(x1 * 8, y1 * 8));
			x = (int)p1.X;
			y = (int)p1.Y;
			// The scissor width is the still-shut length, (longitudPorta - openAmount) >> 9, so
			// the drawn door shrinks as it opens.
			int offX = (longitudPorta - openAmount) >> 9;
			int offY = 16;
			Vector2 p2 = g.game.gameToScreen(new Vector2(x1 * 8 + offX, y1 * 8 + offY));
			xf = (int)p2.X;
			yf = (int)p2.Y;

			imStart = 36;
			if (controlledDoorObjectList[0].objType == ObjectType.DOOR_RED) imStart += 2;

			Rectangle r = new Rectangle(x, y, xf - x, yf - y);
			r = clipRectangleToGameWindow(r);

			g.GraphicsDevice.ScissorRectangle = r;

			p1 = g.game.gameToScreen(new Vector2(x1 * 8, y1 * 8), true);
			x = (int)p1.X;
			y = (int)p1.Y;

			// A tile is drawn every 16 pixels along the whole door, and the scissor hides the
			// opened part. val runs 256 down to 128 and back every 2048 ms; for example,
			// totalMilis 1536 gives |1024-1536| >> 3 = 64, plus 128 = 192.
			for (i = 0; i < x2 - x1; i += 2) {
				int val = g.tordeNoTime.totalMilis & 2047;
				val = Math.Abs(1024 - val);
				val = (val >> 3) + 128;
				g.mspMan.render(g.gameSpriteBatch, g.objects1Anim, imStart, x + i * 8, y, 0, false, val); 
			}
			g.gameSpriteBatch.End();

		}
		void renderVerticalSpaceship()
		{
			if (controlledDoorObjectList.Count() == 0) return;
			GTools.beginGameSpriteBatch(rasterizerStateWithScissors);
			int i, x, y, imStart, xf, yf;
			Vector2 p1 = g.game.gameToScreen(new Vector2(x1 * 8, y1 * 8));
			x = (int)p1.X;
			y = (int)p1.Y;
			int offY = (longitudPorta - openAmount) >> 9;
			int offX = 16;
			Vector2 p2 = g.game.gameToScreen(new Vector2(x1 * 8 + offX, y1 * 8 + offY));
			xf = (int)p2.X;
			yf = (int)p2.Y;

			imStart = 35;
			if (controlledDoorObjectList[0].objType == ObjectType.DOOR_RED) imStart += 2;

			Rectangle r = new Rectangle(x, y, xf - x, yf - y);
			r = clipRectangleToGameWindow(r);

			g.GraphicsDevice.ScissorRectangle = r;
			p1 = g.game.gameToScreen(new Vector2(x1 * 8, y1 * 8), true);
			x = (int)p1.X;
			y = (int)p1.Y;
			for (i = 0; i < y2 - y1; i += 2) {
				int val = g.tordeNoTime.totalMilis & 2047;
				val = Math.Abs(1024 - val);
				val = (val >> 3) + 128;
				g.mspMan.render(g.gameSpriteBatch, g.objects1Anim, imStart, x, y + i * 8, 0, false, val); 
			}

			g.gameSpriteBatch.End();

		}
		/// <summary>
		/// Draws one sprite raised by openAmount &gt;&gt; 8 pixels, so a fully open door (12288)
		/// sits 48 pixels higher. It relies on scanLevelEgypt always giving the door one object.
		/// </summary>
		void renderVerticalEgypt()
		{
			int i, x, y, imStart, xf, yf;
			GTools.beginGameSpriteBatch(null);
			Vector2 p1 = g.game.gameToScreen(new Vector2(x1 * 8, y1 * 8));
			x = (int)p1.X;
			y = (int)p1.Y;
			
			int offX = 16;
			int offY = ((longitudPorta) * 3 - openAmount) >> 9;
			Vector2 p2 = g.game.gameToScreen(new Vector2(x1 * 8 + offX, y1 * 8 + offY));
			xf = (int)p2.X;
			yf = (int)p2.Y;
			
			imStart = 35;
			if (controlledDoorObjectList[0].objType == ObjectType.DOOR_RED) imStart += 2;
			p1 = g.game.gameToScreen(new Vector2(x1 * 8, y1 * 8), true);
			x = (int)p1.X;
			y = (int)p1.Y;
			g.mspMan.render(g.gameSpriteBatch, g.objects2Anim, imStart, x, y - (openAmount >> 8), 0, false, 255, 1);
			
			g.gameSpriteBatch.End();
		}

		void render()
		{ 
			if (g.isSpaceship) {
				if (dir == 1) renderHorizontalSpaceship();
				else renderVerticalSpaceship();
			} else {
				renderVerticalEgypt();
			}
		}

		public static void scanLevel()
		{
			initialize();
			if (g.isSpaceship) {
				scanLevelSpaceship();
			} else {
				scanLevelEgypt();
			} 
		}

		static void scanLevelEgypt()
		{
			Door door;

			int i;
			for (i = 0; i < g.gameObjectList.Count(); i++) {
				if (g.gameObjectList[i].objType == ObjectType.DOOR_RED || g.gameObjectList[i].objType == ObjectType.DOOR_BLUE) {
					door = new Door();
					door.dir = 0;
					// Object positions carry 11 bits below the tile index, so each door covers one
					// tile across and two down from its object.
					door.x1 = g.gameObjectList[i].x >> 11;
					door.x2 = (g.gameObjectList[i].x >> 11) + 1;
					door.y1 = g.gameObjectList[i].y >> 11;
					door.y2 = (g.gameObjectList[i].y >> 11) + 2;
					door.longitudPorta = 16 * 256 * 3;
					door.controlledDoorObjectList = new List<GameObject>();
					door.controlledDoorObjectList.Add(g.gameObjectList[i]);
					doorList.Add(door);
				}
			}
		}

		static void scanLevelSpaceship()
		{
			// Generator kinds come from a tile's row relative to g.infoDoorGeneratorIndex, halved.
			// For example, with idxY 20, row 26 gives (26-20)/2 = 3, which starts a vertical door.
			int idxY = g.infoDoorGeneratorIndex >> 8;

			int x;
			int y;

			int i;
			for (i = 0; i < g.map.layerList.Count(); i++) {
				Snippets.TileLayer mainTileLayer = g.map.layerList[i];
				for (y = 0; y < mainTileLayer.sizeY; y += 2) {
					for (x = 0; x < mainTileLayer.sizeX; x += 2) {
						uint property;
						Snippets.TileData td;
						
						property = mainTileLayer.getTileProperty(x, y, (int)TileProp.DOOR_GENERATOR);
						if (property != 0) {
							td = mainTileLayer.getTileAt(x, y);
							int index = ((td.index >> 8) - idxY) / 2;
							List<GameObject> objectList;
							// Indices 0 and 2 build nothing here; they are the end markers for the
							// vertical and horizontal searches below. Every index other than 0, 2
							// and 3 starts a horizontal door.
							switch (index) {
							case 0:
								//Fuego
								break;
							case 2:
								//switch
								break;
							case 3:
								{//abajo
									Door doorA = new Door();
									int finDePuertaY, mIndex;
									// Steps down two tiles at a time to the next index-0
									// generator. If the layer edge comes first, finDePuertaY
									// equals sizeY and no door is added.
									for (finDePuertaY = y + 2; finDePuertaY < mainTileLayer.sizeY; finDePuertaY += 2) {
										property = mainTileLayer.getTileProperty(x, finDePuertaY, (int)TileProp.DOOR_GENERATOR);
										if (property != 0) {
											td = mainTileLayer.getTileAt(x, finDePuertaY);
											mIndex = ((td.index >> 8) - idxY) / 2;
											if (mIndex == 0) {
												break;
											}
										}
									}
									if (finDePuertaY != mainTileLayer.sizeY) {
										doorA.dir = 0;
										doorA.x1 = x;
										doorA.x2 = x;

										doorA.y1 = y;
										doorA.y2 = finDePuertaY + 2;

										doorA.longitudPorta = ((finDePuertaY + 2 - y) << 8) * 16;
										// The objects between the two generators are the ones this
										// door controls. A count below 1 or above 6 ends the game
										// through forceExit.
										objectList = gt.getObjectListAt(x << 11, (y + 2) << 11, (x + 1) << 11, finDePuertaY << 11);
										if (objectList.Count() > 6 || objectList.Count() <= 0) {
											Snippets.Tools
											.forceExit(string.Format("Attached door problems {0},{1},{2}", g.currentLevel, x, y), null);
										}
										foreach (GameObject obj in objectList) {
											doorA.controlledDoorObjectList.Add(obj);
										}
										doorList.Add(doorA);
									}
									break;
								}
							default:
								{//derecha
									Door doorA = new Door();
									int finDePuertaX, mIndex;
									for (finDePuertaX = x + 2; finDePuertaX < mainTileLayer.sizeX; finDePuertaX += 2) {
										property = mainTileLayer.getTileProperty(finDePuertaX, y, (int)TileProp.DOOR_GENERATOR);
										if (property != 0) {
											td = mainTileLayer.getTileAt(finDePuertaX, y);
											mIndex = ((td.index >> 8) - idxY) / 2;
											if (mIndex == 2) {
												break;
											}
										}
									}
									if (finDePuertaX != mainTileLayer.sizeX) {
										doorA.dir = 1;
										doorA.x1 = x;
										doorA.x2 = (finDePuertaX + 2);

										doorA.y1 = y;
										doorA.y2 = y;

										doorA.longitudPorta = ((finDePuertaX + 2 - x) << 8) * 16;
										objectList = gt.getObjectListAt((x + 2) << 11, (y) << 11, (finDePuertaX) << 11, (y + 1) << 11);
										if (objectList.Count() > 6 || objectList.Count() <= 0) {
											Snippets.Tools
											.forceExit(string.Format("Attached door problems {0},{1},{2}", g.currentLevel, x, y), null);
										}
										foreach (GameObject obj in objectList) {
											doorA.controlledDoorObjectList.Add(obj);
										}
										doorList.Add(doorA);
									}
									break;
								}

							}
						}
					}
				}

			}
		}

		void soPorta(int charDst)
		{
			SoundEffect sfxSnd;
			if (g.isSpaceship) {
				sfxSnd = g.sfx.soundDoor;
			} else {
				sfxSnd = g.sfx.soundDoor2;
			}
			// Volume falls linearly with squared distance. For example, 208*208 = 43264 gives
			// (102400-43264)/93184 ≈ 0.63.
			if (charDst <= DISTANCIA_OPERTURA) {
				Sound.playSfx(sfxSnd, 1);
			} else if (charDst < DISTANCIA_OPERTURA_NO_SOUND) {
				int dstSonido = DISTANCIA_OPERTURA_NO_SOUND - DISTANCIA_OPERTURA;
				float volume = ((float)(DISTANCIA_OPERTURA_NO_SOUND - charDst)) / dstSonido;
				Sound.playSfx(sfxSnd, volume);
			}

		}

		void live()
		{
			int mDis = -1;
			int dis;
			bool openIt = false;

			// The door moves only after its first controlled object has left g.gameObjectList.
			if (controlledDoorObjectList.Count() <= 0) return;
			if (g.gameObjectList.Contains(controlledDoorObjectList[0])) return;
			// Shift binds looser than +, so x is (x1+x2)*4, the door's middle in pixels; tiles 10
			// and 16 give 104. y is the bottom edge, or the middle in Egypt levels.
			int x = x2 + x1 << 2;
			int y = y2 << 3;
			if (g.isEgypt) {
				y = y1 + y2 << 2;
			}
			int grandeMaxDis;
			grandeMaxDis = dis = mDis = gt.getDistanceToObjectSQR(g.krusty, x, y);
			// In teleport mode g.krusty counts as 384 away, past both limits. Only ducks can then
			// open the door, and soPorta plays nothing.
			if (g.krusty.teleportMode) {
				grandeMaxDis = dis = mDis = 384 * 384;
			}
			if (mDis < DISTANCIA_OPERTURA) {
				openIt = true;
			} else {
				foreach (GameObject mGO in g.duckList) {
					dis = gt.getDistanceToObjectSQR(mGO, x, y);
					if (dis < mDis)
						mDis = dis;

					if (mDis < DISTANCIA_OPERTURA) {
						openIt = true;
						break;
					}
				}
			}

			int delta;
			// The step scales with door length, so a full open or close takes about 512 ms. At 33
			// ms per frame, a 24576-long door moves 33*24576 >> 9 = 1584 per frame.
			delta = g.tordeNoTime.milisThisFrame * longitudPorta >> 9; // /512
			if (openIt) {
				openAmount += delta;
				if (openAmount > longitudPorta) {
					openAmount = longitudPorta;
				}
				if (flancApertura == 0) {
					// The volume always follows g.krusty's distance, even when a duck opened the
					// door.
					soPorta(grandeMaxDis);
				}
				flancApertura = 1;

			} else {
				openAmount -= delta;
				
				if (openAmount < 0) {
					openAmount = 0;
				}
				if (flancApertura == 1) {
					soPorta(grandeMaxDis);
				}
				flancApertura = 0;
			}
			
		}
	}
}
