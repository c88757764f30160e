using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
	/// <summary>
	/// Draws the macro sprites of an Animation2D: each sub-sprite from its bitmap at its offset from
	/// the anchor. Callers pass positions with the camera already taken off, inside an open batch.
	/// </summary>
	class MacroSpriteBatch
	{
		Vector2 camera;

		public void begin(Vector2 cameraPosition)
		{
			camera = cameraPosition;
		}

		public void end(GraphicsDevice device)
		{
		}

		/// <summary>
		/// alpha runs 0..255; larger values draw opaque.
		/// </summary>
		public void render(SpriteBatch spr, Animation2D anim, int nSprite, int x, int y, float depth, bool flipX, int alpha, float scale = 1f)
		{
			render(spr, anim, nSprite, x, y, depth, flipX, Color.White * (Math.Clamp(alpha, 0, 255) / 255f), scale);
		}

		/// <summary>
		/// Mirrored sprites are flipped around the anchor's x.
		/// </summary>
		public void render(SpriteBatch spr, Animation2D anim, int nSprite, int x, int y, float depth, bool flipX, Color color, float scale = 1f)
		{
			foreach (SubSprite ss in anim.spriteList[nSprite].subspriteList)
			{
				int dx = flipX ? x - (int)((ss.tx + ss.w) * scale) : x + (int)(ss.tx * scale);
				Rectangle dst = new Rectangle(dx, y + (int)(ss.ty * scale), (int)(ss.w * scale), (int)(ss.h * scale));
				spr.Draw(anim.bmpList[ss.texIndex].tex, dst, new Rectangle(ss.x, ss.y, ss.w, ss.h), color, 0f, Vector2.Zero,
					flipX ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0f);
			}
		}
	}
}
