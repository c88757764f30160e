/*
 * Drives shipped levels through GameDriver and checks the outcome in game fields and in rendered
 * pixels. The helpers read the back buffer, map a game point to its back-buffer pixel, read one
 * texel and count objects of one type. Several tests set back the fields they change, such as
 * pause mode, zoom and the exit hook, because later tests read those same fields.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;
using TordeNo;
using Xunit;

/// <summary>
/// Loading, drawing and playing the shipped levels: controls, rules, the in-game menus, the
/// shop, notices and the tutorial.
/// </summary>
public class LevelTests
{
	internal static Color[] screen()
	{
		// One Color per back-buffer pixel, row by row, screenWidth pixels per row.
		Color[] data = new Color[g.screenWidth * g.screenHeight];
		g.GraphicsDevice.GetBackBufferData(data);
		return data;
	}

	static Color pixelAtGame(Color[] data, int x, int y)
	{
		// gameToScreen's result is scaled by screenWidth / gameWidth to reach back-buffer pixels,
		// then flattened as x + y * screenWidth.
		Vector2 p = g.game.gameToScreen(new Vector2(x, y)) * ((float)g.screenWidth / g.gameWidth);
		return data[(int)p.X + (int)p.Y * g.screenWidth];
	}

	static Color texel(Texture2D tex, int x, int y)
	{
		Color[] c = new Color[1];
		// Reads a 1x1 rectangle from mip level 0.
		tex.GetData(0, new Rectangle(x, y, 1, 1), c, 0, 1);
		return c[0];
	}

	static int countType(ObjectType t)
	{
		return g.gameObjectList.Count(o => o.objType == t);
	}

	[Fact]
	public void levelOneLoadsItsMapObjectsAndPlayerAndDrawsThem()
	{
		GameDriver.startLevel(1, ControlMethod.InScreenControls);
		Assert.Equal(2, g.map.layerList.Count);
		Assert.Equal(1, countType(ObjectType.PEDRA_AGAFABLE));
		Assert.Equal(1, countType(ObjectType.DOOR_BLUE));
		Assert.Equal((40, 352), (g.levelIniX, g.levelIniY));
		// Positions are held shifted left by 8 bits, so >> 8 gives the pixel; 352 is stored as
		// 90112.
		Assert.Equal((40, 352), (g.krusty.x >> 8, g.krusty.y >> 8));
		Assert.Equal(6, g.krusty.life);
		Assert.True(g.isSpaceship);
		GameDriver.step(100);
		Assert.NotEmpty(g.duckList);
		Assert.Equal(0f, g.fadeout);

		Color[] shot = screen();
		Assert.Equal(texel(g.map.bmpList[0].tex, 1, 1), pixelAtGame(shot, 100, 360));
		// GUI point (496, 16) is scaled to the screen by the screen-to-GUI ratios, and must show
		// the first texel of sprite 21's first subsprite.
		Assert.Equal(texel(g.objects1Anim.bmpList[g.objects1Anim.spriteList[21].subspriteList[0].texIndex].tex, 0, 0),
			shot[(496 * g.screenWidth / g.guiWidth) + (16 * g.screenHeight / g.guiHeight) * g.screenWidth]);
	}

	[Fact]
	public void layerVerticesPlaceEachTileAndItsTexture()
	{
		GameDriver.startLevel(1);
		LayerBatch first = g.optimizedLayerList[0].layersPerBmp[0][0];
		VertexPositionTexture[] v = new VertexPositionTexture[first.vertexBuffer.VertexCount];
		first.vertexBuffer.GetData(v);
		// The top-left tile is wall tile (0,0), then (1,0): 6 vertices each, y pointing up.
		Assert.Equal(new Vector3(0, 0, 0), v[0].Position);
		// Vertex 4 is the first tile's opposite corner: 8 across and 8 down, written as -8.
		Assert.Equal(new Vector3(8, -8, 0), v[4].Position);
		// Texture coordinates are texel positions divided by the texture size; the second tile
		// starts 10 texels further across, at 11.
		Assert.Equal(new Vector2(1f / first.tex.Width, 1f / first.tex.Height), v[0].TextureCoordinate);
		Assert.Equal(new Vector2(11f / first.tex.Width, 1f / first.tex.Height), v[6].TextureCoordinate);
	}

	[Fact]
	public void aLitBombBreaksTheCrackedBlocksAndTheScreenFollows()
	{
		GameDriver.startLevel(5);
		var wall = g.optimizedLayerList[0].layersPerBmp[0];
		int before = wall.Sum(b => b.vertexBuffer.VertexCount);
		// Level 5 starts with six cracked tiles.
		Assert.Equal(6, g.explosionableTileArray.Count(t => t != null));
		GameDriver.walk(312);
		GameDriver.press(Keys.Space);
		Assert.True(GameDriver.stepUntil(() => countType(ObjectType.BOMB) == 0, 300));
		Assert.True(GameDriver.stepUntil(() => g.explosionableTileArray.All(t => t == null), 100));
		GameDriver.step();
		// Each broken tile must take 24 vertices out of the wall batches, so six take 144.
		Assert.Equal(before - 24 * 6, wall.Sum(b => b.vertexBuffer.VertexCount));
	}

	[Fact]
	public void theKeyboardWalksJumpsGrabsAndDrops()
	{
		GameDriver.startLevel(1);
		GameDriver.walk(70);
		// The walk may end up to 2 pixels either side of 70.
		Assert.InRange(GameDriver.playerX(), 68, 72);
		GameDriver.keys(Keys.Up);
		GameDriver.step(5);
		// Five updates into the jump, the player is above the floor at 352.
		Assert.True(g.krusty.y >> 8 < 352);
		GameDriver.keys();
		GameDriver.step(40);
		Assert.Equal(352, g.krusty.y >> 8);

		GameDriver.walk(136);
		GameDriver.press(Keys.Down);
		// Picking up the stone moves it into maleta and out of the object list.
		Assert.Equal(ObjectType.PEDRA_AGAFABLE, g.krusty.maleta.objType);
		Assert.Equal(0, countType(ObjectType.PEDRA_AGAFABLE));
		GameDriver.walk(200);
		GameDriver.press(Keys.Down);
		Assert.Null(g.krusty.maleta);
		GameObject stone = g.gameObjectList.Single(o => o.objType == ObjectType.PEDRA_AGAFABLE);
		// A dropped stone snaps to the centre of its 16-pixel column: 200 >> 4 = 12, and 12 * 16 +
		// 8 = 200.
		Assert.Equal((200 >> 4) * 16 + 8, stone.x >> 8);
		// The player ends 16 pixels above the floor at 352.
		Assert.Equal(336, g.krusty.y >> 8);
	}

	[Fact]
	public void theScreenPadWalksAndTheButtonsJumpAndAct()
	{
		GameDriver.startLevel(1, ControlMethod.InScreenControls);
		// At sensitivity 2 the touch below reaches the full axis.
		g.cfg.sensitivity = 2;
		GameDriver.touch(2, TouchLocationState.Pressed, 128 + 40, g.guiHeight - 80);
		GameDriver.step(20);
		Assert.True(GameDriver.playerX() > 80);
		Assert.Equal(1f, g.virtualPad.getAxis().X);
		GameDriver.touch(2, TouchLocationState.Released, 128 + 40, g.guiHeight - 80);
		GameDriver.step(3);
		Assert.Equal(0f, g.virtualPad.getAxis().X);
		Rectangle jump = g.game.getJumpButtonPlace();
		GameDriver.touch(3, TouchLocationState.Pressed, jump.Center.X, jump.Center.Y);
		GameDriver.step(3);
		// A jumpIndex other than -1 shows the button started a jump.
		Assert.NotEqual(-1, g.krusty.jumpIndex);
		GameDriver.touch(3, TouchLocationState.Released, jump.Center.X, jump.Center.Y);
		GameDriver.step(40);
	}

	[Fact]
	public void theDevicesTiltWalksThePlayerInAccelerometerMode()
	{
		GameDriver.startLevel(1, ControlMethod.Accelerometer);
		Android.Hardware.Accelerometer.Values[0] = 9.8f;
		GameDriver.step(20);
		Android.Hardware.Accelerometer.Values[0] = 0;
		// After two updates to settle, x must stay put for five updates with no tilt.
		Assert.True(GameDriver.playerX() > 80);
		GameDriver.step(2);
		int x = GameDriver.playerX();
		GameDriver.step(5);
		Assert.Equal(x, GameDriver.playerX());
	}

	[Fact]
	public void actionLastsOneUpdateAndJumpWaitsUntilReleased()
	{
		GameDriver.startLevel(2);
		g.pauseMode = true;
		GameDriver.keys(Keys.Space, Keys.Up);
		g.keyb.live();
		// Each live() call is one read of the keys: action holds for the first read only, while
		// jump stays set while Up is held.
		Assert.True(g.keyb.action && g.keyb.jump);
		g.keyb.live();
		Assert.False(g.keyb.action);
		Assert.True(g.keyb.jump);
		// After releaseJump, jump stays off while Up is still held; only a release and a new press
		// turn it on again.
		g.keyb.releaseJump();
		g.keyb.live();
		Assert.False(g.keyb.jump);
		GameDriver.keys();
		g.keyb.live();
		GameDriver.keys(Keys.Up);
		g.keyb.live();
		Assert.True(g.keyb.jump);
		GameDriver.keys();
		g.pauseMode = false;
	}

	[Fact]
	public void padSensitivityReachesTheFullAxisSooner()
	{
		g.cfg.sensitivity = 0;
		// 24 to the right of x 128 gives half the axis at sensitivity 0 and the full axis at
		// sensitivity 2; x 0 gives -1.
		Assert.Equal(.5f, VirtualPad.axisAt(new Vector2(128 + 24, 0)));
		g.cfg.sensitivity = 2;
		Assert.Equal(1f, VirtualPad.axisAt(new Vector2(128 + 24, 0)));
		Assert.Equal(-1f, VirtualPad.axisAt(new Vector2(0, 0)));
	}

	/// <summary>
	/// Level 1 won as a player wins it: the stone makes a step up the ledge, then back to the start.
	/// </summary>
	[Fact]
	public void winningLevelOneUnlocksAndSavesTheNextAndItsMenuLoadsIt()
	{
		GameDriver.startLevel(1);
		// Reset so that the unlock of the next level can only come from this win.
		g.progress.beatenLevels = 0;
		GameDriver.walk(136);
		GameDriver.press(Keys.Down);
		GameDriver.walk(312);
		GameDriver.press(Keys.Down);
		GameDriver.walk(40);
		Assert.True(GameDriver.stepUntil(() => g.endingLevel, 1500, 10));
		Assert.False(g.gameOver);
		Assert.Equal(1, g.progress.beatenLevels);
		// Progress is replaced and then reloaded, so the checks below read the saved copy.
		g.progress = new GameProgress();
		GameStorage.loadData();
		Assert.Equal(1, g.progress.beatenLevels);
		// World 0, sublevel 1 is level 2; sublevel 2, which is level 3, stays locked.
		Assert.False(GTools.isLevelLocked(0, 1));
		Assert.True(GTools.isLevelLocked(0, 2));

		// Once the fade reaches 255 the end menu is up, and its button at (600, 241) starts the
		// next level.
		Assert.True(GameDriver.stepUntil(() => g.fadeout >= 255, 100));
		GameDriver.step();
		GameDriver.tap(600, 241);
		Assert.Equal(2, g.currentLevel);
		Assert.True(GameDriver.waitFor(() => g.status == FSMStatus.FSM_PLAYING));
	}

	[Fact]
	public void theEndMenusRetryNextWorldAndLeave()
	{
		GameDriver.startLevel(8);
		g.endingLevel = true;
		g.fadeout = 255;
		GameDriver.step();
		GameDriver.tap(600, 241);
		// Level 8 is the last of world 0, so the next level, 9, is in world 1.
		Assert.Equal(9, g.currentLevel);
		GameDriver.waitFor(() => g.status == FSMStatus.FSM_PLAYING);
		Assert.Equal(1, g.currentWorld);
		g.endingLevel = true;
		g.fadeout = 255;
		GameDriver.step();
		// (200, 171) retries the same level.
		GameDriver.tap(200, 171);
		Assert.Equal(9, g.currentLevel);
		GameDriver.waitFor(() => g.status == FSMStatus.FSM_PLAYING);
		Assert.False(g.endingLevel);
		int interstitials = Com.Appbrain.AdService.interstitialRequests;
		g.endingLevel = true;
		g.fadeout = 255;
		GameDriver.step();
		// (200, 301) leaves for the main menu and requests one interstitial.
		GameDriver.tap(200, 301);
		Assert.Equal(FSMStatus.FSM_MENU, g.status);
		Assert.Equal(interstitials + 1, Com.Appbrain.AdService.interstitialRequests);
	}

	[Fact]
	public void fallsEnemiesAndSpikesCostHeartsAndTheLastEndsTheGame()
	{
		// Level 2's teleport lifts the player to a high shelf; walking off it is a fatal fall.
		GameDriver.startLevel(2);
		GameDriver.walk(112);
		GameDriver.press(Keys.Space);
		Assert.True(GameDriver.stepUntil(() => !g.krusty.teleportMode, 100));
		Assert.Equal(64, g.krusty.y >> 8);
		GameDriver.walk(220);
		Assert.True(GameDriver.stepUntil(() => g.krusty.y >> 8 == 352, 100));
		// The fall costs one heart, from 6 to 5.
		Assert.Equal(5, g.krusty.life);

		GameDriver.startLevel(8);
		GameDriver.walk(200);
		Assert.Equal(5, g.krusty.life);
		GameObject enemy = g.gameObjectList.First(o => o.objType == ObjectType.ENEMY1);
		// Invulnerability is cleared and life set to 1, so one touch of the enemy ends the game.
		g.krusty.tempsInvulnerable = 0;
		g.krusty.life = 1;
		g.krusty.x = enemy.x;
		g.krusty.y = enemy.y;
		GameDriver.step();
		Assert.Equal(0, g.krusty.life);
		Assert.True(g.gameOver && g.endingLevel);
	}

	[Fact]
	public void aOneWayPlatformHoldsFromAboveWhereverItsLayerSits()
	{
		GameDriver.startLevel(1);
		TileLayer layer = new TileLayer();
		// Coordinates are in 1/256 pixel: 5 << 11 is 10240, which is 40 pixels; 2048 is 8 pixels
		// and 1024 is 4.
		int top = 5 << 11;
		layer.create(0, top, 1, 1);
		layer.setTile(0, 0, new TileData { bmpID = (byte)g.map.bmpList.FindIndex(b => b.filename.Contains("platform")) });
		// The same box is reported blocked when the last y is the tile's top, and free when that y
		// is 4 pixels lower.
		Assert.False(layer.checkSpace(0, top, 2048, top + 1024, 0, top));
		Assert.True(layer.checkSpace(0, top, 2048, top + 1024, 0, top + 1024));
	}

	[Fact]
	public void theSwitchOpensTheDoorOfItsColour()
	{
		GameDriver.startLevel(10);
		Assert.True(g.isEgypt);
		Assert.Equal(1, countType(ObjectType.DOOR_RED));
		GameDriver.walk(176);
		GameDriver.press(Keys.Space);
		Assert.Equal(0, countType(ObjectType.DOOR_RED));
	}

	[Fact]
	public void thePauseMenuButtonsDoWhatTheySay()
	{
		GameDriver.startLevel(2);
		g.zoom = 2f;
		// (736, 66) opens the pause menu; (600, 186) changes the control method.
		GameDriver.tap(736, 66);
		Assert.True(g.pauseMode);
		ControlMethod control = g.cfg.controlMethod;
		GameDriver.tap(600, 186);
		Assert.NotEqual(control, g.cfg.controlMethod);
		GameDriver.tap(600, 271);
		Assert.Equal(2f, g.zoom);
		GameDriver.tap(600, 351);
		// With zoom at 2, (600, 271) leaves it at 2 and (600, 351) lowers it to 1.75.
		Assert.Equal(1.75f, g.zoom);
		GameDriver.tap(200, 191);
		Assert.False(g.pauseMode);
		GameDriver.step(30);
		GameDriver.tap(736, 66);
		GameDriver.tap(200, 271);
		Assert.True(GameDriver.waitFor(() => g.status == FSMStatus.FSM_PLAYING));
		Assert.False(g.pauseMode);
		// A time under 480 ms, that is 30 updates of 16 ms, shows that (200, 271) restarted the
		// level clock.
		Assert.True(g.currentLevelMilis < 30 * 16);
		GameDriver.tap(736, 66);
		GameDriver.tap(200, 351);
		Assert.Equal(FSMStatus.FSM_MENU, g.status);
		// Zoom is set back for later tests.
		g.zoom = 2f;
	}

	[Fact]
	public void coinsBuyFromTheShopAndTooFewBuyNothing()
	{
		GameDriver.startLevel(6);
		GameDriver.walk(208);
		Assert.Equal(3, g.money);
		g.money = 0;
		GameDriver.press(Keys.Space);
		Assert.True(g.shopMode);
		Assert.Single(g.shopObjectList);
		// With no coins, tapping the item leaves the shop open and gives nothing; (400, 356)
		// closes the shop.
		GameDriver.tap(400, 230);
		Assert.True(g.shopMode);
		Assert.Null(g.krusty.maleta);
		GameDriver.tap(400, 356);
		Assert.False(g.shopMode);

		g.money = 3;
		GameDriver.press(Keys.Space);
		GameDriver.tap(400, 230);
		Assert.False(g.shopMode);
		// With 3 coins the purchase costs one coin and puts a stone in maleta.
		Assert.Equal(2, g.money);
		Assert.Equal(ObjectType.PEDRA_AGAFABLE, g.krusty.maleta.objType);
	}

	[Fact]
	public void aNoticeShowsWhileThePlayerStandsOnIt()
	{
		GameDriver.startLevel(1);
		GameDriver.walk(112);
		// At 112 the player stands on a notice with message 0; 40 further on, the scan finds none.
		Assert.Equal(0, IngameMessage.currentMessage);
		GameDriver.walk(40);
		Assert.Equal(-1, IngameMessage.currentMessage);
	}

	[Fact]
	public void levelOneWritesItsHintsInTheLevel()
	{
		// Counts pure white pixels in the band x 0–500, y 260–330, after one update of the given
		// level.
		int white(int level)
		{
			GameDriver.startLevel(level);
			GameDriver.step();
			Color[] shot = screen();
			int n = 0;
			for (int y = 260; y < 330; y++)
				for (int x = 0; x < 500; x++)
					if (shot[x + y * g.screenWidth] == Color.White)
						n++;
			return n;
		}
		Assert.True(white(1) > 100);
		Assert.Equal(0, white(9));
	}

	[Fact]
	public void aMissingLevelFileEndsTheGame()
	{
		GameDriver.mainMenu();
		Action exit = g.mainFSM.Exit;
		bool quit = false;
		g.mainFSM.Exit = () => quit = true;
		// World 20 has no level file, so initGame must call Exit; the hook is swapped to catch
		// that call, then restored.
		g.currentWorld = 20;
		g.currentSubLevel = 0;
		g.mainFSM.initGame();
		GameDriver.waitFor(() => quit);
		g.mainFSM.Exit = exit;
		Assert.True(quit);
		GameDriver.mainMenu();
	}
}
