// Plays the board as a player would: finds a line of touching fruits of one kind and drags it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Game.Tests
{
	static class Play
	{
		static GameCube Cube(Game g, int r, int c)
		{
			GameObject go = g.Host.CubeAt(r, c);
			return go == null ? null : go.GetComponent(typeof(GameCube)) as GameCube;
		}

		/// <summary>A line of at least min fruits of one kind, each touching the last, that a player may start.</summary>
		public static List<int[]> FindLine(Game g, int min, int max = 20, int type = 0)
		{
			GameEngine ge = GameEngine.GetInstance();
			for (int r = 0; r < ge.row; r++)
				for (int c = 0; c < ge.colum; c++)
				{
					GameCube start = Cube(g, r, c);
					if (start == null || start.Covered || start.Trapped || start.IsChained()) continue;
					int t = start.GetCubeType();
					if (t < 1 || t > 6 || (type != 0 && t != type)) continue;
					List<int[]> path = new List<int[]> { new[] { r, c } };
					if (Extend(g, path, t, min, max)) return path;
				}
			return null;
		}

		/// <summary>A line of min fruits through cell (r, c), starting there or beside it.</summary>
		public static List<int[]> LineFrom(Game g, int r, int c, int min = 3)
		{
			GameCube start = Cube(g, r, c);
			if (start == null || start.Covered || start.Trapped || start.IsChained()) return null;
			List<int[]> path = new List<int[]> { new[] { r, c } };
			if (Extend(g, path, start.GetCubeType(), min, min)) return path;
			// Or second in a line that starts beside it.
			for (int dr = -1; dr <= 1; dr++)
				for (int dc = -1; dc <= 1; dc++)
				{
					GameCube n = Cube(g, r + dr, c + dc);
					if ((dr == 0 && dc == 0) || n == null || n.Covered || n.GetCubeType() != start.GetCubeType()) continue;
					path = new List<int[]> { new[] { r + dr, c + dc }, new[] { r, c } };
					if (Extend(g, path, start.GetCubeType(), min, min)) return path;
				}
			return null;
		}

		static bool Extend(Game g, List<int[]> path, int type, int min, int max)
		{
			if (path.Count >= max) return true;
			int[] last = path[path.Count - 1];
			for (int dr = -1; dr <= 1; dr++)
				for (int dc = -1; dc <= 1; dc++)
				{
					int r = last[0] + dr, c = last[1] + dc;
					if (path.Exists(p => p[0] == r && p[1] == c)) continue;
					GameCube next = Cube(g, r, c);
					if (next == null || next.GetCubeType() != type) continue;
					path.Add(new[] { r, c });
					if (Extend(g, path, type, min, max)) return true;
					path.RemoveAt(path.Count - 1);
				}
			return path.Count >= min;
		}

		public static List<int[]> Line(Game g, int min = 3, int max = 4)
		{
			List<int[]> line = FindLine(g, min, max);
			g.Host.Drag(line);
			return line;
		}

		/// <summary>Unlocks the stages up to stage, as winning them would, and refreshes their map buttons.</summary>
		public static void Unlock(int stage)
		{
			for (int s = 2; s <= stage; s++)
			{
				StageManager.SetStageLocked(s, false);
				MapPanel.GetInstance().UpdateStageStatus(s);
			}
		}

		/// <summary>Opens the stage from the map and starts it.</summary>
		public static void Start(Game g, int stage)
		{
			Unlock(stage);
			g.Click("Stage" + stage);
			g.Click("NewGameButton");
		}

		/// <summary>Draws lines, through a wanted cell where it can, until the stage is won or lost; true when the stage-passed view shows.</summary>
		public static bool PlayOut(Game g, int min = 3, Func<int, int, bool> want = null)
		{
			for (int i = 0; i < 60 && UIManager.GetInstance().CurrentView() == 2 && !FailShown(); i++)
			{
				List<int[]> line = Next(g, min, want);
				if (line == null) g.Host.Frames(200);
				else g.Host.Drag(line);
			}
			return UIManager.GetInstance().CurrentView() == 8;
		}

		public static List<int[]> Next(Game g, int min, Func<int, int, bool> want)
		{
			GameEngine ge = GameEngine.GetInstance();
			for (int r = 0; r < ge.row && want != null; r++)
				for (int c = 0; c < ge.colum; c++)
				{
					List<int[]> line = want(r, c) ? LineFrom(g, r, c) : null;
					if (line != null) return line;
				}
			return FindLine(g, min) ?? FindLine(g, 3);
		}

		/// <summary>Wins stages 1 to count from the map as commands/stages-1-to-8.txt does, and stops on the last one's stage-passed view.</summary>
		public static void WinStages(Game g, int count, [CallerFilePath] string here = "")
		{
			foreach (string line in File.ReadLines(Path.Combine(Path.GetDirectoryName(here), "commands", "stages-1-to-8.txt")))
			{
				if (line == "show" && --count == 0) return;
				g.Host.Run(line);
			}
		}

		public static bool FailShown() { return GameObject.Find("MessageWindow/StageFailed(Clone)") != null; }
	}
}
