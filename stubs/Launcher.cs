// Stand-in for the Android host's start of the app: creates the launcher activity and runs its
// OnCreate, which builds the game and runs it.
using Microsoft.Xna.Framework.Input.Touch;

namespace Host
{
	static class Launcher
	{
		static void Main()
		{
			// The mouse stands in for the touch screen.
			TouchPanel.EnableMouseTouchPoint = true;
			TouchPanel.EnableMouseGestures = true;
			new TordeNo.Activity1().create(null);
		}
	}
}
