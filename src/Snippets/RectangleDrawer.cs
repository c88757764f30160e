/*
 * Fills rectangles by stretching an 8×8 white texture and tinting it with the given colour.
 * createTexture must run before draw; with a null device it returns and leaves rectTex unset.
 */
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
    public static class RectangleDrawer
    {
        public static Texture2D rectTex;
        public static void createTexture(GraphicsDevice dev)
        {
            if (dev == null)
                return;

            rectTex = new Texture2D(dev, 8, 8);
            var pixels = new Color[8 * 8];
            for (int i = 0; i < 8 * 8; i++)
                pixels[i] = Color.White;
            rectTex.SetData<Color>(pixels);
        }
        public static void draw(SpriteBatch batch, Rectangle rect, Color col, float depth = -1)
        {
            // Both branches draw the whole texture tinted by col; the depth value only decides
            // which overload is called.
            if (depth == -1)
                batch.Draw(rectTex, rect, col);
            else
                batch.Draw(rectTex, rect, null, col);
        }

    }

}
