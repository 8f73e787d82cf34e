/*
 * Holds the loaded stage's grid and goal, and persists per-stage progress in PlayerPrefs. The
 * lazily created singleton loads stage 1 on first use. GotoStage, GotoNextStage and
 * ReInitStageData reload the grid, mode and move count from StageData, then GetStageParams reads
 * that mode's targets and resets its counters. Play code reads and rewrites grid cells through
 * bounds-checked helpers, reports pickups through AddGatherType, and asks CheckVictory and
 * CheckLose about the outcome. The static members work without an instance and key each record by
 * a prefix plus the stage number.
 */
using UnityEngine;

public class StageManager {
	public const int MAX_STAGE_NUM = 90;
	/// <summary>
	/// Mode codes come back from StageData into _stageMode, and GetStageParams, CheckVictory and
	/// the banner text switch on them.
	/// </summary>
	public const int STAGE_MODE_SCORE = 1;
	public const int STAGE_MODE_MUD_CLEAR = 2;
	public const int STAGE_MODE_GATHER = 3;
	public const int STAGE_MODE_DIAMOND = 4;
	public const int STAGE_MODE_MUSHROOM = 5;
	public const int STAGE_MODE_RESCUE = 6;

	/// <summary>
	/// Per-stage keys join a prefix with the number, so stage 5's score lives under
	/// StarScoreRecord5; the highest-stage key is used on its own.
	/// </summary>
	private const string HIGHEST_STAGE_RECORD_PREFIX = "HighestStageRecord";
	private const string LOCK_RECORD_PREFIX = "StageLockRecord";
	private const string STAR_RECORD_PREFIX = "StarLockRecord";
	private const string SCORE_RECORD_PREFIX = "StarScoreRecord";

	private const string FIRST_60_STAGES_COMPLETE = "First80StagesComplete";

	private static StageManager _instance;
	
	private int row;
	private int colum;
	private int _currentStage;
	/// <summary>
	/// Grid of MapData codes indexed [row, column]. It is allocated once at 30 by 30, but only the
	/// first row by colum cells are read, so every cell helper checks against those counts rather
	/// than the array size.
	/// </summary>
	private int[,] _stageData;
	private int wallNum;
	private int _stageMode = STAGE_MODE_SCORE;
	private int _stageMoves;
	private int _fullScore;
	private int _targetScore;
	private int _gatherNum1;
	private int _gatherNum2;
	private int _gatherNum3;
	private int _gatherTarget1;
	private int _gatherTarget2;
	private int _gatherTarget3;
	private int _diamondNum;
	private int _targetDiamondNum;
	private int _mushroomNum;
	private int _targetMushroomNum;
	private int _rescueNum;
	private int _targetRescueNum;
	private int _rescueCredit;
	
	
	private StageManager()
	{
		// Grid dimensions come from GameEngine here and again on every reload, so bounds follow
		// the engine's current size.
		row = GameEngine.GetInstance().row;
		colum = GameEngine.GetInstance().colum;
		_currentStage = 1;
		_stageData = new int[30, 30];
		wallNum = StageData.GetInstance().GetStageData(_currentStage,
          ref _stageData, out _stageMode, out _stageMoves);
		GetStageParams();
	}
	
	public int RescueCredit {
		get { return _rescueCredit; }
	}
	
	public int RescueNum {
		get { return _rescueNum; }
		set {
			_rescueNum ++;
		}
	}
	
	public int TargetRescueNum {
		get { return _targetRescueNum; }
	}
	
	/// <summary>
	/// Counted from the grid on each read, so the number drops as mushroom cells are overwritten
	/// with other codes.
	/// </summary>
	public int MushroomNum {
		get { 
			int num = 0;
			for (int r = 0; r < row; r ++)
				for (int c = 0; c < colum; c ++)
			{
				if (_stageData[r,c] == (int)MapData.BLOCK_MUSHROOM)
					num ++;
			}
			return num;
		}
	}
	
	public int TargetMushroomNum {
		get { return _targetMushroomNum; }
	}
	
	public int DiamondNum {
		get { return _diamondNum; }
	}
	
	public int TargetDiamondNum  {
		get { return _targetDiamondNum; }
	}
	
	public int StageMode {
		get { return _stageMode; }
	}
	
	public int StageMoves {
		get { return _stageMoves; }
		set { _stageMoves = value; }
	}
	
	public int FullScore {
		get { return _fullScore; }
	}
	
	public int TargetScore {
		get { return _targetScore; }
	}
	
	// Static methods for highest stage record.
	public static int StageScore(int stage) {
		// Out-of-range stages read as 0, the same as a stage never scored.
		if (stage < 1 || stage > MapPanel.STAGE_NUM) {
			return 0;
		}
		int score = PlayerPrefs.GetInt(SCORE_RECORD_PREFIX + stage.ToString(), 0);
		return score;
	}
	
	public static void SetStageScore(int stage, int score) {
		if (stage < 1 || stage > MapPanel.STAGE_NUM) {
			return;
		}
		int originalScore =  PlayerPrefs.GetInt(SCORE_RECORD_PREFIX + stage.ToString(), 0);
		// Only a better score is stored: with 1200 saved, 1000 returns here and 1500 goes on.
		if(originalScore >= score)
			return;

		//update local score to server first , in case the server record is better than what in local
		ParseConnection.GetInstance().UpdateLocalScoreToServer();

		PlayerPrefs.SetInt(SCORE_RECORD_PREFIX + stage.ToString(), score);
		PlayerPrefs.Save();
		// After saving, server scores are pulled back into local data.
		ParseConnection.GetInstance().UpdateMyScoresToLocal();
	}
	
	public static int HighestStage {
		get {
			// A stored value past the last stage is clamped, so callers never see more than
			// MapPanel.STAGE_NUM.
			int s = PlayerPrefs.GetInt(HIGHEST_STAGE_RECORD_PREFIX, 0);
			if (s > MapPanel.STAGE_NUM) {
				s = MapPanel.STAGE_NUM;
			}
			return s;
		}
		set {
			int s = PlayerPrefs.GetInt(HIGHEST_STAGE_RECORD_PREFIX, 0);
			// The record only rises; setting a lower stage leaves it unchanged.
			if (s < value) {
				PlayerPrefs.SetInt(HIGHEST_STAGE_RECORD_PREFIX, value);
				PlayerPrefs.Save();
			}
		}
	}
	
	public static bool StageLocked(int stage) {
		if (stage < 1 || stage > MapPanel.STAGE_NUM) {
			return true;
		}
		// Missing keys default to 1, so every stage starts locked.
		int locked = PlayerPrefs.GetInt(LOCK_RECORD_PREFIX + stage.ToString(), 1);
		// Stage 1 is unlocked and saved the first time it is asked about, so it is always
		// playable.
		if (locked == 1 && stage == 1) {
			SetStageLocked(1, false);
			return false;
		}
		if (locked == 1) {
			return true;
		}
		return false;
	}
	
	public static void SetStageLocked(int stage, bool locked) {
		if (stage < 1 || stage > MapPanel.STAGE_NUM) {
			return;
		}
		// Any write to a stage n above 1 tells the leaderboard panel that stage n - 1 was
		// finished, whatever the locked value.
		if(stage > 1)
			FacebookLeaderboardPannel.GetInstance().NotifyStageFinished(stage - 1);

		PlayerPrefs.SetInt(LOCK_RECORD_PREFIX + stage.ToString(), locked ? 1 : 0);
		PlayerPrefs.Save();
	}
	
	public static int StageStars(int stage) {
		if (stage < 1 || stage > MapPanel.STAGE_NUM) {
			return 0;
		}
		return PlayerPrefs.GetInt(STAR_RECORD_PREFIX + stage.ToString(), 0);
	}
	
	public static void SetStageStars(int stage, int star) {
		if (stage < 1 || stage > MapPanel.STAGE_NUM) {
			return;
		}
		PlayerPrefs.SetInt(STAR_RECORD_PREFIX + stage.ToString(), star);
		PlayerPrefs.Save();
	}

	public bool IsFirst60StagesComplete() {
		// Any positive stored flag counts as complete, and First60StagesComplete writes 1.
		int f60 = PlayerPrefs.GetInt(FIRST_60_STAGES_COMPLETE, 0);
		if(f60 > 0)
			return true;
		return false;
	}

	public void First60StagesComplete() {
		PlayerPrefs.SetInt(FIRST_60_STAGES_COMPLETE, 1);
		PlayerPrefs.Save();
	}
	
	public static StageManager GetInstance() {
		// Creating the singleton loads stage 1 at once, so GameEngine and StageData must already
		// exist.
		if (_instance == null) {
			_instance = new StageManager();
		}
		return _instance;
	}

	/// <summary>
	/// Reloads a stage without updating the user's saved stage, unlike GotoStage and GotoNextStage.
	/// </summary>
	public void ReInitStageData(int stage) {
		_currentStage = stage;
		row = GameEngine.GetInstance().row;
		colum = GameEngine.GetInstance().colum;
		wallNum = StageData.GetInstance().GetStageData(_currentStage,
			ref _stageData, out _stageMode, out _stageMoves);
		GetStageParams();
	}
	
	public void GotoStage(int stage)
	{
		row = GameEngine.GetInstance().row;
		colum = GameEngine.GetInstance().colum;
		_currentStage = stage;
		// The saved user stage is written before the grid is loaded, and that write flushes the
		// user record.
		UserManager.GetInstance().Stage = _currentStage;
		wallNum = StageData.GetInstance().GetStageData(_currentStage
          , ref _stageData, out _stageMode, out _stageMoves);
		GetStageParams();
	}
	
	public void GotoNextStage()
	{
		// Advances by one from the current stage and reloads it the same way as GotoStage.
		_currentStage ++;
		row = GameEngine.GetInstance().row;
		colum = GameEngine.GetInstance().colum;
		UserManager.GetInstance().Stage = _currentStage;
		wallNum = StageData.GetInstance().GetStageData(_currentStage,
			ref _stageData, out _stageMode, out _stageMoves);
		GetStageParams();
	}
	
	public int GetToppestRow()
	{
		return StageData.GetInstance().GetToppestRow();
	}
	
	/// <summary>
	/// Each mode resets only its own counters, so the counts of other modes keep their last values
	/// until that mode is loaded again.
	/// </summary>
	public void GetStageParams()
	{
		StageData.GetInstance().GetStageTargetScore(out _targetScore, out _fullScore);
		switch (_stageMode) {
		case STAGE_MODE_SCORE:			
			StageData.GetInstance().GetStageTargetScore(out _targetScore, 
				out _fullScore);
			break;
		case STAGE_MODE_GATHER:
			_gatherNum1 = 0;
			_gatherNum2 = 0;
			_gatherNum3 = 0;
			StageData.GetInstance().GetStageGatherTarget(out _gatherTarget1,
				out _gatherTarget2, out _gatherTarget3);
			break;
		case STAGE_MODE_DIAMOND:
			_diamondNum = 0;
			_targetDiamondNum = StageData.GetInstance().GetDiamondTarget();
			break;
		case STAGE_MODE_MUSHROOM:
			_targetMushroomNum = StageData.GetInstance().GetMushroomTarget();
			break;
		case STAGE_MODE_RESCUE:
			_rescueNum = 0;
			// The rescue target is the return value, and the credit value comes back through the
			// out parameter.
			_targetRescueNum = StageData.GetInstance().GetRescueTarget(out _rescueCredit);
			break;
		}
	}
	
	public int WallBlockNum
	{
		get {
			return 0;
		}
	}
	
	public int CurrentStage
	{
		get { 
			return _currentStage;
		}
	}
	
	public bool BackgroundBlockWall(int x, int y)
	{
		if (x < 0 || x >= row) return false;
		if (y < 0 || y >= colum) return false;
		
		// Mushroom cells count as walls here, along with the other two wall codes.
		return _stageData[x, y] == (int)MapData.BLOCK_FRING 
		|| _stageData[x, y] == (int)MapData.BLOCK_MUSHROOM || _stageData[x, y] == (int)MapData.BLOCK_BLANK_WALL2;
	}
	
	public bool BackgroundBlockMushroom(int x, int y)
	{
		if (x < 0 || x >= row) return false;
		if (y < 0 || y >= colum) return false;
		
		return _stageData[x, y] == (int)MapData.BLOCK_MUSHROOM;
	}

	public void SetBackgroundWall1(int x, int y)
	{
		if (x < 0 || x >= row) return;
		if (y < 0 || y >= colum) return;
		
		// Writes the mushroom code, so the cell then reads as both a wall and a mushroom.
		_stageData[x, y] = (int)MapData.BLOCK_MUSHROOM;
	}

	public bool BackgroundBlockWall2(int x, int y)
	{
		if (x < 0 || x >= row) return false;
		if (y < 0 || y >= colum) return false;
		
		return _stageData[x, y] == (int)MapData.BLOCK_BLANK_WALL2;
	}

	public bool BackgroundBlockGold(int x, int y)
	{
		if (x < 0 || x >= row) return false;
		if (y < 0 || y >= colum) return false;
		
		return _stageData[x, y] == (int)MapData.BLOCK_BLANK_W;
	}
	
	public bool BackgroundBlockBLANK_W(int x, int y)
	{
		if (x < 0 || x >= row) return false;
		if (y < 0 || y >= colum) return false;
		
		return _stageData[x, y] == (int)MapData.BLOCK_BLANK_W;
	}

	public void AddGatherType(int type)
	{
		// A diamond is counted, taken off the engine's remaining count and shown on the banner
		// before the win check. The method then returns, so no gather slot is touched.
		if(type == (int)MapData.BLOCK_DIAMOND)
		{
			Debug.Log("StageManager   gather a diamond!!!!");
			_diamondNum ++;
			GameEngine.GetInstance().CurrentDiamondNum --;
			GameTopBannerView.GetInstance().UpdateTargetObj();
			if (CheckVictory())
				GameEngine.GetInstance().GameVictoryPending();
			return;
		}
		// Each slot is tested separately, so a type that matches two slots advances both.
		if(type == GameEngine.GetInstance().GetGatherType(1))
			_gatherNum1 ++;
		if(type == GameEngine.GetInstance().GetGatherType(2))
			_gatherNum2 ++;
		if(type == GameEngine.GetInstance().GetGatherType(3))
			_gatherNum3 ++;
		// Here the banner is refreshed after the win check, the reverse of the diamond path.
		if (CheckVictory()) {
			GameEngine.GetInstance().GameVictoryPending();
		}
		
		GameTopBannerView.GetInstance().UpdateTargetObj();
	}
	
	public int GetGatherTarget(int ii)
	{
		// Slots are numbered 1 to 3, and any other number returns 0.
		if(ii == 1)
			return _gatherTarget1;
		if(ii == 2)
			return _gatherTarget2;
		if(ii == 3)
			return _gatherTarget3;
		return 0;
	}
	
	public int GetGatherNum(int ii)
	{
		if(ii == 1)
			return _gatherNum1;
		if(ii == 2)
			return _gatherNum2;
		if(ii == 3)
			return _gatherNum3;
		return 0;
	}
	
	public int GetTargetMud()
	{
		return StageData.GetInstance().GetStageTargetMud();
	}
	
	public int GetMudNum()
	{
		int num = 0;
		for (int r = 0; r < row; r ++)
			for (int c = 0; c < colum; c ++)
		{
			if (_stageData[r,c] == (int)MapData.BLOCK_MUD)
				num ++;
		}
		return num;
	}
	
	public bool BackgroundMud(int x, int y)
	{
		if (x < 0 || x >= row) return false;
		if (y < 0 || y >= colum) return false;
		
		return _stageData[x, y] == (int)MapData.BLOCK_MUD;
	}
	
	public bool BackgroundBlockGold_H(int x, int y)
	{
		if (x < 0 || x >= row) return false;
		if (y < 0 || y >= colum) return false;
		
		return _stageData[x, y] == (int)MapData.BLOCK_BLANK_H;
	}
	
	public void SetBackgroundGold(int x, int y)
	{
		if (x < 0 || x >= row) return;
		if (y < 0 || y >= colum) return;
		
		_stageData[x, y] = (int)MapData.BLOCK_BLANK_W;
	}
	
	public void SetBackgroundGoldH(int x, int y)
	{
		if (x < 0 || x >= row) return;
		if (y < 0 || y >= colum) return;
		
		_stageData[x, y] = (int)MapData.BLOCK_BLANK_H;
	}
	
	public bool CheckLose()
	{
		// No loss is reported while the board is splashing or while the game clock is not running.
		if(GameEngine.GetInstance().Splashing)
			return false;
		if(GameEngine.GetInstance().GameTimePlaying() == false)
			return false;
		
		// A negative move count never loses and only exactly 0 does, so -1 gives false and 0 gives
		// true.
		if (_stageMoves < 0)
			return false;
		
		if (_stageMoves <= 0)
			return true;
		
		return false;
	}
	
	public bool CheckVictory()
	{
		// No win is reported while the board is splashing.
		if(GameEngine.GetInstance().Splashing)
			return false;
		
		switch (_stageMode) {
		case STAGE_MODE_SCORE:
			if (GameView.GetInstance().Score >= _targetScore)
				return true;
			break;
		case STAGE_MODE_MUD_CLEAR:
			// Mud and mushroom modes win only when no such cell remains in the row by colum area,
			// so a grid with none wins at once.
			for (int r = 0; r < row; r ++)
				for (int c = 0; c < colum; c ++)
			{
				if (_stageData[r,c] == (int)MapData.BLOCK_MUD)
					return false;
			}
			
			return true;
		case STAGE_MODE_GATHER:
			// A target of 0 is met from the start, so an unused gather slot does not block the
			// win.
			if (_gatherNum1 >= _gatherTarget1 
				&& _gatherNum2 >= _gatherTarget2 
				&& _gatherNum3 >= _gatherTarget3)
				return true;
			break;
		case STAGE_MODE_DIAMOND:
			if (_diamondNum >= _targetDiamondNum)
				return true;
			break;
		case STAGE_MODE_MUSHROOM:
			for (int r = 0; r < row; r ++)
				for (int c = 0; c < colum; c ++)
			{
				if (_stageData[r,c] == (int)MapData.BLOCK_MUSHROOM)
					return false;
			}
			
			return true;
		case STAGE_MODE_RESCUE:
			if (_rescueNum >= _targetRescueNum)
				return true;
			break;
		}
		
		return false;
	}
	
	public void SetBackgroundChain1(int x, int y)
	{
		if (x < 0 || x >= row) return;
		if (y < 0 || y >= colum) return;
		
		_stageData[x, y] = (int)MapData.BLOCK_CHAIN1;
	}

	public void SetBackgroundChain2(int x, int y)
	{
		if (x < 0 || x >= row) return;
		if (y < 0 || y >= colum) return;
		
		_stageData[x, y] = (int)MapData.BLOCK_CHAIN2;
	}

	public void SetBackgroundBlank(int x, int y)
	{
		if (x < 0 || x >= row) return;
		if (y < 0 || y >= colum) return;
		
		_stageData[x, y] = (int)MapData.BLOCK_BLANK;
	}

	public bool BackgroundBlockBlank(int x, int y)
	{
		if (x < 0 || x >= row) return false;
		if (y < 0 || y >= colum) return false;
		
		// Plain blank, no-fruit blank and trapped-fruit blank all count as blank.
		return _stageData[x, y] == (int)MapData.BLOCK_BLANK
			|| _stageData[x, y] == (int)MapData.BLOCK_BLANK_NOFRUIT
			|| _stageData[x, y] == (int)MapData.BLOCK_BLANK_TRAPPED_FRUIT;
	}
	
	public bool BackgroundBlockBlankTrappedFruit(int x, int y)
	{
		if (x < 0 || x >= row) return false;
		if (y < 0 || y >= colum) return false;
		
		return _stageData[x, y] == (int)MapData.BLOCK_BLANK_TRAPPED_FRUIT;
	}
	
	public bool BackgroundBlockBlankNoFruit(int x, int y)
	{
		if (x < 0 || x >= row) return false;
		if (y < 0 || y >= colum) return false;
		
		return _stageData[x, y] == (int)MapData.BLOCK_BLANK_NOFRUIT;
	}

	public bool BackgroundBlockChain(int x, int y)
	{
		if (x < 0 || x >= row) return false;
		if (y < 0 || y >= colum) return false;
		
		// Checks CHAIN1 only; CHAIN2 and CHAIN3 have their own helpers below.
		return _stageData[x, y] == (int)MapData.BLOCK_CHAIN1;
	}

	public bool BackgroundBlockDChain(int x, int y)
	{
		if (x < 0 || x >= row) return false;
		if (y < 0 || y >= colum) return false;
		
		return _stageData[x, y] == (int)MapData.BLOCK_CHAIN2;
	}

	public bool BackgroundBlockTChain(int x, int y)
	{
		if (x < 0 || x >= row) return false;
		if (y < 0 || y >= colum) return false;
		
		return _stageData[x, y] == (int)MapData.BLOCK_CHAIN3;
	}
}
