/*
 * Wraps XNA gamer services for sign-in, achievements and player name. initialize must run first,
 * because it adds the GamerServicesComponent and hooks sign-in and sign-out events. The other
 * calls act on player one's signed-in gamer.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Snippets
{
    public static class GameCenterManager
    {
    	public static void initialize(Game game)
    	{
            game.Components.Add(new GamerServicesComponent(game));
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(onSignIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(onSignOut);
    	}
        private static void onSignIn(object sender, SignedInEventArgs args)
        {
        }
        private static void onSignOut(object sender, SignedOutEventArgs args)
        {
        }
        public static void signIn()
        {
            // One sign-in pane, limited to online profiles.
            Guide.ShowSignIn(1, true);
        }
        public static bool isSignedToGameCenter()
        {
        	// Counts only a player one who is signed in to Live, not a local-only profile.
        	if (SignedInGamer.SignedInGamers.Count > 0 && SignedInGamer.SignedInGamers[PlayerIndex.One].IsSignedInToLive)
        		return true;
        	return false;
        }
        public static void showAchievements()
        {
            Guide.ShowAchievements();
        }
       	public static void awardAchievement(string name, double percentage)
       	{
       		if (isSignedToGameCenter())
 				SignedInGamer.SignedInGamers[PlayerIndex.One].AwardAchievement(name, percentage*100);
       	}
       	public static bool isActive()
       	{
       		return Guide.IsVisible;
       	}
       	public static string getPlayerName()
       	{
        	if (isSignedToGameCenter())
        		return SignedInGamer.SignedInGamers[PlayerIndex.One].Gamertag;
        	// Null when player one is not signed in to Live.
        	return null;
       	}
    }
}
