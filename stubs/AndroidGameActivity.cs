// Stand-in for MonoGame's Android host activity (absent from MonoGame DesktopGL): the activity
// the game derives from, and the static Game.Activity that Android's MonoGame keeps.
namespace Microsoft.Xna.Framework
{
	public class AndroidGameActivity : Android.App.Activity
	{
	}

	public static class GameActivityExtension
	{
		static AndroidGameActivity activity;

		extension(Game)
		{
			public static AndroidGameActivity Activity
			{
				get { return activity; }
				set { activity = value; }
			}
		}
	}
}
