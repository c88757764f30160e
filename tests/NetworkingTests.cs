/*
 * Checks that log lines, crash reports, tracked events and own-ad images pass between the game and
 * a Python stub server on loopback. The constructor boots the game, picks a free port, points HOME
 * at a temp folder and NetThread at that port, and starts the thread. Each test starts the server
 * only when it needs it. Dispose stops the thread, restores HOME and kills the server. received
 * polls the stub's received folder for a file of one kind holding a text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Snippets;
using TordeNo;
using TordeNo.Networking;
using Xunit;

/// <summary>
/// The networking layer against stubs/netserver.py on a free port of 127.0.0.1. Local storage
/// ($HOME, whose Documents folder is SpecialFolder.Personal on .NET) is a temp folder.
/// </summary>
public class NetworkingTests : IDisposable
{
	readonly string dir = Directory.CreateTempSubdirectory("net").FullName;
	readonly string oldHome;
	readonly int port;
	Process server;

	public NetworkingTests()
	{
		GameDriver.boot();
		oldHome = Environment.GetEnvironmentVariable("HOME");
		// Port 0 makes the OS pick a free port, which is read back and released so the stub can
		// bind it.
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		Directory.CreateDirectory(Path.Combine(dir, "Documents"));
		Environment.SetEnvironmentVariable("HOME", dir);
		NetThread.serverAddress = "127.0.0.1:" + port;
		NetThread.start();
	}

	public void Dispose()
	{
		NetThread.stop();
		Environment.SetEnvironmentVariable("HOME", oldHome);
		if (server != null) { server.Kill(); server.WaitForExit(); }
	}

	void startServer()
	{
		string repo = AppContext.BaseDirectory;
		// Climbs up from the test binaries' folder until a parent holds stubs/netserver.py.
		while (!File.Exists(Path.Combine(repo, "stubs", "netserver.py")))
			repo = Path.GetDirectoryName(repo.TrimEnd('/'));
		server = Process.Start("python3", $"{repo}/stubs/netserver.py {port} {dir}");
		// The server counts as ready once a TCP connection to the port succeeds.
		Assert.True(until(() => { try { new TcpClient("127.0.0.1", port).Dispose(); return true; } catch { return false; } }));
	}

	static bool until(Func<bool> ok)
	{
		// Up to 50 tries 100 ms apart, then one last check: about 5 seconds in all.
		for (int i = 0; i < 50 && !ok(); i++)
			Thread.Sleep(100);
		return ok();
	}

	bool received(string kind, string text) => until(() => Directory.Exists(dir + "/received")
		&& Directory.GetFiles(dir + "/received", "*-" + kind + ".txt").Any(f => File.ReadAllText(f).Contains(text)));

	static void reportCrash(string text)
	{
		CrashReportHelper.reportUnhandledException(new Exception(text));
	}

	[Fact]
	public void aMissingTexturesWarningArrivesAsADebugLine()
	{
		startServer();
		Tools.safeLoadTexture2D("gfx/missing");
		// The expected line is -1, the tag and the warning, separated by tabs.
		Assert.True(received("log", "-1\tDEBUG_LOG\tWarning: Error loading texture gfx/missing"));
	}

	[Fact]
	public void anUnhandledExceptionIsReportedAndTheGameSaved()
	{
		startServer();
		typeof(CrashReportHelper).GetMethod("CurrentDomain_UnhandledException", BindingFlags.NonPublic | BindingFlags.Static)
			.Invoke(null, new object[] { null, new UnhandledExceptionEventArgs(new Exception("crash-b"), false) });
		Assert.True(received("crash", "{stackTrace,"));
		Assert.True(received("crash", "crash-b"));
		// The handler must also have written commonData.kml.
		Assert.NotNull(FileIO.readLocalFile("commonData.kml"));
	}

	[Fact]
	public void crashQueuedWhileServerDownIsSavedLoadedAndSent()
	{
		reportCrash("crash-c");
		// The thread is stopped so the crash is still queued when the thread data is saved.
		NetThread.stop();
		GameStorage.saveNetworkThreadData();
		// The saved copy is marked, so what arrives can only have come from netData.kml.
		string saved = Encoding.UTF8.GetString(FileIO.readLocalFile("netData.kml").ToArray());
		Assert.Contains("crash-c", saved);
		FileIO.writeLocalFile("netData.kml", new MemoryStream(Encoding.UTF8.GetBytes(saved.Replace("crash-c", "crash-C"))));
		GameStorage.loadNetworkThreadData();
		NetThread.start();
		// The thread restarts before the server is up, so the loaded crash must wait and then be
		// sent.
		startServer();
		Assert.True(received("crash", "crash-C"));
	}

	[Fact]
	public void aTrackedLogArrivesWholeWhateverItsBase64Holds()
	{
		var listener = new HttpListener();
		listener.Prefixes.Add($"http://127.0.0.1:{port}/");
		listener.Start();
		// The tracker's private address is pointed at an HttpListener on the same port, and
		// restored before any assertion.
		FieldInfo address = typeof(MIVENORTracker).GetField("webServiceAddress", BindingFlags.NonPublic | BindingFlags.Instance);
		object old = address.GetValue(g.mivenorTracker);
		address.SetValue(g.mivenorTracker, $"http://127.0.0.1:{port}/log.php");
		// A run of '~' gives "fn5+" in base64 at any offset.
		g.mivenorTracker.track("loading failed ~~~~~~ ???");
		IAsyncResult request = listener.BeginGetContext(null, null);
		bool arrived = request.AsyncWaitHandle.WaitOne(5000);
		address.SetValue(g.mivenorTracker, old);
		Assert.True(arrived);
		HttpListenerContext context = listener.EndGetContext(request);
		string data = context.Request.QueryString["data"];
		context.Response.Close();
		listener.Stop();
		// The data parameter must decode from base64 to text ending in a newline and the tracked
		// message.
		Assert.EndsWith("\nloading failed ~~~~~~ ???", Encoding.UTF8.GetString(Convert.FromBase64String(data)));
	}

	[Fact]
	public void anOwnAdImageMissingFromTheContentIsDownloadedIntoLocalStorage()
	{
		Directory.CreateDirectory(dir + "/files/ads/img");
		// ad5.png is placed, with three known bytes, under the folder the stub is started with;
		// ad3.png is not, and must not appear locally.
		File.WriteAllBytes(dir + "/files/ads/img/ad5.png", new byte[] { 1, 2, 3 });
		startServer();
		g.ownAds.reloadOwnAdInformation();
		Assert.True(until(() => FileIO.readLocalFile("ad5.png")?.ToArray().SequenceEqual(new byte[] { 1, 2, 3 }) == true));
		Assert.Null(FileIO.readLocalFile("ad3.png"));
	}
}
