// Stand-in for the Android host (the Xamarin.Android API): only the activity, layout, asset,
// device-information and sensor members the game calls, so it builds and runs as a desktop program.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

// Namespaces the game only imports; a type in each makes the namespace exist.
namespace Android
{
	internal static class Placeholder
	{
	}
}

namespace Android.Util
{
	internal static class Placeholder
	{
	}
}

namespace Java
{
	internal static class Placeholder
	{
	}
}

namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		/// <summary>
		/// Resource ids are fixed at build time on desktop, so there is nothing to update.
		/// </summary>
		public static void UpdateIdValues()
		{
		}
	}
}

namespace Android.Net
{
	public class Uri
	{
		readonly string text;

		Uri(string text)
		{
			this.text = text;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		public override string ToString()
		{
			return text;
		}
	}
}

namespace Android.Content
{
	public class Context
	{
	}

	public class Intent
	{
		public const string ActionView = "android.intent.action.VIEW";

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Landscape = 0
	}

	[Flags]
	public enum ConfigChanges
	{
		Keyboard = 0x10,
		KeyboardHidden = 0x20,
		Orientation = 0x80,
		ScreenSize = 0x400
	}

	public enum LaunchMode
	{
		SingleTask = 2
	}

	public class PackageInfo
	{
		public string VersionName { get; set; }
	}

	public class PackageManager
	{
		/// <summary>
		/// The version is the program's own assembly version, e.g. "1.0.0.0"; the flags are
		/// ignored.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, int flags)
		{
			PackageInfo info = new PackageInfo();
			Assembly program = Assembly.GetEntryAssembly();
			Version version = (program != null) ? program.GetName().Version : null;
			info.VersionName = (version != null) ? version.ToString() : "1.0.0.0";
			return info;
		}
	}
}

namespace Android.Content.Res
{
	public class AssetManager
	{
		/// <summary>
		/// Assets are the files next to the program: "Content/x" opens &lt;program folder&gt;/Content/x.
		/// A missing file throws FileNotFoundException, as Android's AssetManager does.
		/// </summary>
		public Stream Open(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, path);
			if (!File.Exists(full))
				throw new FileNotFoundException("Asset not found: " + path, full);
			return File.OpenRead(full);
		}
	}
}

namespace Android.OS
{
	public class Bundle
	{
	}

	/// <summary>
	/// Device information, read from this machine. The maker and model come from the firmware
	/// (DMI) where the OS exposes it, else "unknown" and the machine name.
	/// </summary>
	public static class Build
	{
		public static string Manufacturer { get; } = readFirstLine("/sys/class/dmi/id/sys_vendor", "unknown");
		public static string Model { get; } = readFirstLine("/sys/class/dmi/id/product_name", Environment.MachineName);

		public static class VERSION
		{
			/// <summary>
			/// The OS version, e.g. "6.8.0" for a Linux kernel.
			/// </summary>
			public static string Release { get; } = Environment.OSVersion.Version.ToString();
		}

		static string readFirstLine(string path, string fallback)
		{
			try
			{
				if (File.Exists(path))
				{
					string s = File.ReadAllText(path).Trim();
					if (s.Length > 0)
						return s;
				}
			}
			catch
			{
			}
			return fallback;
		}
	}
}

namespace Android.Hardware
{
	/// <summary>
	/// Stand-in for the device's accelerometer, in m/s². A desktop has no tilt, so the values
	/// stay 0 unless a test sets them.
	/// </summary>
	public static class Accelerometer
	{
		public static float[] Values = new float[3];
	}
}

namespace Android.Views
{
	public class View
	{
	}

	public class ViewGroup : View
	{
		readonly List<View> children = new List<View>();

		public class LayoutParams
		{
			public const int WrapContent = -2;

			public int Width { get; set; }
			public int Height { get; set; }

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}
		}

		public void AddView(View child)
		{
			children.Add(child);
		}

		public void AddView(View child, LayoutParams layoutParams)
		{
			children.Add(child);
		}

		public void RemoveView(View child)
		{
			children.Remove(child);
		}
	}
}

namespace Android.Widget
{
	using Android.Content;
	using Android.Views;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Input.Touch;

	public enum LayoutRules
	{
		AlignParentLeft = 9,
		AlignParentTop = 10
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context)
		{
		}

		/// <summary>
		/// On desktop the game's window is its own OS window, not a view inside the layout; the
		/// mouse stands in for the touch screen of that view.
		/// </summary>
		public void AddView(Microsoft.Xna.Framework.GameWindow gameWindow, ViewGroup.LayoutParams layoutParams)
		{
			TouchPanel.EnableMouseTouchPoint = true;
			TouchPanel.EnableMouseGestures = true;
			Game game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			game.Components.Add(new MouseTouchScreen(game));
		}
	}

	/// <summary>
	/// The game view's touch screen on desktop: each update the mouse's left button is handed to
	/// MonoGame's touch panel as a touch, as MonoGame's own Windows platform does with the mouse.
	/// That entry point is internal to MonoGame, so it is reached by reflection.
	/// </summary>
	class MouseTouchScreen : GameComponent
	{
		static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
			new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) });
		bool wasDown;

		public MouseTouchScreen(Game game) : base(game)
		{
		}

		public override void Update(GameTime gameTime)
		{
			MouseState mouse = Mouse.GetState();
			bool down = mouse.LeftButton == ButtonState.Pressed;
			if (down || wasDown)
			{
				TouchLocationState state = !down ? TouchLocationState.Released : wasDown ? TouchLocationState.Moved : TouchLocationState.Pressed;
				addEvent.Invoke(null, new object[] { 1, state, new Vector2(mouse.X, mouse.Y), true });
			}
			wasDown = down;
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public new class LayoutParams : ViewGroup.LayoutParams
		{
			readonly List<LayoutRules> rules = new List<LayoutRules>();

			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public void AddRule(LayoutRules verb)
			{
				rules.Add(verb);
			}
		}
	}
}

namespace Android.App
{
	using Android.Content;
	using Android.Content.PM;
	using Android.Content.Res;
	using Android.OS;
	using Android.Views;

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public bool AlwaysRetainTaskState { get; set; }
	}

	public class Activity : Context
	{
		/// <summary>
		/// Every intent passed to StartActivity, oldest first, so a test can see what was asked
		/// for. Lock the list to read it.
		/// </summary>
		public static List<Intent> startedActivities = new List<Intent>();

		public AssetManager Assets { get; } = new AssetManager();
		public PackageManager PackageManager { get; } = new PackageManager();
		public string PackageName
		{
			get { return "elvolix.superduck"; }
		}
		public Context BaseContext
		{
			get { return this; }
		}

		/// <summary>
		/// The host's start of the activity (Android calls OnCreate the same way).
		/// </summary>
		internal void create(Bundle savedInstanceState)
		{
			OnCreate(savedInstanceState);
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		/// <summary>
		/// Nothing to show: on desktop the game draws in MonoGame's own window.
		/// </summary>
		public void SetContentView(View view)
		{
		}

		/// <summary>
		/// On desktop the game loop thread is the UI thread, so the action simply runs here, on
		/// the caller's thread, before this returns.
		/// </summary>
		public void RunOnUiThread(Action action)
		{
			action();
		}

		/// <summary>
		/// Records the intent; a view intent's address is handed to the desktop's opener
		/// (xdg-open) where one is installed.
		/// </summary>
		public void StartActivity(Intent intent)
		{
			lock (startedActivities)
			{
				startedActivities.Add(intent);
			}
			if (intent != null && intent.Action == Intent.ActionView && intent.Data != null)
				openOnDesktop(intent.Data.ToString());
		}

		/// <summary>
		/// Process.Start finds xdg-open on the PATH; where there is none, the address goes nowhere.
		/// </summary>
		static void openOnDesktop(string address)
		{
			try
			{
				ProcessStartInfo info = new ProcessStartInfo("xdg-open");
				info.ArgumentList.Add(address);
				info.UseShellExecute = false;
				using (Process.Start(info))
				{
				}
			}
			catch
			{
			}
		}
	}
}
