// Runs the game through the start's host and scene, each test in its own data folder.
using System;
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class Game : IDisposable
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		public Host Host;

		public Game(string facebookAccount = null)
		{
			Directory.CreateDirectory(Dir);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", Dir);
			Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", facebookAccount);
			ParseHost.Start();
			Host = new Host { Out = TextWriter.Null };
		}

		/// <summary>A new launch of the app over the same saved data.</summary>
		public void Restart() { Host.Start(); }

		public string Show() { return Host.Show(); }

		public void Click(string path) { Host.Click(path); }

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", null);
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}
	}
}
