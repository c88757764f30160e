/*
 * Plain data structs with fields only and no behaviour: FrameData holds nSprite, timeToNext and
 * flags; Texture2DWithIndex pairs a texture with a batch index and its file name; CharacterInfo
 * holds a rectangle with left and right deltas.
 */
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
    using System.Diagnostics;

    using TordeNo;

    internal struct FrameData
    {
        public int nSprite;
        public int timeToNext;
        public int flags;
    }

    internal struct Texture2DWithIndex
    {
        public Microsoft.Xna.Framework.Graphics.Texture2D tex;
        public int batchTexIndex;
        public string filename;
    }

    /// <summary>
    /// DebuggerDisplay makes the debugger show a CharacterInfo by its rect value.
    /// </summary>
    [DebuggerDisplay("{rect}")]
    public struct CharacterInfo
    {
        public Microsoft.Xna.Framework.Rectangle rect;
        public int leftDelta;
        public int rightDelta;
    }
}
