/*
 * Runs a grid puzzle board where the player drags a chain of adjacent same-type cubes and releases
 * it to clear the chain. _data holds each cell's type or a transient marker, _cubeData holds the
 * cube object that owns the cell, and allCubes lists every live cube for scans. Cubes report back
 * through CubeAtPosition and the Notify* callbacks, which refill columns through
 * FallOneLevel/FallNLevel and check for victory or loss once nothing moves. Update runs one
 * exclusive phase per frame: staged destruction, splash-time shots, end-of-stage animations, then
 * cell-by-cell board building and queued births. GameStart or GameReinit must run before any
 * input, because they allocate the grids and lists that every other method reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameEngine : MonoBehaviour {
	
	/// <summary>
	/// Negative values are transient cell markers in _data: SWITCHING while two cubes trade places
	/// and DESTROYING while a cube plays out its removal. GAME_CUBE_NONE (0) marks an empty cell,
	/// and positive values are cube types 1 to 7. Checks such as "_data &lt; GAME_CUBE_TYPE1"
	/// therefore treat both markers and empty cells as having no cube.
	/// </summary>
	private const int GAME_CUBE_SWITCHING = -2;
	private const int GAME_CUBE_DESTROYING = -1;
	public const int GAME_CUBE_NONE = 0;
	public const int GAME_CUBE_TYPE1 = 1;
	public const int GAME_CUBE_TYPE2 = 2;
	public const int GAME_CUBE_TYPE3 = 3;
	public const int GAME_CUBE_TYPE4 = 4;
	public const int GAME_CUBE_TYPE5 = 5;
	public const int GAME_CUBE_TYPE6 = 6;
	public const int GAME_CUBE_TYPE7 = 7;

    /// <summary>
    /// A second set of names for the same values 1 to 7 as the TYPE constants above, so either set
    /// compares equal against _data.
    /// </summary>
    public const int GAME_CUBE_FIRE = 1;
    public const int GAME_CUBE_WATER = 2;
    public const int GAME_CUBE_METAL = 3;
    public const int GAME_CUBE_WOOD = 4;
    public const int GAME_CUBE_STONE = 5;
    public const int GAME_CUBE_BLACK = 6;
    public const int GAME_CUBE_LIGHT = 7;

	/// <summary>
	/// Local y coordinate where refill cubes are spawned before they travel to their target cell.
	/// Each spawn is lifted a further fallingCubes.Count * tileWidth so cubes spawned together do
	/// not overlap. For example, with three cubes already falling and tileWidth 80, the next one
	/// starts at 1200 + 240 = 1440.
	/// </summary>
	private const int BIRTH_PLACE_OFFSET = 1200;
	/// <summary>
	/// Base value for GetCubeDamage. Random.Range with int bounds excludes its upper bound, so
	/// results run from 12 to 17.
	/// </summary>
	private const int CUBE_DAMAGE = 15;	

	/// <summary>
	/// Values for _gameState. The code here enters NONE, INIT and READY: INIT while Update builds
	/// the board one cell at a time, and READY once the last row has been visited.
	/// </summary>
	private const int GAME_STATE_NONE = 0;
	private const int GAME_STATE_INIT = 1;
	private const int GAME_STATE_READY = 2;
	private const int GAME_STATE_DISTROYING = 3;
	private const int GAME_STATE_OVER = 4;
	/// <summary>
	/// Frame divisor for board building and for draining the birth queue. A value of 1 means one
	/// cell, or one birth, per frame.
	/// </summary>
	private const int GAME_INIT_FRMAE_GAP = 1;
	private const int GAME_CLEAR_GAP = 2;
    private const int GAME_CLEAR_FRAME_COUNTS = 200;
	/// <summary>
	/// Frame spacing of the end-of-stage row sweep: every 6 frames one more row is animated,
	/// starting from row 0. The sequence ends after 6 * (row + 6) frames, so a 9-row board reports
	/// its result after 90 frames.
	/// </summary>
	private const int GAME_OVER_PENDING_FRAMES = 6;


	public const int HINT_DRECTION_LEFT = 1;
	public const int HINT_DRECTION_RIGHT = 2;
	public const int HINT_DRECTION_UP = 3;
	public const int HINT_DRECTION_DOWN = 4;


	/// <summary>
	/// While a released chain is being destroyed, one cube is removed every 3 frames. After the
	/// chain stack empties, the end check also runs only on those frames, and the flag clears on
	/// its third pass, about 7 to 9 frames later.
	/// </summary>
	private const int DESTROYING_CUBES_FRAME_GAP = 3;

    private const int DESTROYING_CUBES_AFTER_LAST_FRAME = 2;

    private const int INTERSTITIAL_GAP_FRAMES = 20;

    /// <summary>
    /// Frames between splash-time shots. The same constant is also passed as the second argument of
    /// every PlaySE call in this class.
    /// </summary>
    private const int SPLASH_TIME_GAP = 100;

    /// <summary>
    /// Levels of the chain bonus marker. NotifyCubeSelected picks the level from SelectedJewels
    /// against JEWELS_NUM_POWER_1..4 (6, 9, 12, 15), and NotifyCubePowerInvoked turns the level
    /// into row and column strikes.
    /// </summary>
    private const int CUBE_POWER_0 = 0;

    private const int CUBE_POWER_1 = 1;

    private const int CUBE_POWER_2 = 2;

    private const int CUBE_POWER_3 = 3;

    private const int CUBE_POWER_4 = 4;

    /// <summary>
    /// Direction codes returned by IsValidConnect and stored on a cube with SetSelectedType. x is
    /// the row index, which grows upward on screen, and y is the column. So UP means row + 1 and
    /// LEFT means column - 1; each diagonal combines one of each.
    /// </summary>
    private const int CONNECT_LEFT = 1;
    private const int CONNECT_RIGHT = 2;
    private const int CONNECT_UP = 3;
    private const int CONNECT_DOWN = 4;
    private const int CONNECT_LEFTUP = 5;
    private const int CONNECT_LEFTDOWN = 6;
    private const int CONNECT_RIGHTUP = 7;
    private const int CONNECT_RIGHTDOWN = 8;

    /// <summary>
    /// Neighbour directions used by IsInterect. Each one maps to a 30-degree window of lastAngle
    /// centred on 90, 270, 180, 0, 135, 225, 45 or 315 degrees.
    /// </summary>
    private const int CUBE_LINE_UP = 1;
    private const int CUBE_LINE_DOWN = 2;
    private const int CUBE_LINE_LEFT = 3;
    private const int CUBE_LINE_RIGHT = 4;
    private const int CUBE_LINE_LEFTUP = 5;
    private const int CUBE_LINE_LEFTDOWN = 6;
    private const int CUBE_LINE_RIGHTUP = 7;
    private const int CUBE_LINE_RIGHTDOWN = 8;

    private const int SWIPE_DIRECTION_LEFT = 1;
    private const int SWIPE_DIRECTION_RIGHT = 2;
    private const int SWIPE_DIRECTION_UP = 3;
    private const int SWIPE_DIRECTION_DOWN = 4;
    private const int SWIPE_DIRECTION_LEFTUP = 5;
    private const int SWIPE_DIRECTION_LEFTDOWN = 6;
    private const int SWIPE_DIRECTION_RIGHTUP = 7;
    private const int SWIPE_DIRECTION_RIGHTDOWN = 8;



	/// <summary>
	/// Board size. row counts x, which GetCubePosition maps to vertical position with row 0 at the
	/// bottom; colum counts y, the horizontal position.
	/// </summary>
	public int colum;

	public int row;

	/// <summary>
	/// Tile size in game-panel local units. GetCubePosition centres cube (x, y) at (y*tileWidth +
	/// tileWidth/2, x*tileHeight + tileHeight/2).
	/// </summary>
	public float tileWidth;

	public float tileHeight;

    /// <summary>
    /// Seconds allowed per stage. Update passes it with the elapsed milliseconds to GameClock, and
    /// GameVictoryPending subtracts the elapsed whole seconds from it to get _timeBonusValue.
    /// </summary>
    public int timeLimit = 100;

	/// <summary>
	/// GenerateRandomType draws cube types from 1 to this count. Start clamps it to 7, but
	/// GameStart overwrites it by stage: 4 up to stage 6, 5 up to stage 50, and 6 after that.
	/// </summary>
	public int _cubeTypeCount;

	public float _cubeMoveSpeed;
	
	public GameObject cubePrefab;

	public GameObject cubeFocusPrefab;

    public GameObject cubePowerPrefab;

    public GameObject cubePowerPiecePrefab;

    public GameObject splashTimeBulletPrefab;

	public UIImageButton bombButton;

    public UIImageButton brushButton;

	public UIPanel _backgroundPanel1;

	public GameObject cubeBackgroundPrefab;
	private bool testCube = false;

	public GameObject cubeTestPrefab;

	public Camera _camera;

	public GameObject cubeBuletFire;
	public GameObject cubeBuletWater;
	public GameObject cubeBuletStone;
	public GameObject cubeBuletMetal;
	public GameObject cubeBuletWood;
	public GameObject cubeBuletBlack;
	public GameObject cubeBuletLight;

    public GameObject fireAttackEffectPrefab;
    public GameObject waterAttackEffectPrefab;
    public GameObject woodHealEffectPrefab;
    public GameObject metalAttackEffectPrefab;
    public GameObject stoneAttackEffectPrefab;
    public GameObject blackAttackEffectPrefab;
    public GameObject lightAttackEffectPrefab;

	public GameObject magicColumPrefab;
	public GameObject magicRowPrefab;
	public GameObject magicSquarePrefab;
	public GameObject magicAllPrefab;
	public GameObject magicTimePrefab;
	public GameObject magicScoreFactorPrefab;
	
	public GameObject starScaleInPrefab;
	public GameObject starScaleOutPrefab;
    public GameObject whiteSquareScaleOutPrefab;

    bool _newGameFlag = true;

	/// <summary>
	/// When true, GamePause and GameResume shift _gameStartTime by the length of the pause, and a
	/// pending loss reports after a short wait instead of running the row sweep.
	/// </summary>
	public bool timeMode;

    public GameObject DestroyWallEffectPrefab;

    public UIPanel _background1Panel;

    public UISprite _backgroundSprite;

    public UISprite _activeLine;

    /// <summary>
    /// Exposed only through the ScoreFactorMagic property.
    /// </summary>
    public int scoreFactorMagic = 40;

    /// <summary>
    /// Chooses which background sprite NotifyCubeDestroyed puts on a cleared cell; when false,
    /// every cleared cell gets the plain "cubeBackground" sprite.
    /// </summary>
    public bool SJQMode = true;

    private DateTime backupPauseTime;

    private static GameEngine _instance;

    private UIPanel _gamePanel;
    private UIPanel _backgroundPanel;

    /// <summary>
    /// _data and _cubeData are kept in step by CubeAtPosition, NotifyFalling, NotifyDestroying and
    /// the drag-move path. A cell can hold a type in _data while its _cubeData entry is null, for
    /// example while a cube is falling into it. _backgroundBlock holds the background tile of each
    /// cell so its sprite can be swapped when the cell changes.
    /// </summary>
    private int[,] _data;
    private GameObject[,] _cubeData;
    private GameObject[,] _backgroundBlock;

    /// <summary>
    /// Target cell of the most recent drag-move. CubeAtPosition compares each arrival against it,
    /// so that only the dragged cube keeps falling through the empty cells below it.
    /// </summary>
    private int _moveCubeX;
    private int _moveCubeY;
    private bool _moveCubeFlag;

    /// <summary>
    /// Cursor for board building. _gameInitIndexX and _gameInitIndexY walk the cells row by row in
    /// Update; InitCubeData resets them to zero.
    /// </summary>
    private int _gameState;
    private int _gameInitIndexX;
    private int _gameInitIndexY;
    private int _gameInitFrameIndex;

    /// <summary>
    /// birthQueue holds column indices waiting for a new cube, drained one per frame in Update.
    /// fallingCubes lists spawned cubes that have not yet arrived, and its count sets how high the
    /// next spawn starts. allCubes is every live cube; most queries and the refill cap scan or
    /// count it.
    /// </summary>
    private Queue birthQueue;
    private int birthQueueIndex;
    private ArrayList fallingCubes;
    private ArrayList allCubes;

    /// <summary>
    /// Cell recorded by NotifyClickCube; -1 means no cube has been pressed since InitCubeData.
    /// NotifyCubeDragged and Switch treat this cell as the moving cube.
    /// </summary>
    private int _pressedCubeX;
    private int _pressedCubeY;
    private int _draggedCubeX;
    private int _draggedCubeY;

    /// <summary>
    /// Swap bookkeeping. _switchingCount counts arrivals of the two swapped cubes; when both have
    /// arrived, _switchingPass decides whether the swap stays or ReSwitch sends the cubes back.
    /// </summary>
    private bool _switching;
    private int _switchingCube1X;
    private int _switchingCube1Y;
    private int _switchingCube2X;
    private int _switchingCube2Y;
    private int _switchingCount;
    private bool _switchingPass;

    private bool _gamePause;
    private bool _gamePlaying;
    private bool _gameClear;
    private bool _timeBonus;
    private int _timeBonusValue;
    private int _timeFrameIndex;
    private bool _gamePendingV;
    private int _gameClearIndex;
    private int _timeBonusStep = 1;
    private int _timeBonusFrameGap = 2;

    private GameObject _cubeBackground;

    /// <summary>
    /// Set by GameLosePending and GameVictoryPending. While either flag is set, Update runs only
    /// the end animation and returns early. _pendingFrameCount counts frames from the start of that
    /// animation.
    /// </summary>
    private bool _pendingGameLose;
    private bool _pendingGameVictory;
    private int _pendingFrameCount;

    private DateTime lastUpdateTime;
    private DateTime _gameStartTime;

    private int totalJewels;

    private int hintX;
    private int hintY;
    private int hintDirection;

    private bool _holeAutoFill;

    private int gatherType1;
    private int gatherType2;
    private int gatherType3;

    /// <summary>
    /// State of staged chain destruction. It holds the frame counter, the number of checks made
    /// after the chain stack emptied, and how many cubes have been removed so far; that count sets
    /// each cube's score.
    /// </summary>
    private int destroyingCubesFrameIndex;
    private int destroyingCubesLastIndex;
    private int destroyingCubeNum;
    private bool destroyingCubesFlag;

    private bool bombPressed;

    private bool _pausedByInterstitial;
    private bool _pendingDisplayInterstitial;
    private int _pendingDisplayInterstitialIndex;

    private bool _splashTime;
    private int _splashTimeIndex;
    private int _splashMaxStep;

    /// <summary>
    /// Chain bonus marker: its object, its level (CUBE_POWER_*), its cell, and for level 1 whether
    /// it strikes along the row (0) or the column (1). The direction is drawn at random in Start
    /// and again after each use.
    /// </summary>
    private GameObject cubePowerObj;
    private int _cubePower;
    private int _cubePowerX;
    private int _cubePowerY;
    private int _cubePower1Direction;

    /// <summary>
    /// Number of diamonds on the board, and the top-row column where board building places the next
    /// one.
    /// </summary>
    private int _currentDiamondNum;
    private int _nextDiamondPos;

    /// <summary>
    /// Drag state. _lastDragX and _lastDragY are the current end of the chain. _selectedJewels
    /// counts cubes added after the first one, so a chain of four cubes has a count of 3.
    /// </summary>
    private bool _dragging;
    private int _lastDragX;
    private int _lastDragY;
    private int _selectedJewels;

    private float cubeLineDis;
    /// <summary>
    /// lineStack holds the chain as coordinate pairs, pushed x then y, so every pop returns y
    /// before x. Its Count is twice the chain length.
    /// </summary>
    private Stack<int> lineStack;
    private bool escPressed;
    private Vector3 cubeLineStart;
    private Vector3 cubeLineEnd;
    private float lastAngle;

    /// <summary>
    /// Direction of the last drag-move, or 0 when none is pending. NotifyCubeDragSwipeFinished
    /// reads it and then resets it.
    /// </summary>
    private int _backupDragSwipDirection;

    /// <summary>
    /// Toggled through ChuiMode. Clearing it parks ChuiScript off screen and resets chuiX and chuiY
    /// to -1.
    /// </summary>
    private bool chuiMode;

    private int magicFactor = 1;
    private int scoreFactor = 1;

    /// <summary>
    /// Fixed layouts for stages 1 to 3, indexed [x, y] with 9 rows of 7 columns. During board
    /// building they replace the random type, so on those stages row must not exceed 9 and colum
    /// must not exceed 7, or the indexing throws.
    /// </summary>
    private int[,] stage1 = new int[,] {
        {1, 1, 1, 1, 1, 1, 1},
        {1, 1, 1, 1, 1, 1, 1},
        {1, 1, 3, 3, 1, 3, 4},
        {3, 4, 2, 2, 2, 4, 4},
        {1, 2, 3, 3, 4, 2, 3},
        {3, 1, 1, 4, 1, 3, 1},
        {4, 1, 3, 4, 3, 3, 1},
        {1, 1, 1, 1, 1, 1, 1},
        {1, 1, 1, 1, 1, 1, 1}
    };

    private int[,] stage2 = new int[,] {
        {1, 1, 1, 1, 1, 1, 1},
        {2, 1, 4, 4, 4, 1, 1},
        {2, 3, 3, 3, 3, 3, 4},
        {3, 1, 2, 1, 2, 4, 3},
        {3, 4, 1, 1, 2, 4, 3},
        {4, 3, 4, 4, 2, 3, 1},
        {1, 1, 2, 4, 1, 1, 1},
        {2, 1, 4, 2, 4, 2, 1},
        {1, 1, 1, 1, 1, 1, 1}
    };

    private int[,] stage3 = new int[,] {
        {1, 1, 1, 1, 1, 1, 1},
        {1, 4, 2, 4, 2, 1, 1},
        {2, 2, 2, 4, 1, 4, 1},
        {4, 2, 1, 1, 2, 4, 2},
        {1, 1, 3, 3, 3, 4, 1},
        {2, 3, 2, 1, 4, 3, 2},
        {4, 2, 4, 4, 2, 4, 2},
        {2, 1, 1, 2, 4, 1, 4},
        {1, 1, 1, 1, 1, 1, 1}
    };

    /// <summary>
    /// SelectedJewels thresholds for marker levels 1 to 4. With 8 cubes added after the first, the
    /// marker is level 1; with 9 it becomes level 2.
    /// </summary>
    private int JEWELS_NUM_POWER_1 = 6;
    private int JEWELS_NUM_POWER_2 = 9;
    private int JEWELS_NUM_POWER_3 = 12;
    private int JEWELS_NUM_POWER_4 = 15;

    private int lastCubeType = -1;
    private int lastCubeType1 = -1;

    private int chuiX = -1;
    private int chuiY = -1;

    /// <summary>
    /// True while staged chain destruction is running. NotifyCubeDragged refuses moves during that
    /// time.
    /// </summary>
    public bool DestroyingCubes
    {
        get
        {
            return destroyingCubesFlag;
        }
    }

    public bool BombPressed
    {
        get
        {
            return bombPressed;
        }
        set
        {
            bombPressed = value;
        }
    }

	/// <summary>
	/// Caches the game and background panels found under the child "Anchor" and sets the singleton.
	/// It also creates lineStack, which drags push into, so it must run before any input. Most
	/// timings here count frames, so their real length depends on the frame rate set below.
	/// </summary>
	private void Start () {
        _instance = this;
        _pendingGameLose = false;
        _pendingGameVictory = false;
        _pendingFrameCount = 0;
        GameObject tmpAnchor = transform.FindChild("Anchor").gameObject;
		_gamePanel = tmpAnchor.transform.FindChild("GamePanel").GetComponent(typeof(UIPanel)) as UIPanel;
		_backgroundPanel = tmpAnchor.transform.FindChild("BackgroundPanel").GetComponent(typeof(UIPanel)) as UIPanel;

        // Clamped because only seven cube types are defined.
        if (_cubeTypeCount > 7)
        {
            _cubeTypeCount = 7;
        }
		
		ToState(GAME_STATE_NONE);
		lastUpdateTime = DateTime.Now;
        Application.targetFrameRate = 300;

        if (_background1Panel != null)
        {
            _background1Panel.gameObject.active = false;
        }

        lineStack = new Stack<int>();
        
        
        // Random.Range with int bounds excludes the upper bound, so this yields 0 (row) or 1
        // (column).
        _cubePower1Direction = UnityEngine.Random.Range(0,2);
	}

    /// <summary>
    /// Counts frames and clears _pendingDisplayInterstitial once more than 20 have passed.
    /// </summary>
    private void CheckInterstitial()
    {
        _pendingDisplayInterstitialIndex++;
        if (_pendingDisplayInterstitialIndex <= INTERSTITIAL_GAP_FRAMES)
        {
            return;
        }
        _pendingDisplayInterstitial = false;
    }

    public bool PausedByInterstitial
    {
        get
        {
            return _pausedByInterstitial;
        }
    }

    private void OnApplicationPause(bool pause)
    {
    }

    public void GameClear()
    {
        _gameClearIndex = 0;
        _gameClear = true;
    }
    
	/// <summary>
	/// Only one phase runs per frame, in priority order: chain destruction, splash time, pending
	/// loss, pending victory, then pause. Each of those returns early. When none is active, the
	/// clock is updated, the board is built if in INIT, and one queued birth is processed.
	/// </summary>
	private void Update () {
        if (destroyingCubesFlag)
        {
            if (destroyingCubesFrameIndex % DESTROYING_CUBES_FRAME_GAP == 0)
            {
                // Pairs come off y first because NotifyDragStarted and OnGUI push x before y. Only
                // cubes still marked Selected are removed. Each one scores 200 + (n / 2) * 50 with
                // integer division, so the first two score 200, the next two 250, and the fifth
                // 300.
                if (lineStack.Count > 1)
                {
                    int tmpY = lineStack.Pop();
                    int tmpX = lineStack.Pop();
                    if (_cubeData[tmpX, tmpY] != null)
                    {
                        GameCube tmpGC = _cubeData[tmpX, tmpY].GetComponent(typeof(GameCube)) as GameCube;
                        if (tmpGC.Selected)
                        {
                            tmpGC.FruitScore = 200 + destroyingCubeNum / 2 * 50;
                            destroyingCubeNum++;
                            tmpGC.DestroyMe();
                        }
                    }
                }
                else
                {
                    // Runs once the stack holds fewer than one full pair.
                    destroyingCubesLastIndex++;
                    if (destroyingCubesLastIndex > DESTROYING_CUBES_AFTER_LAST_FRAME)
                    {
                        destroyingCubesFlag = false;
                    }
                }
            }
            destroyingCubesFrameIndex++;
            return;
        }
        // Every 100 frames, while moves remain, one bullet flies from the top banner toward a
        // random occupied cell, one move is spent and 2000 points are added. With no moves left,
        // victory is reported once the index passes the starting moves times 100. For example,
        // with 3 starting moves the shots fire at frames 0, 100 and 200, and victory comes at
        // frame 400.
        if (_splashTime)
        {
            if (_splashTimeIndex % SPLASH_TIME_GAP == 0)
            {
                if (StageManager.GetInstance().StageMoves > 0)
                {
                    int tmpX, tmpY;
                    GetARandomFruit(out tmpX, out tmpY);

                    GameObject tmpObj = Instantiate(splashTimeBulletPrefab) as GameObject;
                    tmpObj.transform.parent = _gamePanel.transform;
                    tmpObj.transform.localScale = new Vector3(1, 1, 1);

                    tmpObj.transform.position = new Vector3(GameTopBannerView.GetInstance().transform.position.x,
                        GameTopBannerView.GetInstance().transform.position.y,
                        GameTopBannerView.GetInstance().transform.position.z - 0.1f);

                    SplashTimeBulletScript tmpSTBS = tmpObj.GetComponent(typeof(SplashTimeBulletScript)) as SplashTimeBulletScript;

                    tmpSTBS.SetTarget(tmpX, tmpY);

                    StageManager.GetInstance().StageMoves--;

                    GameTopBannerView.GetInstance().UpdateMoves();

                    MusicManager.GetInstance().PlaySE(8, SPLASH_TIME_GAP, 3);

                    GameView.GetInstance().AddScore(2000);
                }
                else
                {
                    if (_splashTimeIndex > _splashMaxStep * SPLASH_TIME_GAP)
                    {
                        _splashTime = false;
                        GameView.GetInstance().StageVictory();
                    }
                }
            }
            _splashTimeIndex++;
            return;
        }

        if (_pendingGameLose)
        {
            // In time mode the loss is reported after 7 frames, with no row animation.
            if (timeMode)
            {
                _pendingFrameCount++;
                if (_pendingFrameCount > GAME_OVER_PENDING_FRAMES)
                {
                    _pendingGameLose = false;
                    GameView.GetInstance().StageLose();
                }
            }
            else
            {
                _pendingFrameCount++;
                if (_pendingFrameCount % GAME_OVER_PENDING_FRAMES == 0)
                {
                    // Row index for this step: at count 6 it is row 0, at count 12 row 1, and so
                    // on. Counts past the last row only run the trailing wait.
                    int tmpX = _pendingFrameCount / GAME_OVER_PENDING_FRAMES - 1;

                    
                    if (tmpX >= 0 && tmpX <= row - 1)
                    {
                        for (int j = 0; j < colum; j++)
                        {
                            if (_cubeData[tmpX, j] != null)
                            {
                                GameCube atGC = _cubeData[tmpX, j].GetComponent(typeof(GameCube)) as GameCube;
                                atGC.SniffStageJump();
                            }
                        }
                    }
                }
                if (_pendingFrameCount > GAME_OVER_PENDING_FRAMES * (row + GAME_OVER_PENDING_FRAMES))
                {
                    _pendingGameLose = false;
                    GameView.GetInstance().StageLose();
                }
            }
            return;
        }

        if (_pendingGameVictory)
        {
            // Same row sweep as a loss, with a sound on the first row. At the end, remaining moves
            // lead to the splash-time banner instead of immediate victory, and _gamePlaying is
            // cleared either way.
            _pendingFrameCount++;
            if (_pendingFrameCount % GAME_OVER_PENDING_FRAMES == 0)
            {
                int tmpX = _pendingFrameCount / GAME_OVER_PENDING_FRAMES - 1;

                
                if (tmpX >= 0 && tmpX <= row - 1)
                {
                    if(tmpX==0)
                    {
                        MusicManager.GetInstance().PlaySE(9, SPLASH_TIME_GAP, 3);
                    }
                    for (int j = 0; j < colum; j++)
                    {
                        if (_cubeData[tmpX, j] != null)
                        {
                            GameCube atGC = _cubeData[tmpX, j].GetComponent(typeof(GameCube)) as GameCube;
                            atGC.SniffStageJump();
                        }
                    }
                }
            }
            if (_pendingFrameCount > GAME_OVER_PENDING_FRAMES * (row + GAME_OVER_PENDING_FRAMES))
            {
                _pendingGameVictory = false;
                if (StageManager.GetInstance().StageMoves > 0)
                {
                    MessageWindow.GetInstance().ShowSplashTimeBanner();
                    _gamePlaying = false;
                }
                else
                {
                    GameView.GetInstance().StageVictory();
                    _gamePlaying = false;
                }
            }
            return;
        }

        if (_gamePause)
        {
            return;
        }

        if (_gamePlaying && !_gamePause && !_timeBonus && !_pendingGameVictory)
        {
            // Elapsed time is measured from _gameStartTime. AddTime and GameResume shift that
            // start forward instead of keeping a separate counter.
            double tmpMsElapsed = DateTime.Now.Subtract(_gameStartTime).TotalMilliseconds;

            GameClock.GetInstance().UpdateTime(tmpMsElapsed,timeLimit);
        }

		// Builds the board one cell per frame, row by row, starting from the bottom row. Wall
		// cells and blank no-fruit cells get no cube.
		if(InState(GAME_STATE_INIT)){
			if(_gameInitFrameIndex%GAME_INIT_FRMAE_GAP==0)
			{
				if(StageManager.GetInstance().BackgroundBlockWall(_gameInitIndexX,_gameInitIndexY))
				{
				}else if(StageManager.GetInstance().BackgroundBlockBlankNoFruit(_gameInitIndexX,_gameInitIndexY))
				{
				}
				else
				{
					int tmpType = GenerateRandomType(_gameInitIndexX, _gameInitIndexY);
					// In diamond mode the chosen top-row column gets a diamond unless the random
					// type already is one. A fixed layout assigned below still overrides this
					// choice on stages 1 to 3.
					if (StageManager.GetInstance().StageMode == StageManager.STAGE_MODE_DIAMOND && _gameInitIndexX == StageManager.GetInstance().GetToppestRow()
						&& _gameInitIndexY == _nextDiamondPos && tmpType != (int)MapData.BLOCK_DIAMOND)
					{
						Debug.Log("===== Generate a diamond!");
						tmpType = (int)MapData.BLOCK_DIAMOND;
						_currentDiamondNum++;
					}

                    if (UserManager.GetInstance().Stage == 1)
                    {
                        tmpType = stage1[_gameInitIndexX, _gameInitIndexY];
                    }

                    if (UserManager.GetInstance().Stage == 2)
                    {
                        tmpType = stage2[_gameInitIndexX, _gameInitIndexY];
                    }

                    if (UserManager.GetInstance().Stage == 3)
                    {
                        tmpType = stage3[_gameInitIndexX, _gameInitIndexY];
                    }
                    


					GameObject tmpCube=Instantiate(cubePrefab) as GameObject;
					
					// Parent is set before localPosition so the position is read in game-panel
					// space.
					tmpCube.transform.parent=_gamePanel.transform;
					tmpCube.transform.localScale=new Vector3(1,1,1);

					tmpCube.transform.localPosition=GetCubePosition(_gameInitIndexX,_gameInitIndexY);
					
					GameCube tmpGC=tmpCube.GetComponent(typeof(GameCube)) as GameCube;

					// Trapped cells start with zero credit and a target taken from
					// StageManager.RescueCredit.
					if(StageManager.GetInstance().BackgroundBlockBlankTrappedFruit(_gameInitIndexX,_gameInitIndexY))
					{
						tmpGC.TargetTrappedCredit=StageManager.GetInstance().RescueCredit;
						tmpGC.TrappedCredit=0;
						tmpGC.Trapped=true;
					}

					// The coordinate must be set before StartMove, which moves the cube toward it;
					// the cube then reports arrival through CubeAtPosition.
					tmpGC.SetGameCoordinate(_gameInitIndexX,_gameInitIndexY);					
					tmpGC.StartMove();
					tmpGC.SetCubeType(tmpType,false);

					
					if(StageManager.GetInstance().BackgroundBlockChain(_gameInitIndexX,_gameInitIndexY))
					{
						tmpGC.EnableChain1();
					}
					else if(StageManager.GetInstance().BackgroundBlockDChain(_gameInitIndexX,_gameInitIndexY))
					{
						tmpGC.EnableChain2();
					}
					
					allCubes.Add(tmpCube);
				}
				
				_gameInitIndexY++;
				if(_gameInitIndexY>=colum)
				{
					_gameInitIndexY=0;
					_gameInitIndexX++;
				}
				
				// After the last row, the state leaves INIT, so this block stops running and the
				// top banner is shown.
				if(_gameInitIndexX>=row)
				{
					ToState(GAME_STATE_READY);
					GameTopBannerView.GetInstance().ShowWindow();
				}
				
			}
			_gameInitFrameIndex++;
		}
		
		// Births are spread out one per frame through GAME_INIT_FRMAE_GAP.
		if(birthQueue!=null && birthQueue.Count>0)
		{
            Debug.Log("birthQueueIndex=" + birthQueueIndex);
			birthQueueIndex++;
			if(birthQueueIndex%GAME_INIT_FRMAE_GAP==0)
			{
				birthOneCubeDo((int)birthQueue.Dequeue());
			}
		}

	}

    /// <summary>
    /// True during the later part of each 100-frame splash cycle, when _splashTimeIndex % 100 is
    /// above 30; during the first 31 frames of each cycle it is false.
    /// </summary>
    public bool SplashingCubes
    {
        get
        {
            if (!_splashTime)
            {
                return false;
            }
            if (_splashTimeIndex % SPLASH_TIME_GAP > SPLASH_TIME_GAP * 3 / 10)
            {
                return true;
            }
            return false;
        }
    }

    public bool Splashing
    {
        get
        {
            return _splashTime;
        }
    }

    /// <summary>
    /// Strikes along both the row and the column of the cell a splash-time bullet hit.
    /// </summary>
    public void NotifySplashAt(int xCo, int yCo)
    {
        MusicManager.GetInstance().PlaySE(11, SPLASH_TIME_GAP, 2);
        InvokeRowPowerAt(xCo, yCo);
        InvokeColumPowerAt(xCo, yCo);
    }
    /// <summary>
    /// Draws random cells until it finds an occupied one, so it requires at least one cube on the
    /// board to return.
    /// </summary>
    private void GetARandomFruit(out int xCo, out int yCo)
    {
        xCo = UnityEngine.Random.Range(0, row);
        yCo = UnityEngine.Random.Range(0, colum);

        while (_cubeData[xCo, yCo] == null)
        {
            xCo = UnityEngine.Random.Range(0, row);
            yCo = UnityEngine.Random.Range(0, colum);
        }
    }

    /// <summary>
    /// Sets the frame counter and records how many moves remain; Update uses that count to decide
    /// when splash time ends.
    /// </summary>
    public void NotifySplashTimeStart()
    {
        _splashTime = true;
        _splashTimeIndex = 0;
        _splashMaxStep = StageManager.GetInstance().StageMoves;
    }

    /// <summary>
    /// Ignores off-board and empty cells, so strike effects can call it for any coordinate.
    /// </summary>
    public void DestroyCubeByPower(int xCo, int yCo)
    {
        if (xCo < 0 || xCo >= row)
        {
            return;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            return;
        }
        GameCube tmpGC = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        tmpGC.DestroyMeByPower();
    }

    /// <summary>
    /// Turns the marker's level into strikes centred on its cell. Level 1 strikes along one line,
    /// and level 2 along both the row and the column. Level 3 adds a cross at one diagonal
    /// neighbour chosen to stay on the board. Level 4 adds crosses at both the down-left and the
    /// up-right diagonal. Afterwards the marker is removed and a new random level-1 direction is
    /// drawn.
    /// </summary>
    private void NotifyCubePowerInvoked()
    {
        if (cubePowerObj != null)
        {
            switch (_cubePower)
            {
                case CUBE_POWER_1:
                    if (_cubePower1Direction == 0)
                    {
                        InvokeRowPowerAt(_cubePowerX, _cubePowerY);
                    }
                    else
                    {
                        InvokeColumPowerAt(_cubePowerX, _cubePowerY);
                    }
                    break;

                case CUBE_POWER_2:
                    InvokeRowPowerAt(_cubePowerX, _cubePowerY);
                    InvokeColumPowerAt(_cubePowerX, _cubePowerY);
                    break;

                case CUBE_POWER_3:
                    InvokeRowPowerAt(_cubePowerX, _cubePowerY);
                    InvokeColumPowerAt(_cubePowerX, _cubePowerY);

                    // Picks the diagonal toward the board's interior. For example, a marker at (0,
                    // 0) strikes again at (1, 1), and a marker at (3, 5) strikes at (2, 4).
                    if (_cubePowerX > 0)
                    {
                        if (_cubePowerY > 0)
                        {
                            InvokeRowPowerAt(_cubePowerX - 1,_cubePowerY - 1);
                            InvokeColumPowerAt(_cubePowerX - 1, _cubePowerY - 1);
                        }
                        else
                        {
                            InvokeRowPowerAt(_cubePowerX - 1, _cubePowerY + 1);
                            InvokeColumPowerAt(_cubePowerX - 1, _cubePowerY + 1);
                        }
                    }
                    else
                    {
                        if (_cubePowerY > 0)
                        {
                            InvokeRowPowerAt(_cubePowerX + 1, _cubePowerY - 1);
                            InvokeColumPowerAt(_cubePowerX + 1, _cubePowerY - 1);
                        }
                        else
                        {
                            InvokeRowPowerAt(_cubePowerX + 1, _cubePowerY + 1);
                            InvokeColumPowerAt(_cubePowerX + 1, _cubePowerY + 1);
                        }
                    }
                    break;

                case CUBE_POWER_4:
                    InvokeRowPowerAt(_cubePowerX - 1, _cubePowerY - 1);
                    InvokeColumPowerAt(_cubePowerX - 1, _cubePowerY - 1);
                    InvokeRowPowerAt(_cubePowerX, _cubePowerY);
                    InvokeColumPowerAt(_cubePowerX, _cubePowerY);
                    InvokeRowPowerAt(_cubePowerX + 1, _cubePowerY + 1);
                    InvokeColumPowerAt(_cubePowerX + 1, _cubePowerY + 1);
                    break;
            }

            Destroy(cubePowerObj);
            cubePowerObj = null;
            _cubePower1Direction = UnityEngine.Random.Range(0, 2);

            MusicManager.GetInstance().PlaySE(11, SPLASH_TIME_GAP, 2);
        }
    }

    /// <summary>
    /// Spawns two pieces on the cell: one unrotated with direction 3 and one turned 180 degrees
    /// with direction 4. The pieces are only positioned, so off-board cells are accepted.
    /// </summary>
    private void InvokeRowPowerAt(int xCo, int yCo)
    {
        GameObject tmpObj = Instantiate(cubePowerPiecePrefab) as GameObject;
        tmpObj.transform.parent = _gamePanel.transform;

        tmpObj.transform.localPosition = GetCubePosition(xCo, yCo);
        UISprite tmpSprite = tmpObj.GetComponent(typeof(UISprite)) as UISprite;
        tmpSprite.MakePixelPerfect();
        CubePowerPieceScript tmpCPPS = tmpObj.GetComponent(typeof(CubePowerPieceScript)) as CubePowerPieceScript;
        tmpCPPS.SetDirection(3);

        tmpObj = Instantiate(cubePowerPiecePrefab) as GameObject;
        tmpObj.transform.parent = _gamePanel.transform;

        tmpObj.transform.localPosition = GetCubePosition(xCo, yCo);
        tmpSprite = tmpObj.GetComponent(typeof(UISprite)) as UISprite;
        tmpSprite.MakePixelPerfect();
        tmpObj.transform.Rotate(new Vector3(0, 0, 1.0f), 180);
        tmpCPPS = tmpObj.GetComponent(typeof(CubePowerPieceScript)) as CubePowerPieceScript;
        tmpCPPS.SetDirection(4);
    }

    /// <summary>
    /// Same as InvokeRowPowerAt, but with the pieces turned 90 and 270 degrees and given directions
    /// 1 and 2.
    /// </summary>
    private void InvokeColumPowerAt(int xCo, int yCo)
    {
        GameObject tmpObj = Instantiate(cubePowerPiecePrefab) as GameObject;
        tmpObj.transform.parent = _gamePanel.transform;

        tmpObj.transform.localPosition = GetCubePosition(xCo, yCo);
        UISprite tmpSprite = tmpObj.GetComponent(typeof(UISprite)) as UISprite;
        tmpSprite.MakePixelPerfect();
        tmpObj.transform.Rotate(new Vector3(0, 0, 1.0f), 90);
        CubePowerPieceScript tmpCPPS = tmpObj.GetComponent(typeof(CubePowerPieceScript)) as CubePowerPieceScript;
        tmpCPPS.SetDirection(1);

        tmpObj = Instantiate(cubePowerPiecePrefab) as GameObject;
        tmpObj.transform.parent = _gamePanel.transform;

        tmpObj.transform.localPosition = GetCubePosition(xCo, yCo);
        tmpSprite = tmpObj.GetComponent(typeof(UISprite)) as UISprite;
        tmpSprite.MakePixelPerfect();
        tmpObj.transform.Rotate(new Vector3(0, 0, 1.0f), 270);
        tmpCPPS = tmpObj.GetComponent(typeof(CubePowerPieceScript)) as CubePowerPieceScript;
        tmpCPPS.SetDirection(2);
    }

    /// <summary>
    /// Creates the marker on first use. The 90-degree turn for a column-direction level 1 is
    /// applied only at creation, so a marker keeps that orientation when it later moves up a level.
    /// The sprite name is "power" followed by level minus one, so level 2 shows "power1".
    /// </summary>
    private void MoveCubePowerTo(int xCo, int yCo, int power)
    {
        if (cubePowerObj == null)
        {
            cubePowerObj = Instantiate(cubePowerPrefab) as GameObject;
            if (power == 1)
            {
                if (_cubePower1Direction == 1)
                {
                    cubePowerObj.transform.Rotate(new Vector3(0, 0, 1.0f), 90);
                }
            }
            cubePowerObj.transform.parent = _gamePanel.transform;
            UISprite tmpSprite1 = cubePowerObj.GetComponent(typeof(UISprite)) as UISprite;
            tmpSprite1.MakePixelPerfect();
        }
        UISprite tmpSprite = cubePowerObj.GetComponent(typeof(UISprite)) as UISprite;
        tmpSprite.spriteName = "power" + (power - 1).ToString();
        cubePowerObj.transform.localPosition = GetCubePosition(xCo, yCo);
        _cubePower = power;
        _cubePowerX = xCo;
        _cubePowerY = yCo;
    }

    /// <summary>
    /// Moves the marker to the newest chain end at the highest level reached. Below 6 added cubes
    /// nothing happens, so no marker exists until the chain is long enough.
    /// </summary>
    private void NotifyCubeSelected(int xCo, int yCo)
    {
        if (SelectedJewels >= JEWELS_NUM_POWER_4)
        {
            MoveCubePowerTo(xCo, yCo, CUBE_POWER_4);
        }
        else if (SelectedJewels >= JEWELS_NUM_POWER_3)
        {
            MoveCubePowerTo(xCo, yCo, CUBE_POWER_3);
        }
        else if (SelectedJewels >= JEWELS_NUM_POWER_2)
        {
            MoveCubePowerTo(xCo, yCo, CUBE_POWER_2);
        }
        else if (SelectedJewels >= JEWELS_NUM_POWER_1)
        {
            MoveCubePowerTo(xCo, yCo, CUBE_POWER_1);
        }
    }

    /// <summary>
    /// Same level choice as NotifyCubeSelected, but when backtracking drops the count below 6 the
    /// marker is removed.
    /// </summary>
    private void NotifyCubeDeselected(int xCo, int yCo)
    {
        if (SelectedJewels >= JEWELS_NUM_POWER_4)
        {
            MoveCubePowerTo(xCo, yCo, CUBE_POWER_4);
        }
        else if (SelectedJewels >= JEWELS_NUM_POWER_3)
        {
            MoveCubePowerTo(xCo, yCo, CUBE_POWER_3);
        }
        else if (SelectedJewels >= JEWELS_NUM_POWER_2)
        {
            MoveCubePowerTo(xCo, yCo, CUBE_POWER_2);
        }
        else if (SelectedJewels >= JEWELS_NUM_POWER_1)
        {
            MoveCubePowerTo(xCo, yCo, CUBE_POWER_1);
        }
        else
        {
            if (cubePowerObj != null)
            {
                Destroy(cubePowerObj);
                cubePowerObj = null;
            }
        }
    }    

    /// <summary>
    /// Covers every cube whose type differs from t; cubes of type t are left as they are, not
    /// uncovered.
    /// </summary>
    public void CoverCubesExceptType(int t)
    {
        foreach (GameObject tmpObj in allCubes)
        {
            GameCube tmpGC = tmpObj.GetComponent(typeof(GameCube)) as GameCube;
            if (tmpGC.GetCubeType() == t)
            {
                continue;
            }
            else
            {
                tmpGC.Covered = true;
            }
        }
    }

    public void UnCoverAllCubes()
    {
        foreach (GameObject tmpObj in allCubes)
        {
            GameCube tmpGC = tmpObj.GetComponent(typeof(GameCube)) as GameCube;
           
            tmpGC.Covered = false;
        }
    }

    /// <summary>
    /// Scans allCubes by target coordinate, so a cube still travelling to the cell is also
    /// uncovered.
    /// </summary>
    public void UnCoverCube(int xCo, int yCo)
    {
        foreach (GameObject tmpObj in allCubes)
        {
            GameCube tmpGC = tmpObj.GetComponent(typeof(GameCube)) as GameCube;
            if (tmpGC.GetCOX()==xCo && tmpGC.GetCOY()==yCo)
            {
                tmpGC.Covered = false;
            }
        }
    }

    /// <summary>
    /// Set in Start; null until this component has started.
    /// </summary>
    public static GameEngine GetInstance()
    {
        return _instance;
    }

    public bool GameTimePlaying()
    {
        return _gamePlaying;
    }

    public bool GamePendingEnd()
    {
        return (_pendingGameLose || _pendingGameVictory);
    }

    /// <summary>
    /// Ignored while any end sequence is pending, so a loss never replaces a pending victory.
    /// </summary>
    public void GameLosePending()
    {
        if (_pendingGameLose || _pendingGameVictory)
        {
            return;
        }
        _pendingFrameCount = 0;
        _pendingGameLose = true;
    }

    /// <summary>
    /// A pending loss turns into a victory without resetting the frame counter, so the row sweep
    /// continues from where it was. Otherwise the sweep starts fresh, further moves are blocked
    /// through _gamePendingV, and the remaining whole seconds are saved. For example, with a limit
    /// of 100 and 37.4 s elapsed, _timeBonusValue is 63.
    /// </summary>
    public void GameVictoryPending()
    {
        if (_pendingGameLose)
        {
            _pendingGameLose = false;
            _pendingGameVictory = true;
            return;
        }
        if (_pendingGameLose || _pendingGameVictory)
        {
            return;
        }
        _pendingFrameCount = 0;
        _pendingGameVictory = true;
        _gamePendingV = true;

        double tmpMsElapsed = DateTime.Now.Subtract(_gameStartTime).TotalMilliseconds;

        _timeBonusValue = timeLimit - (int)(tmpMsElapsed / 1000);
    }

    /// <summary>
    /// Destroys every cube under the game panel at once, rebuilds the background and board data,
    /// and returns to INIT so Update refills the board cell by cell. CubeAtPosition calls it when
    /// no valid move remains.
    /// </summary>
    public void GameReinit()
    {
        GameCube tmpGC;
        int tmpChildCount = _gamePanel.transform.childCount;
        for (int j = 0; j < tmpChildCount; j++)
        {
            GameObject tmpGO = _gamePanel.transform.GetChild(j).gameObject;
            if (tmpGO == null)
            {
                continue;
            }


            tmpGC = tmpGO.GetComponent(typeof(GameCube)) as GameCube;
            if (tmpGC != null)
            {
                tmpGC.DestroyMeIm();
            }
        }
        if (_cubeBackground != null)
        {
            Destroy(_cubeBackground);
        }

        DestroyGameBackground();
        _currentDiamondNum = 0;
        ToState(GAME_STATE_INIT);
        GenerateGameBackground();
        InitCubeData();
        InitCubeFocus();
    }

    /// <summary>
    /// Draws three distinct types by retrying on repeats, so _cubeTypeCount must be at least 3 for
    /// this to finish.
    /// </summary>
    public void GenerateGatherType()
    {
        gatherType1 = UnityEngine.Random.Range(1, _cubeTypeCount + 1);
        gatherType2 = UnityEngine.Random.Range(1, _cubeTypeCount + 1);
        while (gatherType2 == gatherType1)
        {
            gatherType2 = UnityEngine.Random.Range(1, _cubeTypeCount + 1);
        }
        gatherType3 = UnityEngine.Random.Range(1, _cubeTypeCount + 1);
        while (gatherType3 == gatherType1 || gatherType3 == gatherType2)
        {
            gatherType3 = UnityEngine.Random.Range(1, _cubeTypeCount + 1);
        }
    }

    /// <summary>
    /// Index 1 to 3 selects a gather type; any other index yields 0, which is no cube type.
    /// </summary>
    public int GetGatherType(int index)
    {
        if (index == 1)
        {
            return gatherType1;
        }
        if (index == 2)
        {
            return gatherType2;
        }
        if (index == 3)
        {
            return gatherType3;
        }
        return 0;
    }

    /// <summary>
    /// Picks cubes at random with repeats allowed, so fewer distinct cubes than TargetRescueNum may
    /// end up trapped.
    /// </summary>
    public void GenerateTrappedCubes()
    {
        for (int i = StageManager.GetInstance().TargetRescueNum; i > 0; i--)
        {
            int tmpIndex = UnityEngine.Random.Range(0, allCubes.Count);
            GameObject tmpObj = allCubes.ToArray()[tmpIndex] as GameObject;
            GameCube tmpGC = tmpObj.GetComponent(typeof(GameCube)) as GameCube;
            tmpGC.TargetTrappedCredit = StageManager.GetInstance().RescueCredit;
            tmpGC.TrappedCredit = 0;
            tmpGC.Trapped = true;
        }
    }

    /// <summary>
    /// Sets the type count before board building starts drawing types. The start time is reset only
    /// when no game is already running, so a restart keeps the running clock. ReInitStageData must
    /// come before the mode checks, because StageMode comes from the stage data.
    /// </summary>
    public void GameStart()
    {
        _newGameFlag = true;
        if (UserManager.GetInstance().Stage <= 6)
        {
            _cubeTypeCount = 4;
        }
        else if (UserManager.GetInstance().Stage <= 50)
        {
            _cubeTypeCount = 5;
        }
        else
        {
            _cubeTypeCount = 6;
        }
        GameView.GetInstance().Score = 0;
        totalJewels = 0;
        _currentDiamondNum = 0;
        ToState(GAME_STATE_INIT);
        if (!_gamePlaying)
        {
            _gameStartTime = DateTime.Now;
        }
        _gamePause = false;
        _pendingGameLose = false;
        _gamePlaying = true;
        _gamePendingV = false;
        StageManager.GetInstance().ReInitStageData(GameView.GetInstance().Stage);
        if (StageManager.GetInstance().StageMode == StageManager.STAGE_MODE_GATHER)
        {
            GenerateGatherType();
        }
        if (StageManager.GetInstance().StageMode == StageManager.STAGE_MODE_DIAMOND)
        {
            GenerateDiamondPos();
        }
        GameTopBannerView.GetInstance().UpdateMoves();
        GenerateGameBackground();
        SkillManager.GetInstance().InitSkill();
        InitCubeData();
        InitCubeFocus();
    }

    private void InitCubeFocus()
    {
    }

    /// <summary>
    /// Allocates fresh row x colum grids and empty lists and resets the build cursor. Sizes are
    /// read from row and colum at this moment, so those must be set first.
    /// </summary>
    private void InitCubeData()
    {
        _data = new int[row, colum];
        _cubeData = new GameObject[row, colum];
        birthQueue = new Queue();
        fallingCubes = new ArrayList();
        allCubes = new ArrayList();
        _gameInitIndexX = 0;
        _gameInitIndexY = 0;
        _gameInitFrameIndex = 0;
        _pressedCubeX = -1;
        _pressedCubeY = -1;
    }

    /// <summary>
    /// Returns the previous state; callers here ignore it.
    /// </summary>
    private int ToState(int newState)
    {
        int tmpOldState = _gameState;
        _gameState = newState;
        return tmpOldState;
    }

    private bool InState(int state)
    {
        return _gameState == state;
    }

    /// <summary>
    /// Same column centre as GetCubePosition, since (yCo + 1) * w - w / 2 equals yCo * w + w / 2,
    /// placed at spawn height.
    /// </summary>
    private void SetBirthPlace(GameObject obj, int xCo, int yCo)
    {
        obj.transform.localPosition = new Vector3((yCo + 1) * tileWidth - tileWidth / 2, BIRTH_PLACE_OFFSET, 0);
    }

    /// <summary>
    /// Returns -1 for off-board cells and for cells with no owning cube; otherwise it returns the
    /// stored type or marker.
    /// </summary>
    private int GetCubeTypeEx(int xCo, int yCo)
    {
        if (xCo < 0 || xCo >= row)
        {
            return -1;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return -1;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            return -1;
        }
        return _data[xCo, yCo];
    }

    public int CurrentDiamondNum
    {
        get
        {
            return _currentDiamondNum;
        }
        set
        {
            _currentDiamondNum = value;
        }
    }

	/// <summary>
	/// Retries random columns until the top row's cell there is mud or blank. If no such cell
	/// exists in that row, the loop does not end.
	/// </summary>
	private void GenerateDiamondPos()
	{
		_nextDiamondPos=UnityEngine.Random.Range(0,colum);
		while(!StageManager.GetInstance().BackgroundMud(StageManager.GetInstance().GetToppestRow(),_nextDiamondPos)
		     && !StageManager.GetInstance().BackgroundBlockBlank(StageManager.GetInstance().GetToppestRow(),_nextDiamondPos))
		{
			_nextDiamondPos=UnityEngine.Random.Range(0,colum);
		}
	}

	/// <summary>
	/// Outside INIT, a draw for the top row in diamond mode can become a diamond. One is forced
	/// when none exists, a second has a 1 in 20 chance (Random.Range(0, 20) == 1) when one exists,
	/// and none is added beyond two. During INIT this branch is skipped because Update places the
	/// diamond itself.
	/// </summary>
	private int GenerateRandomType(int xCo, int yCo)
	{
		int tmpType=UnityEngine.Random.Range(1,_cubeTypeCount+1);

		if(!InState(GAME_STATE_INIT) && xCo==StageManager.GetInstance().GetToppestRow() && StageManager.GetInstance().StageMode==StageManager.STAGE_MODE_DIAMOND)
		{
			Debug.Log("GenerateRandomType  diamond game mode  enter  _currentDiamondNum=" + _currentDiamondNum);
			if (_currentDiamondNum < 1)
			{
                tmpType = (int)MapData.BLOCK_DIAMOND;
				_currentDiamondNum++;
			}else if(_currentDiamondNum==1)
			{
				if(UnityEngine.Random.Range(0,20)==1)
				{
					tmpType=(int)MapData.BLOCK_DIAMOND;
					_currentDiamondNum++;
				}
			}
		}

		return tmpType;
	}

	public int GetMagicFactor()
	{
		return magicFactor;
	}

	/// <summary>
	/// Always false here, so CubeAtPosition never marks a swap as passing on its own account.
	/// </summary>
	private bool CheckDisappear(int xCo,int yCo)
	{
		return false;
	}

    public int TotalJewels
    {
        get
        {
            return totalJewels;
        }
    }

    public int ScoreFactor
    {
        get
        {
            return scoreFactor;
        }
    }

    

	public void InvokeSkillMagic(int xCo,int yCo,int type)
	{
        Debug.Log("Invoke skill type=" + type);
	}

	/// <summary>
	/// Moves the start time later by the given seconds, capped at the whole seconds already elapsed
	/// so the elapsed time cannot go below zero. For example, with 5.8 s elapsed, adding 10 is
	/// capped to 5 and leaves 0.8 s.
	/// </summary>
	public void AddTime(float second)
	{
		int tmpSeconds;
		double tmpMsElapsed=DateTime.Now.Subtract(_gameStartTime).TotalMilliseconds;
		tmpSeconds=(int)(tmpMsElapsed/1000);
		if(second>tmpSeconds)
		{
			second=tmpSeconds;
		}
		_gameStartTime=_gameStartTime.AddSeconds(second);

		MusicManager.GetInstance().PlaySE(7, SPLASH_TIME_GAP, 3);
	}

	/// <summary>
	/// True only for the four orthogonal neighbours of the pressed cube, and only when a cube has
	/// been pressed.
	/// </summary>
	private bool CheckCanMove(int xCo,int yCo)
	{
		if(_pressedCubeX==xCo && _pressedCubeY==yCo)
		{
			return false;
		}
		if(_pressedCubeX>=0 && _pressedCubeY>=0 && Mathf.Abs(xCo-_pressedCubeX)+Mathf.Abs(yCo-_pressedCubeY)==1)
		{
			return true;
		}

	   	return false;
	}

    /// <summary>
    /// Destroys every cube of targetT and scores n * n * scoreFactor * 10; for example, 8 cubes
    /// with factor 1 score 640. It expects at least one matching cube, because the floating text is
    /// placed at the last one found.
    /// </summary>
    public void DestroyByBomb(int targetT)
    {
        bombPressed = false;
        int destroyedNum = 0;

        GameCube lastGC = null;

        foreach (GameObject tmpObj in allCubes)
        {
            GameCube tmpGC = tmpObj.GetComponent(typeof(GameCube)) as GameCube;
            if (tmpGC.GetCubeType() == targetT)
            {
                tmpGC.DestroyMe();
                destroyedNum++;
                lastGC = tmpGC;
            }
        }

        GameView.GetInstance().AddScore(destroyedNum * destroyedNum * scoreFactor * 10);
        Vector3 tmpCP = GetCubePosition(lastGC.GetCOX(), lastGC.GetCOY());
        FloatingTextManager.GetInstance().DisplayTextAt(transform, tmpCP.x, tmpCP.y, (destroyedNum * destroyedNum * scoreFactor * 10).ToString(), 2.0f, 0.5f);
    }

	/// <summary>
	/// Ignored while an end sequence is pending or a drag is already running. The first cube is
	/// selected and pushed as the start of the chain, and the counter starts at 0, so this cube
	/// does not count toward the marker thresholds.
	/// </summary>
	public void NotifyDragStarted(int xCo,int yCo,GameObject cube)
	{
		if (_pendingGameVictory || _pendingGameLose)
		{
			return;
		}

		if (_dragging)
		{
			return;
		}
		_lastDragX = xCo;
		_lastDragY = yCo;
		GameCube tmpGC = cube.GetComponent(typeof(GameCube)) as GameCube;
		tmpGC.Selected = true;
		_dragging = true;
		_selectedJewels = 0;
        PlayFruitSelectSound();
        lineStack.Clear();
		lineStack.Push(_lastDragX);
		lineStack.Push(_lastDragY);
	}

    public int SelectedJewels
    {
        get
        {
            return _selectedJewels;
        }
    }

	/// <summary>
	/// Counts Selected cubes across the whole board rather than trusting the stack. With three or
	/// more selected, staged destruction starts, a move is spent, the marker fires and trapped
	/// cubes refill. A single selected cube with one pair on the stack is handed on as a one-cell
	/// swipe. Anything else deselects the chain.
	/// </summary>
	private void NotifyDragStopped()
	{
		if (_pendingGameVictory || _pendingGameLose)
		{
			return;
		}

		int totalSelected = 0;
		foreach(GameObject tmpObj in allCubes)
		{
			GameCube tmpGC = tmpObj.GetComponent(typeof(GameCube)) as GameCube;
			if (tmpGC.Selected)
			{
				totalSelected++;
			}
		}
		if (totalSelected > 2)
		{
			destroyingCubesFrameIndex = 0;
			destroyingCubesLastIndex = 0;
			destroyingCubeNum=0;
			destroyingCubesFlag = true;
            StageManager.GetInstance().StageMoves--;
            GameTopBannerView.GetInstance().UpdateMoves();

            // Fires before any cube of the chain is removed, because staged destruction begins on
            // later frames in Update.
            NotifyCubePowerInvoked();

            foreach (GameObject tmpObj in allCubes)
            {
                GameCube tmpGC = tmpObj.GetComponent(typeof(GameCube)) as GameCube;
                if (tmpGC.Trapped)
                {
                    tmpGC.TrappedRefill();
                }
            }

            MessageWindow.GetInstance().CloseTrainingBanner();
		}
		else if (totalSelected == 1 && lineStack.Count == 2)
		{
			int tmpX;
			int tmpY = lineStack.Pop();
			tmpX = lineStack.Pop();
			if (_cubeData[tmpX, tmpY] != null)
			{
				GameCube tmpGC = _cubeData[tmpX, tmpY].GetComponent(typeof(GameCube)) as GameCube;
				// Clears the cube's link and selection, then passes its own stored drag direction
				// to NotifyCubeDragged, which moves the pressed cube into an empty neighbour if
				// there is one.
				tmpGC.SetSelectedType(0);
				tmpGC.Selected = false;
				NotifyCubeDragged(tmpGC.GetCOX(),tmpGC.GetCOY(),tmpGC.GetDragDirection(),tmpGC.gameObject);
			}
		}
		else
		{
            Debug.Log("NotifyDragStopped   deselect  cubes");
			// Pops whole pairs until fewer than two ints remain, clearing each cube's link and
			// selection.
			while (lineStack.Count > 1)
			{
				int tmpX;
				int tmpY = lineStack.Pop();
				tmpX = lineStack.Pop();
                if (_cubeData[tmpX, tmpY] != null)
                {
                    GameCube tmpGC = _cubeData[tmpX, tmpY].GetComponent(typeof(GameCube)) as GameCube;
                    tmpGC.SetSelectedType(0);
                    tmpGC.Selected = false;
                }
			}
		}
		_dragging = false;
	}

    private void ShowActiveDragLine(Vector3 pos)
    {
    }

    /// <summary>
    /// The rect argument is not read. The result depends on the stored drag length and angle: true
    /// when cubeLineDis is at least 80 and lastAngle lies within 15 degrees of the direction's
    /// centre. The RIGHT window wraps around 0 and 360 degrees.
    /// </summary>
    private bool IsInterect(Rect rect, int direction)
    {
        if (cubeLineDis < 80f)
        {
            return false;
        }
        switch (direction)
        {
            case CUBE_LINE_UP:
                if (lastAngle > 75 && lastAngle < 105)
                    return true;
                break;
            case CUBE_LINE_DOWN:
                if (lastAngle > 255 && lastAngle < 285)
                    return true;
                break;
            case CUBE_LINE_LEFT:
                if (lastAngle > 165 && lastAngle < 195)
                    return true;
                break;
            case CUBE_LINE_RIGHT:
                if ((lastAngle >= 0 && lastAngle < 15) ||
                    (lastAngle > 345 && lastAngle <= 360))
                    return true;
                break;
            case CUBE_LINE_LEFTUP:
                if (lastAngle > 120 && lastAngle < 150)
                    return true;
                break;
            case CUBE_LINE_LEFTDOWN:
                if (lastAngle > 210 && lastAngle < 240)
                    return true;
                break;
            case CUBE_LINE_RIGHTUP:
                if (lastAngle > 30 && lastAngle < 60)
                    return true;
                break;
            case CUBE_LINE_RIGHTDOWN:
                if (lastAngle > 300 && lastAngle < 330)
                    return true;
                break;
        }
        return false;
    }

    /// <summary>
    /// bomb == 1 targets the bomb button and any other value the brush button. Disabling hides the
    /// button and tints both sprites grey at 0.4.
    /// </summary>
    public void EnableButton(int bomb, bool enable)
    {
        if (bomb == 1)
        {
            UISlicedSprite bg = bombButton.transform.FindChild("Background").GetComponent(typeof(UISlicedSprite)) as UISlicedSprite;
            UISprite fg = bombButton.transform.FindChild("Foreground").GetComponent(typeof(UISprite)) as UISprite;
            bombButton.gameObject.active = enable;
            if (enable)
            {
                bg.color = new Color(1, 1, 1, 1f);
                fg.color = new Color(1, 1, 1, 1f);
            }
            else
            {
                bg.color = new Color(0.4f, 0.4f, 0.4f, 1f);
                fg.color = new Color(0.4f, 0.4f, 0.4f, 1f);
            }
        }
        else
        {
            UISlicedSprite bg = brushButton.transform.FindChild("Background").GetComponent(typeof(UISlicedSprite)) as UISlicedSprite;
            UISprite fg = brushButton.transform.FindChild("Foreground").GetComponent(typeof(UISprite)) as UISprite;
            brushButton.gameObject.active = enable;
            if (enable)
            {
                bg.color = new Color(1, 1, 1, 1f);
                fg.color = new Color(1, 1, 1, 1f);
            }
            else
            {
                bg.color = new Color(0.4f, 0.4f, 0.4f, 1f);
                fg.color = new Color(0.4f, 0.4f, 0.4f, 1f);
            }
        }
    }

    /// <summary>
    /// Sound index is 31 plus SelectedJewels, capped at 40 from 10 upward. For example, 0 plays 31,
    /// 5 plays 35 and 12 plays 40. It is called after the counter changes, so the pitch follows the
    /// new length.
    /// </summary>
    private void PlayFruitSelectSound()
    {
        if (SelectedJewels >= 10)
        {
            MusicManager.GetInstance().PlaySE(40, SPLASH_TIME_GAP, 3);
        }
        else if (SelectedJewels == 9)
        {
            MusicManager.GetInstance().PlaySE(39, SPLASH_TIME_GAP, 3);
        }
        else if (SelectedJewels == 8)
        {
            MusicManager.GetInstance().PlaySE(38, SPLASH_TIME_GAP, 3);
        }
        else if (SelectedJewels == 7)
        {
            MusicManager.GetInstance().PlaySE(37, SPLASH_TIME_GAP, 3);
        }
        else if (SelectedJewels == 6)
        {
            MusicManager.GetInstance().PlaySE(36, SPLASH_TIME_GAP, 3);
        }
        else if (SelectedJewels == 5)
        {
            MusicManager.GetInstance().PlaySE(35, SPLASH_TIME_GAP, 3);
        }
        else if (SelectedJewels == 4)
        {
            MusicManager.GetInstance().PlaySE(34, SPLASH_TIME_GAP, 3);
        }
        else if (SelectedJewels == 3)
        {
            MusicManager.GetInstance().PlaySE(33, SPLASH_TIME_GAP, 3);
        }
        else if (SelectedJewels == 2)
        {
            MusicManager.GetInstance().PlaySE(32, SPLASH_TIME_GAP, 3);
        }
        else
        {
            MusicManager.GetInstance().PlaySE(31, SPLASH_TIME_GAP, 3);
        }
    }

    /// <summary>
    /// Handles backtracking. When the touched cell is the second-to-last cube of the chain, the
    /// last cube is dropped from the stack and deselected, the counter falls by one, and the marker
    /// follows the new end. It needs at least two pairs (Count &gt;= 4). On every other path the
    /// four popped ints are pushed back in their original order.
    /// </summary>
    private bool CheckLineReverse(int xCo, int yCo)
    {
        if (lineStack.Count < 4)
        {
            return false;
        }

        int tmp2Y = lineStack.Pop();
        int tmp2X = lineStack.Pop();
        int tmp1Y = lineStack.Pop();
        int tmp1X = lineStack.Pop();

        if (xCo < 0 || xCo >= row)
        {
            lineStack.Push(tmp1X);
            lineStack.Push(tmp1Y);
            lineStack.Push(tmp2X);
            lineStack.Push(tmp2Y);

            return false;
        }

        if (yCo < 0 || yCo >= colum)
        {
            lineStack.Push(tmp1X);
            lineStack.Push(tmp1Y);
            lineStack.Push(tmp2X);
            lineStack.Push(tmp2Y);

            return false;
        }

        if (_cubeData[xCo, yCo] == null)
        {
            lineStack.Push(tmp1X);
            lineStack.Push(tmp1Y);
            lineStack.Push(tmp2X);
            lineStack.Push(tmp2Y);

            return false;
        }

        GameCube tmpGC = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        if (!tmpGC.Selected)
        {
            lineStack.Push(tmp1X);
            lineStack.Push(tmp1Y);
            lineStack.Push(tmp2X);
            lineStack.Push(tmp2Y);

            return false;
        }

        // Only tmp1's pair is pushed back, which removes tmp2 from the chain. tmp1 loses its
        // outgoing link but stays Selected as the new end.
        if (xCo == tmp1X && yCo == tmp1Y)
        {
            _lastDragX = tmp1X;
            _lastDragY = tmp1Y;

            lineStack.Push(_lastDragX);
            lineStack.Push(_lastDragY);

            tmpGC.SetSelectedType(0);

            tmpGC = _cubeData[tmp2X, tmp2Y].GetComponent(typeof(GameCube)) as GameCube;
            tmpGC.Selected = false;

            _selectedJewels--;
            PlayFruitSelectSound();
            NotifyCubeDeselected(_lastDragX, _lastDragY);
            return true;
        }

        lineStack.Push(tmp1X);
        lineStack.Push(tmp1Y);
        lineStack.Push(tmp2X);
        lineStack.Push(tmp2Y);

        return false;
    }

	private void FixedUpdate()
	{
	}

    /// <summary>
    /// Escape acts on key-up only after a matching key-down was seen. An open message window is
    /// closed first, and otherwise the action depends on UIManager's current view id. Dragging
    /// follows the first touch: its screen point is turned into world space, matched against the
    /// chain end's neighbours, and either backtracks, is ignored as the same cell, or extends the
    /// chain.
    /// </summary>
    private void OnGUI()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            escPressed = true;
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (escPressed)
            {
                escPressed = false;
                if (MessageWindow.GetInstance().IsMessageWindowOn())
                {
                    if (SettingManager.GetInstance().IsSEEnable())
                    {
                        MusicManager.GetInstance().PlayButtonClickSound();
                    }
                    MessageWindow.GetInstance().Hide();
                    
                    return;
                }

                switch (UIManager.GetInstance().CurrentView())
                {
                    case 2:
                        if (SettingManager.GetInstance().IsSEEnable())
                        {
                            MusicManager.GetInstance().PlayButtonClickSound();
                        }
                        MessageWindow.GetInstance().ShowPauseWindow();
                        return;

                    case 3:
                    case 4:
                    case 5:
                    case 7:
                    case 8:
                    case 12:
                        if (SettingManager.GetInstance().IsSEEnable())
                        {
                            MusicManager.GetInstance().PlayButtonClickSound();
                        }
                        UIManager.GetInstance().ShowView(1);
                        return;

                    case 1:
                        if (SettingManager.GetInstance().IsSEEnable())
                        {
                            MusicManager.GetInstance().PlayButtonClickSound();
                        }
                        Application.Quit();
                        return;
                }
            }
        }

        if (_dragging)
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    Vector3 tmpCoordinate = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0);
                    Vector3 tmpXY=_camera.ScreenToWorldPoint(tmpCoordinate);
                    ShowActiveDragLine(tmpXY);
                    int tmpXco,tmpYco;

                    GetCubeByScreenPos(tmpXY.x, tmpXY.y, out tmpXco, out tmpYco);
                    // Backtracking is tested before extension, so stepping onto the previous cube
                    // shortens the chain instead of being refused as already selected.
                    if (CheckLineReverse(tmpXco, tmpYco))
                    {
                    }else if (tmpXco == _lastDragX && tmpYco == _lastDragY)
                    {
                    }
                    else
                    {
                        // Every branch below differs only in the code given to SetSelectedType.
                        // The previous end records the direction to the new cube, which is then
                        // selected and pushed as the new end.
                        int tmpConnect = IsValidConnect(tmpXco, tmpYco, _lastDragX, _lastDragY);
                        Debug.Log("[" + tmpXco + "," + tmpYco + "]  [" + _lastDragX + "," + _lastDragY + "]  connect = " + tmpConnect);
                        if (tmpConnect == CONNECT_LEFT)
                        {
                            GameCube tmpGC = _cubeData[_lastDragX, _lastDragY].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.SetSelectedType(CONNECT_LEFT);
                            tmpGC = _cubeData[tmpXco, tmpYco].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.Selected = true;
                            _lastDragX = tmpXco;
                            _lastDragY = tmpYco;
                            lineStack.Push(_lastDragX);
                            lineStack.Push(_lastDragY);
                            _selectedJewels++;
                            PlayFruitSelectSound();
                            NotifyCubeSelected(_lastDragX, _lastDragY);
                        }
                        else if (tmpConnect == CONNECT_RIGHT)
                        {
                            GameCube tmpGC = _cubeData[_lastDragX, _lastDragY].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.SetSelectedType(CONNECT_RIGHT);
                            tmpGC = _cubeData[tmpXco, tmpYco].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.Selected = true;
                            _lastDragX = tmpXco;
                            _lastDragY = tmpYco;
                            lineStack.Push(_lastDragX);
                            lineStack.Push(_lastDragY);
                            _selectedJewels++;
                            PlayFruitSelectSound();
                            NotifyCubeSelected(_lastDragX, _lastDragY);
                        }
                        else if (tmpConnect == CONNECT_UP)
                        {
                            GameCube tmpGC = _cubeData[_lastDragX, _lastDragY].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.SetSelectedType(CONNECT_UP);
                            tmpGC = _cubeData[tmpXco, tmpYco].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.Selected = true;
                            _lastDragX = tmpXco;
                            _lastDragY = tmpYco;
                            lineStack.Push(_lastDragX);
                            lineStack.Push(_lastDragY);
                            _selectedJewels++;
                            PlayFruitSelectSound();
                            NotifyCubeSelected(_lastDragX, _lastDragY);
                        }
                        else if (tmpConnect == CONNECT_DOWN)
                        {
                            GameCube tmpGC = _cubeData[_lastDragX, _lastDragY].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.SetSelectedType(CONNECT_DOWN);
                            tmpGC = _cubeData[tmpXco, tmpYco].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.Selected = true;
                            _lastDragX = tmpXco;
                            _lastDragY = tmpYco;
                            lineStack.Push(_lastDragX);
                            lineStack.Push(_lastDragY);
                            _selectedJewels++;
                            PlayFruitSelectSound();
                            NotifyCubeSelected(_lastDragX, _lastDragY);
                        }
                        else if (tmpConnect == CONNECT_LEFTUP)
                        {
                            GameCube tmpGC = _cubeData[_lastDragX, _lastDragY].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.SetSelectedType(CONNECT_LEFTUP);
                            tmpGC = _cubeData[tmpXco, tmpYco].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.Selected = true;
                            _lastDragX = tmpXco;
                            _lastDragY = tmpYco;
                            lineStack.Push(_lastDragX);
                            lineStack.Push(_lastDragY);
                            _selectedJewels++;
                            PlayFruitSelectSound();
                            NotifyCubeSelected(_lastDragX, _lastDragY);
                        }
                        else if (tmpConnect == CONNECT_LEFTDOWN)
                        {
                            GameCube tmpGC = _cubeData[_lastDragX, _lastDragY].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.SetSelectedType(CONNECT_LEFTDOWN);
                            tmpGC = _cubeData[tmpXco, tmpYco].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.Selected = true;
                            _lastDragX = tmpXco;
                            _lastDragY = tmpYco;
                            lineStack.Push(_lastDragX);
                            lineStack.Push(_lastDragY);
                            _selectedJewels++;
                            PlayFruitSelectSound();
                            NotifyCubeSelected(_lastDragX, _lastDragY);
                        }
                        else if (tmpConnect == CONNECT_RIGHTUP)
                        {
                            GameCube tmpGC = _cubeData[_lastDragX, _lastDragY].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.SetSelectedType(CONNECT_RIGHTUP);
                            tmpGC = _cubeData[tmpXco, tmpYco].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.Selected = true;
                            _lastDragX = tmpXco;
                            _lastDragY = tmpYco;
                            lineStack.Push(_lastDragX);
                            lineStack.Push(_lastDragY);
                            _selectedJewels++;
                            PlayFruitSelectSound();
                            NotifyCubeSelected(_lastDragX, _lastDragY);
                        }
                        else if (tmpConnect == CONNECT_RIGHTDOWN)
                        {
                            GameCube tmpGC = _cubeData[_lastDragX, _lastDragY].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.SetSelectedType(CONNECT_RIGHTDOWN);
                            tmpGC = _cubeData[tmpXco, tmpYco].GetComponent(typeof(GameCube)) as GameCube;
                            tmpGC.Selected = true;
                            _lastDragX = tmpXco;
                            _lastDragY = tmpYco;
                            lineStack.Push(_lastDragX);
                            lineStack.Push(_lastDragY);
                            _selectedJewels++;
                            PlayFruitSelectSound();
                            NotifyCubeSelected(_lastDragX, _lastDragY);
                        }
                    }
                }

                // The touch ended, so the chain is resolved. _dragging is cleared before
                // NotifyDragStopped runs.
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    _dragging = false;
                    NotifyDragStopped();
                }
            }
        }
    }

    /// <summary>
    /// Accepts the target only if it matches the anchor's type in _data, owns a cube, is not
    /// already selected, and is one of the anchor's eight neighbours. Otherwise it returns -1. The
    /// return value names the step from the anchor; for example, target (lx + 1, ly - 1) yields
    /// CONNECT_LEFTUP.
    /// </summary>
    private int IsValidConnect(int xCo, int yCo, int lx, int ly)
    {
        if (xCo < 0 || xCo > row)
        {
            return -1;
        }
        if (yCo < 0 || yCo > colum)
        {
            return -1;
        }
        if (_data[xCo, yCo] != _data[lx, ly])
        {
            return -1;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            return -1;
        }
        GameCube tmpGC = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        if (tmpGC.Selected)
        {
            return -1;
        }
        if (xCo == lx && yCo == ly - 1)
        {
            return CONNECT_LEFT;
        }
        if (xCo == lx && yCo == ly + 1)
        {
            return CONNECT_RIGHT;
        }
        if (yCo == ly && xCo == lx + 1)
        {
            return CONNECT_UP;
        }
        if (yCo == ly && xCo == lx - 1)
        {
            return CONNECT_DOWN;
        }
        if (xCo == lx + 1 && yCo == ly - 1)
        {
            return CONNECT_LEFTUP;
        }
        if (xCo == lx - 1 && yCo == ly - 1)
        {
            return CONNECT_LEFTDOWN;
        }
        if (xCo == lx + 1 && yCo == ly + 1)
        {
            return CONNECT_RIGHTUP;
        }
        if (xCo == lx - 1 && yCo == ly + 1)
        {
            return CONNECT_RIGHTDOWN;
        }
        return -1;
    }

    /// <summary>
    /// Hit box in world space spans three fifths of the half tile each way around the cube's
    /// centre, scaled by this transform. For example, with tileWidth 80 and scale 1 the box is ±24
    /// units wide. Outside the box, IsInterect's angle test can still accept the cube.
    /// </summary>
    private bool IsHitCube(float xp, float yp,int xT,int yT, int direction)
    {

        if (xT < 0 || xT >= row)
        {
            return false;
        }
        if (yT < 0 || yT >= colum)
        {
            return false;
        }
        if (_cubeData[xT, yT] == null)
        {
            return false;
        }
        GameObject _cubeTarget = _cubeData[xT,yT];
        float cubeWhdiv2, cubeHheightDiv2;
        float cubeLeft, cubeRight, cubeBottom, cubeTop;
        cubeWhdiv2 = tileWidth * transform.localScale.x / 2;
        cubeHheightDiv2 = tileHeight * transform.localScale.y / 2;
        cubeLeft = _cubeTarget.transform.position.x - cubeWhdiv2 * 3 / 5;
        cubeRight = _cubeTarget.transform.position.x + cubeWhdiv2 * 3 / 5;
        cubeBottom = _cubeTarget.transform.position.y - cubeHheightDiv2 * 3 / 5;
        cubeTop = _cubeTarget.transform.position.y + cubeHheightDiv2 * 3 / 5;
        if (xp >= cubeLeft && xp <= cubeRight && yp >= cubeBottom && yp <= cubeTop)
        {
            return true;
        }

        if (IsInterect(
            new UnityEngine.Rect(cubeLeft, cubeBottom, cubeRight, cubeTop), direction))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tests the eight neighbours of the chain end in a fixed order: the row below, then the same
    /// row, then the row above. The first hit wins, so on overlap lower rows take priority. With no
    /// hit the coordinates come back as -1.
    /// </summary>
    private bool GetCubeByScreenPos(float xp, float yp, out int xCo, out int yCo)
    {
        xCo = 0;
        yCo = 0;
        if (IsHitCube(xp,yp,_lastDragX-1,_lastDragY-1, CUBE_LINE_LEFTDOWN))
        {
            xCo = _lastDragX - 1;
            yCo = _lastDragY - 1;
            return true;
        }
        if (IsHitCube(xp, yp, _lastDragX - 1, _lastDragY, CUBE_LINE_DOWN))
        {
            xCo = _lastDragX - 1;
            yCo = _lastDragY;
            return true;
        }
        if (IsHitCube(xp, yp, _lastDragX - 1, _lastDragY + 1, CUBE_LINE_RIGHTDOWN))
        {
            xCo = _lastDragX - 1;
            yCo = _lastDragY + 1;
            return true;
        }
        if (IsHitCube(xp, yp, _lastDragX, _lastDragY - 1, CUBE_LINE_LEFT))
        {
            xCo = _lastDragX;
            yCo = _lastDragY - 1;
            return true;
        }
        if (IsHitCube(xp, yp, _lastDragX, _lastDragY + 1, CUBE_LINE_RIGHT))
        {
            xCo = _lastDragX;
            yCo = _lastDragY + 1;
            return true;
        }
        if (IsHitCube(xp, yp, _lastDragX + 1, _lastDragY - 1, CUBE_LINE_LEFTUP))
        {
            xCo = _lastDragX + 1;
            yCo = _lastDragY - 1;
            return true;
        }
        if (IsHitCube(xp, yp, _lastDragX + 1, _lastDragY, CUBE_LINE_UP))
        {
            xCo = _lastDragX + 1;
            yCo = _lastDragY;
            return true;
        }
        if (IsHitCube(xp, yp, _lastDragX + 1, _lastDragY + 1, CUBE_LINE_RIGHTUP))
        {
            xCo = _lastDragX + 1;
            yCo = _lastDragY + 1;
            return true;
        }
        xCo = -1;
        yCo = -1;
        return false;
    }

	/// <summary>
	/// Records the pressed cell unless a swap is running or the cell is being destroyed; it returns
	/// false on every path.
	/// </summary>
	public bool NotifyClickCube(int xCo,int yCo,GameObject cube)
	{
		if(_switching)
		{
			return false;
		}
		if(ISDestroying(xCo,yCo))
		{
			return false;
		}

		_pressedCubeX=xCo;
		_pressedCubeY=yCo;
		return false;
	}

	/// <summary>
	/// Sends both swapped cubes back to their original cells. Setting _switchingPass first means
	/// the next pair of arrivals ends the swap instead of reversing it again.
	/// </summary>
	private void ReSwitch()
	{
		_switching=true;
		_switchingPass=true;
		_switchingCount=0;

		if(_cubeData[_switchingCube1X,_switchingCube1Y]==null)
		{
			return;
		}
		if(_cubeData[_switchingCube2X,_switchingCube2Y]==null)
		{
			return;
		}

		GameCube tmpGC=_cubeData[_switchingCube1X,_switchingCube1Y].GetComponent(typeof(GameCube)) as GameCube;
		tmpGC.SetGameCoordinate(_switchingCube2X,_switchingCube2Y);
		tmpGC.StartMove();
		_data[_switchingCube1X,_switchingCube1Y]=GAME_CUBE_SWITCHING;
		
		tmpGC=_cubeData[_switchingCube2X,_switchingCube2Y].GetComponent(typeof(GameCube)) as GameCube;
		tmpGC.SetGameCoordinate(_switchingCube1X,_switchingCube1Y);
		tmpGC.StartMove();
		_data[_switchingCube2X,_switchingCube2Y]=GAME_CUBE_SWITCHING;

		ComboManager.GetInstance().Wrong();
	}

	/// <summary>
	/// The pressed cube is started with StartMove(1.2f) and the other with the default call. Both
	/// cells are marked SWITCHING, so cubes that land there while the swap runs are pushed down a
	/// level in CubeAtPosition.
	/// </summary>
	private void Switch(int xCo,int yCo)
	{
		if(_cubeData[_pressedCubeX,_pressedCubeY]==null ||_cubeData[xCo,yCo]==null)
		{
            Debug.Log("Switch   one null");
			return;
		}

        

		_switching=true;
		_switchingPass=false;
		_switchingCube1X=_pressedCubeX;
		_switchingCube1Y=_pressedCubeY;
		_switchingCube2X=xCo;
		_switchingCube2Y=yCo;
		_switchingCount=0;

		GameCube tmpGC=_cubeData[_pressedCubeX,_pressedCubeY].GetComponent(typeof(GameCube)) as GameCube;
		tmpGC.SetGameCoordinate(xCo,yCo);
		tmpGC.StartMove(1.2f);
		_data[_pressedCubeX,_pressedCubeY]=GAME_CUBE_SWITCHING;
		
		tmpGC=_cubeData[xCo,yCo].GetComponent(typeof(GameCube)) as GameCube;
		tmpGC.SetGameCoordinate(_pressedCubeX,_pressedCubeY);
		tmpGC.StartMove();
		_data[xCo,yCo]=GAME_CUBE_SWITCHING;
	}

	/// <summary>
	/// Ignores off-board and empty cells.
	/// </summary>
	private void DestroyCube(int xCo,int yCo)
	{
		if(xCo<0 || xCo>=row)
		{
			return;
		}
		if(yCo<0 || yCo>=colum)
		{
			return;
		}
		if(_cubeData[xCo,yCo]==null)
		{
			return;
		}
		GameCube tmpGC=_cubeData[xCo,yCo].GetComponent(typeof(GameCube)) as GameCube;
		tmpGC.DestroyMe();
	}

	/// <summary>
	/// Cubes that are still moving never match, so move searches ignore cubes in flight.
	/// </summary>
	private bool IsCubeOfType(int xCo,int yCo,int type)
	{
		if(xCo<0 || xCo>=row)
		{
			return false;
		}
		if(yCo<0 || yCo>=colum)
		{
			return false;
		}
		if(_cubeData[xCo,yCo]==null)
		{
			return false;
		}
		
		GameCube tmpGC=_cubeData[xCo,yCo].GetComponent(typeof(GameCube)) as GameCube;
		
		if(tmpGC.IsMoving())
		{
			return false;
		}
		
		
		return _data[xCo,yCo]==type;
	}

	/// <summary>
	/// Destroys every background child. Unity defers Destroy until the end of the frame, so
	/// childCount stays valid across the loop.
	/// </summary>
	private void DestroyGameBackground()
	{
		if(_background1Panel!=null)
		{
			_background1Panel.gameObject.active=false;
		}
		int tmpChildrenCount=_backgroundPanel.transform.childCount;
		
		for(int i=0;i<tmpChildrenCount;i++)
		{
			Destroy(_backgroundPanel.transform.GetChild(i).gameObject);
		}
	}

    /// <summary>
    /// No bounds check, so callers must pass on-board coordinates.
    /// </summary>
    public int GetCubeType(int x, int y)
    {
        return _data[x, y];
    }

	/// <summary>
	/// Places one background tile per cell at (j * tileWidth, i * tileHeight). Sprite priority is
	/// mushroom, then wall, then mud, and otherwise a checkerboard of FruitBg1 and FruitBg2 by the
	/// parity of i + j. Border strips are added along the outer edges, and corner pieces sit 8
	/// units outside each corner.
	/// </summary>
	private void GenerateGameBackground()
	{
		if(_background1Panel!=null)
		{
			_background1Panel.gameObject.active=true;
		}
		_backgroundBlock=new GameObject[row,colum];
		 for(int i=0;i<row;i++){
			for(int j=0;j<colum;j++){
				if(testCube){
					GameObject tmpCubeTest=Instantiate(cubeTestPrefab) as GameObject;
					tmpCubeTest.transform.parent=_backgroundPanel.transform;
					
					tmpCubeTest.transform.localScale=new Vector3(48,48,1);
					tmpCubeTest.transform.localPosition=new Vector3(j*tileWidth,i*tileHeight,-4);
					
					CubeTestScript tmpCTS=tmpCubeTest.GetComponent(typeof(CubeTestScript)) as CubeTestScript;
					tmpCTS.SetCoordinates(i,j);
				}
				GameObject tmpBackBlock;
				tmpBackBlock=Instantiate(cubeBackgroundPrefab) as GameObject;
				_backgroundBlock[i,j]=tmpBackBlock;
				tmpBackBlock.transform.parent=_backgroundPanel.transform;
				tmpBackBlock.transform.localScale=new Vector3(tileWidth,tileHeight,1);
				tmpBackBlock.transform.localPosition=new Vector3(j*tileWidth,i*tileHeight,1);

				UISprite tmpSprite=tmpBackBlock.GetComponent(typeof(UISprite)) as UISprite;
				if(StageManager.GetInstance().BackgroundBlockMushroom(i,j))
				{
					tmpSprite.spriteName="CubeMushroom";
					tmpSprite.alpha=1.0f;
				}else if(StageManager.GetInstance().BackgroundBlockWall(i,j))
				{
					tmpSprite.spriteName="FruitBg3";
					tmpSprite.alpha=1.0f;
				}else if(StageManager.GetInstance().BackgroundMud(i,j))
				{
					tmpSprite.spriteName="FruitBgMud";
					tmpSprite.alpha=1.0f;
				}else if(StageManager.GetInstance().BackgroundBlockGold(i,j))
				{
					if((i+j)%2==0)
					{
						tmpSprite.spriteName="FruitBg1";
					}
					else
					{
						tmpSprite.spriteName="FruitBg2";
					}
					tmpSprite.alpha=1.0f;
				}else if(StageManager.GetInstance().BackgroundBlockBlank(i,j))
				{
					if((i+j)%2==0)
					{
						tmpSprite.spriteName="FruitBg1";
					}
					else
					{
						tmpSprite.spriteName="FruitBg2";
					}
					tmpSprite.alpha=1.0f;
				}else{
					if((i+j)%2==0)
					{
						tmpSprite.spriteName="FruitBg1";
					}
					else
					{
						tmpSprite.spriteName="FruitBg2";
					}
                    tmpSprite.alpha = 1.0f;
				}

				if(i==0){
					GameObject bottomBoarder=Instantiate(cubeBackgroundPrefab) as GameObject;
					bottomBoarder.transform.parent=_backgroundPanel.transform;
					bottomBoarder.transform.localScale=new Vector3(tileWidth,10,1);
					bottomBoarder.transform.localPosition=new Vector3((j+1)*tileWidth,0,1);
					bottomBoarder.name="bottomBoarder";
					
					bottomBoarder.transform.Rotate(new Vector3(0,0,1),180);
					
					tmpSprite=bottomBoarder.GetComponent(typeof(UISprite)) as UISprite;
					tmpSprite.spriteName="FruitBgBoarder";
				}
				
				if(j==0){
					GameObject leftBoarder=Instantiate(cubeBackgroundPrefab) as GameObject;
					leftBoarder.transform.parent=_backgroundPanel.transform;
					leftBoarder.transform.localScale=new Vector3(tileWidth,10,1);
					leftBoarder.transform.localPosition=new Vector3(0,i*tileHeight,1);
					leftBoarder.name="leftBoarder";
					leftBoarder.transform.Rotate(new Vector3(0,0,1),90);
					
					tmpSprite=leftBoarder.GetComponent(typeof(UISprite)) as UISprite;
					tmpSprite.spriteName="FruitBgBoarder";
				}
				
				if(i==row-1){
					GameObject topBoarder=Instantiate(cubeBackgroundPrefab) as GameObject;
					topBoarder.transform.parent=_backgroundPanel.transform;
					topBoarder.transform.localScale=new Vector3(tileWidth,10,1);
					topBoarder.transform.localPosition=new Vector3(j*tileWidth,(i+1)*tileHeight,1);
					topBoarder.name="topBoarder";
					
					tmpSprite=topBoarder.GetComponent(typeof(UISprite)) as UISprite;
					tmpSprite.spriteName="FruitBgBoarder";
				}
				
				if(j==colum-1){
					GameObject rightBoarder=Instantiate(cubeBackgroundPrefab) as GameObject;
					rightBoarder.transform.parent=_backgroundPanel.transform;
					rightBoarder.transform.localScale=new Vector3(tileWidth,10,1);
					rightBoarder.transform.localPosition=new Vector3((j+1)*tileWidth,(i+1)*tileHeight,1);
					rightBoarder.name="rightBoarder";
					rightBoarder.transform.Rotate(new Vector3(0,0,1),270);
					
					tmpSprite=rightBoarder.GetComponent(typeof(UISprite)) as UISprite;
					tmpSprite.spriteName="FruitBgBoarder";
				}

				if(i==0 && j==0 ){
					GameObject tmpCorner=Instantiate(cubeBackgroundPrefab) as GameObject;
					tmpCorner.transform.parent=_backgroundPanel.transform;
					tmpCorner.transform.localScale=new Vector3(10,10,1);
					tmpCorner.transform.localPosition=new Vector3(-8,-8,1);
					tmpCorner.name="bgBottomLeftCorner";

					tmpSprite=tmpCorner.GetComponent(typeof(UISprite)) as UISprite;
					tmpSprite.spriteName="FruitBgBoarderCorner";
				}
				if(i==row-1 && j==0 ){
					GameObject tmpCorner=Instantiate(cubeBackgroundPrefab) as GameObject;
					tmpCorner.transform.parent=_backgroundPanel.transform;
					tmpCorner.transform.localScale=new Vector3(10,10,1);
					tmpCorner.transform.localPosition=new Vector3(-8,(i+1)*tileHeight+8,1);
					tmpCorner.name="bgTopLeftCorner";
					tmpCorner.transform.Rotate(new Vector3(0,0,1),270);
					tmpSprite=tmpCorner.GetComponent(typeof(UISprite)) as UISprite;
					tmpSprite.spriteName="FruitBgBoarderCorner";
				}
				if(i==0 && j==colum-1 ){
					GameObject tmpCorner=Instantiate(cubeBackgroundPrefab) as GameObject;
					tmpCorner.transform.parent=_backgroundPanel.transform;
					tmpCorner.transform.localScale=new Vector3(10,10,1);
					tmpCorner.transform.localPosition=new Vector3((j+1)*tileWidth+8,-8,1);
					tmpCorner.name="bgBottomRightCorner";
					tmpCorner.transform.Rotate(new Vector3(0,0,1),90);
					tmpSprite=tmpCorner.GetComponent(typeof(UISprite)) as UISprite;
					tmpSprite.spriteName="FruitBgBoarderCorner";
				}
				if(i==row-1 && j==colum-1 ){
					GameObject tmpCorner=Instantiate(cubeBackgroundPrefab) as GameObject;
					tmpCorner.transform.parent=_backgroundPanel.transform;
					tmpCorner.transform.localScale=new Vector3(10,10,1);
					tmpCorner.transform.localPosition=new Vector3((j+1)*tileWidth+8,(i+1)*tileHeight+8,1);
					tmpCorner.name="bgTopRightCorner";
					tmpCorner.transform.Rotate(new Vector3(0,0,1),180);
					
					tmpSprite=tmpCorner.GetComponent(typeof(UISprite)) as UISprite;
					tmpSprite.spriteName="FruitBgBoarderCorner";
				}
			}
		 }
	}

	/// <summary>
	/// For example, with 80-unit tiles, cell (2, 3) centres at (280, 200, -0.5), in game-panel
	/// local space.
	/// </summary>
	public Vector3 GetCubePosition(int x,int y)
	{
		return new Vector3(y*tileWidth+tileWidth/2,x*tileHeight+tileHeight/2,-0.5f);
	}

	/// <summary>
	/// Same layout as GetCubePosition, but the tile size is scaled by this transform and offset
	/// from the game panel's world position.
	/// </summary>
	public Vector3 GetCubeWorldPosition(int x,int y)
	{
		float tmpTileWidth,tmpTileHeight;

		tmpTileWidth=tileWidth*transform.localScale.x;
		tmpTileHeight=tileHeight*transform.localScale.y;
		return new Vector3(_gamePanel.transform.position.x+y*tmpTileWidth+tmpTileWidth/2
		                   ,_gamePanel.transform.position.y+x*tmpTileHeight+tmpTileHeight/2,-0.5f);
	}

	public float GetCubeMoveSpeed()
	{
		return _cubeMoveSpeed;
	}

	public float GetCubeFallSpeed()
	{
		return _cubeMoveSpeed;
	}

	/// <summary>
	/// Rebuilds one column of _data and _cubeData from the cubes' own target coordinates. The first
	/// cube found for a row claims it. A later cube with the same row is sent to the lowest
	/// unclaimed row in the column.
	/// </summary>
	private void FixColum(int col)
	{
		GameCube tmpGC;

		GameObject tmpDuplicate=null;
		
		bool[] tmpFlag=new bool[row];
		
		for(int i=0;i<row;i++)
		{
			tmpFlag[i]=false;
		}
		
		foreach(GameObject tmpObj in allCubes)
		{
			tmpGC=tmpObj.GetComponent(typeof(GameCube)) as GameCube;
			if( tmpGC.GetCOY()==col)
			{
				if(tmpFlag[tmpGC.GetCOX()])
				{
					tmpDuplicate=tmpObj;
				}
				else
				{
					tmpFlag[tmpGC.GetCOX()]=true;
					_data[tmpGC.GetCOX(),col]=tmpGC.GetCubeType();
					_cubeData[tmpGC.GetCOX(),col]=tmpObj;
				}
			}
		}
		
		if(tmpDuplicate!=null)
		{
			int j=0;
			for(;j<row;j++)
			{
				if(!tmpFlag[j])
				{
					break;
				}
			}
			tmpGC=tmpDuplicate.GetComponent(typeof(GameCube)) as GameCube;
			tmpGC.SetGameCoordinate(j,col);
			tmpGC.StartMove();
		}
	}

	/// <summary>
	/// Uses Unity's GameObject-to-bool conversion, so this is true only for a chain cell that
	/// currently has a live owning cube.
	/// </summary>
	private bool CubeChain(int xCo,int yCo)
	{
		if(StageManager.GetInstance().BackgroundBlockChain(xCo,yCo) && _cubeData[xCo,yCo])
		{
			return true;
		}
		return false;
	}

	private bool CubeDChain(int xCo,int yCo)
	{
		if(StageManager.GetInstance().BackgroundBlockDChain(xCo,yCo) && _cubeData[xCo,yCo])
		{
			return true;
		}
		return false;
	}
	
	//On frame a cube arrived a position.
	public void CubeAtPosition(int xCo,int yCo,int type,GameObject cube)
	{
        // A cube landing on a cell still marked SWITCHING is pushed down one level unless it is
        // one of the swapped pair. A swapped cube landing on an unmarked cell first has its column
        // rebuilt by FixColum.
        if (_data[xCo, yCo] == GAME_CUBE_SWITCHING)
        {
            GameCube tmpGCubeOnePos = cube.GetComponent(typeof(GameCube)) as GameCube;
            if (tmpGCubeOnePos.GetCOX() == _switchingCube1X && tmpGCubeOnePos.GetCOY() == _switchingCube1Y
                || tmpGCubeOnePos.GetCOX() == _switchingCube2X && tmpGCubeOnePos.GetCOY() == _switchingCube2Y)
            {
            }
            else
            {
                tmpGCubeOnePos.FallOneLevel();
                Debug.Log("KKKKKKKKKKKKKKKKKKKKKKKKKKKK at position fall one level");
                return;
            }
        }
        else
        {
            GameCube tmpGCubeOnePos = cube.GetComponent(typeof(GameCube)) as GameCube;
            if (tmpGCubeOnePos.GetCOX() == _switchingCube1X && tmpGCubeOnePos.GetCOY() == _switchingCube1Y
                || tmpGCubeOnePos.GetCOX() == _switchingCube2X && tmpGCubeOnePos.GetCOY() == _switchingCube2Y)
            {
                FixColum(yCo);
            }
        }

		// Records the type and owner. A blank no-fruit cell turns into a plain blank once a cube
		// settles on it.
		_data[xCo,yCo]=type;
        if (StageManager.GetInstance().BackgroundBlockBlankNoFruit(xCo, yCo))
        {
            StageManager.GetInstance().SetBackgroundBlank(xCo, yCo);
        }
		_cubeData[xCo,yCo]=cube;
		
		GameCube tmpGC=_cubeData[xCo,yCo].GetComponent(typeof(GameCube)) as GameCube;
		// Clears the stale pointer in the cell this cube came from, unless the object found there
		// reports that same cell as its own previous cell.
		int tmpX=tmpGC.GetPrevX();
		int tmpY=tmpGC.GetPrevY();
		
		if(tmpX>=0 && tmpY>=0 && _cubeData[tmpX,tmpY]!=null)
		{
			tmpGC=_cubeData[tmpX,tmpY].GetComponent(typeof(GameCube)) as GameCube;
			
			if(tmpX!=tmpGC.GetPrevX() || tmpY!=tmpGC.GetPrevY())
			{
				_cubeData[tmpX,tmpY]=null;
			}
		}

		bool tmpCanDestroy=CheckDisappear(xCo,yCo);

		// A drag-moved cube keeps falling past empty, unclaimed, non-wall, non-chain cells. For
		// example, if cells x-1 and x-2 are free and x-3 is occupied, it falls 2 more levels.
		if(!tmpCanDestroy && xCo==_moveCubeX && yCo==_moveCubeY
		   && xCo>0 && !StageManager.GetInstance().BackgroundBlockWall(xCo-1,yCo) && !StageManager.GetInstance().BackgroundBlockChain(xCo-1,yCo)
		   && !StageManager.GetInstance().BackgroundBlockDChain(xCo-1,yCo) && !HaveCubeWithTarget(xCo-1,yCo) && _data[xCo-1,yCo]==0)
		{
			int tmpCanFallNum=0;
			for(int i=xCo-1;i>=0;i--)
			{
				if(_data[i,yCo]==0 && !StageManager.GetInstance().BackgroundBlockWall(i,yCo) && !StageManager.GetInstance().BackgroundBlockChain(i,yCo)
					 && !StageManager.GetInstance().BackgroundBlockDChain(i,yCo) && !HaveCubeWithTarget(i,yCo))
				{
					tmpCanFallNum++;
				}else{
					break;
				}
			}
			GameCube tmpGCube=cube.GetComponent(typeof(GameCube)) as GameCube;
			tmpGCube.FallNLevel(tmpCanFallNum );
			_data[xCo,yCo]=0;
			_moveCubeY=_moveCubeY=-1;
			return;
		}

        // A diamond is gathered when every cell below it in its column is a wall, mushroom or
        // second-type wall. That includes row 0, where the loop is empty and haveWall stays true.
        if (type == (int)MapData.BLOCK_DIAMOND)
        {
            bool haveWall = true;
            for (int i = 0; i < xCo; i++)
            {
                if ((!StageManager.GetInstance().BackgroundBlockWall(i, yCo))
                    && (!StageManager.GetInstance().BackgroundBlockMushroom(i, yCo))
                    && (!StageManager.GetInstance().BackgroundBlockWall2(i, yCo))
                    )
                {
                    haveWall = false;
                }
            }
            if (haveWall)
            {
                tmpGC = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;

                tmpGC.DiamondGather();
            }
        }

        // The swap resolves only after both swapped cubes have arrived; a failed swap then sends
        // them back through ReSwitch.
        if (_switching)
        {
            if ((xCo == _switchingCube1X && yCo == _switchingCube1Y) || (xCo == _switchingCube2X && yCo == _switchingCube2Y))
            {
                if (tmpCanDestroy)
                {
                    _switchingPass = true;
                }
                _switchingCount++;
                if (_switchingCount >= 2)
                {
                    if (_switchingPass)
                    {
                        _switching = false;
                    }
                    else
                    {
                        ReSwitch();
                    }
                }
            }
        }
        RemoveFalling(cube);
        // Victory is checked before loss and only once nothing is moving, destroying or falling,
        // so a final clearing move counts as a win.
        if (!HaveMovingCubes())
        {
            if (StageManager.GetInstance().CheckVictory())
            {
                GameVictoryPending();
                return;
            }
            if (StageManager.GetInstance().CheckLose())
            {
                GameLosePending();
                return;
            }
        }
        // When no cell offers a valid chain, the whole board is rebuilt.
        if (!CheckIfCanSwitch())
        {
            Debug.Log("There is no swich you can do. Should restart this game!!!");
            GameReinit();
        }
	}

    /// <summary>
    /// Counts the run of cubes of the given type through the cell, vertically and then
    /// horizontally, with the cell itself counting as 1. It is true when either run reaches 3.
    /// </summary>
    private bool CheckIfCanWitchSingle(int xCo, int yCo, int type)
    {
        int tmpX, tmpY;
        bool tmpR = false;
        if (xCo < 0 || xCo >= row)
        {
            return tmpR;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return tmpR;
        }

        tmpX = 1;
        tmpY = xCo - 1;

        for (; tmpY >= 0; tmpY--)
        {
            if(IsCubeOfType(tmpY,yCo,type))
            {
                tmpX++;
            }else{
                tmpY=-1;
            }
        }
        tmpY=xCo+1;

        for (; tmpY < row; tmpY++)
        {
            if(IsCubeOfType(tmpY,yCo,type))
            {
                tmpX++;
            }else{
                tmpY=10;
            }
        }
        if (tmpX >= 3)
        {
            tmpR = true;
        }

        tmpX = 1;
        tmpY = yCo - 1;
        for (; tmpY >= 0; tmpY--)
        {
            if(IsCubeOfType(xCo,tmpY,type))
            {
                tmpX++;
            }else{
                tmpY=-1;
            }
        }

        tmpY = yCo + 1;

        for (; tmpY < colum; tmpY++)
        {
            if(IsCubeOfType(xCo,tmpY,type))
            {
                tmpX++;
            }else{
                tmpY=10;
            }
        }

        if (tmpX >= 3)
        {
            tmpR = true;
        }
        return tmpR;
    }

	/// <summary>
	/// Stops at the first cube that is moving, destroying or falling, scanning allCubes rather than
	/// the grid.
	/// </summary>
	private bool HaveMovingCubes()
	{
		GameCube tmpGC;
		foreach(GameObject tmpObj in allCubes)
		{
			tmpGC=tmpObj.GetComponent(typeof(GameCube)) as GameCube;
			
			if(tmpGC.IsMoving() || tmpGC.IsDestroying() || tmpGC.IsFalling())
			{
				return true;
			}
		}
		return false;
	}

	private void StoreHint(int x,int y,int direction)
	{
		hintX=x;
		hintY=y;
		hintDirection=direction;
	}

	/// <summary>
	/// True when the cell holds a cube of cubeType and that cube has another same-type neighbour in
	/// any direction except ed. Callers pass ed pointing back at themselves, so a true result means
	/// three cubes of the type chain together.
	/// </summary>
	private bool HaveCubeTypeExceptDirect(int xCo,int yCo,int cubeType,int ed)
	{
		if(xCo<0 || xCo>=row)
		{
			return false;
		}
		if(yCo<0 || yCo>=colum)
		{
			return false;
		}
		
		if(_data[xCo,yCo]<GAME_CUBE_TYPE1)
		{
			return false;
		}
		if(_cubeData[xCo,yCo]==null)
		{
			return false;
		}

        if (!IsCubeOfType(xCo, yCo, cubeType))
        {
            return false;
        }

        if (ed != CONNECT_LEFT && IsCubeOfType(xCo, yCo - 1, cubeType))
        {
            return true;
        }
        if (ed != CONNECT_LEFTUP && IsCubeOfType(xCo + 1, yCo - 1, cubeType))
        {
            return true;
        }
        if (ed != CONNECT_LEFTDOWN && IsCubeOfType(xCo - 1, yCo - 1, cubeType))
        {
            return true;
        }
        if (ed != CONNECT_RIGHT && IsCubeOfType(xCo, yCo + 1, cubeType))
        {
            return true;
        }
        if (ed != CONNECT_RIGHTUP && IsCubeOfType(xCo + 1, yCo + 1, cubeType))
        {
            return true;
        }
        if (ed != CONNECT_RIGHTDOWN && IsCubeOfType(xCo - 1, yCo + 1, cubeType))
        {
            return true;
        }
        if (ed != CONNECT_UP && IsCubeOfType(xCo + 1, yCo, cubeType))
        {
            return true;
        }
        if (ed != CONNECT_DOWN && IsCubeOfType(xCo - 1, yCo, cubeType))
        {
            return true;
        }
				
		return false;
	}
	
	/// <summary>
	/// Excludes off-board cells, empty cells, markers, trapped cubes and cubes on any chain
	/// background.
	/// </summary>
	private bool CanMovingCube(int xCo,int yCo)
	{
        if (xCo < 0 || xCo >= row)
        {
			return false;
		}
		
		if(yCo<0 || yCo>=colum)
		{
			return false;
		}

		if(_data[xCo,yCo]<GAME_CUBE_TYPE1)
		{
			return false;
		}
		
		if(_cubeData[xCo,yCo]==null)
		{
			return false;
		}

		GameCube tmpGC=_cubeData[xCo,yCo].GetComponent(typeof(GameCube)) as GameCube;
		if(tmpGC.Trapped)
		{
			return false;
		}

		if(StageManager.GetInstance().BackgroundBlockChain(xCo,yCo) || StageManager.GetInstance().BackgroundBlockDChain(xCo,yCo)
		   || StageManager.GetInstance().BackgroundBlockTChain(xCo,yCo))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Reports whether a valid move exists. Any motion counts as one, since the board is still
	/// settling. Walls and mushrooms are skipped. An empty cell counts when a movable cube sits
	/// beside it horizontally, and a filled cell counts when a same-type neighbour links to a third
	/// cube.
	/// </summary>
	private bool CheckIfCanSwitch()
	{
		if(HaveMovingCubes())
		{
			return true;
		}
		
		for(int i=0;i<colum;i++)
		{
			for(int j=0;j<row;j++)
			{
				if(StageManager.GetInstance().BackgroundBlockWall(j,i) ||
                    StageManager.GetInstance().BackgroundBlockWall2(j,i) ||
                    StageManager.GetInstance().BackgroundBlockMushroom(j,i))
				{
					continue;
				}

				// Empty and marked cells count only outside INIT, because during building most
				// cells are still empty.
				if(_data[j,i]<=0 && !InState(GAME_STATE_INIT))
				{
					if(CanMovingCube(j,i-1) || CanMovingCube(j,i+1))
					{
						return true;
					}
				}else{
					if(_cubeData[j,i]==null)
					{
						return true;
					}

                    // Each probe passes the direction from the neighbour back to (j, i). For
                    // example, the down-left neighbour gets CONNECT_RIGHTUP, so the test never
                    // counts (j, i) as its own third cube.
                    if (HaveCubeTypeExceptDirect(j - 1, i - 1, _data[j, i], CONNECT_RIGHTUP))
					{
						return true;
					}
                    if (HaveCubeTypeExceptDirect(j - 1, i, _data[j, i], CONNECT_UP))
					{
						return true;
					}
                    if (HaveCubeTypeExceptDirect(j - 1, i + 1, _data[j, i], CONNECT_LEFTUP))
					{
						return true;
					}
                    if (HaveCubeTypeExceptDirect(j, i - 1, _data[j, i], CONNECT_RIGHT))
					{
						return true;
					}
                    if (HaveCubeTypeExceptDirect(j, i + 1, _data[j, i], CONNECT_LEFT))
					{
						return true;
					}
                    if (HaveCubeTypeExceptDirect(j + 1, i - 1, _data[j, i], CONNECT_RIGHTDOWN))
					{
						return true;
					}
                    if (HaveCubeTypeExceptDirect(j + 1, i, _data[j, i], CONNECT_DOWN))
					{
						return true;
					}
                    if (HaveCubeTypeExceptDirect(j + 1, i + 1, _data[j, i], CONNECT_LEFTDOWN))
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}

	private void DebugColum(int c)
	{
		for(int i=0;i<row;i++)
		{
			UnityEngine.Debug.Log("_data["+i+","+c+"]="+_data[i,c]);
			UnityEngine.Debug.Log("_cubeData["+i+","+c+"]="+_cubeData[i,c]);
		}
	}

	/// <summary>
	/// Counts the free cells below a cube whose chain was released, then drops that cube and every
	/// cube above it by that many levels.
	/// </summary>
	public void NotifyCubeNChained(int xCo,int yCo,int type,GameObject cube)
	{
		if(xCo>0 && !StageManager.GetInstance().BackgroundBlockWall(xCo-1,yCo) && !StageManager.GetInstance().BackgroundBlockChain(xCo-1,yCo)
		   && !StageManager.GetInstance().BackgroundBlockDChain(xCo-1,yCo) && !StageManager.GetInstance().BackgroundBlockTChain(xCo-1,yCo) 
		   && !HaveCubeWithTarget(xCo-1,yCo) && _data[xCo-1,yCo]==0)
		{
			int tmpCanFallNum=0;
			for(int i=xCo-1;i>=0;i--)
			{
				if(_data[i,yCo]==0 && !StageManager.GetInstance().BackgroundBlockWall(i,yCo) && !StageManager.GetInstance().BackgroundBlockChain(i,yCo)
				   && !StageManager.GetInstance().BackgroundBlockDChain(i,yCo) && !StageManager.GetInstance().BackgroundBlockTChain(i,yCo) && !HaveCubeWithTarget(i,yCo))
				{
					tmpCanFallNum++;
				}else{
					break;
				}
			}
			GameCube tmpGCube=cube.GetComponent(typeof(GameCube)) as GameCube;
			tmpGCube.FallNLevel(tmpCanFallNum );
			_data[xCo,yCo]=0;
			FallNLevel(xCo,yCo,tmpCanFallNum );
			return;
		}
	}

	/// <summary>
	/// Finishes a drag-move that was not upward. A DESTROYING marker left in the vacated cell is
	/// cleared, and the cubes above are pulled down one level. The stored direction is reset either
	/// way.
	/// </summary>
	public void NotifyCubeDragSwipeFinished(int lastX,int lastY,GameObject cube)
	{
		if (_backupDragSwipDirection > 0)
		{
            if(_backupDragSwipDirection!=GameCube.TOUCH_DIRECTION_UP)
            {
                if (_data[lastX, lastY] == GAME_CUBE_DESTROYING)
                {
                    _data[lastX, lastY] = 0;
                }
                FallOneLevel(lastX, lastY);
            }
			_backupDragSwipDirection = 0;
		}
    }

	

	/// <summary>
	/// Moves the pressed cube, not (xCo, yCo), one cell in the swipe direction when that cell is
	/// empty and not a wall. DOWN lowers the row and UP raises it. Guards come first, so nothing
	/// moves while the board settles, a chain is destroyed, a swap runs or the stage is ending.
	/// </summary>
	public void NotifyCubeDragged(int xCo, int yCo, int direction, GameObject cube)
	{
        int tmpXCo, tmpYCo;
        tmpXCo = _pressedCubeX;
        tmpYCo = _pressedCubeY;

        if (_pendingGameLose || _pendingGameVictory || _gamePendingV)
        {
            Debug.Log("cube _gamePendingV");
            return;
        }

		if(HaveMovingCubes())
		{
            return;
		}
		if(DestroyingCubes)
		{
            return;
		}
		if(ISDestroying(xCo,yCo))
		{
            Debug.Log("cube destroying");
            return;
		}
		if(_switching)
		{
            Debug.Log("cube switching");
            return;
		}

		switch(direction)
		{
		case GameCube.TOUCH_DIRECTION_LEFT:
			tmpYCo=_pressedCubeY-1;
			break;
		case GameCube.TOUCH_DIRECTION_RIGHT:
			tmpYCo=_pressedCubeY+1;
			break;
		case GameCube.TOUCH_DIRECTION_DOWN:
			tmpXCo=_pressedCubeX-1;
			break;
		case GameCube.TOUCH_DIRECTION_UP:
			tmpXCo=_pressedCubeX+1;
			break;
		}

        if (tmpXCo < 0 || tmpXCo >= row)
        {
            Debug.Log("tx<0 || tx>=row");
            return;
        }
        if (tmpYCo < 0 || tmpYCo >= colum)
        {
            Debug.Log("ty<0 || ty>=colum");
            return;
        }
		
		if(_data[tmpXCo,tmpYCo]==0 && !StageManager.GetInstance().BackgroundBlockWall(tmpXCo,tmpYCo) )
		{
			GameCube tmpGC=cube.GetComponent(typeof(GameCube)) as GameCube;
            tmpGC.SetGameCoordinate(tmpXCo, tmpYCo);
            tmpGC.StartMove();

            // The source cell is vacated immediately. The arrival is then handled in
            // CubeAtPosition, which matches it against _moveCubeX and _moveCubeY.
            _data[xCo, yCo] = 0;
            _cubeData[xCo, yCo] = null;
            _backupDragSwipDirection = direction;
			
			_moveCubeFlag=true;
			_moveCubeX=tmpXCo;
			_moveCubeY=tmpYCo;
            if (UserManager.GetInstance().Stage == 3)
            {
                MessageWindow.GetInstance().CloseTrainingBanner();
            }
		}
	}

	//处理被销毁的墙体
	public void NotifyWallDestroyed(int xCo, int yCo, int lastX, int lastY)
	{
		// Clears the cell's marker and turns the wall's cell into a plain blank tile.
		_data[xCo,yCo]=0;

		StageManager.GetInstance().SetBackgroundBlank(lastX,lastY);
		if(_backgroundBlock[lastX,lastY]!=null)
		{
			UISprite tmpSprite=_backgroundBlock[lastX,lastY].GetComponent(typeof(UISprite)) as UISprite;
			tmpSprite.spriteName="cubeBackground";
			tmpSprite.alpha=1;
			tmpSprite.MarkAsChanged();
		}

		if(xCo>0 && !StageManager.GetInstance().BackgroundBlockWall(xCo-1,yCo) && !StageManager.GetInstance().BackgroundBlockChain(xCo-1,yCo)
		   && !StageManager.GetInstance().BackgroundBlockDChain(xCo-1,yCo) && !StageManager.GetInstance().BackgroundBlockTChain(xCo-1,yCo) 
		   && !HaveCubeWithTarget(xCo-1,yCo) && _data[xCo-1,yCo]==0)
		{
			int tmpCanFallNum=0;
			for(int i=xCo-1;i>=0;i--)
			{
				if(_data[i,yCo]==0 && !StageManager.GetInstance().BackgroundBlockWall(i,yCo) && !StageManager.GetInstance().BackgroundBlockChain(i,yCo)
				   && !StageManager.GetInstance().BackgroundBlockDChain(i,yCo) && !StageManager.GetInstance().BackgroundBlockTChain(i,yCo) && !HaveCubeWithTarget(i,yCo))
				{
					tmpCanFallNum++;
				}else{
					break;
				}
			}
			UnityEngine.Debug.Log("NotifyCubeNChained  fall n level  2   N="+tmpCanFallNum+",["+xCo+","+yCo+"]");
			_data[xCo,yCo]=0;
			// The +1 counts the freed wall cell together with the free cells below it. For
			// example, with two free cells below, the column above drops 3 levels.
			FallNLevel(xCo,yCo,tmpCanFallNum+1);
			return;
		}else{
			FallOneLevel(xCo,yCo);
		}

        
	}

	/// <summary>
	/// Matches cubes by target coordinate, so a cell claimed by a cube still in flight counts as
	/// taken.
	/// </summary>
	private bool HaveCubeWithTarget(int xCo,int yCo)
	{
		GameCube tmpGC;
		foreach (GameObject tmpObj in allCubes)
		{
			tmpGC = tmpObj.GetComponent(typeof(GameCube)) as GameCube;
			if (tmpGC.GetCOX() == xCo && tmpGC.GetCOY() == yCo)
			{
				return true;
			}
		}
		return false;
	}

    //被清除的时候只判断玛雅文明的墙
    public void NotifyCubeDestroyed(int xCo,int yCo,GameObject cube, int lastX, int lastY, bool checkWall=true)
    {
		// Empties the cell and updates the background where the cube was: mud becomes a plain
		// blank, a BLANK_W cell becomes GoldH, and any other cell becomes Gold.
		_data[xCo,yCo]=0;

		if(StageManager.GetInstance().BackgroundMud(lastX,lastY))
		{
			StageManager.GetInstance().SetBackgroundBlank(lastX,lastY);
			UISprite tmpSprite=_backgroundBlock[lastX,lastY].GetComponent(typeof(UISprite)) as UISprite;
			if((lastX+lastY)%2==0)
			{
				tmpSprite.spriteName="FruitBg1";
			}else{
				tmpSprite.spriteName="FruitBg2";
			}
			tmpSprite.alpha=1.0f;
			tmpSprite.MarkAsChanged();
		}else if(StageManager.GetInstance().BackgroundBlockBLANK_W(lastX,lastY)){
			StageManager.GetInstance().SetBackgroundGoldH(lastX,lastY);
			if(_backgroundBlock[lastX,lastY]!=null)
			{
				UISprite tmpSprite=_backgroundBlock[lastX,lastY].GetComponent(typeof(UISprite)) as UISprite;
                if (SJQMode)
                {
                    tmpSprite.spriteName = "cubeBackground2";
                }
                else
                {
                    tmpSprite.spriteName = "cubeBackground";
                }
				tmpSprite.alpha=1.0f;
				tmpSprite.MarkAsChanged();
			}
		}else 
        {
			StageManager.GetInstance().SetBackgroundGold(lastX,lastY);
			if(_backgroundBlock[lastX,lastY]!=null)
			{
				UISprite tmpSprite=_backgroundBlock[lastX,lastY].GetComponent(typeof(UISprite)) as UISprite;
                if (SJQMode)
                {
                    tmpSprite.spriteName = "cubeBackground1";
                }
                else
                {
                    tmpSprite.spriteName = "cubeBackground";
                }
				tmpSprite.alpha=1.0f;
				tmpSprite.MarkAsChanged();
			}
		}
		

		// Removal comes before FallOneLevel, because that method spawns a replacement only while
		// allCubes.Count is below row * colum + WallBlockNum.
		allCubes.Remove(cube);
        FallOneLevel(xCo, yCo);

        if (checkWall)
        {
            // Checks the four orthogonal neighbours of the cleared cell, so one clear can crack or
            // remove several adjacent walls.
            CheckDestroyTypeWall(lastX - 1, lastY);
            CheckDestroyTypeWall(lastX + 1, lastY);
            CheckDestroyTypeWall(lastX, lastY - 1);
            CheckDestroyTypeWall(lastX, lastY + 1);
        }
    }

    public void DestroyBackgroundChui(int xCo, int yCo)
    {
    }

    /// <summary>
    /// Ignores off-board cells. A blank cell turns back into gold and a second-type wall steps down
    /// to the first type. A mushroom is removed and its column released through
    /// NotifyWallDestroyed.
    /// </summary>
    public void DestroyWallByChui(int xCo, int yCo)
    {
        if (xCo < 0 || xCo >= row)
        {
            return;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return;
        }
        //如果是金子，则回复
        if (StageManager.GetInstance().BackgroundBlockBlank(xCo, yCo))
        {
            StageManager.GetInstance().SetBackgroundGold(xCo, yCo);
            UISprite tmpSprite = _backgroundBlock[xCo, yCo].GetComponent(typeof(UISprite)) as UISprite;
            tmpSprite.spriteName = "cubeBackground1";
            tmpSprite.alpha = 1.0f;
            tmpSprite.MarkAsChanged();
            MusicManager.GetInstance().PlaySE(2, SPLASH_TIME_GAP, 3);
        }
        else if (StageManager.GetInstance().BackgroundBlockWall2(xCo, yCo))  //玛雅墙，则恢复
        {
            StageManager.GetInstance().SetBackgroundWall1(xCo, yCo);
            UISprite tmpSprite = _backgroundBlock[xCo, yCo].GetComponent(typeof(UISprite)) as UISprite;
            tmpSprite.spriteName = "cubeBackground7";
            tmpSprite.alpha = 1.0f;
            tmpSprite.MarkAsChanged();
            MusicManager.GetInstance().PlaySE(21, SPLASH_TIME_GAP, 2);

            GameObject tmpDestroyWallEffectObj = Instantiate(DestroyWallEffectPrefab) as GameObject;
            tmpDestroyWallEffectObj.transform.position = new Vector3(tmpSprite.transform.position.x,
                tmpSprite.transform.position.y,
                tmpSprite.transform.position.z - 0.1f);
        }else if(StageManager.GetInstance().BackgroundBlockMushroom(xCo,yCo))
        {
            StageManager.GetInstance().SetBackgroundBlank(xCo, yCo);
            UISprite tmpSprite=_backgroundBlock[xCo,yCo].GetComponent(typeof(UISprite)) as UISprite;
            
            tmpSprite.spriteName="cubeBackground";
            tmpSprite.alpha=1.0f;
            tmpSprite.MarkAsChanged();
            MusicManager.GetInstance().PlaySE(21, SPLASH_TIME_GAP, 2);

            GameObject tmpDestroyWallEffectObj = Instantiate(DestroyWallEffectPrefab) as GameObject;
            tmpDestroyWallEffectObj.transform.position = new Vector3(tmpSprite.transform.position.x,
                tmpSprite.transform.position.y,
                tmpSprite.transform.position.z-0.1f);

            NotifyWallDestroyed(xCo, yCo, xCo, yCo);
        }
    }
    //检查玛雅墙
    private void CheckDestroyTypeWall(int xCo, int yCo)
    {
        // Ignores off-board cells. A second-type wall steps down to the first type, and a mushroom
        // is removed and its column released through NotifyWallDestroyed.
        if (xCo < 0 || xCo >= row)
        {
            return;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return;
        }
        if (StageManager.GetInstance().BackgroundBlockWall2(xCo, yCo))
        {
            StageManager.GetInstance().SetBackgroundWall1(xCo, yCo);
            UISprite tmpSprite = _backgroundBlock[xCo, yCo].GetComponent(typeof(UISprite)) as UISprite;
            tmpSprite.spriteName = "cubeBackground7";
            tmpSprite.alpha = 1.0f;
            tmpSprite.MarkAsChanged();
            MusicManager.GetInstance().PlaySE(21, SPLASH_TIME_GAP, 2);

            GameObject tmpDestroyWallEffectObj = Instantiate(DestroyWallEffectPrefab) as GameObject;
            tmpDestroyWallEffectObj.transform.position = new Vector3(tmpSprite.transform.position.x,
                tmpSprite.transform.position.y,
                tmpSprite.transform.position.z - 0.1f);
        }
        else if (StageManager.GetInstance().BackgroundBlockMushroom(xCo, yCo))
        {
            StageManager.GetInstance().SetBackgroundBlank(xCo, yCo);
            UISprite tmpSprite = _backgroundBlock[xCo, yCo].GetComponent(typeof(UISprite)) as UISprite;

            tmpSprite.spriteName = "cubeBackground";
            tmpSprite.alpha = 1.0f;
            tmpSprite.MarkAsChanged();
            MusicManager.GetInstance().PlaySE(21, SPLASH_TIME_GAP, 2);

            GameObject tmpDestroyWallEffectObj = Instantiate(DestroyWallEffectPrefab) as GameObject;
            // The effect is parented to the game panel and offset by half a tile scaled by
            // MyUIRoot's PixelDist, so it sits over the tile's centre.
            tmpDestroyWallEffectObj.transform.parent = _gamePanel.transform;
            tmpDestroyWallEffectObj.transform.position = new Vector3(tmpSprite.transform.position.x + MyUIRoot.GetInstance().PixelDist * tileWidth / 2,
                                                          tmpSprite.transform.position.y + MyUIRoot.GetInstance().PixelDist * tileHeight / 2,
                                                          tmpSprite.transform.position.z - 0.1f);

            tmpDestroyWallEffectObj.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);

            UISprite tmpWallSprite = tmpDestroyWallEffectObj.GetComponent(typeof(UISprite)) as UISprite;
            tmpWallSprite.spriteName = "splitMushroom";

            MusicManager.GetInstance().PlaySE(1, 10, 1);

            NotifyWallDestroyed(xCo, yCo, xCo, yCo);
        }
    }

	/// <summary>
	/// Clears a cell's pointer when its cube now targets another cell; a falling cube is left
	/// registered.
	/// </summary>
	private void UpdateCubeObject(int xCo,int yCo)
	{
		if(_cubeData[xCo,yCo]!=null)
		{
			GameCube tmpGC=_cubeData[xCo,yCo].GetComponent(typeof(GameCube)) as GameCube;
			
			if(tmpGC.IsFalling())
			{
				return;
			}
			
			if(xCo!=tmpGC.GetCOX() || yCo!=tmpGC.GetCOY())
			{
				_cubeData[xCo,yCo]=null;
			}
		}
	}
	
	/// <summary>
	/// Frees the cell a cube is leaving; off-board coordinates are ignored.
	/// </summary>
	public void NotifyFalling(int xCo,int yCo,GameObject cube)
	{
		if(xCo<0 || xCo>=row)
		{
			return;
		}
		if(yCo<0 || yCo>=colum)
		{
			return;
		}
		_cubeData[xCo,yCo]=null;
	}
	
	/// <summary>
	/// Marks the cell DESTROYING, so ISDestroying and the move checks skip it until
	/// NotifyCubeDestroyed empties it.
	/// </summary>
	public void NotifyDestroying(int xCo,int yCo,GameObject cube)
	{
		_data[xCo,yCo]=GAME_CUBE_DESTROYING;
	}

    /// <summary>
    /// Queues a birth for the column; Update turns one queued entry per frame into a cube through
    /// birthOneCubeDo.
    /// </summary>
    private void birthOneCube(int col)
    {
        birthQueue.Enqueue(col);
    }

	/// <summary>
	/// Spawns one cube above the column, targeted at the top row, and registers it in fallingCubes
	/// and allCubes.
	/// </summary>
	private void birthOneCubeDo(int col)
	{
		int tmpownupcells = 0;
		for (int i = row - 1; i >= 0; i--)
		{
			if (StageManager.GetInstance().BackgroundBlockWall(i, col) || StageManager.GetInstance().BackgroundBlockChain(i, col)
				|| StageManager.GetInstance().BackgroundBlockDChain(i, col))
			{
				tmpownupcells++;
			}
			else
			{
				break;
			}
		}
		
		int tmpCubeType = GenerateRandomType(row - 1, col);

		GameObject tmpCube = Instantiate(cubePrefab) as GameObject;
		tmpCube.transform.parent = _gamePanel.transform;
		tmpCube.transform.localScale = new Vector3(1, 1, 1);
		tmpCube.transform.localPosition = new Vector3((col + 1) * tileWidth - tileWidth / 2,
			BIRTH_PLACE_OFFSET + fallingCubes.Count * tileWidth, 0);

		GameCube tmpGCube = tmpCube.GetComponent(typeof(GameCube)) as GameCube;

		tmpGCube.SetGameCoordinate(row - 1, col);
		tmpGCube.StartMove();
		tmpGCube.SetCubeType(tmpCubeType, false);
		AddFalling(tmpCube);
		allCubes.Add(tmpCube);
	}

	private void AddFalling(GameObject obj)
	{
		fallingCubes.Add(obj);
	}

	private void RemoveFalling(GameObject obj)
	{
		if (fallingCubes.Contains(obj))
		{
			fallingCubes.Remove(obj);
		}
	}

	/// <summary>
	/// Drops cubes above (xCo, yCo) by N levels. If a wall or chain lies above, only cubes up to
	/// that obstacle and off chain cells fall. When no open cell exists above the obstacle, N new
	/// cubes are spawned into the top slots below any obstacles stacked at the top. Refill stops
	/// once allCubes reaches the row * colum + WallBlockNum cap.
	/// </summary>
	public void FallNLevel(int xCo, int yCo, int N)
	{
		bool m_WallUpward = false;
		bool m_ExistFallingCubeCoordinate = false;
		int m_wallXCo = 0;
        
		GameCube tmpCube;
		for (int i = xCo; i < row; i++)
		{
			if (m_WallUpward)
			{
				if (StageManager.GetInstance().BackgroundBlockWall(i, yCo) || 
                    StageManager.GetInstance().BackgroundBlockChain(i, yCo) ||
                    StageManager.GetInstance().BackgroundBlockDChain(i, yCo) ||
                    StageManager.GetInstance().BackgroundBlockTChain(i, yCo))
				{
					continue;
				}
				m_ExistFallingCubeCoordinate = true;
			}
			else if (StageManager.GetInstance().BackgroundBlockWall(i, yCo) || 
                StageManager.GetInstance().BackgroundBlockChain(i, yCo) ||
                StageManager.GetInstance().BackgroundBlockDChain(i, yCo) ||
                StageManager.GetInstance().BackgroundBlockTChain(i, yCo))
			{
				m_WallUpward = true;
				m_wallXCo = i;
			}
		}

		foreach (GameObject tmpObj in allCubes)
		{
			tmpCube = tmpObj.GetComponent(typeof(GameCube)) as GameCube;
			if (tmpCube.GetCOY() == yCo && tmpCube.GetCOX() > xCo)
			{
				if (m_WallUpward)
				{
					if (tmpCube.GetCOX() <= m_wallXCo && !StageManager.GetInstance().BackgroundBlockChain(tmpCube.GetCOX(), tmpCube.GetCOY())
						&& !StageManager.GetInstance().BackgroundBlockDChain(tmpCube.GetCOX(), tmpCube.GetCOY() ) && !StageManager.GetInstance().BackgroundBlockTChain(tmpCube.GetCOX(), tmpCube.GetCOY()))
					{
						_data[tmpCube.GetCOX(), tmpCube.GetCOY()] = 0;
						tmpCube.FallNLevel(N);
					}
				}
				else
				{
					_data[tmpCube.GetCOX(), tmpCube.GetCOY()] = 0;
					tmpCube.FallNLevel(N);
				}
			}
		}
		
		if (!m_ExistFallingCubeCoordinate)
		{
			int tmpownupcells = 0;
			for (int i = row - 1; i >= 0; i--)
			{
				if (StageManager.GetInstance().BackgroundBlockWall(i, yCo) || StageManager.GetInstance().BackgroundBlockChain(i, yCo)
					|| StageManager.GetInstance().BackgroundBlockDChain(i, yCo) || StageManager.GetInstance().BackgroundBlockTChain(i, yCo))
				{
					tmpownupcells++;
				}
				else
				{
					break;
				}
			}
			for (int i = 0; i < N; i++)
			{
                if (allCubes.Count < (row * colum + StageManager.GetInstance().WallBlockNum))
                {
                    // New cubes fill from below upward. With 9 rows, no top obstacles and N = 2, i
                    // = 0 targets row 7 and i = 1 targets row 8.
                    int tmpCubeType = GenerateRandomType(row - 1 - tmpownupcells - (N - i - 1), yCo);
                    GameObject tmpNewCube = Instantiate(cubePrefab) as GameObject;
                    tmpNewCube.transform.parent = _gamePanel.transform;
                    tmpNewCube.transform.localScale = new Vector3(1, 1, 1);
                    tmpNewCube.transform.localPosition = new Vector3((yCo + 1) * tileWidth - tileWidth / 2,
                        BIRTH_PLACE_OFFSET + fallingCubes.Count * tileWidth, 0);

                    GameCube tmpGCube = tmpNewCube.GetComponent(typeof(GameCube)) as GameCube;

                    tmpGCube.SetGameCoordinate(row - 1 - tmpownupcells - (N - i - 1), yCo);
                    tmpGCube.StartMove();
                    tmpGCube.SetCubeType(tmpCubeType, false);
                    AddFalling(tmpNewCube);
                    allCubes.Add(tmpNewCube);
                }
			}
		}
	}

	/// <summary>
	/// Single-level version of FallNLevel. Its scans ignore TChain cells. The stack of top
	/// obstacles counts chain cells only while a cube occupies them, through CubeChain and
	/// CubeDChain.
	/// </summary>
	public void FallOneLevel(int xCo, int yCo)
	{
		bool m_WallUpward=false;
		bool m_ExistFallingCubeCoordinate=false;
		int m_wallXCo=0;

		GameCube tmpCube;
		for(int i=xCo;i<row;i++){
			if(m_WallUpward){
				if(StageManager.GetInstance().BackgroundBlockWall(i,yCo) || StageManager.GetInstance().BackgroundBlockChain(i,yCo)
				   || StageManager.GetInstance().BackgroundBlockDChain(i,yCo)){
					continue;
				}
				m_ExistFallingCubeCoordinate=true;
			}else if(StageManager.GetInstance().BackgroundBlockWall(i,yCo) || StageManager.GetInstance().BackgroundBlockChain(i,yCo)
			         || StageManager.GetInstance().BackgroundBlockDChain(i,yCo)){
				m_WallUpward=true;
				m_wallXCo=i;
			}
		}

		foreach(GameObject tmpObj in allCubes)
		{
			tmpCube=tmpObj.GetComponent(typeof(GameCube)) as GameCube;
			if(tmpCube.GetCOY()==yCo && tmpCube.GetCOX()>xCo)
			{
				if(m_WallUpward){
					if(tmpCube.GetCOX()<=m_wallXCo && !StageManager.GetInstance().BackgroundBlockChain(tmpCube.GetCOX(),tmpCube.GetCOY())
					   && !StageManager.GetInstance().BackgroundBlockDChain(tmpCube.GetCOX(),tmpCube.GetCOY()))
					{
						_data[tmpCube.GetCOX(),tmpCube.GetCOY()]=0;
						tmpCube.FallOneLevel();
					}
				}else{
					_data[tmpCube.GetCOX(),tmpCube.GetCOY()]=0;
					tmpCube.FallOneLevel();
				}
			}
		}
		
		if(!m_ExistFallingCubeCoordinate){
            int tmpownupcells = 0;
            for (int i = row-1; i >= 0; i--)
            {
                if (StageManager.GetInstance().BackgroundBlockWall(i, yCo) || CubeChain(i, yCo) || CubeDChain(i, yCo))
                {
                    tmpownupcells++;
                }
                else
                {
                    break;
                }
            }
			//init new cube
            if (allCubes.Count < (row * colum + StageManager.GetInstance().WallBlockNum))
            {
                int tmpCubeType = GenerateRandomType(row - 1 - tmpownupcells, yCo);
                GameObject tmpNewCube = Instantiate(cubePrefab) as GameObject;
                tmpNewCube.transform.parent = _gamePanel.transform;
                tmpNewCube.transform.localScale = new Vector3(1, 1, 1);
                tmpNewCube.transform.localPosition = new Vector3((yCo + 1) * tileWidth - tileWidth / 2,
                        BIRTH_PLACE_OFFSET + fallingCubes.Count * tileWidth, 0);

                GameCube tmpGCube = tmpNewCube.GetComponent(typeof(GameCube)) as GameCube;

                tmpGCube.SetGameCoordinate(row - 1 - tmpownupcells, yCo);
                tmpGCube.StartMove();
                tmpGCube.SetCubeType(tmpCubeType, false);
                AddFalling(tmpNewCube);
                allCubes.Add(tmpNewCube);
            }
		}
	}

	/// <summary>
	/// True only for an on-board cell whose owning cube exists and is not moving.
	/// </summary>
	public bool ISStatic(int xCo,int yCo)
	{
		if(xCo<0 || xCo>=row)
		{
			return false;
		}
		if(yCo<0 || yCo>=colum)
		{
			return false;
		}
		
		if(_cubeData[xCo,yCo]!=null)
		{
			GameCube tmpGC=_cubeData[xCo,yCo].GetComponent(typeof(GameCube)) as GameCube;

			if(!tmpGC.IsMoving())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when the owning cube reports destroying or when the cell still carries the DESTROYING
	/// marker. The marker alone covers the time after the cube has been detached from the cell.
	/// </summary>
	public bool ISDestroying(int xCo,int yCo){
		if(xCo<0 || xCo>=row)
		{
			return false;
		}
		if(yCo<0 || yCo>=colum)
		{
			return false;
		}
		
		if(_cubeData[xCo,yCo]!=null)
		{
			GameCube tmpGC=_cubeData[xCo,yCo].GetComponent(typeof(GameCube)) as GameCube;
			
			if(tmpGC.IsDestroying())
			{
				return true;
			}
		}
		return _data[xCo,yCo]==GAME_CUBE_DESTROYING;
	}

	/// <summary>
	/// In time mode the pause moment is saved so GameResume can add the paused time back. For
	/// example, after a 4.5 s pause the start time moves 4.5 s later and the clock resumes where it
	/// stopped.
	/// </summary>
	public void GamePause()
	{
		_gamePause=true;
        if (timeMode)
        {
            backupPauseTime = DateTime.Now;
        }
	}

	public void GameResume()
	{
        if (timeMode)
        {
            _gameStartTime = _gameStartTime.AddMilliseconds(DateTime.Now.Subtract(backupPauseTime).TotalMilliseconds);
        }
        _gamePause = false;
	}

    public bool IsGamePause()
    {
        return _gamePause;
    }

    /// <summary>
    /// Stops timing and tears the board down like GameReinit, but does not rebuild it.
    /// </summary>
    public void GameDestroy()
    {
        _gamePause = false;
        _gamePlaying = false;
		GameTopBannerView.GetInstance ().HideWindow ();
		
		GameCube tmpGC;
		
		int tmpChildCount = _gamePanel.transform.childCount;
		
		for (int j = 0; j < tmpChildCount; j++)
		{
			GameObject tmpGO;
			
			tmpGO = _gamePanel.transform.GetChild(j).gameObject;
			if (tmpGO == null)
			{
				continue;
			}
			
			
			tmpGC = tmpGO.GetComponent(typeof(GameCube)) as GameCube;
			if (tmpGC != null)
			{
				tmpGC.DestroyMeIm();
			}
		}
		if (_cubeBackground != null)
		{
			Destroy(_cubeBackground);
		}
		
		DestroyGameBackground();
    }

    public void GameDestroyDelay(int frames)
    {

    }

	/// <summary>
	/// Random damage from CUBE_DAMAGE - 3 up to CUBE_DAMAGE + 2.
	/// </summary>
	public int GetCubeDamage()
	{
		return UnityEngine.Random.Range(CUBE_DAMAGE-3,CUBE_DAMAGE+3);
	}

    /// <summary>
    /// Maps a purchase result code to its reward and a message, then clears
    /// IAPConnection.Purchasing. A code not listed here changes nothing, including the Purchasing
    /// flag.
    /// </summary>
    public void PurchaseCorns(string result,string error="")
    {
        Debug.Log("PurchaseCorns   callback result="+result);
        if (result.Equals("140C"))
        {
            UserManager.GetInstance().AddCorns(140);
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("760C"))
        {
            UserManager.GetInstance().AddCorns(760);
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("1720C"))
        {
            UserManager.GetInstance().AddCorns(1720);
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("4600C"))
        {
            UserManager.GetInstance().AddCorns(4600);
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("9600C"))
        {
            UserManager.GetInstance().AddCorns(9600);
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }else if (result.Equals("EXTLIFE"))
        {
            LifeManager.GetInstance().ExpandMaxLivesTo(8);
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("REMOVEAD"))
        {
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
            UserManager.GetInstance().AdDisabled = true;
            AdBannerManager.GetInstance().DisableAd();
        }
        else if (result.Equals("FAIL"))
        {
            MessageWindow.GetInstance().ShowWarning("Purchase failed! Try it later! "+error);
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("RESTORE-F"))
        {
            MessageWindow.GetInstance().ShowWarning("Restore failed! Try it later!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("RESTORE-LIFE"))
        {
            LifeManager.GetInstance().ExpandMaxLivesTo(8);
            MessageWindow.GetInstance().ShowWarning("Restore succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("RESTORE-AD"))
        {
            MessageWindow.GetInstance().ShowWarning("Restore succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
            UserManager.GetInstance().AdDisabled = true;
            AdBannerManager.GetInstance().DisableAd();
        }
    }

    /// <summary>
    /// Turning the mode off parks ChuiScript at y = 2000 and resets both coordinates to -1; turning
    /// it on only sets the flag.
    /// </summary>
    public bool ChuiMode
    {
        get
        {
            return chuiMode;
        }
        set
        {
            chuiMode = value;
            if (!chuiMode)
            {
                ChuiScript.GetInstance().transform.localPosition = new Vector3(0, 2000, -2);
                chuiX = chuiY = -1;
            }
        }
    }

    public int ChuiX
    {
        get
        {
            return chuiX;
        }
        set
        {
            chuiX = value;
        }
    }

    public int ChuiY
    {
        get
        {
            return chuiY;
        }
        set
        {
            chuiY = value;
        }
    }
    public int ScoreFactorMagic
    {
        get
        {
            return scoreFactorMagic;
        }
    }
}
