// A stage of each mode won through the game's own code, and the rule that a replay starts from the stage's own cells.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StageTests
	{
		static bool Win(int stage, int min, params int[][] from)
		{
			using (Game g = new Game())
			{
				Play.Start(g, stage);
				Assert.Equal(stage, UserManager.GetInstance().Stage);
				return Play.PlayOut(g, min, 20, from);
			}
		}

		static int[] Cell(int r, int c) { return new[] { r, c }; }

		[Fact]
		public void ScoreStageIsWon() { Assert.True(Win(9, 4)); }

		[Fact]
		public void MudStageIsWonByClearingTheMud() { Assert.True(Win(4, 3, Cell(4, 2), Cell(4, 3), Cell(4, 4))); }

		[Fact]
		public void GatherStageIsWonByCollectingFruit() { Assert.True(Win(5, 3)); }

		[Fact]
		public void DiamondStageIsWonWhenTheDiamondReachesTheBottom() { Assert.True(Win(8, 3, Cell(7, 3), Cell(6, 3))); }

		[Fact]
		public void MushroomStageIsWonByBreakingTheMushrooms() { Assert.True(Win(7, 3, Cell(4, 3))); }

		[Fact]
		public void RescueStageIsWonByBeamsFreeingTrappedFruit() { Assert.True(Win(6, 7)); }

		[Fact]
		public void AReplayStartsFromTheStagesOwnCells()
		{
			using (Game g = new Game())
			{
				Play.Start(g, 4);
				g.Host.Drag(Play.LineFrom(g, 4, 3));
				Assert.True(StageManager.GetInstance().GetMudNum() < 3);
				g.Host.Key();
				g.Click("PauseRestartButton");
				g.Click("NewGameButton");
				Assert.Equal(3, StageManager.GetInstance().GetMudNum());
			}
		}
	}
}
