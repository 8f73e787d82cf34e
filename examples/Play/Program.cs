// The start: hosts the game's scripts as the engine would, reading commands from a file or stdin.
//   dotnet run --project examples/Play -- [commands.txt]
// Commands: frames N | click PATH | drag R,C R,C ... | key escape | show | quit
using System;
using System.IO;

namespace Play
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			ParseHost.Start();
			Host host = new Host();
			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			string line;
			while ((line = input.ReadLine()) != null)
				if (!host.Run(line)) break;
			return 0;
		}
	}

	/// <summary>Starts the Parse stand-in on a free loopback port, seeded from the PARSE_DATA setting; the host maps api.parse.com to it.</summary>
	public static class ParseHost
	{
		public static string Url;
		static ParseServer server;

		public static void Start()
		{
			if (Url == null) Restart(Environment.GetEnvironmentVariable("PARSE_DATA"));
		}

		/// <summary>Replaces the server by a new one seeded from the file (or empty); the next launch maps api.parse.com to it.</summary>
		public static void Restart(string seedFile)
		{
			if (server != null) server.Stop();
			server = ParseServer.Start(seedFile);
			Url = server.BaseUrl;
		}
	}
}
