// The example that plays the Unity player's part: builds the scenes, runs frames, reads the user's commands from stdin.
using System;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		HostSettings s = new HostSettings();
		for (int i = 0; i < args.Length; i++)
		{
			// v is the next argument, or "" at the end; each option that takes a value skips past
			// it with i++, while --fresh and --verbose take none.
			string v = i + 1 < args.Length ? args[i + 1] : "";
			switch (args[i])
			{
				case "--backend": s.backend = v.EndsWith("/") ? v : v + "/"; i++; break;
				// "1280x720" splits on 'x' into width 1280 and height 720.
				case "--screen": string[] wh = v.Split('x'); s.width = int.Parse(wh[0]); s.height = int.Parse(wh[1]); i++; break;
				case "--dpi": s.dpi = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); i++; break;
				case "--language": s.language = Enum.Parse<SystemLanguage>(v, true); i++; break;
				case "--data": s.data = v; i++; break;
				case "--camera": s.camera = v == "yes"; i++; break;
				case "--photo": s.photo = v; i++; break;
				case "--platform": s.platform = Enum.Parse<RuntimePlatform>(v, true); i++; break;
				case "--fresh": s.fresh = true; break;
				case "--verbose": s.verbose = true; break;
				default:
					// Any unknown option prints the usage and exits with code 2 before the app
					// starts.
					Console.Error.WriteLine("usage: Host [--backend URL] [--screen WxH] [--dpi N] [--language German|French|Italian|English] [--data DIR] [--camera yes|no] [--photo FILE] [--platform Android|WindowsPlayer] [--fresh] [--verbose]");
					return 2;
			}
		}
		HostApp.Start(s);
		Console.WriteLine(HostApp.Execute("screen"));
		string line;
		// Reading stops at the end of stdin, on a "quit" line, or once Engine.quitRequested is
		// set.
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit") break;
			if (line.Trim().Length == 0) continue;
			Console.WriteLine("> " + line.Trim());
			Console.WriteLine(HostApp.Execute(line));
		}
		return 0;
	}
}
