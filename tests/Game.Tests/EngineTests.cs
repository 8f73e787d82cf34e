// The engine's part as the game's scripts rely on it, through the start's scene.
using System;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EngineTests
	{
		[Fact]
		public void MyUIRootFitsTheBoardToTheScreen()
		{
			using (Game g = new Game())
			{
				Transform board = GameObject.Find("GameEngine").transform;
				// With the default 640 by 960 screen and a camera size of 1, 960 pixels span 2
				// world units, so one pixel is 2/960 of a unit.
				Assert.Equal(2f / 960, board.localScale.x, 5);
				Assert.Equal(-638f / 960, board.localPosition.x, 5);
				Assert.Equal(-845f / 960, board.localPosition.y, 5);
			}
		}

		[Fact]
		public void RowsDestroyedInAFrameLeaveTheGridBeforeItIsLaidOut()
		{
			using (Game g = new Game())
			{
				g.Click("GlobalScoresButton");
				g.Click("GlobalScoresButton");
				Assert.Contains("view: 9", g.Show());
				// The LOADING row and six app rows, once: the first build's rows were destroyed.
				Assert.Equal(7, GameObject.Find("GlobalLeaderBoard/grid").transform.childCount);
			}
		}

		[Fact]
		public void TheCountryCheckWaitsForItsDownload()
		{
			using (HttpListener web = new HttpListener())
			{
				// The port comes from the process id and lies between 20000 and 39999, so test
				// runs side by side seldom ask for the same port.
				int port = 20000 + Environment.ProcessId % 20000;
				web.Prefixes.Add("http://127.0.0.1:" + port + "/");
				web.Start();
				new Thread(() =>
				{
					// GetContext blocks until the game's request arrives, and this thread answers
					// only that one request.
					HttpListenerContext c = web.GetContext();
					byte[] body = Encoding.UTF8.GetBytes("Your country<br>US");
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}).Start();
				// Sends the country check's host to the listener. The finally block clears the
				// setting so later games are not redirected.
				Environment.SetEnvironmentVariable("GAME_HOSTS", "api.wipmania.com=http://127.0.0.1:" + port);
				try
				{
					using (Game g = new Game())
						Assert.Equal(0, PlayerPrefs.GetInt("AdFlag", 1));
				}
				finally { Environment.SetEnvironmentVariable("GAME_HOSTS", null); }
			}
		}
	}
}
