namespace TordeNo
{
	/// <summary>
	/// A hole the ducks come out of: its anchor in map pixels and the direction they walk (-1 or 1).
	/// </summary>
	class RatHole
	{
		public int x;
		public int y;
		public int dir;
	}
}
