/*
 * Data holders filled by Animation2D. A SubSprite is one rectangle with offsets, flip info and a
 * bitmap index, a MacroSprite groups them under a name, and a Sequence lists frames.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Snippets
{
	class SubSprite
	{
		public int x;
		public int y;
		public int w;
		public int h;
		public int tx;
		public int ty;
		public int flipInfo;
		public int texIndex;

		public SubSprite()
		{
			
		}
	}

	class MacroSprite
	{
		public List<SubSprite> subspriteList;
		public string name;

		public MacroSprite()
		{
			subspriteList = new List<SubSprite>();
		}
	}

	class Sequence
	{
		public string name;
		public List<FrameData> frame;

		public Sequence()
		{
			frame = new List<FrameData>();
		}
	}
}
