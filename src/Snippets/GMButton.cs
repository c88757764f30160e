/*
 * Raises OnTap with the gesture's coordinates on a tap, which are region-local when they arrive
 * through receiveGesture; other gestures and Update do nothing.
 */
using Message = System.Collections.Generic.Dictionary<string, string>;

namespace Snippets
{
	using Microsoft.Xna.Framework.Input.Touch;

	internal abstract class GMButton : GMWidget
	{
		public delegate void ButtonCallback(int x, int y);
		public event ButtonCallback OnTap;
	    public override void Update(TordeNoTime gameTime)
	    {
	    }
	    public override void OnGesture(GestureType gs, int x, int y)
	    {
	        if (gs == GestureType.Tap)
            {
                if (OnTap != null)
                    OnTap(x, y);
            }
	    }
	}
}
