// A stage of each mode won through the game's own code, and the rule that a replay starts from the stage's own cells.
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StageTests
	{
		/// <summary>
		/// Starts the stage in a fresh game, checks that the user's stage was set, and returns
		/// whether PlayOut won it; min and want are passed through unchanged.
		/// </summary>
		static bool Win(int stage, int min, Func<int, int, bool> want = null)
		{
			using (Game g = new Game())
			{
				Play.Start(g, stage);
				Assert.Equal(stage, UserManager.GetInstance().Stage);
				return Play.PlayOut(g, min, want);
			}
		}

		static StageManager Stage { get { return StageManager.GetInstance(); } }

		[Fact]
		public void ScoreStageIsWon() { Assert.True(Win(9, 4)); }

		[Fact]
		public void MudStageIsWonByClearingTheMud() { Assert.True(Win(4, 3, (r, c) => Stage.BackgroundMud(r, c))); }

		[Fact]
		public void GatherStageIsWonByCollectingFruit() { Assert.True(Win(5, 3)); }

		/// <summary>
		/// Only cells in column 3, rows 6 and 7, are wanted.
		/// </summary>
		[Fact]
		public void DiamondStageIsWonWhenTheDiamondReachesTheBottom() { Assert.True(Win(8, 3, (r, c) => c == 3 && (r == 7 || r == 6))); }

		/// <summary>
		/// A cell is wanted when a mushroom sits beside it, in the cell to the left or right.
		/// </summary>
		[Fact]
		public void MushroomStageIsWonByBreakingTheMushrooms() { Assert.True(Win(7, 3, (r, c) => Stage.BackgroundBlockMushroom(r, c - 1) || Stage.BackgroundBlockMushroom(r, c + 1))); }

		[Fact]
		public void RescueStageIsWonByBeamsFreeingTrappedFruit() { Assert.True(Win(6, 7)); }

		[Fact]
		public void AReplayStartsFromTheStagesOwnCells()
		{
			using (Game g = new Game())
			{
				Play.Start(g, 4);
				// One line lowers the mud count below the stage's 3.
				g.Host.Drag(Play.LineFrom(g, 4, 3));
				Assert.True(StageManager.GetInstance().GetMudNum() < 3);
				// The key opens the pause window, whose restart leads to a new game.
				g.Host.Key();
				g.Click("PauseRestartButton");
				g.Click("NewGameButton");
				// The replay starts again from the stage's own 3 mud cells.
				Assert.Equal(3, StageManager.GetInstance().GetMudNum());
			}
		}
	}
}
