using Snippets;

namespace TordeNo
{
	/// <summary>
	/// Process set-up that must run before anything else: XNAMain's constructor calls it first.
	/// </summary>
	static class PreInitialization
	{
		public static void preInitialize()
		{
			CrashReportHelper.initialize();
			FileIO.initialize();
			UIThreadTools.initialize();
		}

		/// <summary>
		/// The trackers poll this in their callbacks so pending requests stop once the game exits.
		/// </summary>
		public static bool isAppExiting()
		{
			return g.exitMode;
		}
	}
}
