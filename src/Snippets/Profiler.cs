/*
 * Stopwatch calls with empty bodies; getStopwatchValue returns 0 for any index.
 */
namespace Snippets
{
	public static class Profiler
	{
		public static void startStopwatch(int id)
		{
		}

		public static void stopStopwatch(int id)
		{
		}

		public static void stopStopwatch(int id, bool optimize)
		{
		}

		public static void diagnostics(
			int dummyValue = 0
			)
		{
		}

		public static int getStopwatchValue(int index)
		{
			return 0;
		}
	}
}
