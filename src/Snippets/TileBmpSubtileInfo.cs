/*
 * Describes one named rectangle in a tile bitmap. getLimitingData tells which of its edges the 8x8
 * tile at (tx, ty) lies on.
 */
namespace Snippets
{
	class TileBmpSubtileInfo
	{
		public string name;
		public int bmpIndex;
		public int x;
		public int y;
		public int w;
		public int h;
		public int flags;

		public TileBmpSubtileInfo()
		{
		}

		public void getLimitingData(int tx, int ty, ref bool up, ref bool down, ref bool left, ref bool right)
		{
			up = down = left = right = false;
			if (ty == y)
				up = true;
			if (tx == x)
				left = true;
			if (ty == y + h - 8)
				down = true;
			if (tx == x + w - 8)
				right = true;
		}
	}
}
