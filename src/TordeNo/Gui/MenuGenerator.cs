/*
 * Keeps a static list of tappable menu rectangles. RtDraw empties the list, addRectangle registers
 * each option as it is drawn, and RtUpdate matches taps from GestureManager.gestureList against
 * the list.
 */
using System.Collections.Generic;
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace TordeNo.Gui
{
	class MenuGenerator
	{
		private class RtMenuOption
		{
			public Rectangle rect;
			public string id;
		}

		private static List<RtMenuOption> optionList = new List<RtMenuOption>();
		
		public static void addRectangle(Rectangle rect, string id)
		{
			RtMenuOption newOption = new RtMenuOption();
			newOption.rect = rect;
			newOption.id = id;
			optionList.Add (newOption);
		}
		
		public static void RtDraw()
		{
			optionList.Clear();
		}
		
		/// <summary>
		/// Returns true with the id of the first registered rectangle that contains a tap, edges
		/// included. Otherwise returns false with a null id.
		/// </summary>
		public static bool RtUpdate(out string choosenOption)
		{
			choosenOption = null;
			foreach (GestureSample gs in GestureManager.gestureList)
			{
				if (gs.GestureType == GestureType.Tap)
				{
					foreach (RtMenuOption rtOption in optionList)
					{
						if ((gs.Position.X < rtOption.rect.X) ||
						    (gs.Position.Y < rtOption.rect.Y) ||
						    (gs.Position.X > rtOption.rect.X + rtOption.rect.Width) ||
						    (gs.Position.Y > rtOption.rect.Y + rtOption.rect.Height))
							continue;
						
						choosenOption = rtOption.id;
						return true;
					}
				}
			}
			
			return false;
		}
	}
}
