// Stand-in for the Android host's start of the app: creates the launcher activity and runs its
// OnCreate, which builds the game and runs it.
namespace Host
{
	static class Launcher
	{
		static void Main()
		{
			new TordeNo.Activity1().create(null);
		}
	}
}
