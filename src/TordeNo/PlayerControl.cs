using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;

namespace TordeNo
{
	/// <summary>
	/// What the player asks for this update, read once per game update by live() from the control
	/// method of the settings, or from the recording while a solution is replayed. jump and down
	/// stay set from the press until the game releases them; action lasts one update per press.
	/// </summary>
	class PlayerControl
	{
		const int RIGHT = 1, LEFT = 2, JUMP = 4, ACTION = 8, DOWN = 16;
		const float DEAD_ZONE = 0.1f;

		public bool right, left, jump, action, down;
		public float accelerometerNormalizedXAxis;
		int lastKeys;

		public void live()
		{
			int keys;
			float padX, accel;
			if (ReplayHelper.isReplayModeActive())
			{
				ReplayHelper.nextFrame(out keys, out padX, out accel);
			}
			else
			{
				readPlayer(out keys, out padX, out accel);
				ReplayHelper.record(keys, padX, accel);
			}
			g.virtualPad.setAxis(padX);
			// Either way of reading the speed gives the same value, whatever the control method.
			accelerometerNormalizedXAxis = accel != 0 ? accel : padX / 6f;

			right = (keys & RIGHT) != 0;
			left = (keys & LEFT) != 0;
			action = (keys & ACTION) != 0 && (lastKeys & ACTION) == 0;
			if ((keys & JUMP) != 0 && (lastKeys & JUMP) == 0)
				jump = true;
			if ((keys & DOWN) != 0 && (lastKeys & DOWN) == 0)
				down = true;
			lastKeys = keys;
		}

		public void releaseJump()
		{
			jump = false;
		}

		public void releaseDown()
		{
			down = false;
		}

		/// <summary>
		/// Arrows move, up jumps, down grabs or drops and space acts on the keyboard; otherwise the
		/// screen's buttons and either the pad or the device's tilt.
		/// </summary>
		static void readPlayer(out int keys, out float padX, out float accel)
		{
			keys = 0;
			padX = 0;
			accel = 0;
			if (g.cfg.controlMethod == ControlMethod.Keyboard)
			{
				KeyboardState ks = Keyboard.GetState();
				keys = (ks.IsKeyDown(Keys.Right) ? RIGHT : 0) | (ks.IsKeyDown(Keys.Left) ? LEFT : 0) | (ks.IsKeyDown(Keys.Up) ? JUMP : 0)
					| (ks.IsKeyDown(Keys.Space) ? ACTION : 0) | (ks.IsKeyDown(Keys.Down) ? DOWN : 0);
				padX = (keys & RIGHT) != 0 ? 1 : (keys & LEFT) != 0 ? -1 : 0;
				return;
			}
			foreach (TouchLocation touch in TouchPanel.GetState())
			{
				if (touch.State != TouchLocationState.Pressed && touch.State != TouchLocationState.Moved)
					continue;
				Vector2 p = GestureManager.screenPositionToGUI(touch.Position);
				Point pt = new Point((int)p.X, (int)p.Y);
				if (g.game.getJumpButtonPlace().Contains(pt))
					keys |= JUMP;
				if (g.game.getActionButtonPlace().Contains(pt))
					keys |= ACTION;
				if (g.game.getGrabButtonPlace().Contains(pt))
					keys |= DOWN;
				if (g.cfg.controlMethod == ControlMethod.InScreenControls && VirtualPad.isOnPad(p))
					padX = VirtualPad.axisAt(p);
			}
			if (g.cfg.controlMethod == ControlMethod.Accelerometer)
			{
				accel = Android.Hardware.Accelerometer.Values[0] / 9.80665f;
				padX = Math.Clamp(accel * 6, -1f, 1f);
			}
			if (padX > DEAD_ZONE)
				keys |= RIGHT;
			if (padX < -DEAD_ZONE)
				keys |= LEFT;
		}
	}

	/// <summary>
	/// The screen pad GameClass draws at (80, guiHeight-128), 96 pixels wide: its axis runs -1..1
	/// across it, and is 0 while nothing holds it.
	/// </summary>
	class VirtualPad
	{
		Vector2 axis;

		public Vector2 getAxis()
		{
			return axis;
		}

		public void setAxis(float x)
		{
			axis = new Vector2(x, 0);
		}

		/// <summary>
		/// The pad answers a little beyond its drawing, so a thumb can slide off its edge.
		/// </summary>
		public static bool isOnPad(Vector2 guiPosition)
		{
			Rectangle r = new Rectangle(80, g.guiHeight - 128, 96, 96);
			r.Inflate(48, 32);
			return r.Contains((int)guiPosition.X, (int)guiPosition.Y);
		}

		/// <summary>
		/// A higher pad sensitivity reaches the full axis nearer the centre.
		/// </summary>
		public static float axisAt(Vector2 guiPosition)
		{
			float reach = 48 - 12 * g.cfg.sensitivity;
			return Math.Clamp((guiPosition.X - 128) / reach, -1f, 1f);
		}
	}
}
