/*
 * Drains the touch panel's gesture queue once per Update into gestureList and maps positions into
 * GUI coordinates. The mapping is (screen − start) × zoom: start (80,0), zoom (0.5,0.5) and screen
 * (280,100) give (100,50).
 */
using System.Collections.Generic;

namespace Snippets
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input.Touch;
    using F2 = Microsoft.Xna.Framework.Vector2;
    using F3 = Microsoft.Xna.Framework.Vector3;
    using I2 = Microsoft.Xna.Framework.Point;
    using R2 = Microsoft.Xna.Framework.Rectangle;

    internal static class GestureManager
    {
        static public List<GestureSample> gestureList = new List<GestureSample>();

        static public void setupOffsetWindowsPhone(
            string screenType,
            int majorVersion)
        {
        }

        public delegate F2 ConvertScreenPosToGamePos(F2 pos);

        static F2 guiTransformPosition = F2.Zero;
        static F2 guiTransformZoom = F2.One;
        /// <summary>
        /// Set only here in the shown code, so the added Y offset is 0.
        /// </summary>
        static int extraYOffset = 0;

        static public void setGUITransformationParameters(
            int startX, int startY, float zoomX, float zoomY)
        {
            guiTransformPosition.X = startX;
            guiTransformPosition.Y = startY;
            guiTransformZoom.X = zoomX;
            guiTransformZoom.Y = zoomY;
        }

        static public F2 applySilverlightOffsetCorrection(F2 input)
        {
            return input + new F2(0, extraYOffset);
        }

        static public F2 screenPositionToGUI(F2 screenPos)
        {
            return new F2(
                (-guiTransformPosition.X + screenPos.X) * guiTransformZoom.X,
                (-guiTransformPosition.Y + screenPos.Y) * guiTransformZoom.Y);
        }

        /// <summary>
        /// Maps both corners and truncates to int, so width and height are scaled by zoom.
        /// </summary>
        static public R2 screenRectToGUI(R2 rect)
        {
            F2 lP = screenPositionToGUI(new F2(rect.X, rect.Y));
            F2 hP = screenPositionToGUI(new F2(rect.X + rect.Width, rect.Y + rect.Height));
            int X = (int)lP.X;
            int Y = (int)lP.Y;
            int W = (int)(hP.X - lP.X);
            int H = (int)(hP.Y - lP.Y);
            return new R2(X, Y, W, H);
        }

        /// <summary>
        /// Scales only, because deltas are differences and the start offset cancels out.
        /// </summary>
        static F2 screenDeltaToGame(F2 screenPos)
        {
            return new F2(
                screenPos.X * guiTransformZoom.X,
                screenPos.Y * guiTransformZoom.Y);
        }

        /// <summary>
        /// Discards queued gestures so they don't show up in the next Update.
        /// </summary>
        static public void ClearGestures()
        {
            while (TouchPanel.IsGestureAvailable)
                TouchPanel.ReadGesture();
        }

        static public void Update(TordeNoTime gt)
        {
            // Holds only the gestures read in the current call.
            gestureList.Clear();

            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample g = TouchPanel.ReadGesture();
                // Only Position gets the GUI transform; Position2 gets just the Y offset, and both
                // deltas pass through unchanged.
                g = new GestureSample(
                    g.GestureType,
                    g.Timestamp,
                    screenPositionToGUI(new F2(g.Position.X, g.Position.Y))
                    + new F2(0, extraYOffset),
                    g.Position2 + new F2(0, extraYOffset),
                    g.Delta, g.Delta2);
                gestureList.Add(g);
            }
        }
    }
}
