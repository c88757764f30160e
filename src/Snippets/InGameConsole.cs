/*
 * Two small tile structs: TileData packs a flags byte, a bmpID byte and a 16-bit index, and
 * TileListItem gives a layer number and an x, y position.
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

    internal struct TileData
    {
        public byte flags;
        public byte bmpID;
        public UInt16 index;
    }

    internal struct TileListItem
    {
        public int nLayer;
        public int posX;
        public int posY;
    }
}
