/*
 * Measures frames per second in batches of 50 frames, using the millisecond clock of the
 * TordeNoTime passed to newFrame, and keeps the last batch's rate for getFramerate. All state is
 * static and shared by every caller.
 */
namespace Snippets
{
	/// <summary>
	/// Framerate calculator.
	/// </summary>
	public static class FramerateCalculator
	{

		static int nFrame = 0;
		static double frameRateLastFrames = 0;
		static double startCountingTime = 0;

		static int framerateCounts = 0;
		static double framerateAccumulate = 0;

		static FramerateCalculator ()
		{
			reset ();
		}

		/// <summary>
		/// Reset
		/// </summary>
		public static void reset ()
		{
			nFrame = 0;
			frameRateLastFrames = 0;
			startCountingTime = 0;
			framerateCounts = 0;
			framerateAccumulate = 0;
		}


		/// <summary>
		/// Process a new frame
		/// </summary>
		/// <param name="kgt">Kgt.</param>
		public static void newFrame (TordeNoTime kgt)
		{
			// The first frame of each batch records the start time.
			if (nFrame == 0) {
				startCountingTime = kgt.totalMilis;
			}
			nFrame++;
			if (nFrame >= 50) {
				double segons = (kgt.totalMilis - startCountingTime) / 1000.0;
				// 50 frames span 49 intervals: if the 50th frame arrives 980 ms after the first,
				// the rate is 49 / 0.98 = 50.
				frameRateLastFrames = (nFrame - 1) / segons;

				nFrame = 0;

				framerateCounts++;
				// Running count and sum of the batch rates.
				framerateAccumulate += frameRateLastFrames;
			}
		}
		/// <summary>
		/// Gets the framerate
		/// </summary>
		public static double getFramerate ()
		{
			return frameRateLastFrames;
		}

	}

}
