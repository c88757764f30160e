/*
 * Forwards actions to the activity's UI thread through RunOnUiThread, so code on other threads can
 * hand over UI work; initialize does nothing.
 */
using System;
using SystemIO = System.IO;

namespace Snippets
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Input.Touch;
    using Microsoft.Xna.Framework.Media;
    using Microsoft.Xna.Framework.Storage;
    using TordeNo;

    static class UIThreadTools
    {
        public static void initialize() 
        {
        }

        /// <summary>
        /// The action is handed to RunOnUiThread and this method does not wait for it to finish.
        /// </summary>
        public static void runInUIThread(System.Action act) 
        {
            TordeNo.g.activity.RunOnUiThread(act);
        }
    }
}
