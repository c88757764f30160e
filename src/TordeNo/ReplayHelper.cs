using System.Collections.Generic;
using System.IO;
using Snippets;

namespace TordeNo
{
	/// <summary>
	/// Records the player's control state on every update of a level, and plays a level's solution
	/// back through PlayerControl. A solution file holds runs of equal updates:
	/// {frame}count keys padX accel.
	/// </summary>
	static class ReplayHelper
	{
		struct Frame
		{
			public int keys;
			public float padX, accel;
		}

		static List<Frame> recording = new List<Frame>();
		static List<Frame> replay;
		static int replayIndex;

		public static bool isReplayModeActive()
		{
			return replay != null;
		}

		static string localFileName(int level)
		{
			return string.Format("solution{0}.kml", level);
		}

		/// <summary>
		/// Called as a level starts: recording begins again, and a loaded solution plays from its
		/// first update.
		/// </summary>
		public static void startLevel()
		{
			recording.Clear();
			replayIndex = 0;
		}

		public static void stopReplay()
		{
			replay = null;
		}

		public static void record(int keys, float padX, float accel)
		{
			recording.Add(new Frame() { keys = keys, padX = padX, accel = accel });
		}

		/// <summary>
		/// Past the end of the recording nothing is pressed.
		/// </summary>
		public static void nextFrame(out int keys, out float padX, out float accel)
		{
			Frame f = replayIndex < replay.Count ? replay[replayIndex] : new Frame();
			replayIndex++;
			keys = f.keys;
			padX = f.padX;
			accel = f.accel;
		}

		/// <summary>
		/// Writes what was recorded since the level started as the level's solution, in local
		/// storage; the shipped solutions are such files, in Content/solutions.
		/// </summary>
		public static void saveToFile()
		{
			MemoryStream ms = new MemoryStream();
			KMLWriter w = new KMLWriter(ms);
			w.writeProperty("level", g.currentLevel);
			for (int i = 0; i < recording.Count; )
			{
				int n = 1;
				while (i + n < recording.Count && recording[i + n].Equals(recording[i]))
					n++;
				w.writeProperty("frame", string.Format(cpp.culture, "{0} {1} {2:R} {3:R}", n, recording[i].keys, recording[i].padX, recording[i].accel));
				i += n;
			}
			FileIO.writeLocalFile(localFileName(g.currentLevel), ms);
		}

		/// <summary>
		/// A solution recorded on this device comes first, then the shipped one. Without either
		/// the level is simply played.
		/// </summary>
		public static void loadSolution(int level)
		{
			replay = null;
			MemoryStream ms = FileIO.readLocalFile(localFileName(level));
			if (ms == null)
				ms = FileIO.readContentFile("Content/solutions/" + localFileName(level));
			if (ms == null)
				return;
			replay = new List<Frame>();
			KMLReader kml = new KMLReader(ms);
			string key;
			while (kml.readHeader(out key) == KMLReaderStatus.Ok)
			{
				string[] v = kml.readString().Split(' ');
				if (key != "frame")
					continue;
				Frame f = new Frame() { keys = cpp.atoi(v[1]), padX = cpp.atof(v[2]), accel = cpp.atof(v[3]) };
				for (int n = cpp.atoi(v[0]); n > 0; n--)
					replay.Add(f);
			}
		}
	}
}
