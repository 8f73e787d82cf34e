using UnityEngine;

/// <summary>
/// Singleton holding every stage of the map: the board layouts and, per stage, the layout,
/// mode, moves, scores and mode goal. GetStageData loads a stage; the other getters answer for
/// the stage loaded last.
/// </summary>
public class StageData {
	// The board GameEngine plays: 9 rows of 7 columns, row 0 at the bottom.
	private const int ROW = 9;
	private const int COLUM = 7;

	// Short names for the cell kinds, so the layouts below read as a picture.
	private const int BL = (int)MapData.BLOCK_BLANK;
	private const int ST = (int)MapData.BLOCK_FRING;
	private const int MD = (int)MapData.BLOCK_MUD;
	private const int MS = (int)MapData.BLOCK_MUSHROOM;
	private const int TR = (int)MapData.BLOCK_BLANK_TRAPPED_FRUIT;
	private const int C1 = (int)MapData.BLOCK_CHAIN1;
	private const int C2 = (int)MapData.BLOCK_CHAIN2;

	// Columns of the stage table.
	private const int COL_LAYOUT = 0;
	private const int COL_MODE = 1;
	private const int COL_MOVES = 2;
	private const int COL_TARGET = 3;
	private const int COL_FULL = 4;
	private const int COL_GOAL1 = 5;
	private const int COL_GOAL2 = 6;
	private const int COL_GOAL3 = 7;

	private static StageData _instance;

	// The index into _stages of the stage loaded last.
	private int _stageIndex;
	// The counts taken from that stage's layout when it was loaded.
	private int _mudNum;
	private int _mushroomNum;
	private int _toppestRow = ROW - 1;

	/// <summary>
	/// The board layouts, indexed [row, column] like GameEngine's stage1 arrays: the first line
	/// of each layout is row 0, the bottom of the board, so they read upside down. A few layouts
	/// serve many stages.
	/// </summary>
	private int[][,] _layouts = new int[][,] {
		// 0: stage 1 tutorial. Only rows 2 to 6 play. The outer rows, all 1s in GameEngine's
		// stage1 array, are stone, or they would give one long line of 1s before stage 2 teaches
		// long lines. Stages 2 and 3 likewise turn their all-1 rows 0 and 8 into stone.
		new int[,] {
			{ST, ST, ST, ST, ST, ST, ST},
			{ST, ST, ST, ST, ST, ST, ST},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{ST, ST, ST, ST, ST, ST, ST},
			{ST, ST, ST, ST, ST, ST, ST}
		},
		// 1: stage 2 tutorial. Rows 1 to 7 play; the bottom and top rows are stone.
		new int[,] {
			{ST, ST, ST, ST, ST, ST, ST},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{ST, ST, ST, ST, ST, ST, ST}
		},
		// 2: stage 3 tutorial. As stage 2, plus a stone at (5,3) over the three fruits of type 3 on
		// row 4: once they are cleared, (4,3) stays empty under the stone and the hint lets the
		// player drag (4,2) or (4,4) into it.
		new int[,] {
			{ST, ST, ST, ST, ST, ST, ST},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, ST, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{ST, ST, ST, ST, ST, ST, ST}
		},
		// 3: the open board.
		new int[,] {
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL}
		},
		// 4: a cup, with stone in the corners.
		new int[,] {
			{ST, ST, BL, BL, BL, ST, ST},
			{ST, BL, BL, BL, BL, BL, ST},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{ST, BL, BL, BL, BL, BL, ST}
		},
		// 5: chained fruits: one chain on row 4, two chains at (2,3) and (6,3).
		new int[,] {
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, C2, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{C1, BL, C1, BL, C1, BL, C1},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, C2, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL}
		},
		// 6: the first mud stage: 3 mud cells in the middle of row 4.
		new int[,] {
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, MD, MD, MD, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL}
		},
		// 7: mud on the two bottom rows (14 cells).
		new int[,] {
			{MD, MD, MD, MD, MD, MD, MD},
			{MD, MD, MD, MD, MD, MD, MD},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL}
		},
		// 8: a bowl of mud between stone (15 cells).
		new int[,] {
			{ST, MD, MD, MD, MD, MD, ST},
			{ST, MD, MD, MD, MD, MD, ST},
			{BL, MD, MD, MD, MD, MD, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL}
		},
		// 9: a diamond chimney. Row 8 is open only at column 3, so the top row (8) gets every
		// diamond there; column 3 is stone up to row 5, so a diamond is collected once it falls
		// to row 6, after (7,3) and (6,3) are cleared.
		new int[,] {
			{BL, BL, BL, ST, BL, BL, BL},
			{BL, BL, BL, ST, BL, BL, BL},
			{BL, BL, BL, ST, BL, BL, BL},
			{BL, BL, BL, ST, BL, BL, BL},
			{BL, BL, BL, ST, BL, BL, BL},
			{BL, BL, BL, ST, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{ST, ST, ST, BL, ST, ST, ST}
		},
		// 10: a stone floor: a diamond is collected when it falls to row 2.
		new int[,] {
			{ST, ST, ST, ST, ST, ST, ST},
			{ST, ST, ST, ST, ST, ST, ST},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL}
		},
		// 11: the first mushroom stage: mushrooms at (4,2) and (4,4), both next to the fruit at
		// (4,3).
		new int[,] {
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, MS, BL, MS, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL}
		},
		// 12: five mushrooms spread over the board.
		new int[,] {
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, MS, BL, BL, BL, MS, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, MS, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, MS, BL, BL, BL, MS, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL}
		},
		// 13: trapped fruits across row 4, so every column beam crosses one (7 cells).
		new int[,] {
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{TR, TR, TR, TR, TR, TR, TR},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL}
		},
		// 14: trapped fruits across rows 2 and 6 (14 cells).
		new int[,] {
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{TR, TR, TR, TR, TR, TR, TR},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL},
			{TR, TR, TR, TR, TR, TR, TR},
			{BL, BL, BL, BL, BL, BL, BL},
			{BL, BL, BL, BL, BL, BL, BL}
		}
	};

	/// <summary>
	/// One line per stage, stage 1 first: layout, mode (StageManager.STAGE_MODE_*), moves, target
	/// score, full score (each star is a third of it), then the mode goal:
	/// gather: the goals of the three gather fruits; diamond: the diamonds to collect;
	/// rescue: the fruits to free, then the power hits each needs. Mud and mushroom goals are the
	/// mud and mushroom cells of the layout, so they are counted rather than written here.
	/// Stages 4 to 8 bring in one mode each and are quick to win.
	/// </summary>
	private int[,] _stages = new int[,] {
		{0, 1, 25, 10000, 30000, 0, 0, 0},	// 1 score
		{1, 1, 25, 15000, 45000, 0, 0, 0},	// 2 score
		{2, 1, 15, 21000, 63000, 0, 0, 0},	// 3 score
		{6, 2, 15, 2000, 6000, 0, 0, 0},	// 4 mud
		{3, 3, 15, 2000, 6000, 3, 3, 3},	// 5 gather
		{13, 6, 20, 2000, 6000, 1, 1, 0},	// 6 rescue
		{11, 5, 15, 2000, 6000, 0, 0, 0},	// 7 mushroom
		{9, 4, 15, 2000, 6000, 1, 0, 0},	// 8 diamond
		{3, 1, 20, 9000, 27000, 0, 0, 0},	// 9 score
		{7, 2, 20, 3000, 9000, 0, 0, 0},	// 10 mud
		{3, 3, 20, 3000, 9000, 7, 5, 3},	// 11 gather
		{10, 4, 18, 3000, 9000, 1, 0, 0},	// 12 diamond
		{4, 1, 20, 9000, 27000, 0, 0, 0},	// 13 score
		{12, 5, 20, 3000, 9000, 0, 0, 0},	// 14 mushroom
		{13, 6, 25, 3000, 9000, 2, 1, 0},	// 15 rescue
		{4, 3, 20, 3000, 9000, 7, 5, 3},	// 16 gather
		{5, 1, 20, 9500, 28500, 0, 0, 0},	// 17 score
		{8, 2, 20, 3500, 10500, 0, 0, 0},	// 18 mud
		{5, 3, 20, 3500, 10500, 8, 6, 4},	// 19 gather
		{9, 4, 14, 3500, 10500, 1, 0, 0},	// 20 diamond
		{3, 1, 20, 9500, 28500, 0, 0, 0},	// 21 score
		{11, 5, 20, 3500, 10500, 0, 0, 0},	// 22 mushroom
		{14, 6, 25, 3500, 10500, 2, 1, 0},	// 23 rescue
		{3, 3, 20, 3500, 10500, 8, 6, 4},	// 24 gather
		{4, 1, 21, 10500, 31500, 0, 0, 0},	// 25 score
		{7, 2, 21, 4000, 12000, 0, 0, 0},	// 26 mud
		{4, 3, 21, 4000, 12000, 9, 7, 5},	// 27 gather
		{10, 4, 18, 4000, 12000, 1, 0, 0},	// 28 diamond
		{5, 1, 21, 10500, 31500, 0, 0, 0},	// 29 score
		{12, 5, 21, 4000, 12000, 0, 0, 0},	// 30 mushroom
		{13, 6, 26, 4000, 12000, 2, 1, 0},	// 31 rescue
		{5, 3, 21, 4000, 12000, 9, 7, 5},	// 32 gather
		{3, 1, 21, 11000, 33000, 0, 0, 0},	// 33 score
		{8, 2, 21, 4500, 13500, 0, 0, 0},	// 34 mud
		{3, 3, 21, 4500, 13500, 10, 8, 6},	// 35 gather
		{9, 4, 14, 4500, 13500, 1, 0, 0},	// 36 diamond
		{4, 1, 21, 11000, 33000, 0, 0, 0},	// 37 score
		{11, 5, 21, 4500, 13500, 0, 0, 0},	// 38 mushroom
		{14, 6, 26, 4500, 13500, 2, 1, 0},	// 39 rescue
		{4, 3, 21, 4500, 13500, 10, 8, 6},	// 40 gather
		{5, 1, 22, 12000, 36000, 0, 0, 0},	// 41 score
		{7, 2, 22, 5000, 15000, 0, 0, 0},	// 42 mud
		{5, 3, 22, 5000, 15000, 11, 9, 7},	// 43 gather
		{10, 4, 26, 5000, 15000, 2, 0, 0},	// 44 diamond
		{3, 1, 22, 12000, 36000, 0, 0, 0},	// 45 score
		{12, 5, 22, 5000, 15000, 0, 0, 0},	// 46 mushroom
		{13, 6, 27, 5000, 15000, 3, 1, 0},	// 47 rescue
		{3, 3, 22, 5000, 15000, 11, 9, 7},	// 48 gather
		{4, 1, 22, 12500, 37500, 0, 0, 0},	// 49 score
		{8, 2, 22, 5500, 16500, 0, 0, 0},	// 50 mud
		{4, 3, 22, 5500, 16500, 12, 10, 8},	// 51 gather
		{9, 4, 22, 5500, 16500, 2, 0, 0},	// 52 diamond
		{5, 1, 22, 12500, 37500, 0, 0, 0},	// 53 score
		{11, 5, 22, 5500, 16500, 0, 0, 0},	// 54 mushroom
		{14, 6, 27, 5500, 16500, 3, 1, 0},	// 55 rescue
		{5, 3, 22, 5500, 16500, 12, 10, 8},	// 56 gather
		{3, 1, 23, 14000, 42000, 0, 0, 0},	// 57 score
		{7, 2, 23, 6000, 18000, 0, 0, 0},	// 58 mud
		{3, 3, 23, 6000, 18000, 13, 11, 9},	// 59 gather
		{10, 4, 26, 6000, 18000, 2, 0, 0},	// 60 diamond
		{4, 1, 23, 14000, 42000, 0, 0, 0},	// 61 score
		{12, 5, 23, 6000, 18000, 0, 0, 0},	// 62 mushroom
		{13, 6, 28, 6000, 18000, 3, 1, 0},	// 63 rescue
		{4, 3, 23, 6000, 18000, 13, 11, 9},	// 64 gather
		{5, 1, 23, 14500, 43500, 0, 0, 0},	// 65 score
		{8, 2, 23, 6500, 19500, 0, 0, 0},	// 66 mud
		{5, 3, 23, 6500, 19500, 14, 12, 10},	// 67 gather
		{9, 4, 22, 6500, 19500, 2, 0, 0},	// 68 diamond
		{3, 1, 23, 14500, 43500, 0, 0, 0},	// 69 score
		{11, 5, 23, 6500, 19500, 0, 0, 0},	// 70 mushroom
		{14, 6, 28, 6500, 19500, 3, 1, 0},	// 71 rescue
		{3, 3, 23, 6500, 19500, 14, 12, 10},	// 72 gather
		{4, 1, 24, 15500, 46500, 0, 0, 0},	// 73 score
		{7, 2, 24, 7000, 21000, 0, 0, 0},	// 74 mud
		{4, 3, 24, 7000, 21000, 15, 13, 11},	// 75 gather
		{10, 4, 34, 7000, 21000, 3, 0, 0},	// 76 diamond
		{5, 1, 24, 15500, 46500, 0, 0, 0},	// 77 score
		{12, 5, 24, 7000, 21000, 0, 0, 0},	// 78 mushroom
		{13, 6, 29, 7000, 21000, 4, 2, 0},	// 79 rescue
		{5, 3, 24, 7000, 21000, 15, 13, 11},	// 80 gather
		{3, 1, 24, 16000, 48000, 0, 0, 0},	// 81 score
		{8, 2, 24, 7500, 22500, 0, 0, 0},	// 82 mud
		{3, 3, 24, 7500, 22500, 16, 14, 12},	// 83 gather
		{9, 4, 30, 7500, 22500, 3, 0, 0},	// 84 diamond
		{4, 1, 24, 16000, 48000, 0, 0, 0},	// 85 score
		{11, 5, 24, 7500, 22500, 0, 0, 0},	// 86 mushroom
		{14, 6, 29, 7500, 22500, 4, 2, 0},	// 87 rescue
		{4, 3, 24, 7500, 22500, 16, 14, 12},	// 88 gather
		{5, 1, 25, 17500, 52500, 0, 0, 0},	// 89 score
		{7, 2, 25, 8000, 24000, 0, 0, 0},	// 90 mud
		{5, 3, 25, 8000, 24000, 17, 15, 13},	// 91 gather
		{10, 4, 34, 8000, 24000, 3, 0, 0},	// 92 diamond
		{3, 1, 25, 17500, 52500, 0, 0, 0},	// 93 score
		{12, 5, 25, 8000, 24000, 0, 0, 0},	// 94 mushroom
		{13, 6, 30, 8000, 24000, 4, 2, 0},	// 95 rescue
		{3, 3, 25, 8000, 24000, 17, 15, 13},	// 96 gather
		{4, 1, 25, 18000, 54000, 0, 0, 0},	// 97 score
		{8, 2, 25, 8500, 25500, 0, 0, 0},	// 98 mud
		{4, 3, 25, 8500, 25500, 18, 16, 14},	// 99 gather
		{9, 4, 30, 8500, 25500, 3, 0, 0}	// 100 diamond
	};

	private StageData() {
	}

	static public StageData GetInstance() {
		if (_instance == null) {
			_instance = new StageData();
		}
		return _instance;
	}

	/// <summary>
	/// Copies the stage's cells into data[row, column] and returns its number of wall cells
	/// (stone, mushroom and two-hit wall). The game edits data in place, so each call copies from
	/// the layout afresh and a replay starts from the stage's own cells. Stages outside the table
	/// are read as its first or last stage.
	/// </summary>
	public int GetStageData(int stage, ref int[,] data, out int mode, out int moves) {
		if (stage < 1)
			stage = 1;
		if (stage > _stages.GetLength(0))
			stage = _stages.GetLength(0);
		_stageIndex = stage - 1;
		int[,] layout = _layouts[_stages[_stageIndex, COL_LAYOUT]];

		int wallNum = 0;
		_mudNum = 0;
		_mushroomNum = 0;
		_toppestRow = 0;
		for (int r = 0; r < ROW; r ++)
			for (int c = 0; c < COLUM; c ++)
		{
			int cell = layout[r, c];
			data[r, c] = cell;
			if (cell == ST || cell == MS || cell == (int)MapData.BLOCK_BLANK_WALL2) {
				wallNum ++;
			} else {
				// New fruits come in on the highest row that has a cell other than a wall.
				_toppestRow = r;
			}
			if (cell == MD)
				_mudNum ++;
			if (cell == MS)
				_mushroomNum ++;
		}

		mode = _stages[_stageIndex, COL_MODE];
		moves = _stages[_stageIndex, COL_MOVES];
		return wallNum;
	}

	public void GetStageTargetScore(out int target, out int full) {
		target = _stages[_stageIndex, COL_TARGET];
		full = _stages[_stageIndex, COL_FULL];
	}

	// The goal getters below answer 0 on a stage of another mode.
	public void GetStageGatherTarget(out int t1, out int t2, out int t3) {
		t1 = GoalOf(StageManager.STAGE_MODE_GATHER, COL_GOAL1);
		t2 = GoalOf(StageManager.STAGE_MODE_GATHER, COL_GOAL2);
		t3 = GoalOf(StageManager.STAGE_MODE_GATHER, COL_GOAL3);
	}

	public int GetDiamondTarget() {
		return GoalOf(StageManager.STAGE_MODE_DIAMOND, COL_GOAL1);
	}

	/// <summary>
	/// The mushroom cells at the start: the win and the label count BLOCK_MUSHROOM cells only.
	/// </summary>
	public int GetMushroomTarget() {
		return _mushroomNum;
	}

	public int GetRescueTarget(out int rescueCredit) {
		rescueCredit = GoalOf(StageManager.STAGE_MODE_RESCUE, COL_GOAL2);
		return GoalOf(StageManager.STAGE_MODE_RESCUE, COL_GOAL1);
	}

	/// <summary>
	/// The mud cells at the start.
	/// </summary>
	public int GetStageTargetMud() {
		return _mudNum;
	}

	/// <summary>
	/// The highest row where new fruits come in (8 on a board without stone on top); diamonds
	/// appear on it.
	/// </summary>
	public int GetToppestRow() {
		return _toppestRow;
	}

	private int GoalOf(int mode, int column) {
		if (_stages[_stageIndex, COL_MODE] != mode)
			return 0;
		return _stages[_stageIndex, column];
	}
}
