using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;
using TordeNo.Menu;
using TordeNo.Networking;

namespace TordeNo
{
	/// <summary>
	/// The game's state machine: boot and loading, the menus, and loading and playing a level. The
	/// state is kept in g.status.
	/// </summary>
	class MainFSM
	{
		const string googleTrackerID = "YOUR_GOOGLE_ANALYTICS_TRACKING_ID";

		/// <summary>
		/// Ends the game; XNAMain hands in its Exit.
		/// </summary>
		public Action Exit;

		volatile bool threadFinished;
		bool levelFileLoaded;
		bool levelEndSaved;
		bool backWasDown;
		int milisPlayed;

		public MainFSM(Action exit)
		{
			Exit = exit;
		}

		public void Initialize()
		{
			TouchPanel.EnabledGestures = GestureType.Tap;
		}

		/// <summary>
		/// Sizes, sprite batches and the fonts, so the loading screen can be drawn; the rest of the
		/// content loads in the boot states.
		/// </summary>
		public void LoadContent()
		{
			g.guiWidth = g.gameWidth = 800;
			g.guiHeight = g.gameHeight = 480;
			updateScreenSize();
			g.guiSpriteBatch = new SpriteBatch(g.GraphicsDevice);
			g.gameSpriteBatch = new SpriteBatch(g.GraphicsDevice);
			RectangleDrawer.createTexture(g.GraphicsDevice);
			g.game = new GameClass();
			g.map = new TileMap();

			g.ingameFont = loadFont("fonts/ingame", 26, 24, 7);
			g.adiFont = loadFont("fonts/adi", 62, 60, 18);
			g.raldarenFont = loadFont("fonts/raldaren", 62, 60, 16);
		}

		static KFont2 loadFont(string name, int rowHeight, int fontHeight, int spaceWidth)
		{
			KFont2 font = new KFont2(0);
			font.loadDorrarenFont(g.Content, name, rowHeight, fontHeight);
			font.spaceWidth = spaceWidth;
			return font;
		}

		/// <summary>
		/// The GUI and the game are drawn scaled to the back buffer, which full screen may resize.
		/// </summary>
		static void updateScreenSize()
		{
			g.screenWidth = g.GraphicsDevice.PresentationParameters.BackBufferWidth;
			g.screenHeight = g.GraphicsDevice.PresentationParameters.BackBufferHeight;
			GestureManager.setGUITransformationParameters(0, 0, (float)g.guiWidth / g.screenWidth, (float)g.guiHeight / g.screenHeight);
		}

		public void OnActivated()
		{
			g.deactivated = false;
		}

		/// <summary>
		/// Leaving the game saves, and a running level is paused.
		/// </summary>
		public void OnDeactivated()
		{
			g.deactivated = true;
			GameStorage.saveData();
			if (g.status == FSMStatus.FSM_PLAYING && !g.endingLevel && !g.pauseMode)
			{
				g.pauseMode = true;
				g.fadeout = 128f;
			}
		}

		public void OnExiting()
		{
			g.exitMode = true;
			saveGameStatus();
			NetThread.stop();
		}

		public void OnDeviceReset()
		{
			if (g.optimizedLayerList != null)
				g.optimizedLayerList = LayerBatcher.createForMap(g.map);
		}

		public void saveGameStatus()
		{
			GameStorage.saveData();
			GameStorage.saveNetworkThreadData();
		}

		public static string getCrashAppString()
		{
			return string.Format("status {0} level {1}", g.status, g.currentLevel);
		}

		public static void reportUnhandledException(Exception e)
		{
			CrashReportHelper.reportUnhandledException(e);
		}

		/// <summary>
		/// Runs inside g's static initialiser, so it must not touch g.
		/// </summary>
		public static string getGoogleTrackerID()
		{
			return googleTrackerID;
		}

		/// <summary>
		/// Seven worlds of eight levels, numbered from 1.
		/// </summary>
		public int getRealLevel(int world, int subLevel)
		{
			return world * 8 + subLevel + 1;
		}

		public void initMainMenu()
		{
			// Returning from a level may show an interstitial.
			if (g.status == FSMStatus.FSM_PLAYING)
				Activity1.maybeShowAppBrain();
			ReplayHelper.stopReplay();
			g.menuManager.clear();
			g.menuManager.addMenu(new MenuMain());
			GameStorage.saveData();
			Music.playCurrentSong();
			g.status = FSMStatus.FSM_MENU;
		}

		public void enterStoreMenu()
		{
			g.menuManager.addMenu(new MenuStore());
		}

		public void initGame()
		{
			g.currentLevel = getRealLevel(g.currentWorld, g.currentSubLevel);
			g.status = FSMStatus.FSM_INIT_GAME;
		}

		public void initGameLoadingReplay()
		{
			g.status = FSMStatus.FSM_GAME_LOADING_REPLAY;
		}

		public void Update(TordeNoTime t)
		{
			updateScreenSize();
			GestureManager.Update(t);
			bool backDown = GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape);
			if (backDown && !backWasDown)
				g.backPressed = true;
			backWasDown = backDown;

			milisPlayed += t.milisThisFrame;
			if (milisPlayed >= 60000)
			{
				milisPlayed -= 60000;
				g.cfg.minutesPlayed++;
			}

			switch (g.status)
			{
				case FSMStatus.FSM_FIRST_LOAD:
					g.status = FSMStatus.FSM_LOAD_CONFIGURATION;
					break;
				case FSMStatus.FSM_LOAD_CONFIGURATION:
					GameStorage.loadData();
					g.loadPassed = true;
					g.cfg.sessions++;
					GameStorage.loadNetworkThreadData();
					NetThread.start();
					g.googleTracker.setUserID(g.cfg.onlineID);
					g.googleTracker.trackStart();
					g.status = FSMStatus.FSM_SECOND_LOAD;
					break;
				case FSMStatus.FSM_SECOND_LOAD:
					threadFinished = false;
					new KThread(loadAudio).Start();
					g.status = FSMStatus.FSM_WAIT_END_SECOND_LOAD;
					break;
				case FSMStatus.FSM_WAIT_END_SECOND_LOAD:
					if (threadFinished)
						g.status = FSMStatus.FSM_THIRD_LOAD;
					break;
				case FSMStatus.FSM_THIRD_LOAD:
					loadGraphics();
					g.status = FSMStatus.FSM_START_MENU;
					break;
				case FSMStatus.FSM_START_MENU:
					initMainMenu();
					break;
				case FSMStatus.FSM_MENU:
					GTools.checkPurchases();
					g.menuManager.Update(t);
					break;
				case FSMStatus.FSM_INIT_GAME:
					ReplayHelper.stopReplay();
					g.status = FSMStatus.FSM_INITIALIZE_LOADING_THREAD;
					break;
				case FSMStatus.FSM_GAME_LOADING_REPLAY:
					ReplayHelper.loadSolution(g.currentLevel);
					g.status = FSMStatus.FSM_INITIALIZE_LOADING_THREAD;
					break;
				case FSMStatus.FSM_INITIALIZE_LOADING_THREAD:
					startLevelLoad();
					break;
				case FSMStatus.FSM_LOAD_LEVEL_WAIT_THREAD:
					if (threadFinished)
						g.status = FSMStatus.FSM_LOAD_LEVEL;
					break;
				case FSMStatus.FSM_LOAD_LEVEL:
					finishLevelLoad();
					break;
				case FSMStatus.FSM_PLAYING:
					g.game.update(t);
					// The progress a won level gives is saved once, when the level ends.
					if (g.endingLevel && !levelEndSaved)
					{
						levelEndSaved = true;
						GameStorage.saveData();
					}
					break;
			}
			// Nothing else reads a back press made while loading.
			if (g.status != FSMStatus.FSM_MENU && g.status != FSMStatus.FSM_PLAYING)
				g.backPressed = false;
		}

		public void Draw(TordeNoTime t)
		{
			g.GraphicsDevice.Clear(Color.Black);
			switch (g.status)
			{
				case FSMStatus.FSM_MENU:
					g.menuManager.Draw(t);
					break;
				case FSMStatus.FSM_PLAYING:
					foreach (LayerBatcher lb in g.optimizedLayerList)
					{
						if (lb != null)
							lb.refresh();
					}
					g.game.draw(t);
					break;
				default:
					GTools.beginGuiSpriteBatch();
					g.ingameFont.setScale(1f);
					g.ingameFont.print(g.guiSpriteBatch, g.guiWidth / 2, g.guiHeight / 2,
						string.Format("LOADING {0}%", g.percentageLoaded), PrintFlags.Centered | PrintFlags.Middle);
					g.guiSpriteBatch.End();
					break;
			}
		}

		/// <summary>
		/// The sounds and the song load on the second-load thread; they need no graphics device.
		/// </summary>
		void loadAudio()
		{
			string[] names = {
				"soundQuack", "soundBombCountdown", "switchOffDoor", "soundGrabDrop", "soundDoor", "soundExplosion1",
				"soundStone1", "soundDoor2", "soundStepEgypt1", "soundStepEgypt2", "soundFallEgypt", "soundStepMetal1",
				"soundStepMetal2", "soundFallMetal", "soundStepIce1", "soundStepIce2", "soundFallIce", "soundDucks1",
				"coin", "getHit", "transport", "menuSelect", "menuBack" };
			for (int i = 0; i < names.Length; i++)
			{
				typeof(g.sfx).GetField(names[i]).SetValue(null, Tools.safeLoadSoundEffect("sfx/" + names[i]));
				g.percentageLoaded = (i + 1) * 50 / names.Length;
			}
			g.currentSong = Tools.safeLoadSong("music/song");
			threadFinished = true;
		}

		void loadGraphics()
		{
			g.img.miscButtons = Tools.safeLoadTexture2D("gfx/miscButtons");
			g.img.spritesAlone = Tools.safeLoadTexture2D("gfx/spritesAlone");
			g.img.earth = Tools.safeLoadTexture2D("gfx/earth");
			g.img.egypt = Tools.safeLoadTexture2D("gfx/egypt");
			g.img.backgroundMenuImage = Tools.safeLoadTexture2D("gfx/backgroundMenu");
			foreach (var field in typeof(g.ui).GetFields())
				field.SetValue(null, Tools.safeLoadTexture2D("ui/" + field.Name));
			g.percentageLoaded = 75;

			g.krustyAnimation = loadAnimation("sprites/player.sas");
			g.ratAnimation = loadAnimation("sprites/ducks.sas");
			g.objects1Anim = loadAnimation("sprites/objects1.sas");
			g.objects2Anim = loadAnimation("sprites/objects2.sas");
			g.objects3Anim = loadAnimation("sprites/objects3.sas");
			g.percentageLoaded = 100;

			g.ownAds.reloadOwnAdInformation();
			if (g.cfg.allowInApp)
			{
				g.inAppManager.setProductListIDs(GTools.productIDs);
				g.inAppManager.setComprats(g.cfg.llistaComprats);
				g.inAppManager.initialize(null, null, g.cfg.iapLogErrors, g.cfg.iapLogAll);
			}
			if (g.cfg.noAdvertsPurchased)
				Activity1.removeAdvertControl();
		}

		static Animation2D loadAnimation(string file)
		{
			Animation2D anim = new Animation2D();
			anim.loadSpriteData(file);
			return anim;
		}

		/// <summary>
		/// Resets what the last level left, sets the world's theme, and parses the map on the
		/// loading thread.
		/// </summary>
		void startLevelLoad()
		{
			g.gameObjectList.Clear();
			g.duckList.Clear();
			g.ratHole.Clear();
			g.shopObjectList.Clear();
			g.ratsOut = 0;
			g.allRatsOut = false;
			g.currentHole = 0;
			g.currentRats = 0;
			g.currentLevelMilis = 0;
			g.endingLevel = false;
			g.gameOver = false;
			g.pauseMode = false;
			g.shopMode = false;
			g.money = 0;
			g.showMoneyTimeRemaining = 120;
			g.nBombsExplodedThisLevel = 0;
			g.explosionCameraShakeAmplitude = 0;
			g.fadeout = 0;
			g.optimizedLayerList = null;
			g.explosionableTileArray = null;
			g.random = new DeterministicRandom();
			Explosion.resetExplosionTiles();
			levelEndSaved = false;

			// Worlds take the spaceship, Egypt and iceland themes in turn.
			g.isSpaceship = g.currentWorld % 3 == 0;
			g.isEgypt = g.currentWorld % 3 == 1;
			g.isIceland = g.currentWorld % 3 == 2;

			g.map = new TileMap();
			threadFinished = false;
			string file = string.Format("levels/level{0}.map", g.currentLevel);
			new KThread(delegate
			{
				try
				{
					levelFileLoaded = g.map.loadMap(file);
				}
				finally
				{
					threadFinished = true;
				}
			}).Start();
			g.status = FSMStatus.FSM_LOAD_LEVEL_WAIT_THREAD;
		}

		/// <summary>
		/// The rest of the level load needs the graphics device, so it runs on the game thread.
		/// </summary>
		void finishLevelLoad()
		{
			if (!levelFileLoaded || g.map.layerList.Count == 0)
			{
				Tools.forceExit(string.Format("Error loading level {0}", g.currentLevel));
				return;
			}
			g.map.loadTextures(g.GraphicsDevice, g.map.bmpList);
			gt.fixMapLayers(g.map);
			loadObjects(g.map.ingameObjectFile);
			gt.fixObjectInformation();
			Door.scanLevel();
			DoorSwitch.scanLevel();
			findExplosionableTiles();
			g.optimizedLayerList = LayerBatcher.createForMap(g.map);
			Shop.fillShop();

			g.krusty.setAnimation(g.krustyAnimation);
			g.krusty.life = 6;
			g.krusty.setSeq(Anim.Stay);
			g.krusty.maleta = null;
			g.krusty.teleportMode = false;
			g.krusty.tempsInvulnerable = 0;
			g.krusty.onPlatform = false;
			g.krusty.lastStableY = g.krusty.y;
			g.keyb = new PlayerControl();
			ReplayHelper.startLevel();
			Music.playCurrentSong();
			g.status = FSMStatus.FSM_PLAYING;
		}

		/// <summary>
		/// Start and end markers set globals while loading; every other object joins the level.
		/// </summary>
		static void loadObjects(string file)
		{
			MemoryStream ms = FileIO.readContentFile(file);
			if (ms == null)
				return;
			KMLReader kml = new KMLReader(ms);
			while (true)
			{
				// A header is read ahead so the end of the file is not taken for an object.
				long position = ms.Position;
				string key;
				if (kml.readHeader(out key) != KMLReaderStatus.Ok)
					break;
				ms.Position = position;

				GameObject go = new GameObject();
				go.loadFromFile(kml);
				if (go.objType != ObjectType.PLAYER_START && go.objType != ObjectType.RAT_START && go.objType != ObjectType.RAT_END)
					g.gameObjectList.Add(go);
			}
		}

		/// <summary>
		/// One overlay per destructible 16-pixel block, on the layer that holds them.
		/// </summary>
		static void findExplosionableTiles()
		{
			List<ExplosionableTileSprite> list = new List<ExplosionableTileSprite>();
			g.explosionableBaseLayer = 0;
			for (int n = 0; n < g.map.layerList.Count; n++)
			{
				TileLayer tl = g.map.layerList[n];
				for (int y = 0; y < tl.sizeY; y += 2)
				{
					for (int x = 0; x < tl.sizeX; x += 2)
					{
						if (tl.getTileProperty(x, y, (int)TileProp.DESTRUCTIBLE) == 0)
							continue;
						list.Add(new ExplosionableTileSprite() { x = x, y = y });
						g.explosionableBaseLayer = n;
					}
				}
			}
			g.explosionableTileArray = list.ToArray();
		}
	}
}
