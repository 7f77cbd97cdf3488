using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine and the app keep static state, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the backend stand-in (a process on a loopback port) and the program through host/, as a user would.</summary>
public static class Harness
{
	static string url;
	public static readonly string Output = AppContext.BaseDirectory;

	static readonly string runFolder = Path.Combine(Path.GetTempPath(), "fc-tests-" + Environment.ProcessId);

	static Harness()
	{
		// the test host may end without ProcessExit: the folders of runs whose process is gone are removed here
		foreach (string dir in Directory.GetDirectories(Path.GetTempPath(), "fc-tests-*"))
			try { Process.GetProcessById(int.Parse(dir.Substring(dir.LastIndexOf('-') + 1))); }
			catch (ArgumentException) { try { Directory.Delete(dir, true); } catch (Exception) { } }
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
	}

	/// <summary>The shared backend stand-in on its own data, started once.</summary>
	public static string Backend
	{
		get { return url ?? (url = StartBackend(Path.Combine(Output, "data"))); }
	}

	/// <summary>Starts a backend stand-in process on a free loopback port; it ends with the test run.</summary>
	public static string StartBackend(string dataFolder)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(Output, "Backend.dll") + "\" " + port + " \"" + dataFolder + "\" \"" + TempFolder() + "\"");
		info.RedirectStandardOutput = true;
		info.UseShellExecute = false;
		Process p = Process.Start(info);
		AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { p.Kill(); } catch (Exception) { } };
		p.StandardOutput.ReadLine();
		return "http://127.0.0.1:" + port + "/";
	}

	/// <summary>A new folder below this run's temporary folder, which the next run removes.</summary>
	public static string TempFolder()
	{
		string dir = Path.Combine(runFolder, Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>The content database CopyDefaultContent writes: the one database at the top of the data folder.</summary>
	public static string ContentDatabase(string dataFolder)
	{
		return Directory.GetFiles(dataFolder, "*.db").Single();
	}

	/// <summary>Starts the program on a fresh data folder and runs it to the main menu.</summary>
	public static HostSettings Start(Action<HostSettings> change = null)
	{
		HostSettings s = new HostSettings { backend = Backend, data = TempFolder() };
		if (change != null) change(s);
		HostApp.Start(s);
		return s;
	}

	/// <summary>Classifies the device again for that screen, as a new process would (HostApp.Start does it for every start); it sets isTablet only for tablets.</summary>
	public static void Classify(int width, int height, float dpi)
	{
		Engine.screenWidth = width;
		Engine.screenHeight = height;
		Engine.dpi = dpi;
		DeviceProperties.isTablet = false;
		HostApp.RunTypeInitializer(typeof(DeviceProperties));
	}

	/// <summary>Runs the commands one after another and returns what the last one showed.</summary>
	public static string Run(params string[] commands)
	{
		string shown = "";
		foreach (string c in commands)
		{
			shown = HostApp.Execute(c);
			Assert.DoesNotContain("no button", shown);
		}
		return shown;
	}
}
