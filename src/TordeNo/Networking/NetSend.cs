using System;
using System.Text;

namespace TordeNo.Networking
{
	/// <summary>
	/// What the game sends to its server. Every call only queues a message and returns at once;
	/// NetThread sends the queue in the background.
	/// </summary>
	public static class NetSend
	{
		/// <summary>
		/// Queues one debug line, POSTed to /log as "level\ttag\tmessage". Dropped if sending fails.
		/// </summary>
		public static void debugLog(int level, string msg, string tag)
		{
			string line = String.Format("{0}\t{1}\t{2}", level, tag, msg);
			NetThread.add("/log", Encoding.UTF8.GetBytes(line), 0);
		}

		/// <summary>
		/// Queues a crash report (a KML text), POSTed to /crash ahead of everything else. It stays
		/// queued until the server accepts it and is saved with the important messages.
		/// </summary>
		public static void logCrash(string report)
		{
			NetThread.add("/crash", Encoding.UTF8.GetBytes(report ?? ""),
			              NetFlags.IsImportant | NetFlags.FirstInLine);
		}

		/// <summary>
		/// Queues the download of a full "http..." address, or of a path on the game's server
		/// (e.g. "/ads/img/a.png"). The body is stored in local storage under the bare file name
		/// ("a.png").
		/// </summary>
		public static void downloadFile(string urlOrPath)
		{
			NetThread.add(urlOrPath, null, NetFlags.DownloadFile);
		}
	}
}
