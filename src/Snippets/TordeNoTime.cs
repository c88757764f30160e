using System;


namespace Snippets
{
	/// <summary>
	/// Class of the game time (time between frames and total time).
	/// </summary>
	public class TordeNoTime
	{
		public float secondsThisFrame;
		public int totalMilis;

		public int milisThisFrame;

		public TordeNoTime ()
		{
			secondsThisFrame = 0;
		}

		/// <summary>
		/// Copies data from .NET TimeSpans
		/// </summary>
		/// <param name="elapsedTime">Elapsed time fethed from Gameloop</param>
		/// <param name="totalTime">Tota time fethed from Gameloop</param>
		public void getDataFromTimespans (TimeSpan elapsedTime, TimeSpan totalTime)
		{
			secondsThisFrame = (float)elapsedTime.TotalSeconds;
			totalMilis = (int)totalTime.TotalMilliseconds;
			milisThisFrame = (int)elapsedTime.TotalMilliseconds;
		}

		/// <summary>
		/// Limits the game time so it doesn't go higher than the number of milis specified.
		/// </summary>
		/// <param name="maxMilis">Maximum miliseconds.</param>
		public void limitTo (int maxMilis)
		{
			if (milisThisFrame > maxMilis) {
				milisThisFrame = maxMilis;
				secondsThisFrame = maxMilis / 1000.0f;
			}
		}
	}
}
