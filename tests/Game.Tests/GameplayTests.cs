// The board jobs, from the player's click to the result on screen.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GameplayTests
	{
		/// <summary>
		/// Every live object holding a GameCube counts as a fruit; a freshly started board has 35.
		/// </summary>
		static int Fruits() { return Engine.Objects.Count(go => go.GetComponent(typeof(GameCube)) != null); }
		static int Lives() { return LifeManager.GetInstance().CurrentLives; }
		static int Moves() { return StageManager.GetInstance().StageMoves; }
		/// <summary>
		/// Windows are spawned as clones under MessageWindow, hence the (Clone) suffix.
		/// </summary>
		static bool Window(string name) { return GameObject.Find("MessageWindow/" + name + "(Clone)") != null; }

		[Fact]
		public void AStageStartsFromItsMapButtonThroughItsDescription()
		{
			using (Game g = new Game())
			{
				g.Click("Stage1");
				string desc = g.Show();
				// View 12 is the stage description. The fruits appear only after NewGameButton, in
				// view 2.
				Assert.Contains("view: 12", desc);
				Assert.Contains("Goal-Label: \"Get 10000 score.\\nYou can draw 25 lines\"", desc);
				Assert.Contains("Star1: [starOff]", desc);
				g.Click("NewGameButton");
				Assert.Equal(2, UIManager.GetInstance().CurrentView());
				Assert.Equal(35, Fruits());
				Assert.DoesNotContain(" .", g.Host.Board());
			}
		}

		[Fact]
		public void HomePlayStartsTheCurrentStageOrOffersLives()
		{
			using (Game g = new Game())
			{
				g.Click("PlayButton");
				Assert.Equal(2, UIManager.GetInstance().CurrentView());
				Assert.Equal(35, Fruits());
				g.Host.Key();
				g.Click("PauseBackButton");
				// Spending every life turns the next Play into a life offer on the home view, view
				// 1.
				for (int i = Lives(); i > 0; i--) LifeManager.GetInstance().UseLife();
				g.Click("PlayButton");
				Assert.Equal(1, UIManager.GetInstance().CurrentView());
				Assert.True(Window("LifeStore"));
			}
		}

		[Fact]
		public void PlayWithoutEnoughCoinsWarns()
		{
			using (Game g = new Game())
			{
				// A boost price of 500 is more than the 200 starting coins, so the stage does not
				// start and no coins are taken.
				BoostPanel.GetInstance().TotalPrice = 500;
				g.Click("Stage1");
				g.Click("NewGameButton");
				Assert.Equal(12, UIManager.GetInstance().CurrentView());
				Assert.Contains("Not enough coins", g.Show());
				Assert.Equal(200, UserManager.GetInstance().Corns);
			}
		}

		[Fact]
		public void ALineOfThreeClearsScoresAndRefills()
		{
			using (Game g = new Game())
			{
				Play.Start(g, 1);
				Play.Line(g, 3, 3);
				Assert.Equal(650, GameView.GetInstance().Score);
				// A cleared line spends one of stage 1's 25 moves, and the board is refilled to 35
				// fruits.
				Assert.Equal(24, Moves());
				Assert.Contains("GameScore-Label: \"650\"", g.Show());
				Assert.Contains("Moves-Label: \"24\"", g.Show());
				Assert.Equal(35, Fruits());
			}
		}

		[Fact]
		public void TwoFruitsOrALineDrawnBackOnlyUnlight()
		{
			using (Game g = new Game())
			{
				Play.Start(g, 1);
				List<int[]> three = Play.FindLine(g, 3, 3);
				// Two fruits are too few, and the second drag draws back over its middle fruit.
				// Neither drag clears, scores or costs a move.
				g.Host.Drag(three.Take(2).ToList());
				g.Host.Drag(new List<int[]> { three[0], three[1], three[2], three[1] });
				Assert.Equal(25, Moves());
				Assert.Equal(0, GameView.GetInstance().Score);
				// No fruit stays lit after either drag.
				Assert.DoesNotContain(Engine.Objects, go => go.GetComponent(typeof(GameCube)) is GameCube c && c.Selected);
			}
		}

		[Fact]
		public void ALineOfSevenFiresBeamsThatClearRowsAndColumns()
		{
			using (Game g = new Game())
			{
				Play.Start(g, 2);
				List<int[]> line = Play.FindLine(g, 7, 7);
				Assert.NotNull(line);
				g.Host.Drag(line);
				// Seven fruits alone score 7 x 350; the beams cleared more.
				Assert.True(GameView.GetInstance().Score > 7 * 350, "score " + GameView.GetInstance().Score);
				// The beams spend no extra move: the one line takes the count from 25 to 24.
				Assert.Equal(24, Moves());
			}
		}

		[Fact]
		public void AFruitSlidesIntoTheGapUnderTheStone()
		{
			using (Game g = new Game())
			{
				Play.Start(g, 3);
				// This is column 4, rows 2 to 4. Clearing it leaves cell (4,3) empty, and stage 3
				// shows its message about falling fruits.
				g.Host.Drag(new List<int[]> { new[] { 4, 2 }, new[] { 4, 3 }, new[] { 4, 4 } });
				Assert.Null(g.Host.CubeAt(4, 3));
				Assert.Contains("Fruits stop falling", g.Show());
				// A two-fruit drag clears nothing, yet after it a fruit has slid into (4,3). Only
				// the first line cost a move, so stage 3's 15 moves drop to 14.
				g.Host.Drag(new List<int[]> { new[] { 4, 2 }, new[] { 4, 3 } });
				Assert.NotNull(g.Host.CubeAt(4, 3));
				Assert.Equal(14, Moves());
			}
		}

		[Fact]
		public void TheGoalBannerAndTheTutorialsLeadThePlayer()
		{
			using (Game g = new Game())
			{
				Play.Start(g, 1);
				// Stage 1 dims every fruit but one kind until the first line.
				Assert.Contains("Try to connect fruits with the same color!", g.Show());
				Assert.All(Engine.Objects.Select(go => go.GetComponent(typeof(GameCube)) as GameCube).Where(c => c != null),
					c => Assert.Equal(c.GetCubeType() != 2, c.Covered));
				Play.Line(g, 3, 3);
				Assert.DoesNotContain(Engine.Objects, go => go.GetComponent(typeof(GameCube)) is GameCube c && c.Covered);
				g.Host.Key();
				g.Click("PauseBackButton");
				// Other stages show their goal for a while.
				Play.Unlock(4);
				g.Click("Stage4");
				// The button gets OnClick straight away, then 200 frames pass. The goal banner is
				// still up then, and it is gone once the board settles.
				GameObject.Find("NewGameButton").SendMessage("OnClick");
				g.Host.Frames(200);
				Assert.Contains("Clear all this mud", g.Show());
				g.Host.Settle();
				Assert.False(Window("StageTargetBanner"));
			}
		}

		[Fact]
		public void WinningShowsTheStarsUnlocksTheNextStageAndGoesOn()
		{
			using (Game g = new Game())
			{
				Play.Start(g, 1);
				// PlayOut returns true on a win. Afterwards no moves remain and the pass panel
				// lights all three stars.
				Assert.True(Play.PlayOut(g, 5));
				string passed = g.Show();
				Assert.Equal(0, Moves());
				Assert.Contains("Star3: [star]", passed);
				Assert.Contains("Score-Label: \"" + GameView.GetInstance().Score + "\"", passed);
				Assert.Equal(3, StageManager.StageStars(1));
				g.Click("BackButton");
				// After the win, stage 1 has three stars, stage 2 is open, and stages 3 to 100
				// stay locked.
				Assert.Contains("map: 1:StageStar3 2:StageOn 3-100:StageOff", g.Show());
				g.Click("Stage1");
				g.Click("NewGameButton");
				Assert.True(Play.PlayOut(g, 5));
				// Next starts stage 2 afresh, with a score of 0 and 25 moves.
				g.Click("NextButton");
				Assert.Equal(2, UserManager.GetInstance().Stage);
				Assert.Contains("Stage-Label: \"Stage 2\"", g.Show());
				Assert.Contains("GameScore-Label: \"0\"", g.Show());
				Assert.Equal(25, Moves());
			}
		}

		[Fact]
		public void OutOfMovesTheFailWindowOffersReplayPlayOnAndHome()
		{
			using (Game g = new Game())
			{
				Play.Start(g, 1);
				// With one move left, the next line ends the stage and opens the fail window.
				StageManager.GetInstance().StageMoves = 1;
				Play.Line(g);
				Assert.True(Window("StageFailed"));
				g.Click("StageFailPlayOnButton");
				// Play on leaves 4 moves and costs 70 coins, so 200 falls to 130.
				Assert.Equal(4, Moves());
				Assert.Contains("Moves-Label: \"4\"", g.Show());
				Assert.Equal(130, UserManager.GetInstance().Corns);
				StageManager.GetInstance().StageMoves = 1;
				Play.Line(g);
				g.Click("StageFailReplayButton");
				// Replay takes a life, from 5 to 4, and restarts stage 1 with 25 moves and no
				// score.
				Assert.Equal(4, Lives());
				Assert.Equal(25, Moves());
				Assert.Equal(0, GameView.GetInstance().Score);
				StageManager.GetInstance().StageMoves = 1;
				Play.Line(g);
				g.Click("StageFailHomeButton");
				Assert.Equal(1, UIManager.GetInstance().CurrentView());
				// Home also costs a life, from 4 to 3, and clears the board.
				Assert.Equal(3, Lives());
				Assert.Equal(0, Fruits());
			}
		}

		[Fact]
		public void TheBackKeyPausesClosesAndQuits()
		{
			using (Game g = new Game())
			{
				Play.Start(g, 1);
				// The back key depends on context: it pauses in play, closes a warning, leaves the
				// description view for home, then quits from home.
				g.Host.Key();
				Assert.True(Window("PauseWindow"));
				Assert.True(GameEngine.GetInstance().IsGamePause());
				g.Click("PauseResumeButton");
				Assert.False(Window("PauseWindow"));
				Assert.False(GameEngine.GetInstance().IsGamePause());
				g.Host.Key();
				g.Click("PauseRestartButton");
				Assert.Equal(12, UIManager.GetInstance().CurrentView());
				// Restart goes back to the description view and spends a life.
				Assert.Equal(4, Lives());
				MessageWindow.GetInstance().ShowWarning("hello");
				g.Host.Key();
				Assert.False(Window("WarningWindow"));
				g.Host.Key();
				Assert.Equal(1, UIManager.GetInstance().CurrentView());
				g.Host.Key();
				Assert.True(g.Host.Quit);
			}
		}

		[Fact]
		public void ButtonsTintWhilePressed()
		{
			using (Game g = new Game())
			{
				GameObject play = GameObject.Find("PlayButton");
				UISprite bg = (UISprite)play.transform.FindChild("Background").GetComponent(typeof(UISprite));
				play.SendMessage("OnPress", true);
				// Pressing tints the background to a red of 0.4, and release restores 1.
				Assert.Equal(0.4f, bg.color.r, 2);
				play.SendMessage("OnPress", false);
				Assert.Equal(1f, bg.color.r, 2);
			}
		}

		[Fact]
		public void ABoardWithNoLinkLeftIsRebuilt()
		{
			using (Game g = new Game())
			{
				Play.Start(g, 4);
				GameEngine ge = GameEngine.GetInstance();
				List<GameCube> before = Engine.Objects.Select(go => go.GetComponent(typeof(GameCube)) as GameCube).Where(c => c != null).ToList();
				// The fruits land as a board where no two touching fruits are of one kind.
				foreach (GameCube c in before)
				{
					// The type is 1, plus twice the x parity, plus the y parity: (0,0) gives 1,
					// (1,0) gives 3, (0,1) gives 2 and (1,1) gives 4. Fruits side by side always
					// differ.
					int type = 1 + c.GetCOX() % 2 * 2 + c.GetCOY() % 2;
					c.ChangeCubeType(type);
					// The engine's grid is told of each new type, so its link search sees the same
					// board.
					ge.CubeAtPosition(c.GetCOX(), c.GetCOY(), type, c.gameObject);
				}
				g.Host.Settle();
				// Destroyed components compare equal to null, so every old fruit was replaced, by
				// as many new ones, with a line of three among them.
				Assert.All(before, c => Assert.True(c == null));
				Assert.Equal(before.Count, Fruits());
				Assert.NotNull(Play.FindLine(g, 3, 3));
				Assert.Equal(15, Moves());
			}
		}

		[Fact]
		public void TheBannerFollowsThePlayAndEffectsDrift()
		{
			using (Game g = new Game())
			{
				Play.Start(g, 1);
				GameTopBannerView banner = GameTopBannerView.GetInstance();
				// The slider starts anchored at its left edge, so its x is minus half its width.
				Assert.Equal(-banner._scoreSLider.transform.localScale.x / 2, banner._scoreSLider.transform.localPosition.x);
				Play.Line(g, 4, 4);
				// A line of four fills part of the first star and part of the score bar.
				Assert.True(banner._star1.fillAmount > 0 && banner._star1.fillAmount < 1);
				Assert.True(banner._scoreFill.fillAmount > 0);
				string shown = g.Show();
				Assert.Contains("Stage-Label: \"Stage 1\"", shown);
				Assert.Contains("Target-Label: \"Target score: 30000\"", shown);
				Assert.Contains("TargetScore-Label: \"10000\"", shown);
				Assert.Contains("Moves-Label: \"24\"", shown);
				Transform score = GameObject.Find("FruitScore(Clone)").transform;
				float y = score.position.y;
				g.Host.Frames(10);
				// The score effect drifts upward over ten frames.
				Assert.True(score.position.y > y);
			}
		}

		// Lines of three until the stage is lost.
		static void LoseWithLinesOfThree(Game g)
		{
			// The loop runs at most 40 rounds. When no line of three exists, 200 frames pass
			// before it looks again.
			for (int i = 0; i < 40 && !Play.FailShown(); i++)
			{
				List<int[]> line = Play.FindLine(g, 3, 3);
				if (line == null) g.Host.Frames(200);
				else g.Host.Drag(line);
			}
		}

		[Fact]
		public void TheCoinStoreFromPlayOnClosesAndLeavesTheFailWindowUsable()
		{
			using (Game g = new Game())
			{
				// Lines of three fall short of stage 3's target; two Play ons spend 140 of the 200 coins.
				Play.Start(g, 3);
				for (int i = 0; i < 2; i++)
				{
					LoseWithLinesOfThree(g);
					g.Click("StageFailPlayOnButton");
				}
				// Two Play ons leave 60 coins, short of the 70 the third one needs, so the coin
				// store opens over the fail window.
				LoseWithLinesOfThree(g);
				g.Click("StageFailPlayOnButton");
				Assert.Contains("windows: StageFailed(Clone), CoinStore(Clone)", g.Show());
				g.Click("CoinStore(Clone)/CloseButton");
				Assert.False(Window("CoinStore"));
				Assert.True(Window("StageFailed"));
				g.Click("StageFailReplayButton");
				Assert.False(Window("StageFailed"));
				// Replay restarts stage 3 with its 15 moves and spends a life.
				Assert.Equal(15, Moves());
				Assert.Equal(4, Lives());
			}
		}

		[Fact]
		public void WinningANewStageMovesTheMapMarkerThere()
		{
			using (Game g = new Game())
			{
				Play.WinStages(g, 1);
				g.Click("BackButton");
				// The marker sits on stage 1, the stage just won.
				Assert.Contains("marker: 1", g.Show());
			}
		}

		[Fact]
		public void AOneStarWinAfterThreeStarWinsShowsOneStar()
		{
			using (Game g = new Game())
			{
				// Stages 1 and 2 are won with three stars, stage 3 with one.
				Play.WinStages(g, 3);
				// Exactly one line under the pass panel ends in a lit star.
				Assert.Single(g.Show().Split('\n'), l => l.Contains("StagePassPanel/") && l.TrimEnd().EndsWith("[star]"));
			}
		}
	}
}
