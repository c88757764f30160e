using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading;
using Snippets;

namespace TordeNo.Networking
{
	/// <summary>
	/// One background thread that sends the queued messages, in order, to the game's server over
	/// HTTP. Ordinary messages are tried once; important ones stay queued until the server answers
	/// 2xx, are retried after a pause, and are the ones saved to netData.kml.
	/// </summary>
	public static class NetThread
	{
		class Message
		{
			public string path;
			public byte[] body;
			public NetFlags flags;
			public bool has(NetFlags f) { return (flags & f) != 0; }
		}

		const int maxQueued = 200;
		const int retryMilis = 1000;

		static readonly List<Message> queue = new List<Message>();
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		static Thread thread;
		static CancellationTokenSource stopSource;

		/// <summary>
		/// "host:port" of the game's server. start() fills it from Content/misc/network.kml when it
		/// is still null; while it is null nothing can be sent.
		/// </summary>
		public static string serverAddress { get; set; }

		/// <summary>
		/// Starts the thread; does nothing if it is already running.
		/// </summary>
		public static void start()
		{
			if (serverAddress == null)
				serverAddress = readAddressSetting();
			lock (queue)
			{
				if (thread != null)
					return;
				stopSource = new CancellationTokenSource();
				CancellationToken token = stopSource.Token;
				thread = new Thread(() => run(token)) { IsBackground = true, Name = "NetThread" };
				thread.Start();
			}
		}

		/// <summary>
		/// Stops the thread, cutting short a request in flight. The queue is kept, so the important
		/// messages can still be saved afterwards.
		/// </summary>
		public static void stop()
		{
			Thread t;
			lock (queue)
			{
				if (thread == null)
					return;
				t = thread;
				thread = null;
				stopSource.Cancel();
				Monitor.PulseAll(queue);
			}
			t.Join(1000);
		}

		/// <summary>
		/// Writes every important message still queued as {path}, {flags} and a binary {body}.
		/// </summary>
		public static void saveImportantMessages(KMLWriter w)
		{
			lock (queue)
			{
				foreach (Message m in queue)
				{
					if (!m.has(NetFlags.IsImportant))
						continue;
					w.writeProperty("path", m.path);
					w.writeProperty("flags", (int)m.flags);
					w.writeBinaryProperty("body", m.body ?? new byte[0]);
				}
			}
		}

		/// <summary>
		/// Queues the messages written by saveImportantMessages. They replace the important messages
		/// already queued, so loading after a save in the same run never doubles a message.
		/// </summary>
		public static void loadImportantMessages(KMLReader r)
		{
			var loaded = new List<Message>();
			Message m = null;
			string key;
			try
			{
				while (r.readHeader(out key) == KMLReaderStatus.KMLR_OK)
				{
					if (key == "path")
						m = new Message { path = r.readString(), flags = NetFlags.IsImportant };
					else if (key == "flags" && m != null)
						m.flags = (NetFlags)r.readInteger() | NetFlags.IsImportant;
					else if (key == "body" && m != null)
					{
						m.body = r.readBinaryData();
						loaded.Add(m);
						m = null;
					}
					else
						r.skip();
				}
			}
			finally
			{
				// A file broken partway still gives back the messages read before the break.
				lock (queue)
				{
					queue.RemoveAll(q => q.has(NetFlags.IsImportant));
					foreach (Message l in loaded)
						insert(l);
				}
			}
		}

		/// <summary>
		/// Queues a message for NetSend; body null means a GET.
		/// </summary>
		internal static void add(string path, byte[] body, NetFlags flags)
		{
			lock (queue)
			{
				// With no server, ordinary messages would pile up; past the limit they are dropped.
				if ((flags & NetFlags.IsImportant) == 0 && queue.Count >= maxQueued)
					return;
				insert(new Message { path = path, body = body, flags = flags });
			}
		}

		static void insert(Message m)
		{
			if (m.has(NetFlags.FirstInLine))
				queue.Insert(0, m);
			else
				queue.Add(m);
			Monitor.PulseAll(queue);
		}

		static string readAddressSetting()
		{
			try
			{
				MemoryStream ms = FileIO.readContentFile("Content/misc/network.kml");
				if (ms == null)
					return null;
				KMLReader r = new KMLReader(ms);
				string key, host = null, port = null;
				while (r.readHeader(out key) == KMLReaderStatus.KMLR_OK)
				{
					if (key == "host")
						host = r.readString().Trim();
					else if (key == "port")
						port = r.readString().Trim();
					else
						r.skip();
				}
				return host == null ? null : (port == null ? host : host + ":" + port);
			}
			catch
			{
				return null;
			}
		}

		static void run(CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{
				Message m;
				lock (queue)
				{
					if (queue.Count == 0)
					{
						Monitor.Wait(queue, 500);
						continue;
					}
					// The message stays queued while it is sent, so a save meanwhile still sees it.
					m = queue[0];
				}
				bool ok = send(m, token);
				lock (queue)
				{
					if (ok || !m.has(NetFlags.IsImportant))
						queue.Remove(m);
					else if (queue.Remove(m))
						queue.Add(m);
				}
				if (!ok && m.has(NetFlags.IsImportant))
					token.WaitHandle.WaitOne(retryMilis);
			}
		}

		/// <summary>
		/// True when the server answered 2xx (and, for a download, the file was stored).
		/// </summary>
		static bool send(Message m, CancellationToken token)
		{
			string server = serverAddress;
			bool fullAddress = m.path.StartsWith("http");
			if (server == null && !fullAddress)
				return false;
			string url = fullAddress ? m.path : "http://" + server + m.path;
			try
			{
				HttpRequestMessage req = new HttpRequestMessage(
					m.body == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (m.body != null)
					req.Content = new ByteArrayContent(m.body);
				using (HttpResponseMessage resp = http.Send(req, token))
				{
					if (!resp.IsSuccessStatusCode)
						return false;
					// The answer's Date header keeps ServerTime's clock in step with the server.
					if (resp.Headers.Date.HasValue)
						ServerTime.updateTimeIfNeeded(resp.Headers.Date.Value.LocalDateTime.ToString(
							"yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
					if (m.has(NetFlags.DownloadFile))
					{
						MemoryStream ms = new MemoryStream();
						resp.Content.ReadAsStream(token).CopyTo(ms);
						string file = m.path.Split('?')[0];
						if (!FileIO.writeLocalFile(file.Substring(file.LastIndexOf('/') + 1), ms))
							return false;
					}
					return true;
				}
			}
			catch
			{
				return false;
			}
		}
	}
}
