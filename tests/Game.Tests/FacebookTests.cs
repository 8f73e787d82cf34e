// Facebook friends, invites, app requests, Parse scores, the global board and Game Center, through the
// scene: the account is data/account.json (Ann with friends Bob and Cid), the Parse stand-in starts
// from data/parse.json (Bob's stage scores and three global scores). Run by hand: data/facebook.txt, data/apprequests.txt, data/scores.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json.Nodes;
using Play;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FacebookTests : IDisposable
	{
		/// <summary>
		/// The path is resolved under the test binary's folder, so the data files are found
		/// whatever the working directory is.
		/// </summary>
		static readonly string Account = Data("account.json");
		/// <summary>
		/// Its percent-encoded target_url carries the request ids r0, r1 and r2, which a launch
		/// with this link hands to the game.
		/// </summary>
		const string Launch = "fb1://authorize#target_url=https%3A%2F%2Fapps.facebook.com%2Fapp%2F%3Frequest_ids%3Dr0%2Cr1%2Cr2%26ref%3Dnotif";

		static string Data(string name) { return Path.Combine(AppContext.BaseDirectory, "data", name); }

		/// <summary>A launch over a fresh Parse stand-in seeded from data/parse.json.</summary>
		static Game Launched(string account)
		{
			// ParseHost is reset before the Game is built, so the launch's first requests already
			// see the seeded scores.
			ParseHost.Restart(Data("parse.json"));
			return new Game(account);
		}

		/// <summary>Later tests get an empty Parse stand-in again.</summary>
		public void Dispose() { ParseHost.Restart(null); }

		/// <summary>
		/// An overwrite of 1 replaces any value already set.
		/// </summary>
		[DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
		[DllImport("libc")] static extern int unsetenv(string name);

		// The native stand-in reads the C environment, which Environment.SetEnvironmentVariable leaves alone on Linux.
		static void Setting(string name, string value)
		{
			Environment.SetEnvironmentVariable(name, value);
			// Both environments get the value, so managed readers and the native code agree. A
			// null value removes the variable from both.
			if (value == null) unsetenv(name); else setenv(name, value, 1);
		}

		/// <summary>A new launch: the Facebook stand-in's login does not outlive the process either.</summary>
		static void Relaunch(Game g)
		{
			// Logout comes first so the restarted game finds no login, as a new process would.
			FB.Logout();
			g.Restart();
		}

		static FacebookLeaderboardPannel Panel { get { return FacebookLeaderboardPannel.GetInstance(); } }

		/// <summary>
		/// A missing transform gives null instead of throwing, and Rows relies on this to spot a
		/// row without a score label.
		/// </summary>
		static string Text(Transform t) { return t == null ? null : ((UILabel)t.GetComponent(typeof(UILabel))).text; }

		/// <summary>
		/// Gives null when no warning window is open, so tests can assert that none was shown.
		/// </summary>
		static string Warning() { return Text(GameObject.Find("MessageWindow").transform.FindChild("WarningWindow(Clone)/Message-Label")); }

		/// <summary>The rows of a friends grid: name and score, or the name alone for a friend without scores.</summary>
		static string Rows(UIGrid grid)
		{
			List<string> rows = new List<string>();
			for (int i = 0; i < grid.transform.childCount; i++)
			{
				Transform row = grid.transform.GetChild(i);
				string score = Text(row.FindChild("friendScore-Label"));
				// Some rows keep the name label under iconObj. The score is appended after a space
				// only when the row has a score label.
				rows.Add(Text(row.FindChild("friendName-Label") ?? row.FindChild("iconObj/friendName-Label")) + (score == null ? "" : " " + score));
			}
			return string.Join(", ", rows);
		}

		/// <summary>
		/// A part counts as shown when it sits at its parent's origin; any other position is taken
		/// as hidden.
		/// </summary>
		static bool Shown(GameObject part) { return part.transform.localPosition == Vector3.zero; }

		/// <summary>A REST call to the Parse stand-in, as another device would make it.</summary>
		static JsonNode Parse(string method, string path, string body = null)
		{
			using (HttpClient http = new HttpClient())
			{
				// The path is appended as given, so callers pass either a query starting with ? or
				// a slash and an object id.
				HttpRequestMessage m = new HttpRequestMessage(new HttpMethod(method), ParseHost.Url + "/1/classes/GameScore" + path);
				m.Headers.Add("X-Parse-Application-Id", "test");
				if (body != null) m.Content = new StringContent(body, Encoding.UTF8, "application/json");
				// Send and Result block until the reply is read, so each call's effect is in
				// ParseHost before the test goes on.
				return JsonNode.Parse(http.Send(m).Content.ReadAsStringAsync().Result);
			}
		}

		/// <summary>
		/// Throws when no row has facebookId 1, since results is indexed without a check.
		/// </summary>
		static JsonNode MyRow() { return Parse("GET", "?where={\"facebookId\":\"1\"}")["results"][0]; }

		[Fact]
		public void LoginRewardsOnceAndRanksFriendsByHighestStage()
		{
			using (Game g = Launched(Account))
			{
				g.Click("FacebookLoginButton");
				// The 70-coin reward is added to the 200 coins a new game starts with, giving 270.
				Assert.Equal("Facebook login success! Reward 70 coins! Have fun!", Warning());
				Assert.Contains("coins: 270", g.Show());
				Assert.True(Shown(Panel.facebookStageLeaderboardObj));
				// Bob's seeded stage scores put him at stage 2. Cid has no scores, so his row
				// shows the name alone.
				Assert.Equal("Bob stage 2, me stage 0, Cid", Rows(Panel.facebookStageLeaderboardUIGrid));
				// graph.facebook.com cannot be reached: no picture is saved and every row keeps the default one.
				UITexture icon = (UITexture)Panel.facebookStageLeaderboardUIGrid.transform.GetChild(0).FindChild("iconObj/friendIcon").GetComponent(typeof(UITexture));
				Assert.Equal("defaultProfile", icon.material.name);
				Assert.Equal(0, (int)MyRow()["level1"]);

				// Prefs saved by the first launch are kept, so the second login pays nothing and
				// shows no warning.
				Relaunch(g);
				g.Click("FacebookLoginButton");
				Assert.Null(Warning());
				Assert.Contains("coins: 270", g.Show());
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void LoginNeedsAnAccountAndFriends()
		{
			using (Game g = Launched(null))
			{
				g.Click("FacebookLoginButton");
				Assert.StartsWith("Facebook login failed! error=", Warning());
				// The failed login leaves the login part shown and the coins at 200.
				Assert.True(Shown(Panel.facebookLoginObj));
				Assert.Contains("coins: 200", g.Show());

				string lonely = Path.Combine(g.Dir, "lonely.json");
				// This account has no friends: the login goes through, but the panel stops at its
				// loading part.
				File.WriteAllText(lonely, "{\"id\":\"9\",\"first_name\":\"Lea\"}");
				Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", lonely);
				Relaunch(g);
				g.Click("FacebookLoginButton");
				Assert.True(Shown(Panel.facebookLoadingObj));
				Assert.Equal("No friends loaded...", Panel.loadingText.text);
			}
		}

		[Fact]
		public void PanelFollowsTheViews()
		{
			using (Game g = Launched(Account))
			{
				g.Click("FacebookLoginButton");
				// The panel's height follows the view: -425 after login and again once the stage
				// window closes, and -700 on the global scores view.
				Assert.Equal(-425, Panel.transform.localPosition.y);

				g.Click("Stage1");
				Assert.True(Shown(Panel.facebookStageScoreLeaderboardObj));
				Assert.Equal("Bob 900, me 0, Cid", Rows(Panel.facebookStageScoreUIGrid));
				// Rows with and without a score, Bob's and Cid's, must both drag the stage score
				// panel.
				foreach (Transform row in new[] { Panel.facebookStageScoreUIGrid.transform.GetChild(0), Panel.facebookStageScoreUIGrid.transform.GetChild(2) })
					Assert.Same(Panel.fStageScoreDraggablePanel, ((UIDragPanelContents)row.GetComponent(typeof(UIDragPanelContents))).draggablePanel);

				g.Click("CloseButton");
				Assert.True(Shown(Panel.facebookStageLeaderboardObj));
				Assert.Equal(-425, Panel.transform.localPosition.y);

				g.Click("GlobalScoresButton");
				Assert.Equal(-700, Panel.transform.localPosition.y);
			}
		}

		[Fact]
		public void BetterStageScoreReachesParseAndScoresAreFetchedOnceADay()
		{
			using (Game g = Launched(Account))
			{
				g.Click("FacebookLoginButton");
				g.Click("Stage1");
				g.Click("NewGameButton");
				// The score is set directly and the victory called by hand, so no board play is
				// needed. Settle lets the frames after it run.
				GameView.GetInstance().Score = 5000;
				GameView.GetInstance().StageVictory();
				g.Host.Settle();
				Assert.Contains("view: 8", g.Show());
				Assert.Equal("me 5000, Bob 900, Cid", Rows(Panel.facebookStageScoreUIGrid));
				// The login's upload started the day: the new best waits for the next one.
				Assert.Equal(0, (int)MyRow()["level1"]);

				// Bob plays on elsewhere, and a day passes for uploads only.
				Parse("PUT", "/b2", "{\"level1\":1200,\"level3\":700,\"level4\":0}");
				// Backdating the record by a day makes the next login upload again. Save is needed
				// because a start reads PlayerPrefs.json afresh.
				PlayerPrefs.SetString("ParseLastUpdateDatetimeRecord", DateTime.Now.AddDays(-1).ToString());
				PlayerPrefs.Save();
				Relaunch(g);
				g.Click("FacebookLoginButton");
				Assert.Equal(5000, (int)MyRow()["level1"]);
				// Bob's new level3 and level4 do not raise his stage, so his scores were not
				// fetched again. Me stage 1 comes from the local win.
				Assert.Equal("Bob stage 2, me stage 1, Cid", Rows(Panel.facebookStageLeaderboardUIGrid));
			}
		}

		[Fact]
		public void InviteGivesFiftyCoinsOnceADay()
		{
			using (Game g = Launched(Account))
			{
				g.Click("FacebookLoginButton");
				g.Click("InviteButton");
				Assert.Contains("[facebook] app request \"Play Fruit Splash with me! It is AWESOME!!\" to app_non_users: I am playing \"Fruit Splash\". It is awesome! Try it and play with me! (data FriendInviteRequest:1)", Engine.Said);
				Assert.Equal("Invitation sent. Reward 50 coins! Have fun!", Warning());
				// This is 200 coins, plus 70 for the login, plus 50 for the invite.
				Assert.Contains("coins: 320", g.Show());
				// The countdown to the next reward starts just under a day.
				Assert.StartsWith("23:59:", Panel.inviteRewardButtonLabel.text);

				g.Click("InviteButton");
				// A second invite within the same day sends no request.
				Assert.Single(Engine.Said, s => s.StartsWith("[facebook] app request"));

				Relaunch(g);
				Assert.StartsWith("23:59:", Panel.inviteRewardButtonLabel.text);
				// Twenty-five hours back is more than a day, so the next invite pays again: 320
				// plus 50 is 370.
				PlayerPrefs.SetString("LastInviteTimeRecord", DateTime.Now.AddHours(-25).ToString());
				PlayerPrefs.Save();
				Relaunch(g);
				g.Click("FacebookLoginButton");
				g.Click("InviteButton");
				Assert.Contains("coins: 370", g.Show());
			}
		}

		[Fact]
		public void LaunchLinkAppRequestsGiveAndReceiveLives()
		{
			// Setting puts the values where both managed code and the native code read them. The
			// finally block removes them for other tests.
			Setting("FB_LAUNCH_URL", Launch);
			Setting("FB_SOURCE_APP", "com.facebook.Facebook");
			try
			{
				using (Game g = Launched(Account))
				{
					// The launch shows the link it was opened with as a warning.
					Assert.Equal("URI=" + Launch, Warning());
					// The invite Cid sent is dropped without a window, and so is one without a sender; Bob's request for a life comes next.
					g.Click("FacebookLoginButton");
					string shown = g.Show();
					Assert.Contains("FriendRequest(Clone)/FriendName-Label: \"Bob\"", shown);
					Assert.Contains("FriendRequest(Clone)/Message-Label: \"Send me a life?\"", shown);

					g.Click("MessageWindow/FriendRequest(Clone)/YESButton");
					Assert.Contains("[facebook] app request \"Ann Give you a life!!\" to 2: Have fun and play with me !! (data ConfirmFriendLifeRequest:1)", Engine.Said);
					shown = g.Show();
					Assert.Contains("FriendRequest(Clone)/Message-Label: \"Cid gives you a life! Have fun!\"", shown);
					Assert.Contains("FriendRequest(Clone)/NOButton-Label: \"OK\"", shown);
					Assert.Contains("lives: 5/5", shown);   // one given away, one received
					g.Click("MessageWindow/FriendRequest(Clone)/NOButton");
					Assert.Contains("windows: none", g.Show());

					// With two stored lives, declining Bob's request sends nothing, and Cid's life
					// brings the count to three.
					PlayerPrefs.SetInt("LifeCountRecord", 2);
					PlayerPrefs.Save();
					Relaunch(g);
					g.Click("FacebookLoginButton");
					g.Click("MessageWindow/FriendRequest(Clone)/NOButton");
					Assert.DoesNotContain(Engine.Said, s => s.StartsWith("[facebook] app request"));
					shown = g.Show();
					Assert.Contains("Cid gives you a life!", shown);
					Assert.Contains("lives: 3/5", shown);
				}
			}
			finally
			{
				Setting("FB_LAUNCH_URL", null);
				Setting("FB_SOURCE_APP", null);
			}
		}

		[Fact]
		public void GlobalLeaderboardIsFetchedAtStartAndListed()
		{
			// The seed holds a friend's stage scores in the same GameScore class: they are not global scores.
			using (Game g = Launched(null))
			{
				// The seed's three global scores rank ahead of a player who has none, so the
				// player's rank is 4.
				Assert.Equal(4, HighScoreGlobal.GetInstance().MyRanks);
				g.Click("GlobalScoresButton");
				string shown = g.Show();
				Assert.Contains("TopScores/grid/ScoreRow(Clone)/Name-Label: \"Zed\"", shown);
				Assert.Contains("TopScores/grid/ScoreRow(Clone)/Country-Label: \"France\"", shown);
				Assert.Contains("TopScores/grid/ScoreRow(Clone)/Score-Label: \"5000\"", shown);
				// Only the three global scores become rows.
				Assert.Equal(3, GameObject.Find("TopScores/grid").transform.childCount);
				Assert.Empty(Engine.Errors);
			}
		}

		/// <summary>The rows of a score grid: rank, name and score.</summary>
		static string Scores(string grid)
		{
			// A missing label reads as empty text in the joined row.
			Transform t = GameObject.Find(grid).transform;
			List<string> rows = new List<string>();
			for (int i = 0; i < t.childCount; i++)
				rows.Add(Text(t.GetChild(i).FindChild("Rank-Label")) + " " + Text(t.GetChild(i).FindChild("Name-Label")) + " " + Text(t.GetChild(i).FindChild("Score-Label")));
			return string.Join(", ", rows);
		}

		[Fact]
		public void AWonScoreIsPostedOnceAndListedAtItsRankWithTheMyLabels()
		{
			using (Game g = Launched(null))
			{
				// Stage 1 scores 95250, stage 2 less: the best is posted once.
				Play.WinStages(g, 2);
				g.Click("BackButton");
				g.Click("GlobalScoresButton");
				// The two wins add a single row, Anonymous 95250, ranked between Ace and Zed.
				Assert.Equal("1 Ace 150000, 2 Anonymous 95250, 3 Zed 9000, 4 Yan 5000", Scores("TopScores/grid"));
				string shown = g.Show();
				Assert.Contains("MyHighScore-Label: \"95250\"", shown);
				Assert.Contains("MyRanks-Label: \"2\"", shown);
				Assert.Contains("MyNickName-Label: \"Anonymous\"", shown);
				// Exactly one GameScore row carries the nickname, so the lower second score was
				// not posted.
				Assert.Single(Parse("GET", "?where={\"NickName\":\"Anonymous\"}")["results"].AsArray());
			}
		}

		[Fact]
		public void LocalScoresListEveryWinInOrderAndSurviveARelaunch()
		{
			using (Game g = Launched(null))
			{
				Play.WinStages(g, 2);
				g.Click("BackButton");
				g.Click("GlobalScoresButton");
				g.Click("LocalScoresButton");
				// Local rows carry the fixed name HIGH SCORE, one per win: 95250 for stage 1 and
				// 91450 for stage 2.
				Assert.Equal("1 HIGH SCORE 95250, 2 HIGH SCORE 91450", Scores("LocalLeaderBoard/grid"));
				Relaunch(g);
				g.Click("GlobalScoresButton");
				g.Click("LocalScoresButton");
				// The same rows appear after a new launch, which shows the local list is stored.
				Assert.Equal("1 HIGH SCORE 95250, 2 HIGH SCORE 91450", Scores("LocalLeaderBoard/grid"));
			}
		}

		[Fact]
		public void RefreshBringsInAScorePostedSinceLaunch()
		{
			using (Game g = Launched(null))
			{
				g.Click("GlobalScoresButton");
				// The score is posted straight to ParseHost, as another device would, after the
				// game's fetch at start.
				Parse("POST", "", "{\"NickName\":\"Max\",\"Score\":7000}");
				g.Click("RefreshButton");
				Assert.Equal("1 Ace 150000, 2 Zed 9000, 3 Max 7000, 4 Yan 5000", Scores("TopScores/grid"));
				// Four global scores now rank ahead of the player, so the rank moves from 4 to 5.
				Assert.Contains("MyRanks-Label: \"5\"", g.Show());
			}
		}

		[Fact]
		public void GameCenterShowsTheReportedScore()
		{
			using (Game g = Launched(null))
			{
				Play.WinStages(g, 1);
				g.Click("BackButton");
				g.Click("GameCenterButton");
				// The report carries the stage 1 score of 95250.
				Assert.Contains("[game center] leaderboard shown: grp.TotemMasterHighScore 95250", Engine.Said);
			}
		}
	}
}
