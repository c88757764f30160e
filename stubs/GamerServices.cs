// Stand-in for XNA's gamer services (the Live / Game Center sign-in service, absent from
// MonoGame): nobody is ever signed in, and the Guide shows nothing.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
	public class GamerServicesComponent : GameComponent
	{
		public GamerServicesComponent(Game game) : base(game)
		{
		}
	}

	public class SignedInEventArgs : EventArgs
	{
	}

	public class SignedOutEventArgs : EventArgs
	{
	}

	public class SignedInGamer
	{
		/// <summary>
		/// Nobody signs in or out on desktop, so handlers are never kept or called.
		/// </summary>
		public static event EventHandler<SignedInEventArgs> SignedIn
		{
			add { }
			remove { }
		}
		public static event EventHandler<SignedOutEventArgs> SignedOut
		{
			add { }
			remove { }
		}

		public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

		public bool IsSignedInToLive
		{
			get { return false; }
		}
		public string Gamertag
		{
			get { return ""; }
		}

		public void AwardAchievement(string achievementKey, double percentageComplete)
		{
		}
	}

	/// <summary>
	/// Always empty.
	/// </summary>
	public class SignedInGamerCollection
	{
		public int Count
		{
			get { return 0; }
		}

		public SignedInGamer this[PlayerIndex index]
		{
			get { return null; }
		}
	}

	public static class Guide
	{
		public static bool IsVisible
		{
			get { return false; }
		}

		public static void ShowSignIn(int paneCount, bool onlineOnly)
		{
		}

		public static void ShowAchievements()
		{
		}
	}
}

// Imported only; a type makes the namespace exist.
namespace Microsoft.Xna.Framework.Storage
{
	internal static class Placeholder
	{
	}
}
