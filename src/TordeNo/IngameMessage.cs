/*
 * Shows hint text while the player overlaps a NOTIFY object, and writes level 1's control hints
 * into the level itself. generateGameMessages scans the objects around g.krusty and stores the
 * chosen index in currentMessage. renderMessages reads that shared field later, so it draws
 * whatever the last scan found. Tutorial.draw acts only on level 1 and picks keyboard or pad
 * wording from the control method.
 */
using Microsoft.Xna.Framework;
using Snippets;

namespace TordeNo
{
	/// <summary>
	/// While the player stands on a NOTIFY object, the message its number names is shown.
	/// </summary>
	static class IngameMessage
	{
		/// <summary>
		/// Indexed by a NOTIFY object's messageNotify; a value outside these bounds is skipped by
		/// the scan.
		/// </summary>
		static readonly string[] messages = {
			"Grab a stone from the ground and drop it where the ducks need a step.",
			"Coins buy objects in the shop. Stand on the shop and press action.",
			"Stand on the switch and press action to open its door.",
			"Press action on a bomb to light it. It breaks the cracked blocks around it.",
			"Stand on a teleport and press action to travel.",
		};
		/// <summary>
		/// -1 means no message; any other value is a checked index into messages.
		/// </summary>
		internal static int currentMessage = -1;

		public static void generateGameMessages()
		{
			GameObject p = g.krusty;
			// Reset before the scan, so stepping off every notice clears the text on the next
			// call.
			currentMessage = -1;
			// The box spans half the player's width on each side of x, and runs from its height
			// above y to 256 below. When several NOTIFY objects fall inside, the last one listed
			// wins.
			foreach (GameObject go in gt.getObjectListAt(p.x - p.width / 2, p.y - p.height, p.x + p.width / 2, p.y + 256))
			{
				if (go.objType == ObjectType.NOTIFY && go.messageNotify >= 0 && go.messageNotify < messages.Length)
					currentMessage = go.messageNotify;
			}
		}

		public static void renderMessages()
		{
			// Nothing is drawn with no message, while paused, or while the level is ending.
			if (currentMessage < 0 || g.pauseMode || g.endingLevel)
				return;
			Vector2 scale = new Vector2(1f, 1f);
			string[] lines = g.ingameFont.splitText(messages[currentMessage], g.guiWidth - 200, scale);
			int lineHeight = g.ingameFont.fontHeight + 4;
			// Lines stack upward from a 150 margin at the bottom: with a GUI height of 480, two
			// lines and a line height of 24, the first line starts at 480 - 150 - 48 = 282.
			int top = g.guiHeight - 150 - lines.Length * lineHeight;
			// The backdrop sits 80 in from each side, pads the text by 10 above and below, and has
			// alpha 200.
			RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(80, top - 10, g.guiWidth - 160, lines.Length * lineHeight + 20), new Color(0, 0, 0, 200));
			g.ingameFont.setScale(scale);
			for (int i = 0; i < lines.Length; i++)
				g.ingameFont.print(g.guiSpriteBatch, g.guiWidth / 2, top + i * lineHeight, lines[i], PrintFlags.Centered);
		}
	}

	/// <summary>
	/// Level 1's hints, written in the level itself around the player's start and the exit.
	/// </summary>
	static class Tutorial
	{
		public static void draw(TordeNoTime time)
		{
			if (g.currentLevel != 1)
				return;
			bool keyboard = g.cfg.controlMethod == ControlMethod.Keyboard;
			// Position of the level start on screen: the start point plus 100 across, minus the
			// camera, so the text scrolls with the level.
			int x = g.levelIniX + 100 - (int)g.cameraPos.X, y = g.levelIniY - (int)g.cameraPos.Y;
			print(x, y - 70, keyboard ? "ARROWS: WALK   UP: JUMP" : "PAD: WALK   LOWER RIGHT: JUMP");
			print(x, y - 58, keyboard ? "DOWN: GRAB / DROP   SPACE: ACTION" : "RIGHT: GRAB / DROP   UPPER RIGHT: ACTION");
			print(g.ratEndHole.x - (int)g.cameraPos.X, g.ratEndHole.y - (int)g.cameraPos.Y - 40, "LEAD EVERY DUCK HERE");
			// Shown once g.duckList is empty and g.ratsOut is above zero.
			if (g.duckList.Count == 0 && g.ratsOut > 0)
				print(x, y - 46, "ALL OUT! WAIT HERE TO END");
		}

		static void print(int x, int y, string text)
		{
			// The scale is set on every call because renderMessages leaves this same font at scale
			// 1.
			g.ingameFont.setScale(.4f);
			g.ingameFont.print(g.gameSpriteBatch, x, y, text, PrintFlags.Centered);
		}
	}
}
