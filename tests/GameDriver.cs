using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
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
		stepUntil(() => g.status == FSMStatus.FSM_MENU, 300);
	}

	public static void step(int updates = 1)
	{
		for (int i = 0; i < updates; i++)
		{
			totalMilis += 33;
			g.tordeNoTime.getDataFromTimespans(TimeSpan.FromMilliseconds(33), TimeSpan.FromMilliseconds(totalMilis));
			g.mainFSM.Update(g.tordeNoTime);
			g.mainFSM.Draw(g.tordeNoTime);
		}
	}

	public static bool stepUntil(Func<bool> done, int maxUpdates)
	{
		for (int i = 0; i < maxUpdates && !done(); i++)
		{
			step();
			if (g.status != FSMStatus.FSM_PLAYING && g.status != FSMStatus.FSM_MENU)
				System.Threading.Thread.Sleep(5);
		}
		return done();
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

	public static void screenshot(string file)
	{
		Color[] data = new Color[g.screenWidth * g.screenHeight];
		g.GraphicsDevice.GetBackBufferData(data);
		Texture2D t = new Texture2D(g.GraphicsDevice, g.screenWidth, g.screenHeight);
		t.SetData(data);
		using (FileStream fs = File.Create(file))
			t.SaveAsPng(fs, g.screenWidth, g.screenHeight);
	}
}
