using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Android;

namespace TordeNo
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class XNAMain : Microsoft.Xna.Framework.Game
	{
		public const int gameVersion = 1;
		/// <summary>
		/// Tray widths are in pixels for portrait and landscape.
		/// </summary>
		const int cSystemTrayWidthPortrait = 32;
		const int cSystemTrayWidthLandscape = 72;
		public static XNAMain XNAMainInstance;

		/// <summary>
		/// Sets the static instance first so getGameComponent works during the rest of
		/// construction.
		/// </summary>
		public XNAMain()
		{
			XNAMainInstance = this;
			PreInitialization.preInitialize();
			g.graphics = new GraphicsDeviceManager (this);
			Content.RootDirectory = "Content";
			 
			g.graphics.PreferMultiSampling = false;
			g.graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft;
			
			g.graphics.DeviceReset += OnDeviceReset;
			g.graphics.IsFullScreen = true;
			// The fixed step of 1/30 s means Update normally runs 30 times per second, so
			// per-frame timings are about 33 ms.
			IsFixedTimeStep = true;			
			TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 30);
			// The state machine can end the game only through this callback, which calls Exit.
			g.mainFSM = new MainFSM(delegate()
			                        {
				Exit();
			});
		}

		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize()
		{
			g.mainFSM.Initialize();
			base.Initialize();
		}

		/// <summary>
		/// LoadContent will be called once per game and is the place to load
		/// all of your content.
		/// </summary>
		protected override void LoadContent()
		{
			g.GraphicsDevice = this.GraphicsDevice;
			g.Content = this.Content;
			g.mainFSM.LoadContent();
		}

		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload
		/// all content.
		/// </summary>
		protected override void UnloadContent()
		{
		}

		/// <summary>
		/// The state machine hears of activation before the base class raises its own events, and
		/// the same order holds for deactivation and exit.
		/// </summary>
		protected override void OnActivated(object sender, EventArgs args)
		{
			g.mainFSM.OnActivated();
			base.OnActivated(sender, args);
		}

		protected override void OnDeactivated(object sender, EventArgs args)
		{
			g.mainFSM.OnDeactivated();
			base.OnDeactivated(sender, args);
		}

		protected override void OnExiting(object sender, ExitingEventArgs args)
		{
			g.mainFSM.OnExiting();
			base.OnExiting(sender, args);
		}

		/// <summary>
		/// Set from the reset event and consumed in Draw, so the state machine rebuilds graphics
		/// only on the draw path.
		/// </summary>
		bool deviceResetFlag;

		void OnDeviceReset(object sender, EventArgs e)
		{
			deviceResetFlag = true;
		}
		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update(GameTime gameTime)
		{
			g.xnaGameTime = gameTime;
			// The game clock is refilled from the XNA timing in both Update and Draw, so each call
			// sees current values.
			g.tordeNoTime.getDataFromTimespans(gameTime.ElapsedGameTime, gameTime.TotalGameTime);
			g.mainFSM.Update(g.tordeNoTime);
			
			base.Update(gameTime);
		}

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime)
		{
			// The flag is cleared before the handler runs, so one reset is handled once.
			if (deviceResetFlag) {
				deviceResetFlag = false;
				g.mainFSM.OnDeviceReset();
			}
			
			g.xnaGameTime = gameTime;
			g.tordeNoTime.getDataFromTimespans(gameTime.ElapsedGameTime, gameTime.TotalGameTime);
			g.mainFSM.Draw(g.tordeNoTime);
			
			base.Draw(gameTime);
			
		}

		public static Game getGameComponent()
		{
			return XNAMainInstance;
		}

	}
}
