/*
 * Runs one game frame's logic and drawing on the shared state held in g. update advances input,
 * ducks, objects and explosions unless shop or pause mode is on, and it sets whether the advert
 * manager may change provider. draw renders the background and moves the camera. It then draws the
 * tile layers in order, inserting the sprite pass before the first layer whose zValue is below 65,
 * and finishes with explosions, the GUI, the fade overlay and the duck sound volume. The
 * coordinate helpers convert between screen and game space using g.cameraPos and g.zoom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Snippets;
using TordeNo.Gui;
using Android.Util;
using Android.Content;

 namespace TordeNo
{
    class GameClass
    {
      private BasicEffect renderEffect;
      private int totalRenderedLayers;
      private int _fadeX;
      private int _fadeY;
 
        /// <summary>
        /// Must run inside a begun game sprite batch. mspMan.begin and end bracket the sprite calls
        /// with the camera position, and objects without an animation are skipped.
        /// </summary>
        private void renderSprites(){
            Tutorial.draw(g.tordeNoTime);

            g.mspMan.begin(g.cameraPos);
            g.krusty.render();
            for (int i = 0; i < g.gameObjectList.Count(); i++)
            {
                if (g.gameObjectList[i].animation != null) g.gameObjectList[i].render();         
            }

            for (int i = 0; i < g.duckList.Count(); i++)
            {
                g.duckList[i].render();
            }
    
            g.mspMan.end(g.GraphicsDevice);
        }
       
         
        /// <summary>
        /// Shop and pause both stop the simulation, but messages, the in-game menu and the fadeout
        /// still advance every call.
        /// </summary>
        public void update(TordeNoTime gameTime)
        {
            int i;
            bool bUpdate = true;
            Profiler.startStopwatch(0);

            if (g.shopMode)
            {
                Shop.updateShop();
                bUpdate = false;
            }

            if (g.pauseMode)
            {
                 bUpdate = false;
            }

            if (bUpdate)
            {
				g.keyb.live();
                // Level time advances by a fixed 16 ms per update, not by measured time.
                g.currentLevelMilis += 16; /* might be 15.78 */
                GameObject.checkRatsGlobalProcess();
                DoorSwitch.live();

				// Iterates backwards so that RemoveAt does not shift the next duck into an index
				// already passed; liveRat returning true means the duck is removed.
				for (i = g.duckList.Count - 1; i >= 0; i--) {
					if (g.duckList [i].liveRat ()) {
						g.duckList.RemoveAt (i);
					}
				}
	
				// Iterates forwards, so after a removal i is decremented to revisit the element
				// that shifted into this slot.
				for (i = 0; i < g.gameObjectList.Count; i++) {
					bool bAlive = g.gameObjectList [i].liveObject ();
					if (!bAlive) {
						g.gameObjectList.Remove (g.gameObjectList [i]);
						i--;
					}
				}
                if (g.krusty != null && !g.endingLevel){
                    g.krusty.controller();
                }
				
				Explosion.processExplosionTiles();

				// The provider may not change while gameplay runs; it is allowed again in shop or
				// pause mode.
				if (g.dorrarenAdvertManager != null)
				{
                    g.dorrarenAdvertManager.setCanChangeProvider(false);
                    
				}
            }else
			{
				if (g.dorrarenAdvertManager != null)
				{
                    g.dorrarenAdvertManager.setCanChangeProvider(true);
                   
				}	
			}
		
            IngameMessage.generateGameMessages();

            IngameMenu.update(g.tordeNoTime);
            if (g.endingLevel)
            {
                
                    // Adds 0.2 per millisecond; at 16 ms per frame that is 3.2 per frame, so full
                    // black (255) is reached after about 80 frames.
                    g.fadeout += 0.2f * g.tordeNoTime.milisThisFrame;
                    if (g.fadeout >= 255)
                    {
                        g.fadeout = 255;
                    }
                
            }
            Profiler.stopStopwatch(0);
        }

        /// <summary>
        /// Example: with zoom 2 and camera (100,50), screen (40,20) becomes (20,10) plus the
        /// camera, giving (120,60).
        /// </summary>
        public Vector2 screenToGame(Vector2 screenPos)
        {
            screenPos /= g.zoom;
            float x=screenPos.X + g.cameraPos.X;
            float y=screenPos.Y + g.cameraPos.Y;
            return new Vector2(x,y);
        }

        /// <summary>
        /// Inverse of screenToGame; with noZoom it returns the camera-relative offset without
        /// scaling.
        /// </summary>
        public Vector2 gameToScreen(Vector2 gamePos, bool noZoom=false)
        {
            float x = gamePos.X - g.cameraPos.X;
            float y = gamePos.Y - g.cameraPos.Y;

            if (noZoom) return new Vector2(x, y);
            
            return new Vector2(x*g.zoom, y*g.zoom);

        }


        public static Vector2 screenToGameForLayer(Vector2 screenPos, int nLayer)
        {
            screenPos /= g.zoom;
            float x = screenPos.X + g.cameraPos.X;
            float y = screenPos.Y + g.cameraPos.Y;
            return new Vector2(x, y);
        }
        public static Vector2 gameToScreenForLayer(Vector2 gamePos, int nLayer)
        {
            float x = gamePos.X - g.cameraPos.X;
            float y = gamePos.Y - g.cameraPos.Y;
            return new Vector2(x*g.zoom, y*g.zoom);

        }

    

        /// <summary>
        /// Draws prebuilt vertex batches through a BasicEffect with an orthographic projection,
        /// skipping batches whose tile rectangle lies outside the visible tile range. Tiles are 8
        /// pixels, so a top-left game position of (100,40) gives viewMinX 12 and viewMinY 5.
        /// </summary>
        private void renderOptimizedLayer(int nLayer, LayerBatcher optimizedLayer){
            int sTile = 8;
            if (optimizedLayer == null) return;
            if (optimizedLayer.layersPerBmp == null) return;

            // Converts game resolution to real screen pixels and combines that with g.zoom to size
            // the projection.
            float screenScale = (float)g.screenWidth / g.gameWidth;
            float zoom = screenScale * g.zoom;
            TileLayer pLayer = g.map.layerList[nLayer];

            Vector2 topLeftPos = screenToGameForLayer(new Vector2(0, 0), nLayer);
            Vector2 bottomRightPos = screenToGameForLayer(new Vector2(g.gameWidth, g.gameHeight), nLayer);
            int viewMinX = (int)(topLeftPos.X / sTile);
            int viewMinY = (int)(topLeftPos.Y / sTile);
            int viewMaxX = (int)(bottomRightPos.X / sTile);
            int viewMaxY = (int)(bottomRightPos.Y / sTile);

            // Extends the range by one so a partly visible tile at the right or bottom edge is
            // kept.
            viewMaxX++;
            viewMaxY++;
            // The effect is created once and then reused on later calls.
            if (renderEffect == null)
            { renderEffect = new BasicEffect(g.GraphicsDevice); }

            renderEffect.TextureEnabled = true;          
            renderEffect.Texture = null;
            renderEffect.VertexColorEnabled = false;
            renderEffect.World = Matrix.Identity;
            renderEffect.Projection = Matrix.CreateOrthographic(g.screenWidth / zoom,
            g.screenHeight / zoom, -10, 10);

            // Layer speeds are fixed point where 65536 means 1.0, so a speed of 32768 scrolls the
            // layer at half the camera movement.
            int camPosX = (int)(g.cameraPos.X * pLayer.speedY / 65536f);
            int camPosY = (int)(g.cameraPos.Y * pLayer.speedY / 65536f);
            camPosX -= (int)((pLayer.posX * (pLayer.speedX / 65536f)) / g.zoom);
            camPosY -= (int)((pLayer.posY * (pLayer.speedY / 65536f)) / g.zoom);
            Vector3 lookAt = new Vector3(-camPosX, camPosY, 0);

            // CreateOrthographic centres the view on the origin, so the translation is shifted by
            // half the visible width and height to put the camera position at the top-left.
            lookAt.X -= g.screenWidth / 2 / (zoom);
            lookAt.Y += g.screenHeight / 2 / (zoom);
            renderEffect.View = Matrix.CreateTranslation(lookAt);
            // Each list shares one texture, taken from its first batch; Apply must follow the
            // texture change so it reaches the device.
            foreach (List<LayerBatch> batches in optimizedLayer.layersPerBmp){
                if (batches.Count() < 1) continue;
                renderEffect.Texture = batches[0].tex;
                renderEffect.CurrentTechnique.Passes[0].Apply();
                foreach (LayerBatch batch in batches){
                    // Batch x, y, w and h are in tiles and are compared with the visible tile
                    // range.
                    if (viewMinX > batch.x + batch.w) continue;
                    if (viewMinY > batch.y + batch.h) continue;
                    if (viewMaxX < batch.x) continue;
                    if (viewMaxY < batch.y) continue;
                    g.GraphicsDevice.SetVertexBuffer(batch.vertexBuffer);
                    // Each triangle uses three vertices, so the primitive count is VertexCount /
                    // 3.
                    g.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, batch.vertexBuffer.VertexCount / 3);
                    totalRenderedLayers++;
                }
            }
        }

        /// <summary>
        /// Draws a layer tile by tile into gameSpriteBatch, which must already be begun.
        /// </summary>
        private void renderLayer(int nLayer)
        {
            int sTile;
            int x, y;
            sTile = 8;

            int counter = 0;
            TileLayer pLayer = g.map.layerList[nLayer];
            Vector2 topLeftPos = screenToGameForLayer(new Vector2(0, 0), nLayer);
            Vector2 bottomRightPos = screenToGameForLayer(new Vector2(g.gameWidth, g.gameHeight), nLayer);
            int viewMinX = (int)(topLeftPos.X / sTile);
            int viewMinY = (int)(topLeftPos.Y / sTile);
            int viewMaxX = (int)(bottomRightPos.X / sTile);
            int viewMaxY = (int)(bottomRightPos.Y / sTile);

            viewMaxX++; viewMaxY++;

            // Clamping keeps i + j * sizeX inside the layer's data array.
            if (viewMinY < 0) viewMinY = 0;
            if (viewMaxY >= pLayer.sizeY) viewMaxY = pLayer.sizeY;
            if (viewMinX < 0) viewMinX = 0;
             if (viewMaxX >= pLayer.sizeX) viewMaxX = pLayer.sizeX;          

            int camPosX = (int)((g.cameraPos.X * pLayer.speedY) / 65536f);
            int camPosY = (int)((g.cameraPos.Y * pLayer.speedY) / 65536f);

            // For layers whose speed is not 1.0, the visible range computed above does not match,
            // so the whole layer is drawn.
            if (pLayer.speedX != 65536 || pLayer.speedY != 65536)
            {
                viewMinY = 0;
                viewMinX = 0;
                viewMaxX = pLayer.sizeX;
                viewMaxY = pLayer.sizeY;
            }
            camPosX -= (int)((pLayer.posX * (pLayer.speedX / 65536f)) / g.zoom);
            camPosY -= (int)((pLayer.posY * (pLayer.speedY / 65536f)) / g.zoom);


            
            for (int j = viewMinY; j < viewMaxY; j++)
            {
                int ponty = j * sTile - camPosY;

                for (int i = viewMinX; i < viewMaxX; i++)
                {
                    int pontx = i * sTile - camPosX;
                   
                        TileData tileData = pLayer.data[i + j * pLayer.sizeX];

                      

                        // A bmpID of 255 marks an empty cell.
                        if (tileData.bmpID != 255)
                        {        
                            Texture2D bmpTexture = g.map.bmpList[tileData.bmpID].tex;
                            // The index packs column and row as index % 256 and index / 256.
                            // Source cells are 10 px apart with a 1 px border, so index 515 gives
                            // x 3, y 2 and a source at (31,21).
                            x = tileData.index % 256;
                            y = tileData.index / 256;
                            
                            g.gameSpriteBatch.Draw(bmpTexture, new Microsoft.Xna.Framework.Rectangle(pontx, ponty + 1, sTile, sTile), new Microsoft.Xna.Framework.Rectangle(x*10 + 1, y*10+1, 8, 8), Color.White);
                            counter++;
                        }
                    }
                }
               
            }


        /// <summary>
        /// Centres the camera on krusty, whose coordinates divide by 256 to reach pixels. It then
        /// clamps the camera to the map edges using the size of the last layer, and finally adds
        /// the explosion shake.
        /// </summary>
        private void controlCameraPosition()
        {

            g.cameraPos = new Vector2(g.krusty.x / 256.0f, g.krusty.y / 256.0f);
            g.cameraPos.X -= g.gameWidth / 2 / g.zoom;
          

            if (!g.advertsShown)
            {
                g.cameraPos.Y -= g.gameHeight / 2 / g.zoom;
            }else
            {
              // With adverts shown the view is centred as if 80 pixels taller, so the player sits
              // 40/zoom lower to clear the top strip.
              g.cameraPos.Y -= (g.gameHeight+80) / 2 / g.zoom;
            }
     
            int lastId = g.map.layerList.Count() - 1;
            TileLayer pLayer = g.map.layerList[lastId];
            // If the map's bottom-right corner falls inside the screen, the camera is pulled back
            // so no empty space shows past the edge.
            Vector2 bottomRightPos = gameToScreen(new Vector2(pLayer.sizeX*8, pLayer.sizeY*8), false);
            if (bottomRightPos.X < g.gameWidth)
            {
                g.cameraPos.X -= (g.gameWidth - bottomRightPos.X)/g.zoom;
            }
            if (bottomRightPos.Y < g.gameHeight)
            {
                g.cameraPos.Y -= (g.gameHeight - bottomRightPos.Y) / g.zoom;
            }

            int rAdv = 0;
            if (g.advertsShown)
            {
                rAdv = 80;
            }

            // The top-left clamp runs after the bottom-right one, so on a map smaller than the
            // screen the map stays pinned to the top-left. With adverts shown the map top is
            // pinned at y = 80.
            Vector2 topLeftPos = gameToScreen(new Vector2(0, 0), false);
            if (topLeftPos.X > 0)
            {
                g.cameraPos.X += (topLeftPos.X) / g.zoom;
            }

            if (topLeftPos.Y > rAdv)
            {
                g.cameraPos.Y += (topLeftPos.Y - rAdv) / g.zoom;
            }

            //screen shake
            g.cameraPos.X += (float)(0.05f * g.explosionCameraShakeAmplitude * Math.Sin(g.tordeNoTime.totalMilis / 10f));
            // X and Y use different sine periods so the shake does not move along a straight line.
            g.cameraPos.Y += (float)(0.05f * g.explosionCameraShakeAmplitude * Math.Sin(g.tordeNoTime.totalMilis / 15f));

        }
		/// <summary>
		/// Draws sprite 20 of objects1Anim at scale 3 with the text "x" followed by the price,
		/// centred 15 px to the right.
		/// </summary>
		public static void renderMonedaAmbPreu(int x, int y, int preu){
	            g.mspMan.render(g.guiSpriteBatch, g.objects1Anim, 20, x, y, 0, false, 255, 3.0f);
	            g.ingameFont.setScale(1f);
	            g.ingameFont.print(g.guiSpriteBatch, x+15, y, string.Format("x{0}", preu), PrintFlags.Centered);
	        }

        private void renderScoreboard()
        {

            // Shows the level banner during the first second, except in replay mode and on levels
            // 1 and 6; world and sublevel are displayed 1-based.
            if (g.currentLevelMilis < 1000 && !ReplayHelper.isReplayModeActive() && g.currentLevel != 1 && g.currentLevel != 6)
            {
                g.defaultFont.setScale(2f, 2f);
                g.defaultFont.print(g.guiSpriteBatch, g.guiWidth >> 1, g.guiHeight / 2 - 110, string.Format("LEVEL {0}-{1}",g.currentWorld+1, g.currentSubLevel+1), PrintFlags.Centered | PrintFlags.Middle);
            }

            // The counter rises once per draw, and the coin total is shown only while it is below
            // 120.
            g.showMoneyTimeRemaining++;
            if (g.money > 0 && g.showMoneyTimeRemaining < 120) {
            	renderMonedaAmbPreu(g.guiWidth - 210, 70, g.money);}
            

            int i;
            int xBase = 488 + 0;
            int yBase = 8;

            // Draws six slots 40 px apart, using sprite 21 for indices below krusty.life and
            // sprite 23 for the rest.
            for (i = 0; i < 6; i++)
            {
                int nSprite = 23;
                if (i < g.krusty.life) nSprite = 21;
                g.mspMan.render(g.guiSpriteBatch, gt.getObjectsMSP(), nSprite, xBase + i * 40, yBase, 0.0f, false, 255, 2);
            }
      
          if (!g.shopMode)
          renderJumpActionGrabMode1();
        }
        private void renderJumpActionGrabMode1()
        {

            renderMarcObjecte(getGrabButtonPlace());

            if (g.krusty.maleta != null)
            {
                renderObjecte(getGrabButtonPlace());
            }

            // Above level 4 the button alpha falls from 128 by 0.03 per ms, down to 96, or 32
            // above level 10. Example: at 1000 ms it is 98, and at 2000 ms the value 68 is clamped
            // to 96.
            float alpha = (float)128.0;
            if (g.currentLevel > 4)
            {
               
                alpha = alpha - g.currentLevelMilis * 0.03f;

                float minAlpha = 96;
                if (g.currentLevel > 10)
                {
                    minAlpha = 32;
                }
                if (alpha < minAlpha)
                {
                    alpha = minAlpha;
                }
            }
            


            if (g.cfg.controlMethod != ControlMethod.Keyboard)
            {
                g.guiSpriteBatch.Draw(g.img.miscButtons, getActionButtonPlace(), new Microsoft.Xna.Framework.Rectangle(96, 0, 96, 96), new Color(255, 255, 255, (int)alpha));
                g.guiSpriteBatch.Draw(g.img.miscButtons, getJumpButtonPlace(), new Microsoft.Xna.Framework.Rectangle(0, 0, 96, 96), new Color(255, 255, 255, (int)alpha));

            }

            if (g.cfg.controlMethod == ControlMethod.InScreenControls)
            {
                alpha = 255;
                if (g.currentLevel > 10)
                {
                    alpha = 128;
                }

            
                Microsoft.Xna.Framework.Rectangle dpadOuter = new Microsoft.Xna.Framework.Rectangle(80, g.guiHeight - 96 - 32, 96, 96);
                g.guiSpriteBatch.Draw(g.img.miscButtons, dpadOuter, new Microsoft.Xna.Framework.Rectangle(2, 0 + 107, 96, 96), new Color(255, 255, 255, (int)alpha));
              
                Microsoft.Xna.Framework.Rectangle dpadInner  = new Microsoft.Xna.Framework.Rectangle(dpadOuter.X + 48 - 11, dpadOuter.Y + 48 - 11, 22, 22);
                // The inner knob moves horizontally by the axis X value times 48 pixels.
                Vector2 move = g.virtualPad.getAxis();
                dpadInner.X += (int)(move.X * 48);
                g.guiSpriteBatch.Draw(g.img.miscButtons, dpadInner, new Microsoft.Xna.Framework.Rectangle(105 + 9+0, 124 + 9, 22, 22), new Color(255, 255, 255, 255));
            }


            // The keyboard hint fades from 255 at 0.03 per ms and disappears after 8500 ms; on
            // level 1 it stays fully opaque.
            if (g.cfg.controlMethod == ControlMethod.Keyboard)
            {
                alpha = (float)255.0;

                alpha = alpha - g.currentLevelMilis * 0.03f;

                if (g.currentLevel==1){
                    alpha = 255;
                }

                if (alpha > 0)
                {
                       Microsoft.Xna.Framework.Rectangle srcRect;

                       int ww = 256;
                       int hh = 120 - 4;

                       srcRect = new Microsoft.Xna.Framework.Rectangle(256, 140, ww, hh);
                       Microsoft.Xna.Framework.Color guiColor = new Microsoft.Xna.Framework.Color(255, 255, 255, (int)alpha);
                       g.guiSpriteBatch.Draw(g.img.miscButtons, new Vector2(32, g.guiHeight - 128), srcRect, guiColor);
                }
 
            }
    
        }

       /// <summary>
       /// Button rectangles are in GUI coordinates, anchored to the right edge via g.guiWidth.
       /// </summary>
       public Rectangle getGrabButtonPlace()
        {
           return new Rectangle(g.guiWidth - 96 - 16 + 4, 248, 90, 90);
        }
        public Rectangle getJumpButtonPlace()
        {
           return new Rectangle(g.guiWidth - 96 - 16, g.guiHeight - 96 - 16, 96, 96);
        }

        public Rectangle getActionButtonPlace()
        {
            return new Rectangle(g.guiWidth - 96 - 16, 128, 96, 96);
        }
    
        private void renderMarcObjecte(Rectangle dstRect)
        {
           

            int x = dstRect.X;
            int y = dstRect.Y;

            g.guiSpriteBatch.Draw(g.img.miscButtons, new Microsoft.Xna.Framework.Rectangle(x, y, 90, 90), new Microsoft.Xna.Framework.Rectangle(96 * 2 + 5, 96 * 0 + 3, 90, 90), Color.White);

            // On level 1 the label is hidden for the last 256 ms of every 1024 ms, making it
            // blink.
            if (g.currentLevel == 1 && g.tordeNoTime.totalMilis % 1024 > 768) { return; }

            var srcRectPrendre = new Microsoft.Xna.Framework.Rectangle(304-12, 0 + 18, 62, 22);
            if (g.krusty.maleta != null)
            {
                srcRectPrendre = new Microsoft.Xna.Framework.Rectangle(304-12, 26 + 18, 62, 22);
            }


            g.guiSpriteBatch.Draw(g.img.miscButtons, new Microsoft.Xna.Framework.Rectangle(x + 15, y - 8, 62, 22), srcRectPrendre, Color.White);

         
        }

        /// <summary>
        /// Subtracting the sprite's start metrics puts the top-left of its drawn area 20 px inside
        /// the frame.
        /// </summary>
        private void renderObjecte(Rectangle dstRect)
        {
            int x = dstRect.X;
            int y = dstRect.Y;


            x += 20; y += 20;
            int nSprt = g.krusty.maleta.getSprite();

              int start_x, start_y, end_x, end_y;
              gt.getSpriteMetrics(gt.getObjectsMSP(), nSprt, out start_x, out start_y, out end_x, out end_y);
              g.mspMan.render(g.guiSpriteBatch, gt.getObjectsMSP(), nSprt, x - start_x, y - start_y, 0, false, 255, 3.0f);
           
        }

        /// <summary>
        /// Each duck within 170 px of krusty adds 1 - d/170, and the sum is divided by
        /// g.nLevelDucks with a floor of 0.1. Example: ducks at 85 and 0 with nLevelDucks 4 give
        /// (0.5 + 1) / 4 = 0.375. With no ducks the volume is 0.
        /// </summary>
        private void processDuckSound()
        {
            int i;

         

            float sRequiredVol = 0;
           
            {
              float rMaxDistance = 170;
              for(i=0;i<g.duckList.Count;i++){
                  
                 // Shifting krusty's coordinates by 8 bits converts them to pixels to match the
                 // duck positions.
                 float rDistance = (float) Math.Sqrt(gt.getDistanceToObjectSQR(g.duckList[i],g.krusty.x >>8,g.krusty.y >>8));
                  if (rDistance > rMaxDistance) continue;
                   float rRelativeDistance =  1 - rDistance / rMaxDistance;

                   sRequiredVol += rRelativeDistance;
              }
  
            }
           sRequiredVol /= g.nLevelDucks;
           sRequiredVol = Math.Max(sRequiredVol, 0.1f);

           if (g.duckList.Count == 0)
           {
               sRequiredVol = 0;
           }
            Sound.changeDuckVolume(sRequiredVol);
        }

        private void drawExposionableTiles()
        {
            // anti_zoom cancels the zoom that gameToScreenForLayer applies, leaving
            // camera-relative game coordinates for the game batch.
            float anti_zoom = 1.0f / g.zoom;
            if (g.explosionableTileArray == null) return;

            for (int i = 0; i < g.explosionableTileArray.Length; i++)
            {
               
                if (g.explosionableTileArray[i] != null)
                {
                    var  explosionableTile = new Rectangle(0, 96 + 16, 16, 16);
                    // Egypt levels take the tile image from 32 px further right.
                    if (g.isEgypt) { explosionableTile.X += 32; }
                    var dstRect = new Microsoft.Xna.Framework.Rectangle(0, 96 + 12 + 4, 16, 16);

                    Vector2 position = new Vector2(g.explosionableTileArray[i].x * 8, g.explosionableTileArray[i].y * 8);
                    Vector2 drawingpos = gameToScreenForLayer(position, g.explosionableBaseLayer);
                    dstRect.X = (int)(drawingpos.X * anti_zoom) + 1;
                    dstRect.Y = (int)(drawingpos.Y * anti_zoom) + 1;
                    g.gameSpriteBatch.Draw(g.img.spritesAlone, dstRect, explosionableTile, Color.White);
                }
            }
        }

        /// <summary>
        /// Draws the backdrop at 0.1 of the camera movement inside its own batch. The listed levels
        /// draw none, some levels get fixed offsets, and levels 25 and 47 stretch it by 1.2.
        /// </summary>
        private void renderBackground()
        {
            float factorX = 1.0f;
            if (g.currentLevel == 4 || g.currentLevel == 10 || g.currentLevel == 27 || g.currentLevel == 33) return;

            GTools.beginGameSpriteBatch(null);     
            
            float x = - g.cameraPos.X * 0.1f;
            float y =  -g.cameraPos.Y * 0.1f;

             if (g.currentLevel == 17) { y += 64; }
             if (g.currentLevel == 23) { x += 44; y += 32; }

             if (g.currentLevel == 25 || g.currentLevel==47) { factorX = 1.2f; }
           

             var dstRect = new Microsoft.Xna.Framework.Rectangle((int)(x), (int)(y), (int)(factorX * g.gameWidth / g.zoom), (int)(factorX * g.gameHeight / g.zoom));
           
            if (g.isSpaceship == true)
            {
                 g.gameSpriteBatch.Draw(g.img.earth, dstRect, Color.White);
            }
            else
            {
                  g.gameSpriteBatch.Draw(g.img.egypt, dstRect, Color.White);
            }
           g.gameSpriteBatch.End();
        }

   


        public void draw(TordeNoTime gameTime)
        {
            int i;

            bool _renderedSprites = false;
            bool _renderedExits = false;
            Profiler.startStopwatch(2);
            Snippets.FramerateCalculator.newFrame(g.tordeNoTime);

      


            g.GraphicsDevice.Clear(Color.Black);
            // renderBackground reads g.cameraPos before controlCameraPosition updates it for this
            // frame.
            renderBackground();
			controlCameraPosition();

          
            totalRenderedLayers = 0;
            for (i = 0; i < g.map.layerList.Count(); i++)
            {
                // Sprites are drawn once, just before the first layer with zValue below 65, so
                // earlier layers appear behind them. Doors follow the same pattern for the first
                // layer at 64 or below.
                if (_renderedSprites == false && g.map.layerList[i].zValue < 65)
                {
                    _renderedSprites = true;
                    GTools.beginGameSpriteBatch(null);
                    DoorSwitch.draw();
                    drawExposionableTiles();
                    renderSprites();
                   
                    g.gameSpriteBatch.End();
                }

                if (_renderedExits == false  && g.map.layerList[i].zValue <= 64)
                {
                   
                    Door.renderAllDoors();
                    _renderedExits = true;
                }
        
                // Only layers moving at exactly 1.0 are drawn here, through their batches. Depth
                // testing and culling are off so triangles of either winding are shown.
                if (g.map.layerList[i].speedX == 65536 && g.map.layerList[i].speedY == 65536)
                {
                    g.GraphicsDevice.DepthStencilState = DepthStencilState.None;
                    g.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                    renderOptimizedLayer(i, g.optimizedLayerList[i]);
                }

            }

            // If no layer had zValue below 65, sprites are drawn after all layers.
            if (_renderedSprites == false)
            {
                GTools.beginGameSpriteBatch(null);
                renderSprites();
                g.gameSpriteBatch.End();
            }

     
            GTools.beginGameSpriteBatch(null);
                 for ( i = 0; i < g.duckList.Count(); i++)
                 {
                     // Ducks in sequence 7 get an extra fixTransportRender pass on top of the
                     // layers.
                     if (g.duckList[i] != null && g.duckList[i].nSeq == 7)
                     {
                         g.duckList[i].fixTransportRender();
                     }
                 }
                
            Explosion.renderExplosions();
            g.gameSpriteBatch.End();
            Snippets.Profiler.stopStopwatch(2);

            GTools.beginGuiSpriteBatch();
            MenuGenerator.RtDraw();
            if (g.shopMode){
                Shop.renderShop();
            }

            // An 80-pixel dark strip matches the 80-pixel offsets used by controlCameraPosition.
            if (g.advertsShown)
            {
                RectangleDrawer.draw(g.guiSpriteBatch,
                            new Microsoft.Xna.Framework.Rectangle(0, 0, g.guiWidth, 80),
                            new Color(0, 0, 0, 224), -1);

            }
 
            renderScoreboard();

            IngameMessage.renderMessages();

            // The overlay alpha follows g.fadeout, covering a 728 by 480 rectangle from _fadeX and
            // _fadeY.
            if (g.fadeout > 0)
            {
                Rectangle dstRect = new Rectangle(_fadeX, _fadeY, _fadeW, _fadeH);
                RectangleDrawer.draw(g.guiSpriteBatch,
                    dstRect,
                    new Color(0, 0, 0, (int)g.fadeout), -1);
            }

            IngameMenu.draw(g.tordeNoTime);

            g.guiSpriteBatch.End();
            // While the level ends, krusty is drawn again after the GUI so it stays above the fade
            // overlay.
            if (g.endingLevel){
                GTools.beginGameSpriteBatch(null);
                g.krusty.render();
                g.gameSpriteBatch.End();
            }

            processDuckSound();

        }

        private int _fadeW = 728;
        private int _fadeH = 480;
    }
}
