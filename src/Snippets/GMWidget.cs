/*
 * Base for touch widgets. hitInside counts the left and top edges of hitRegion as inside and the
 * right and bottom edges as outside.
 */
namespace Snippets
{
	using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input.Touch;

    internal abstract class GMWidget
    {
        protected Rectangle hitRegion;
        public abstract void Update(TordeNoTime gameTime);
        public abstract void Draw(TordeNoTime gameTime);
        public abstract void OnGesture(GestureType gs, int x, int y);

        public string id = "";
        public string getID()
        {
            return id;
        }

        public bool hitInside(float x, float y)
        {
            if (x < hitRegion.Left)
                return false;
            if (x >= hitRegion.Right)
                return false;
            if (y < hitRegion.Top)
                return false;
            if (y >= hitRegion.Bottom)
                return false;
            return true;
        }

        public void receiveGesture(GestureType type, int x, int y)
        {
            // Converts to region-local coordinates: a region at (100,50) and a tap at (110,60)
            // give (10,10).
            x -= hitRegion.Left;
            y -= hitRegion.Top;
            OnGesture(type, x, y);
        }
    }
}
