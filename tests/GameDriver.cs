using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;
using TordeNo;

/// <summary>
/// Boots the game once, as the launcher's activity does but without blocking in Run, and steps
/// it by fixed 33 ms updates, each followed by a draw. Local storage ($HOME) is a temp folder.
/// Input goes through MonoGame's own keyboard list and touch events, which the mouse also feeds.
/// </summary>
static class GameDriver
{
	public static XNAMain game;
	public static string home;
	static int totalMilis;

	public static void boot()
	{
		if (game != null)
			return;
		home = Directory.CreateTempSubdirectory("home").FullName;
		Directory.CreateDirectory(Path.Combine(home, "Documents"));
		Environment.SetEnvironmentVariable("HOME", home);
		Activity1 activity = new Activity1();
		g.activity = activity;
		g.AndroidAssets = activity.Assets;
		game = new XNAMain();
		game.RunOneFrame();
		waitFor(() => g.status == FSMStatus.FSM_MENU && g.inAppManager.getInAppPurchaseList() != null);
	}

	/// <summary>
	/// drawEvery > 1 skips draws to go faster; nothing in a level's rules happens in a draw
	/// except the doors' opening, which only shows.
	/// </summary>
	public static void step(int updates = 1, int drawEvery = 1)
	{
		for (int i = 0; i < updates; i++)
		{
			totalMilis += 33;
			g.tordeNoTime.getDataFromTimespans(TimeSpan.FromMilliseconds(33), TimeSpan.FromMilliseconds(totalMilis));
			g.mainFSM.Update(g.tordeNoTime);
			if (totalMilis / 33 % drawEvery == 0)
				g.mainFSM.Draw(g.tordeNoTime);
		}
	}

	public static bool stepUntil(Func<bool> done, int maxUpdates, int drawEvery = 1)
	{
		for (int i = 0; i < maxUpdates && !done(); i++)
		{
			step(1, drawEvery);
			if (g.status != FSMStatus.FSM_PLAYING && g.status != FSMStatus.FSM_MENU)
				System.Threading.Thread.Sleep(5);
		}
		return done();
	}

	/// <summary>
	/// For work done on other threads: steps for up to ten seconds of real time.
	/// </summary>
	public static bool waitFor(Func<bool> done)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.ElapsedMilliseconds < 10000)
		{
			step();
			System.Threading.Thread.Sleep(10);
		}
		return done();
	}

	public static void mainMenu()
	{
		boot();
		keys();
		g.mainFSM.initMainMenu();
		step(2);
	}

	/// <summary>
	/// Starts a level (1..56) the way the sub-level menu does.
	/// </summary>
	public static void startLevel(int level, ControlMethod control = ControlMethod.Keyboard)
	{
		boot();
		keys();
		g.cfg.controlMethod = control;
		g.currentWorld = (level - 1) / 8;
		g.currentSubLevel = (level - 1) % 8;
		g.mainFSM.initGame();
		waitFor(() => g.status == FSMStatus.FSM_PLAYING);
	}

	public static int playerX()
	{
		return g.krusty.x >> 8;
	}

	static bool resting()
	{
		return g.krusty.jumpIndex == -1 && (g.krusty.nSeq == 0 || g.krusty.nSeq == 4);
	}

	/// <summary>
	/// Holds an arrow until the player is within 2 pixels of x or stops moving, then lets go.
	/// </summary>
	public static void walk(int x)
	{
		int last = playerX(), still = 0;
		for (int i = 0; i < 600 && Math.Abs(x - playerX()) > 2 && still < 15; i++)
		{
			keys(x > playerX() ? Keys.Right : Keys.Left);
			step();
			still = playerX() == last ? still + 1 : 0;
			last = playerX();
		}
		keys();
		stepUntil(resting, 100);
	}

	public static void press(Keys key)
	{
		keys(key);
		step();
		keys();
		step(10);
		stepUntil(resting, 100);
	}

	public static void keys(params Keys[] pressed)
	{
		typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new List<Keys>(pressed) });
	}

	/// <summary>
	/// A touch at a GUI position (the GUI is scaled to the screen).
	/// </summary>
	public static void touch(int id, TouchLocationState state, int guiX, int guiY)
	{
		Vector2 screen = new Vector2(guiX * g.screenWidth / (float)g.guiWidth, guiY * g.screenHeight / (float)g.guiHeight);
		typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) })
			.Invoke(null, new object[] { id, state, screen });
	}

	/// <summary>
	/// Presses and releases at a GUI position, which makes a tap, then lets the game read it.
	/// </summary>
	public static void tap(int guiX, int guiY)
	{
		touch(1, TouchLocationState.Pressed, guiX, guiY);
		touch(1, TouchLocationState.Released, guiX, guiY);
		step();
		step();
	}
}
