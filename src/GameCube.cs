/*
 * Drives one piece on a grid board as a Unity component built on NGUI widgets. It stores the grid
 * cell the piece should occupy, steps its transform toward the position GameEngine reports for
 * that cell, and reports landing, falling, drag-swipe completion and destruction back to
 * GameEngine. Each Update first advances pending-destroy or pending-fall counters, then moves the
 * piece, then runs the squash-and-stretch animation chosen by _sniff through CheckSniff. DestroyMe
 * handles trapped and chained pieces differently; other pieces get effects, score, gather bullets
 * and removal. Chains, trapped overlays, the direction line and the picture are child objects
 * found by name, so those children must exist or be created before they are read.
 */
using UnityEngine;

public class GameCube : MonoBehaviour {

	/// <summary>
	/// Used as the starting speed factor of every move and as the multiplier applied on each read
	/// of MoveSpeed, so speed grows geometrically. A move starts at 1.08, and after three reads of
	/// MoveSpeed the factor is 1.08^4, about 1.36 times the base.
	/// </summary>
	private const float SPEED_FACTOR_STEP = 1.08f;
	
	/// <summary>
	/// Prefabs assigned in the Inspector. DestroyByChui picks one of the six DestroyEffect prefabs
	/// by piece type. DestroyMe instantiates DestroyEffectRed for every piece it is called on,
	/// before any trapped or chained check.
	/// </summary>
	public GameObject DestroyEffectRed;
	public GameObject DestroyEffectBlue;
	public GameObject DestroyEffectYellow;
	public GameObject DestroyEffectGreen;
    public GameObject DestroyEffectOri;
    public GameObject DestroyEffectPurple;
	public GameObject SelecteEffect;
	/// <summary>
	/// Spawned by ChangeCubeType, and by InvokeDestroyEffect, which renames its UISprite to "split"
	/// followed by the type number.
	/// </summary>
	public GameObject DestroyingEffectPrefab;
    /// <summary>
    /// Must carry a UILabel; InvokeDestroyEffect writes _fruitScore into it.
    /// </summary>
    public GameObject FruitScorePrefab;
    /// <summary>
    /// Must have a child named "s" with a UISprite and a GatherBullet component on the root,
    /// because DiamondGather and InvokeCubeAttack look both up without null checks.
    /// </summary>
    public GameObject GatherBulletPrefab;
    /// <summary>
    /// Instantiated up to twice per piece, as children "CubeTrappedBg" and "CubeTrappedFg"; it must
    /// carry a UIFilledSprite.
    /// </summary>
    public GameObject TrappedPrefab;
    /// <summary>
    /// Instantiated as the child "Chain"; its UISprite name ("Chain1" or "Chain2") is the only
    /// record of chain state.
    /// </summary>
    public GameObject FruitChainPrefab;
    /// <summary>
    /// Spawned as a child of this piece each time a power hit adds trapped credit in
    /// DestroyMeByPower.
    /// </summary>
    public GameObject TrappedEffectPrefab;

    /// <summary>
    /// Target grid cell. Update moves the transform toward GameEngine.GetCubePosition(_xCo, _yCo),
    /// and a negative value makes Update skip the piece entirely. FallNLevel and FallOneLevel only
    /// lower _xCo.
    /// </summary>
    private int _xCo = 0;
    private int _yCo = 0;
    /// <summary>
    /// Cell recorded at the last arrival, -1 until the first landing. StartFall passes it to
    /// NotifyFalling, so the engine receives the cell held before the fall began.
    /// </summary>
    private int _prevCOX = -1;
    private int _prevCOY = -1;
    /// <summary>
    /// Also set on each arrival, but starts at 0 instead of -1. Destruction and drag-swipe
    /// notifications send these values. Update sends the drag-swipe notification before overwriting
    /// them, so that call carries the cell the piece came from.
    /// </summary>
    private int _lastCOX = 0;
    private int _lastCOY = 0;
    private int _currentPosX = 0;
    private int _currentPosY = 0;
    /// <summary>
    /// True while the piece heads toward its target. OnPress ignores the piece and CheckSniff
    /// pauses while it is set.
    /// </summary>
    private bool _moving = false;
    /// <summary>
    /// Base speed for MoveSpeed. Start loads it from GetCubeMoveSpeed. FallNLevel and FallOneLevel
    /// replace it with GetCubeFallSpeed, and only Start sets it back, so moves after a fall keep
    /// the fall speed.
    /// </summary>
    private float _moveSpeed = 0.0025f;
    /// <summary>
    /// Set on the first arrival, so the landing sound plays once in the piece's lifetime.
    /// </summary>
    private bool _falled = false;
    // 0 - none
    // 1 - red
    // 2 - purple
    // 3 - green
    // 4 - yellow
    // 5 - blue
    // 6 - orange
    private int _type = 0;
    /// <summary>
    /// Set by DestroyMe; Update counts frames while it is true and skips movement on those frames.
    /// </summary>
    private bool _pendingDestroy = false;
    private int _pendingDestroyFrameCount = 0;
    /// <summary>
    /// Frame thresholds counted from the DestroyMe call, each shifted by _delayFrames. With a delay
    /// of 4, NotifyDestroyed is due at frame 14 and InvokeDestroyEffect at frame 20.
    /// </summary>
    private const int PENDING_DESTROY_FRAME_COUNT = 16;
    private const int PENDING_DESTROY_FRAME_COUNT_FALL = 10;
    private bool _destroying = false;
    /// <summary>
    /// Set by the fall methods; after PENDING_FALL_FRAME_COUNT (3) Update frames, StartFall turns
    /// it into a real move.
    /// </summary>
    private bool _pendingFall = false;
    private bool _falling = false;
    private int _pendingFallFrameCount = 0;
    private const int PENDING_FALL_FRAME_COUNT = 3;
    /// <summary>
    /// Grows on every MoveSpeed read; StartMove, StartFall and SetOrignalPosition reset it.
    /// </summary>
    private float _speedFactor = 1;
    private float destroyingTweenTime = 0.5f;
    private float destroyingShakeFactor = 0.6f;
    /// <summary>
    /// Set by FallClear. Update then aims at y = -400 instead of the cell's y, MoveSpeed divides by
    /// 10, and arrival is not reported to CubeAtPosition.
    /// </summary>
    private bool _fallingClear = false;
    /// <summary>
    /// Extra frames added to both destroy thresholds; a repeated DestroyMe while pending only
    /// raises it to the larger delay.
    /// </summary>
    private int _delayFrames = 0;
    /// <summary>
    /// Local position saved by DestroyMe and restored by Update when a destroy completes early.
    /// </summary>
    private Vector3 lastPosition;
    /// <summary>
    /// Rotation of the CubeLine child at Start; the default case of SetSelectedType restores it,
    /// because the direction cases rotate relative to the current rotation.
    /// </summary>
    private Quaternion cubeLineOrigRotation;

    /// <summary>
    /// Points shown in the floating label and passed to GameView.AddScore when the piece is
    /// destroyed; 200 unless FruitScore is set.
    /// </summary>
    private int _fruitScore = 200;

	/// <summary>
	/// Kind of animation CheckSniff is running, one of the SNIFF_TYPE_* values, 0 for none.
	/// StopSniff and every Sniff* starter treat any value above 0 as running.
	/// </summary>
	private int _sniff = 0;
    private bool _sniffFlag = false;
    /// <summary>
    /// Signed offset for the rotate animation; it swings by 0.05 per frame between -_sniffHorAmtMax
    /// and +_sniffHorAmtMax.
    /// </summary>
    private float _sniffHorAmt = 0.0f;
    private float _sniffHorAmtMax = 0.0f;
    /// <summary>
    /// Rest transform captured by BackupSniffPos; animations compute each frame from it and
    /// StopSniff restores it.
    /// </summary>
    private Vector3 _sniffOriPosition;
    private Quaternion _sniffOriRotate;
    private Vector3 _sniffOriScale;
    private float _sniffRotateAmt = 0.0f;
    private float _sniffRotateAmttMax = 0.0f;
    private const int SNIFF_TYPE_NONE = 0;
    private const int SNIFF_TYPE_FALL_JUMP = 1;
    private const int SNIFF_TYPE_SELECT_JUMP = 2;
    private const int SNIFF_TYPE_STAGE_JUMP = 3;
    private const int SNIFF_TYPE_DRAG_SWIPE = 4;
    private const int SNIFF_TYPE_VER_SCALE = 5;
    private const int SNIFF_TYPE_ROTATE = 6;

    private const int SNIFF_RATE_MAX = 10000;

    /// <summary>
    /// Set by the first BackupSniffPos and not cleared in this class, so StopSniff restores the
    /// transform only after some backup has happened.
    /// </summary>
    private bool _backupedPos = false;
    /// <summary>
    /// True from the first horizontal step of a move until arrival. It divides MoveSpeed by 20 and
    /// makes arrival start the drag-swipe bounce instead of the fall jump.
    /// </summary>
    private bool sniffDragSwiping = false;
    private int _backupDragDirection = 0;

    /// <summary>
    /// Each animation keeps a direction flag (true for the first half-swing of a phase), a width
    /// scale starting at 1.0, a per-frame step and a phase counter (1, 2, then 3 once done).
    /// CheckSniff advances them, and the matching Sniff* method resets them.
    /// </summary>
    private bool sniffFallJumpDirection = true;
    private float sniffFallJumpWScaleAmt = 1.0f;
    private const float sniffFallJumpScaleStep = 0.06f;
    private int sniffFallJumpScaleTimes = 1;

    private bool sniffSelectJumpDirection = true;
    private float sniffSelectJumpWScaleAmt = 1.0f;
    private const float sniffSelectJumpScaleStep = 0.06f;
    private int sniffSelectJumpScaleTimes = 1;

    private bool sniffStageJumpDirection = true;
    private float sniffStageJumpWScaleAmt = 1.0f;
    private const float sniffStageJumpScaleStep = 0.03f;
    private int sniffStageJumpScaleTimes = 1;

    /// <summary>
    /// Which way the piece tilted when its horizontal move began. On arrival it becomes
    /// sniffDragSwipeBounceLeft, which sets the sign of the 2-degree-per-frame rocking.
    /// </summary>
    private bool sniffDragSwipLeft = true;
    private bool sniffDragSwipeBounceLeft = true;
    private bool sniffDragSwipeDirection = true;
    private float sniffDragSwipeWScaleAmt = 1.0f;
    private const float sniffDragSwipeScaleStep = 0.03f;
    private int sniffDragSwipeScaleTimes = 1;

    /// <summary>
    /// Codes returned by GetDragDirection and CheckDirection; public so callers can compare against
    /// them.
    /// </summary>
    public const int TOUCH_DIRECTION_NONE = 0;
    public const int TOUCH_DIRECTION_UP = 1;
    public const int TOUCH_DIRECTION_DOWN = 2;
    public const int TOUCH_DIRECTION_LEFT = 3;
    public const int TOUCH_DIRECTION_RIGHT = 4;

	private bool _press = false;
	/// <summary>
	/// Screen position of the touch that began during the last OnPress; GetDragDirection measures
	/// from here.
	/// </summary>
	private Vector3 _touchStartPosition;

    private UILabel _label;
    private UISprite _foregroundSprite;

    /// <summary>
    /// The selection flag controls which sprite SetCubeType shows. _selectedType holds the last
    /// direction passed to SetSelectedType, even when the piece is not selected.
    /// </summary>
    private bool _selected = false;
    private int _selectedType = 0;
    /// <summary>
    /// Direction codes for SetSelectedType; each code other than SELECTED_NONE rotates and shows
    /// the CubeLine sprite.
    /// </summary>
    private const int SELECTED_NONE = 0;
    private const int SELECTED_LEFT = 1;
    private const int SELECTED_RIGHT = 2;
    private const int SELECTED_UP = 3;
    private const int SELECTED_DOWN = 4;
    private const int SELECTED_LEFTUP = 5;
    private const int SELECTED_LEFTDOWN = 6;
    private const int SELECTED_RIGHTUP = 7;
    private const int SELECTED_RIGHTDOWN = 8;

    private bool _covered = false;
    public bool Covered {
        get {
            return _covered;
        }
        set {
            _covered = value;
            // Requires a child named "Background" with a UISprite. Covered tints it to 30% grey,
            // uncovered restores white, and OnPress ignores covered pieces.
            GameObject backgroudObject = gameObject.transform.FindChild("Background").gameObject;
            UISprite sprite = (UISprite)backgroudObject.GetComponent(typeof(UISprite));
            if (_covered) {
        		sprite.color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
            } else {
                sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }
    }

    /// <summary>
    /// Cached in Start; SetSelectedType reads it, so Start must have run before a direction is set.
    /// </summary>
    private UISprite _cubeLine;

    private bool _trapped = false;
    /// <summary>
    /// Count of power hits taken while trapped; the piece is freed when it reaches
    /// _targetTrappedCredit, which defaults to 5.
    /// </summary>
    private int _trappedCredit = 0;
    private int _targetTrappedCredit = 5;

    public int TargetTrappedCredit {
        get {
            return _targetTrappedCredit;
        }
        set {
            _targetTrappedCredit = value;
        }
    }

    public bool Trapped {
        get {
            return _trapped;
        }
        set {
            // Setting true finds or creates the two overlay children and makes them visible.
            // Setting false hides existing overlays with alpha 0 and keeps the objects, so a later
            // true reuses them.
            _trapped = value;
            if (_trapped) {
                GameObject backgroundObject = null;
                // FindChild is repeated instead of cached, so a child created by TrappedCredit or
                // an earlier set is reused instead of duplicated.
                if (gameObject.transform.FindChild("CubeTrappedBg") != null) {
                    backgroundObject = gameObject.transform.FindChild("CubeTrappedBg").gameObject;
                } else {
                    backgroundObject = (GameObject)Instantiate(TrappedPrefab);
                    backgroundObject.transform.parent = gameObject.transform;
                    backgroundObject.transform.localPosition = new Vector3(0, 0, 0);
                    backgroundObject.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
                    backgroundObject.name = "CubeTrappedBg";
                }
                // The background overlay stays fully filled at half alpha on depth 19; the
                // foreground on depth 20 draws over it and shows remaining progress.
                _trappedFillSprite = (UIFilledSprite)backgroundObject.GetComponent(typeof(UIFilledSprite));
                _trappedFillSprite.spriteName = "CubeTrappedBg";
				_trappedFillSprite.fillAmount = 1;
				_trappedFillSprite.alpha = 0.5f;
				_trappedFillSprite.depth = 19;

                if (gameObject.transform.FindChild("CubeTrappedFg") != null) {
                    backgroundObject = gameObject.transform.FindChild("CubeTrappedFg").gameObject;
                } else {
                    backgroundObject = (GameObject)Instantiate(TrappedPrefab);
                    backgroundObject.transform.parent = gameObject.transform;
                    backgroundObject.transform.localPosition = new Vector3(0, 0, 0);
                    backgroundObject.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
                    backgroundObject.name = "CubeTrappedFg";
                }
                _trappedFillSprite = (UIFilledSprite)backgroundObject.GetComponent(typeof(UIFilledSprite));
                // Remaining fraction: credit 2 of target 5 gives 1 - 0.4 = 0.6. Multiplying by 1f
                // forces float division; integer 2/5 would give 0.
                _trappedFillSprite.fillAmount = 1 - _trappedCredit * 1f / _targetTrappedCredit;
				_trappedFillSprite.alpha = 0.85f;
				_trappedFillSprite.depth = 20;
            } else {
                // Only children that already exist are touched; nothing is created when freeing a
                // piece that was never trapped.
                GameObject backgroundObject = null;
                if (gameObject.transform.FindChild("CubeTrappedBg") != null) {
                    backgroundObject = gameObject.transform.FindChild("CubeTrappedBg").gameObject;
					_trappedFillSprite = (UIFilledSprite)backgroundObject.GetComponent(typeof(UIFilledSprite));
					_trappedFillSprite.fillAmount = 1;
					_trappedFillSprite.alpha = 0;
                }
                if (gameObject.transform.FindChild("CubeTrappedFg") != null) {
                    backgroundObject = gameObject.transform.FindChild("CubeTrappedFg").gameObject;
					_trappedFillSprite = (UIFilledSprite)backgroundObject.GetComponent(typeof(UIFilledSprite));
					_trappedFillSprite.fillAmount = 1 - _trappedCredit * 1f / _targetTrappedCredit;
					_trappedFillSprite.alpha = 0;
                }
            }
        }
    }

    /// <summary>
    /// After any trapped setter this refers to the foreground overlay, because that is the last
    /// sprite assigned.
    /// </summary>
    private UIFilledSprite _trappedFillSprite;

    public int TrappedCredit {
        get {
            return _trappedCredit;
        }
        set {
            // Rebuilds and shows both overlays whether or not Trapped is true. DestroyMeByPower
            // raises credit first and then sets Trapped to false, and that order leaves them
            // hidden once the target is reached.
            _trappedCredit = value;
            GameObject backgroundObject = null;
            if (gameObject.transform.FindChild("CubeTrappedBg") != null) {
                backgroundObject = gameObject.transform.FindChild("CubeTrappedBg").gameObject;
            } else {
                backgroundObject = (GameObject)Instantiate(TrappedPrefab);
                backgroundObject.transform.parent = gameObject.transform;
                backgroundObject.transform.localPosition = new Vector3(0, 0, 0);
                backgroundObject.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
                backgroundObject.name = "CubeTrappedBg";
            }
            _trappedFillSprite = (UIFilledSprite)backgroundObject.GetComponent(typeof(UIFilledSprite));
            _trappedFillSprite.spriteName = "CubeTrappedBg";
			_trappedFillSprite.fillAmount = 1;
			_trappedFillSprite.alpha = 0.5f;
			_trappedFillSprite.depth = 19;
            
            if (gameObject.transform.FindChild("CubeTrappedFg") != null) {
                backgroundObject = gameObject.transform.FindChild("CubeTrappedFg").gameObject;
            } else {
                backgroundObject = (GameObject)Instantiate(TrappedPrefab);
                backgroundObject.transform.parent = gameObject.transform;
                backgroundObject.transform.localPosition = new Vector3(0, 0, 0);
                backgroundObject.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
                backgroundObject.name = "CubeTrappedFg";
            }
            _trappedFillSprite = (UIFilledSprite)backgroundObject.GetComponent(typeof(UIFilledSprite));
            _trappedFillSprite.fillAmount = 1 - _trappedCredit * 1f / _targetTrappedCredit;
			_trappedFillSprite.alpha = 0.85f;
			_trappedFillSprite.depth = 20;
        }
    }

    public int FruitScore {
        get {
            return _fruitScore;
        }
        set {
            _fruitScore = value;
        }
    }

    // Use this for initialization
    void Start () {
        // Resets movement, destroy and selection state once the component starts. It caches the
        // CubeLine child at alpha 0.01 and records its rotation so SetSelectedType can restore it
        // later.
        _moveSpeed = GameEngine.GetInstance().GetCubeMoveSpeed();
        _pendingDestroy = false;
        _pendingFall = false;
        _falling = false;
        _destroying = false;
        _fallingClear = false;
        _press = false;
        _prevCOX = -1;
        _prevCOY = -1;
        // The first animation before any BackupSniffPos would still start from the starting
        // position.
        _sniffOriPosition = gameObject.transform.localPosition;
        _selected = false;
        _selectedType = SELECTED_NONE;

        // Requires a child "CubeLine" with a UISprite; without it Start fails and _cubeLine stays
        // null.
        _cubeLine = (UISprite)gameObject.transform.FindChild("CubeLine").GetComponent(typeof(UISprite));
        _cubeLine.alpha = 0.01f;
        cubeLineOrigRotation = _cubeLine.transform.localRotation;
	}

    public bool Selected
    {
        get
        {
            return _selected;
        }
        set
        {
            // Only a real change plays the select jump, in either direction. Assigning the current
            // value refreshes the sprite but does not bounce.
            if (value && !_selected){//select jump
                SniffSelectJump();
            }
            if (!value && _selected) {//select jump
                SniffSelectJump();
            }
            _selected = value;
            // Selected pieces show "FruitN", unselected ones show "FruitNOff" for types 1 to 6;
            // other types ignore the flag.
            SetCubeType(_type , _selected);
        }
    }

    private void SetCubeLineColor()
    {
    }

    public void ChangeCubeType(int t)
    {
        // The effect is placed 0.1 nearer the camera on z, so it draws in front of the piece, and
        // it is left unparented.
        GameObject splitEffect = (GameObject)Instantiate(DestroyingEffectPrefab);
        splitEffect.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z - 0.1f);
        // The new type is always shown in its unselected look, even if the piece is selected.
        SetCubeType(t, false);
    }

    public void SetSelectedType(int t)
    {
        // The code is stored before the check, so it is kept even when nothing is drawn.
        _selectedType = t;
        if (!_selected)
        {
            // While unselected, nothing changes, not even hiding. DestroyMe therefore calls
            // SetSelectedType(SELECTED_NONE) before setting Selected to false; in the reverse
            // order the line would stay visible.
            return;
        }
        switch (_selectedType)
        {
            case SELECTED_LEFT:
                SetCubeLineColor();
                _cubeLine.alpha = 1.0f;
                // Rotate adds to the current rotation; only the default branch resets it to
                // cubeLineOrigRotation. Angles follow counterclockwise order from RIGHT at 0: UP
                // 90, LEFT 180, DOWN 270. Two LEFT calls with no reset between them turn the line
                // back to 0.
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 180f);
                // Straight directions scale the line to one tile width on both axes.
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_RIGHT:
                SetCubeLineColor();
                _cubeLine.alpha = 1.0f;
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_DOWN:
                SetCubeLineColor();
                _cubeLine.alpha = 1.0f;
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 270f);
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_UP:
                SetCubeLineColor();
                _cubeLine.alpha = 1.0f;
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 90f);
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_RIGHTUP:
                SetCubeLineColor();
                _cubeLine.alpha = 1.0f;
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 45f);
                // Diagonal directions stretch the line to 1.5 tile widths along its length.
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth * 1.5f, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_LEFTUP:
                SetCubeLineColor();
                _cubeLine.alpha = 1.0f;
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 135f);
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth * 1.5f, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_LEFTDOWN:
                SetCubeLineColor();
                _cubeLine.alpha = 1.0f;
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 225f);
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth * 1.5f, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_RIGHTDOWN:
                SetCubeLineColor();
                _cubeLine.alpha = 1.0f;
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 315f);
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth * 1.5f, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            default:
                // Reached by SELECTED_NONE and any unknown code: resets rotation and hides the
                // line completely.
                _cubeLine.transform.localRotation = cubeLineOrigRotation;
                _cubeLine.alpha = 0.0f;
                break;
        }
    }

	// Update is called once per frame
	void Update () {
		
		// Nothing advances while the game is paused or while the engine is destroying or splashing
		// pieces. Frame counters stop too, so pending delays count only active frames.
		if( GameEngine.GetInstance().IsGamePause() == true ){
			return;
		}

        if (GameEngine.GetInstance().DestroyingCubes == true)
        {
            return;
        }

        if (GameEngine.GetInstance().SplashingCubes == true)
        {
            return;
        }

		// A negative coordinate makes the piece inert: no movement, no counters and no animation.
		if( _xCo < 0 || _yCo < 0 ){
			return;
		}

        // handle destroy effect
        if (_pendingDestroy == true)
        {
            bool needDestroyNow = false;
            // Counts frames since DestroyMe. The effect fires at exactly 16 + _delayFrames and the
            // notification at exactly 10 + _delayFrames, so the notification comes 6 frames before
            // the effect.
            _pendingDestroyFrameCount++;
            if( _pendingDestroyFrameCount == PENDING_DESTROY_FRAME_COUNT + _delayFrames ){
                needDestroyNow = InvokeDestroyEffect();
				MusicManager.GetInstance().PlaySE(3, 100, 1);
            }
            if (needDestroyNow == true)
            {
                _pendingDestroy = false;
                _pendingDestroyFrameCount = 0;
                // Puts the piece back where DestroyMe found it, undoing any animation offset, and
                // skips movement for this frame.
                gameObject.transform.localPosition = lastPosition;
                return;
            }
            else
            {
                // With _delayFrames 0 this fires on the tenth counted frame.
                if (_pendingDestroyFrameCount == PENDING_DESTROY_FRAME_COUNT_FALL + _delayFrames)
                {
                    NotifyDestroyed();
                }
            }
        }
        else
        {
            // While a destroy is pending, the fall counter does not run; it starts only once no
            // destroy is pending.
            if(_pendingFall == true ){
                _pendingFallFrameCount++;
                if (_pendingFallFrameCount == PENDING_FALL_FRAME_COUNT)
                {
                    StartFall();
                    _pendingFall = false;
                }
            }
            if (_moving == true)
            {
                // The target is read every frame, so a coordinate change made mid-move redirects
                // the piece at once.
                Vector3 pos = GameEngine.GetInstance().GetCubePosition(_xCo, _yCo);

                if (_fallingClear == true)
                {
                    // A clearing fall keeps the cell's x and z but aims far below the board at y =
                    // -400.
                    pos = new Vector3(pos.x, -400f, pos.z);
                }

                // Exact float equality works because each axis snaps onto the target once the
                // remaining gap is smaller than the step.
                if (gameObject.transform.localPosition.x == pos.x && gameObject.transform.localPosition.y == pos.y)
                {
                    // Arrival after a horizontal move: undo the 25-degree tilt, show the
                    // unselected sprite, tell the engine the swipe ended, then start the rocking
                    // bounce.
                    if (sniffDragSwiping)
                    {//resni stop
                        sniffDragSwiping = false;
                        gameObject.transform.localRotation = _sniffOriRotate;
                        SetCubeType(_type, false);

                        GameEngine.GetInstance().NotifyCubeDragSwipeFinished(_lastCOX, _lastCOY, gameObject);

                        SniffDragSwipe(sniffDragSwipLeft);
                    }
                    else
                    {
                        // Any arrival that was not a drag swipe, including falls, starts the fall
                        // jump. CheckSniff waits until _moving is cleared below, so the squash
                        // begins on the next frame.
                        SniffFallJump();
                    }

                    
                    // Arrival bookkeeping: both the last and previous cells become the target
                    // cell, and the falling flag clears.
                    _moving = false;
                    _lastCOX = _xCo;
                    _lastCOY = _yCo;
                    _falling = false;
                    // Ordinary arrivals are registered with CubeAtPosition; a clearing fall only
                    // clears its flag and stays unregistered below the board.
                    if (_fallingClear == false)
                    {
                        GameEngine.GetInstance().CubeAtPosition(_xCo, _yCo, _type, gameObject);
                    }
                    else
                    {
                        _fallingClear = false;
                    }
                    _prevCOX = _xCo;
                    _prevCOY = _yCo;
                    if (_falled == false)
                    {
                        _falled = true;
                        MusicManager.GetInstance().PlaySE(2, 100, 2);
                    }
                    return;
                }
                // Each frame moves x and y separately, so a diagonal target advances on both axes
                // in the same frame.
                if (gameObject.transform.localPosition.x != pos.x)
                {
                    if (gameObject.transform.localPosition.x > pos.x)
                    {
                        // MoveSpeed is read twice per step, once to compare and once to move, and
                        // each read multiplies _speedFactor by 1.08. Example: from 1.08, the
                        // comparison uses base×1.08 and the move uses base×1.1664, leaving the
                        // factor at about 1.26.
                        if ((gameObject.transform.localPosition.x - pos.x) < MoveSpeed)
                        {
                            // Snaps onto the target x and forces local z to 0; every movement
                            // branch writes z = 0.
                            gameObject.transform.localPosition = new Vector3(pos.x, gameObject.transform.localPosition.y, 0);
                        }
                        else
                        {
                            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x - MoveSpeed, gameObject.transform.localPosition.y, 0);
                        }
                        //dragswap left
                        if (sniffDragSwiping == false)
                        {
                            // Only the first horizontal step of a move starts the swipe. The rest
                            // pose is backed up before the tilt, so arrival can restore the
                            // untilted rotation. The selected sprite is shown during the slide,
                            // and the piece is tilted -25 degrees about z.
                            sniffDragSwiping = true;
                            sniffDragSwipLeft = true;
                            BackupSniffPos();
                            SetCubeType(_type, true);
                            gameObject.transform.Rotate(new Vector3(0, 0, 1), -25f);
                        }
                    }
                    else
                    {
                        if ((pos.x - gameObject.transform.localPosition.x) < MoveSpeed)
                        {
                            gameObject.transform.localPosition = new Vector3(pos.x, gameObject.transform.localPosition.y, 0);
                        }
                        else
                        {
                            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x + MoveSpeed, gameObject.transform.localPosition.y, 0);
                        }
                        //dragswap right
                        if (sniffDragSwiping == false)
                        {
                            // Same as the leftward case but tilted +25 degrees; the flag is set
                            // after the backup, unlike the left branch, with the same result.
                            BackupSniffPos();
                            SetCubeType(_type, true);
                            sniffDragSwiping = true;
                            sniffDragSwipLeft = false;
                            gameObject.transform.Rotate(new Vector3(0, 0, 1), 25f);
                        }
                    }
                }
                // Vertical steps follow the same snap rule; they do not start a swipe, so a
                // vertical-only move keeps full speed.
                if (gameObject.transform.localPosition.y != pos.y)
                {
                    if (gameObject.transform.localPosition.y > pos.y)
                    {
                        if ((gameObject.transform.localPosition.y - pos.y) < MoveSpeed)
                        {
                            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, pos.y, 0);
                        }
                        else
                        {
                            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y - MoveSpeed, 0);
                        }
                    }
                    else
                    {
                        if ((pos.y - gameObject.transform.localPosition.y) < MoveSpeed)
                        {
                            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, pos.y, 0);
                        }
                        else
                        {
                            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + MoveSpeed, 0);
                        }
                    }
                }
            }
        }

        // Runs on every frame that passes the guards at the top, including pending-destroy frames;
        // CheckSniff itself returns early while a destroy, fall or move is pending.
        CheckSniff();

    }

    /// <summary>
    /// Restarts the drag-swipe bounce. A running animation is stopped first so the backup captures
    /// the rest pose instead of a mid-animation pose. dLeft chooses the sign of the per-frame
    /// rocking.
    /// </summary>
    public void SniffDragSwipe(bool dLeft)
    {
        if(_sniff > 0){
            StopSniff();
        }
        BackupSniffPos ();
        _sniff = SNIFF_TYPE_DRAG_SWIPE;

        sniffDragSwipeDirection = true;
        sniffDragSwipeWScaleAmt = 1.0f;
        sniffDragSwipeScaleTimes = 1;

        sniffDragSwipeBounceLeft = dLeft;
    }

    /// <summary>
    /// Restarts the stage jump from scale 1.0, stopping and restoring any running animation first.
    /// </summary>
    public void SniffStageJump(){
		if(_sniff > 0){
			StopSniff();
		}
		BackupSniffPos ();
		_sniff = SNIFF_TYPE_STAGE_JUMP;

		sniffStageJumpDirection = true;
		sniffStageJumpWScaleAmt = 1.00f;
		sniffStageJumpScaleTimes = 1;
    }

    /// <summary>
    /// Restarts the select jump; the Selected setter calls it whenever the selection changes.
    /// </summary>
    public void SniffSelectJump()
    {
        if (_sniff > 0)
        {
            StopSniff();
        }
        BackupSniffPos();
        _sniff = SNIFF_TYPE_SELECT_JUMP;

        sniffSelectJumpDirection = true;
        sniffSelectJumpWScaleAmt = 1.0f;
        sniffSelectJumpScaleTimes = 1;
    }

	/// <summary>
	/// Restarts the fall jump; Update calls it when a non-swipe move arrives.
	/// </summary>
	public void SniffFallJump(){
        if (_sniff > 0)
        {
            StopSniff();
        }
        BackupSniffPos();
        _sniff = SNIFF_TYPE_FALL_JUMP;

        sniffFallJumpDirection = true;
        sniffFallJumpWScaleAmt = 1.0f;
        sniffFallJumpScaleTimes = 1;
    }

    /// <summary>
    /// Captures local position, rotation and scale as the rest pose. Every CheckSniff frame
    /// computes from these, and StopSniff writes them back.
    /// </summary>
    private void BackupSniffPos()
    {
		_backupedPos = true;
        _sniffOriPosition = gameObject.transform.localPosition;
        _sniffOriRotate = gameObject.transform.localRotation;
		_sniffOriScale = gameObject.transform.localScale;
    }

    /// <summary>
    /// Advances the active animation by one frame. The width scale amt moves by a fixed step, the
    /// height scale is 2 - amt, and y shifts by tileHeight × (1 - amt). Example: amt 1.18 gives
    /// 1.18 width, 0.82 height and the piece lowered by 0.18 tile heights.
    /// </summary>
    private void CheckSniff()
    {
        // Animations freeze while anything else drives the transform, and resume on the next frame
        // when it stops.
        if (_pendingFall == true || _pendingDestroy == true || _moving == true)
        {
            return;
        }

        float backgroundHeight = GameEngine.GetInstance().tileHeight;
        // Fall jump: grow by 0.06 per frame until amt ≥ 1.14 (1.06, 1.12, 1.18), shrink until amt
        // ≤ 0.93, grow until ≥ 1.04, then shrink until ≤ 1.00. That last step calls StopSniff and
        // returns before the transform is written.
        if (_sniff == SNIFF_TYPE_FALL_JUMP)
        {//sniff fj
            if (sniffFallJumpDirection)
            {
                switch (sniffFallJumpScaleTimes)
                {
                    case 1:
                        sniffFallJumpWScaleAmt += sniffFallJumpScaleStep;
                        if (sniffFallJumpWScaleAmt >= 1.14f)
                        {
                            sniffFallJumpDirection = false;
                        }
                        else
                        {
                        }
                        break;
                    case 2:
                        sniffFallJumpWScaleAmt += sniffFallJumpScaleStep;
                        if (sniffFallJumpWScaleAmt >= 1.04f)
                        {
                            sniffFallJumpDirection = false;
                        }
                        else
                        {
                        }
                        break;
                    case 3:
                        break;
                }
            }
            else
            {
                switch (sniffFallJumpScaleTimes)
                {
                    case 1:
                        sniffFallJumpWScaleAmt -= sniffFallJumpScaleStep;
                        if (sniffFallJumpWScaleAmt <= 0.93f)
                        {
                            sniffFallJumpScaleTimes = 2;
                            sniffFallJumpDirection = true;
                        }
                        else
                        {
                        }
                        break;
                    case 2:
                        sniffFallJumpWScaleAmt -= sniffFallJumpScaleStep;
                        if (sniffFallJumpWScaleAmt <= 1.00f)
                        {
                            sniffFallJumpScaleTimes = 3;
                            sniffFallJumpDirection = true;
                            StopSniff();
                            return;
                        }
                        break;
                    case 3:
                        break;
                }
            }
            // The rest scale is multiplied, not replaced, so a piece scaled by its parent keeps
            // that scale during the bounce.
            gameObject.transform.localScale = new Vector3(_sniffOriScale.x * sniffFallJumpWScaleAmt, _sniffOriScale.y * (2 - sniffFallJumpWScaleAmt), _sniffOriScale.z);
            float hei = (backgroundHeight) * (1 - sniffFallJumpWScaleAmt);
            gameObject.transform.localPosition = new Vector3(_sniffOriPosition.x, _sniffOriPosition.y + hei, _sniffOriPosition.z);
        }

        // Select jump runs the other way: it first shrinks by 0.06 to ≤ 0.82, so the piece narrows
        // and rises, then grows to ≥ 1.07, shrinks to ≤ 0.95, and stops on reaching ≥ 1.00.
        if (_sniff == SNIFF_TYPE_SELECT_JUMP)
        {//sniff select jump
            if (sniffSelectJumpDirection)
            {
                switch (sniffSelectJumpScaleTimes)
                {
                    case 1:
                        sniffSelectJumpWScaleAmt -= sniffSelectJumpScaleStep;
                        if (sniffSelectJumpWScaleAmt <= 0.82f)
                        {
                            sniffSelectJumpDirection = false;
                        }
                        else
                        {
                        }
                        break;
                    case 2:
                        sniffSelectJumpWScaleAmt -= sniffSelectJumpScaleStep;
                        if (sniffSelectJumpWScaleAmt <= 0.95f)
                        {
                            sniffSelectJumpDirection = false;
                        }
                        else
                        {
                        }
                        break;
                    case 3:
                        break;
                }
            }
            else
            {
                switch (sniffSelectJumpScaleTimes)
                {
                    case 1:
                        sniffSelectJumpWScaleAmt += sniffSelectJumpScaleStep;
                        if (sniffSelectJumpWScaleAmt >= 1.07f)
                        {
                            sniffSelectJumpScaleTimes = 2;
                            sniffSelectJumpDirection = true;
                        }
                        else
                        {
                        }
                        break;
                    case 2:
                        sniffSelectJumpWScaleAmt += sniffSelectJumpScaleStep;
                        if (sniffSelectJumpWScaleAmt >= 1.00f )
                        {
                            sniffSelectJumpScaleTimes = 3;
                            sniffSelectJumpDirection = true;
                            StopSniff();
                            return;
                        }
                        break;
                    case 3:
                        break;
                }
            }
            gameObject.transform.localScale = new Vector3(_sniffOriScale.x * sniffSelectJumpWScaleAmt, _sniffOriScale.y * (2 - sniffSelectJumpWScaleAmt), _sniffOriScale.z);
            float hei = (backgroundHeight) * (1 - sniffSelectJumpWScaleAmt);
            gameObject.transform.localPosition = new Vector3(_sniffOriPosition.x, _sniffOriPosition.y + hei, _sniffOriPosition.z);
        }


        // Stage jump uses a 0.03 step: down to ≤ 0.84, up to ≥ 1.09, down to ≤ 0.95, and stop at ≥
        // 1.00.
        if (_sniff == SNIFF_TYPE_STAGE_JUMP)
        {//sniff stage jump
			if (sniffStageJumpDirection)
			{
				switch (sniffStageJumpScaleTimes)
				{
					case 1:
					sniffStageJumpWScaleAmt -= sniffStageJumpScaleStep;
					if (sniffStageJumpWScaleAmt <= 0.84f)
					{
						sniffStageJumpDirection = false;
					}
					else
					{
					}
					break;
					case 2:
					sniffStageJumpWScaleAmt -= sniffStageJumpScaleStep;
					if (sniffStageJumpWScaleAmt <= 0.95f)
					{
						sniffStageJumpDirection = false;
					}
					else
					{
					}
					break;
					case 3:
					break;
				}
			}
			else
			{
				switch (sniffStageJumpScaleTimes)
				{
					case 1:
					sniffStageJumpWScaleAmt += sniffStageJumpScaleStep;
					if (sniffStageJumpWScaleAmt >= 1.09f)
					{
						sniffStageJumpScaleTimes = 2;
						sniffStageJumpDirection = true;
					}
					else
					{
					}
					break;
					case 2:
					sniffStageJumpWScaleAmt += sniffStageJumpScaleStep;
					if (sniffStageJumpWScaleAmt >= 1.00f)
					{
						sniffStageJumpScaleTimes = 3;
						sniffStageJumpDirection = true;
						StopSniff();
						return;
					}
					break;
					case 3:
					break;
				}
			}

            // Halves the scale deviation while the height offset keeps the full amount: amt 0.84
            // gives s = 0.92, so the piece rises 0.16 tile heights but narrows only to 0.92.
            float s = sniffStageJumpWScaleAmt - (sniffStageJumpWScaleAmt - 1f) / 2f;
            gameObject.transform.localScale = new Vector3(_sniffOriScale.x * s, _sniffOriScale.y * (2 - s), _sniffOriScale.z);
            float hei = (backgroundHeight) * (1 - sniffStageJumpWScaleAmt);
            gameObject.transform.localPosition = new Vector3(_sniffOriPosition.x, _sniffOriPosition.y + hei, _sniffOriPosition.z );
		}


        // Drag-swipe bounce: grow by 0.03 to ≥ 1.14 and shrink to ≤ 0.93. Phase 2 grows by
        // sniffFallJumpScaleStep (0.06) to ≥ 1.04, and the final shrink by 0.03 to ≤ 1.00 stops
        // it.
        if (_sniff == SNIFF_TYPE_DRAG_SWIPE)
        {//sniff drag swipe
            if (sniffDragSwipeDirection)
            {
                switch (sniffDragSwipeScaleTimes)
                {
                    case 1:
                        sniffDragSwipeWScaleAmt += sniffDragSwipeScaleStep;
                        if (sniffDragSwipeWScaleAmt >= 1.14f)
                        {
                            sniffDragSwipeDirection = false;
                        }
                        else
                        {
                        }
                        break;
                    case 2:
                        sniffDragSwipeWScaleAmt += sniffFallJumpScaleStep;
                        if (sniffDragSwipeWScaleAmt >= 1.04f)
                        {
                            sniffDragSwipeDirection = false;
                        }
                        else
                        {
                        }
                        break;
                    case 3:
                        break;
                }

                // While growing, the piece turns 2 degrees per frame toward bounceLeft's sign;
                // while shrinking it turns back the other way. Rotation is relative and
                // accumulates from frame to frame.
                gameObject.transform.Rotate(new Vector3(0, 0, 1), sniffDragSwipeBounceLeft ? 2f : -2f);

            }
            else
            {
                switch (sniffDragSwipeScaleTimes)
                {
                    case 1:
                        sniffDragSwipeWScaleAmt -= sniffDragSwipeScaleStep;
                        if (sniffDragSwipeWScaleAmt <= 0.93f)
                        {
                            sniffDragSwipeScaleTimes = 2;
                            sniffDragSwipeDirection = true;
                        }
                        else
                        {
                        }
                        break;
                    case 2:
                        sniffDragSwipeWScaleAmt -= sniffDragSwipeScaleStep;
                        if (sniffDragSwipeWScaleAmt <= 1.00f)
                        {
                            sniffDragSwipeScaleTimes = 3;
                            sniffDragSwipeDirection = true;
                            StopSniff();
                            return;
                        }
                        break;
                    case 3:
                        break;
                }

                gameObject.transform.Rotate(new Vector3(0, 0, 1), sniffDragSwipeBounceLeft ? -2f : 2f);
            }
            gameObject.transform.localScale = new Vector3(_sniffOriScale.x * sniffDragSwipeWScaleAmt, _sniffOriScale.y * (2 - sniffDragSwipeWScaleAmt), _sniffOriScale.z);
            float hei = (backgroundHeight) * (1 - sniffDragSwipeWScaleAmt);
            gameObject.transform.localPosition = new Vector3(_sniffOriPosition.x, _sniffOriPosition.y + hei, _sniffOriPosition.z);
        }

        // Rotate animation: the offset swings by 0.05 per frame between the positive and negative
        // maximum. It is added straight onto the z component of the rest quaternion, without
        // normalizing.
        if (_sniff == SNIFF_TYPE_ROTATE)
        {//rotate
            if (_sniffFlag)
            {
                _sniffHorAmt += 0.05f;
                if (_sniffHorAmt > _sniffHorAmtMax)
                {
                    _sniffFlag = !_sniffFlag;
                }
            }
            else
            {
                _sniffHorAmt -= 0.05f;
                if (_sniffHorAmt < -_sniffHorAmtMax)
                {
                    _sniffFlag = !_sniffFlag;
                }
            }
            gameObject.transform.localRotation = new Quaternion(_sniffOriRotate.x, _sniffOriRotate.y, _sniffOriRotate.z + _sniffHorAmt, _sniffOriRotate.w);
            // Whenever the swing passes near zero, Random.Range(0, 4) returns 0 to 3, so there is
            // a one-in-four chance per such frame of stopping.
            if (_sniffHorAmt < 0.05f && _sniffHorAmt > -0.05f)
            {
                if (Random.Range(0, 4) == 1)
                {
                    StopSniff();
                }
            }
        }
    }

    /// <summary>
    /// Ends the current animation and restores the rest pose; it does nothing when no animation is
    /// running. StartMove and the fall methods call it so a move never begins from a squashed
    /// transform.
    /// </summary>
    public void StopSniff()
    {
        if (_sniff <= 0)
        {
            return;
        }
		if (_backupedPos == true) {
			gameObject.transform.localPosition = _sniffOriPosition;
			gameObject.transform.localScale = _sniffOriScale;
			gameObject.transform.localRotation = _sniffOriRotate;
            // This second scale assignment leaves the scale at (1, 1, 1), replacing the backed-up
            // scale written two lines above.
            gameObject.transform.localScale = new Vector3(1,1,1);
		}
        _sniff = SNIFF_TYPE_NONE;
    }

	void OnClick( ){
        
	}

    void OnHover(bool isOver)
    {
    }

    /// <summary>
    /// Direction of the first touch relative to where the last press began. With no active touch it
    /// returns TOUCH_DIRECTION_NONE, as on a mouse-only device.
    /// </summary>
    public int GetDragDirection()
    {
        int direction = TOUCH_DIRECTION_NONE;
        if (Input.touchCount > 0)
        {
            direction = CheckDirection(_touchStartPosition, Input.GetTouch(0).position);
        }
        return direction;
    }

	/// <summary>
	/// NGUI press callback. Presses are ignored while the engine is destroying pieces, while this
	/// piece moves, and when it is covered or chained.
	/// </summary>
	void OnPress( bool press ){
        
		if( GameEngine.GetInstance().DestroyingCubes == true ){ return; }

		if( _moving == true ){ return; }
		if( _covered == true ){ return; }
		if( IsChained() == true ){ return; }
		
        if (press)
        {
            // Only the press-down event starts a drag with the engine; release events skip this
            // but still reach NotifyClickCube below.
            GameEngine.GetInstance().NotifyDragStarted(_xCo, _yCo, gameObject);
        }

        // Set on both press and release; the touch loop below is what sets it back to false.
        _press = true;
		// A true result means the engine handled the click, so no touch start position is
		// recorded.
		if( GameEngine.GetInstance().NotifyClickCube(_xCo, _yCo, gameObject) == true ){
			return;
		}

        // Every touch is checked: a touch that just began becomes the drag start, and one that
        // ended clears the press flag. With several touches beginning in one frame, the last one
        // wins.
        if ( Input.touchCount > 0 ){
			for( int i = 0; i < Input.touchCount; i ++ ){
				if( Input.GetTouch(i).phase == TouchPhase.Began ){
					Debug.Log("OnPress  enter");
					_press = true;
					_touchStartPosition = Input.GetTouch(i).position;
				}
				if( Input.GetTouch(i).phase == TouchPhase.Ended ){
					Debug.Log("OnRelease  enter");
					_press = false;
				}
			}
		}
    }

    void OnGUI(){

    }

    /// <summary>
    /// Returns the dominant axis of the movement. Example: start (100, 100), end (130, 90) gives dx
    /// 30 and dy -10, so RIGHT. Ties and a zero vector fall to the vertical branch, and (0, 0)
    /// returns DOWN.
    /// </summary>
    private int CheckDirection(Vector3 start, Vector3 end)
    {
        Vector3 s = end - start;
        if (Mathf.Abs(s.x) > Mathf.Abs(s.y))
        {
            if (s.x > 0)
            {
                return TOUCH_DIRECTION_RIGHT;
            }
            else
            {
                return TOUCH_DIRECTION_LEFT;
            }
        }
        else
        {
            if (s.y > 0)
            {
                return TOUCH_DIRECTION_UP;
            }
            else
            {
                return TOUCH_DIRECTION_DOWN;
            }
        }
    }

    /// <summary>
    /// Charges CHUI_COST_CORNS through UserManager, then spawns the colour effect for types 1 to 7
    /// (6 and 7 share DestroyEffectOri). It sends gather bullets, clears the type, plays a sound,
    /// notifies the engine and destroys the piece at once, with no frame delay.
    /// </summary>
    private void DestroyByChui()
    {
        UserManager.GetInstance().UseCorns(UserManager.GetInstance().CHUI_COST_CORNS);
        GameObject splitEffect = null;
        switch (_type)
        {
            case 1:
                splitEffect = (GameObject)Instantiate(DestroyEffectRed);
                break;
            case 2:
                splitEffect = (GameObject)Instantiate(DestroyEffectPurple);
                break;
            case 3:
                splitEffect = (GameObject)Instantiate(DestroyEffectGreen);
                break;
            case 4:
                splitEffect = (GameObject)Instantiate(DestroyEffectYellow);
                break;
            case 5:
                splitEffect = (GameObject)Instantiate(DestroyEffectBlue);
                break;
            case 6:
                splitEffect = (GameObject)Instantiate(DestroyEffectOri);
                break;
            case 7:
                splitEffect = (GameObject)Instantiate(DestroyEffectOri);
                break;
        }

        // The effect is 0.1 nearer the camera on z and is not parented, so it outlives the piece.
        splitEffect.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z - 0.1f);
        InvokeCubeAttack();
        // InvokeCubeAttack must run before this, because it compares _type with the gather types
        // and SetCubeType(0) resets _type.
        SetCubeType(0);
        MusicManager.GetInstance().PlaySE(3, 100, 1);
        GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, gameObject, _lastCOX, _lastCOY, true);
        Destroy(gameObject); 
    }

    /// <summary>
    /// Runs the non-destroying branch of InvokeDestroyEffect, then reports the removal with the
    /// last landed cell. Unity's Destroy takes effect after the current frame's updates, so code
    /// after this call still runs on the object.
    /// </summary>
    private void NotifyDestroyed()
    {
        InvokeDestroyEffect();
        GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, gameObject, _lastCOX, _lastCOY, true);
        Destroy(gameObject);
    }

    /// <summary>
    /// Only a diamond piece reacts. It sends a bullet with the diamond sprite toward the top
    /// banner's diamond icon, 0.01 in front on z, then reports and destroys the piece.
    /// </summary>
    public void DiamondGather()
    {
        Debug.Log("GameCube  DiamondGather   enter");
        if (_type != (int)MapData.BLOCK_DIAMOND)
        {
            Debug.Log("GameCube  DiamondGather   type is not 100: type=" + _type);
            return;
        }
        GameObject gatherBullet = (GameObject)Instantiate(GatherBulletPrefab);
        gatherBullet.transform.parent = gameObject.transform.parent;
        gatherBullet.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z - 0.01f);
        gatherBullet.transform.localScale = new Vector3(1, 1, 1);
        GatherBullet gatherBulletRef;
        UISprite gcs = (UISprite)gatherBullet.transform.FindChild("s").GetComponent(typeof(UISprite));
        gcs.spriteName = "CubeDiamond";
        gatherBulletRef = (GatherBullet)gatherBullet.GetComponent(typeof(GatherBullet));
        gatherBulletRef.targetTransform = GameTopBannerView.GetInstance()._diamondSprite.transform;
        gatherBulletRef.cubeType = _type;

        GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, gameObject, _lastCOX, _lastCOY, true);
        Destroy(gameObject);
    }

    /// <summary>
    /// With destroying = true: spawns the split effect, reports and destroys the piece through
    /// NotifyDestroyed, plays a sound and shows and adds the score. With false: sends gather
    /// bullets, clears the type and calls NotifyDestroying. Both paths return false.
    /// </summary>
    private bool InvokeDestroyEffect(bool destroying=false)
    {
        GameObject destroyingEffect = null;
        if (destroying == true)
        {
            destroyingEffect = (GameObject)Instantiate(DestroyingEffectPrefab);
            // Parenting to the grandparent keeps the effect alive after this piece and its
            // children are destroyed.
            destroyingEffect.transform.parent = gameObject.transform.parent.parent;
            destroyingEffect.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z - 0.1f);

			destroyingEffect.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
			
            UISprite destroyingSprite = (UISprite)destroyingEffect.GetComponent(typeof(UISprite));
            // The sprite name is built before NotifyDestroyed, because that call resets _type to 0
            // through SetCubeType. Type 3 gives "split3".
            destroyingSprite.spriteName = "split"+_type;
            // This nested call runs the false branch below, so the destroying effect path also
            // sends gather bullets and calls NotifyDestroying.
            NotifyDestroyed();

            MusicManager.GetInstance().PlaySE(1, PENDING_DESTROY_FRAME_COUNT_FALL, 1);


            // Floating score label, one unit in front on z and scaled to 36, showing _fruitScore
            // (200 by default); the same amount goes to GameView.AddScore.
            GameObject fruitScoreEffect = (GameObject)Instantiate(FruitScorePrefab);
            fruitScoreEffect.transform.parent = gameObject.transform.parent.parent;
            fruitScoreEffect.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z - 1);
            fruitScoreEffect.transform.localScale = new Vector3(36, 36, 1);
            UILabel fruitScoreLabel = (UILabel)fruitScoreEffect.GetComponent(typeof(UILabel));
            fruitScoreLabel.text  = _fruitScore + "";
            GameView.GetInstance().AddScore(_fruitScore);

            
            return false;
        }

        InvokeCubeAttack();

        SetCubeType(0);

        // On this path destroyingEffect is still null, so the engine receives null for the effect.
        GameEngine.GetInstance().NotifyDestroying(_xCo, _yCo, destroyingEffect);
        return false;
    }

    /// <summary>
    /// Only in gather stage mode: for each of the engine's three gather slots whose type equals
    /// this piece's type, it sends a "Fruit" + type bullet toward that slot's banner icon. The
    /// checks are independent ifs, so a type assigned to two slots sends two bullets.
    /// </summary>
    private void InvokeCubeAttack()
    {
        GameObject gatherBullet = null;
        if (StageManager.GetInstance().StageMode != StageManager.STAGE_MODE_GATHER)
        {
            return;
        }
        
        GatherBullet gatherBulletRef;
        if (_type == GameEngine.GetInstance().GetGatherType(1))
        {
            gatherBullet = (GameObject)Instantiate(GatherBulletPrefab);
            gatherBullet.transform.parent = gameObject.transform.parent;
            
            gatherBullet.transform.position = gameObject.transform.position;
            gatherBullet.transform.localScale = new Vector3(1 , 1 , 1);
            UISprite gcs = (UISprite)gatherBullet.transform.FindChild("s").GetComponent(typeof(UISprite));
            gcs.spriteName = "Fruit" + _type;
            gatherBulletRef = (GatherBullet)gatherBullet.GetComponent(typeof(GatherBullet));
            gatherBulletRef.targetTransform = GameTopBannerView.GetInstance()._gatherFruit1.transform;
            gatherBulletRef.cubeType = _type;
        }
        if (_type == GameEngine.GetInstance().GetGatherType(2))
        {
            gatherBullet = (GameObject)Instantiate(GatherBulletPrefab);
            gatherBullet.transform.parent = gameObject.transform.parent;
            gatherBullet.transform.position = gameObject.transform.position;
            gatherBullet.transform.localScale = new Vector3(1, 1, 1);
            UISprite gcs = (UISprite)gatherBullet.transform.FindChild("s").GetComponent(typeof(UISprite));
            gcs.spriteName = "Fruit" + _type;
            gatherBulletRef = (GatherBullet)gatherBullet.GetComponent(typeof(GatherBullet));
            gatherBulletRef.targetTransform = GameTopBannerView.GetInstance()._gatherFruit2.transform;
            gatherBulletRef.cubeType = _type;
        }
        if (_type == GameEngine.GetInstance().GetGatherType(3))
        {
            gatherBullet = (GameObject)Instantiate(GatherBulletPrefab);
            gatherBullet.transform.parent = gameObject.transform.parent;
            gatherBullet.transform.position = gameObject.transform.position;
            gatherBullet.transform.localScale = new Vector3(1, 1, 1);
            UISprite gcs = (UISprite)gatherBullet.transform.FindChild("s").GetComponent(typeof(UISprite));
            gcs.spriteName = "Fruit" + _type;
            gatherBulletRef = (GatherBullet)gatherBullet.GetComponent(typeof(GatherBullet));
            gatherBulletRef.targetTransform = GameTopBannerView.GetInstance()._gatherFruit3.transform;
            gatherBulletRef.cubeType = _type;
        }
    }

    /// <summary>
    /// Starts a move toward the current target with a fresh speed factor; the passed vector is not
    /// used.
    /// </summary>
    public void SetOrignalPosition( Vector3 v ){
		_moving = true;
		_speedFactor = SPEED_FACTOR_STEP;
	}

	/// <summary>
	/// Only sets the target cell; nothing moves until StartMove, StartFall, FallClear or
	/// SetOrignalPosition sets _moving.
	/// </summary>
	public void SetGameCoordinate( int x , int y ){
		_xCo = x;
		_yCo = y;
	}

	/// <summary>
	/// fast scales only the starting factor: fast 2 starts at 2.16, and growth still multiplies by
	/// 1.08 per MoveSpeed read.
	/// </summary>
	public void StartMove( float fast = 1){ 
		StopSniff();
		_moving = true;
		_speedFactor = SPEED_FACTOR_STEP*fast; 		
	}

    /// <summary>
    /// Begins the fall and tells the engine which cell the piece held before, using the
    /// previous-arrival coordinates (-1, -1 if the piece has never landed).
    /// </summary>
    public void StartFall()
    {
        _moving = true;
        _falling = true;
        _speedFactor = SPEED_FACTOR_STEP;
        GameEngine.GetInstance().NotifyFalling(_prevCOX, _prevCOY, gameObject);
    }

    /// <summary>
    /// Distance for one step: _moveSpeed × deltaTime × _speedFactor, divided by 10 for a clearing
    /// fall and by 20 during a drag swipe. Each read also multiplies _speedFactor by 1.08, so
    /// reading it is not side-effect free.
    /// </summary>
    public float MoveSpeed{
        get{
            float s;
            if (_fallingClear == true)
            {
                s = _moveSpeed * Time.deltaTime * _speedFactor / 10.0f;
            }
            else if (sniffDragSwiping)
            {
                s = _moveSpeed * Time.deltaTime * _speedFactor / 20.0f;
            }
            else
            {
                s = _moveSpeed * Time.deltaTime * _speedFactor;
            }
            _speedFactor = _speedFactor * SPEED_FACTOR_STEP;
            return s;
        }
    }

    /// <summary>
    /// Lowers the target row index by n and switches to fall speed. Update calls StartFall three
    /// frames later, after any pending destroy has finished.
    /// </summary>
    public void FallNLevel( int n){
		_moveSpeed = GameEngine.GetInstance().GetCubeFallSpeed();

		_xCo -= n;
		_pendingFall = true;
		_pendingFallFrameCount = 0;

        StopSniff();
    }

    /// <summary>
    /// Same as FallNLevel(1).
    /// </summary>
    public void FallOneLevel()
    {
        _moveSpeed = GameEngine.GetInstance().GetCubeFallSpeed();

        _xCo--;
        _pendingFall = true;
        _pendingFallFrameCount = 0;

        StopSniff();
    }

    public int GetCubeType()
    {
        return _type;
    }


    //----------set type

    public void SetCubeType(int type , bool selected = false)
    {
        // Sets the type and the button and background sprites. Types 1 to 6 use "FruitN" or
        // "FruitNOff" by the selected flag; 7, 8 and the diamond have fixed sprites. The log fires
        // when the previous type, not the new one, was the diamond.
        if (_type == (int)MapData.BLOCK_DIAMOND)
        {
            Debug.Log("-----GameCube  SetCubeType  Type = " + type);
        }         
        _type = type;
        // Requires the "Background" child and a UIImageButton on this object. Normal, hover and
        // pressed sprites are set alike, so hovering and pressing do not change the picture.
        GameObject backgroudObject = gameObject.transform.FindChild("Background").gameObject;
        UIImageButton button = gameObject.GetComponent(typeof(UIImageButton)) as UIImageButton;
        UISprite sprite = backgroudObject.GetComponent(typeof(UISprite)) as UISprite;
        
        switch (_type)
        {
            case 1:
                if (selected)
                    {
                    button.normalSprite = "Fruit1";
                    button.hoverSprite = "Fruit1";
                    button.pressedSprite = "Fruit1";
                    sprite.spriteName = "Fruit1";
                }
                else
                {
                    button.normalSprite = "Fruit1Off";
                    button.hoverSprite = "Fruit1Off";
                    button.pressedSprite = "Fruit1Off";
                    sprite.spriteName = "Fruit1Off";
                }
                    
                break;
            case 2:
                if (selected)
                {
                    button.normalSprite = "Fruit2";
                    button.hoverSprite = "Fruit2";
                    button.pressedSprite = "Fruit2";
                    sprite.spriteName = "Fruit2";
                }
                else
                {
                    button.normalSprite = "Fruit2Off";
                    button.hoverSprite = "Fruit2Off";
                    button.pressedSprite = "Fruit2Off";
                    sprite.spriteName = "Fruit2Off";
                }
                    
                break;
            case 3:
                if (selected)
                {
                    button.normalSprite = "Fruit3";
                    button.hoverSprite = "Fruit3";
                    button.pressedSprite = "Fruit3";
                    sprite.spriteName = "Fruit3";
                }
                else
                {
                    button.normalSprite = "Fruit3Off";
                    button.hoverSprite = "Fruit3Off";
                    button.pressedSprite = "Fruit3Off";
                    sprite.spriteName = "Fruit3Off";
                }
                    
                break;
            case 4:
                if (selected)
                {
                    button.normalSprite = "Fruit4";
                    button.hoverSprite = "Fruit4";
                    button.pressedSprite = "Fruit4";
                    sprite.spriteName = "Fruit4";
                }
                else
                {
                    button.normalSprite = "Fruit4Off";
                    button.hoverSprite = "Fruit4Off";
                    button.pressedSprite = "Fruit4Off";
                    sprite.spriteName = "Fruit4Off";
                }
                    
                break;
            case 5:
                if (selected)
                {
                    button.normalSprite = "Fruit5";
                    button.hoverSprite = "Fruit5";
                    button.pressedSprite = "Fruit5";
                    sprite.spriteName = "Fruit5";
                }
                else
                {
                    button.normalSprite = "Fruit5Off";
                    button.hoverSprite = "Fruit5Off";
                    button.pressedSprite = "Fruit5Off";
                    sprite.spriteName = "Fruit5Off";
                }
                break;
            case 6:
                if (selected)
                {
                    button.normalSprite = "Fruit6";
                    button.hoverSprite = "Fruit6";
                    button.pressedSprite = "Fruit6";
                    sprite.spriteName = "Fruit6";
                }
                else
                {
                    button.normalSprite = "Fruit6Off";
                    button.hoverSprite = "Fruit6Off";
                    button.pressedSprite = "Fruit6Off";
                    sprite.spriteName = "Fruit6Off";
                }
                break;
            case 7:
                button.normalSprite = "JewelWhite";
                button.hoverSprite = "JewelWhite";
                button.pressedSprite = "JewelWhite";
                
                sprite.spriteName = "JewelWhite";
                break;
            case 8:
                button.normalSprite = "Jewel8";
                button.hoverSprite = "Jewel8";
                button.pressedSprite = "Jewel8";

                sprite.spriteName = "Jewel8";
                break;
            case (int)MapData.BLOCK_DIAMOND:
                button.normalSprite = "CubeDiamond";
                button.hoverSprite = "CubeDiamond";
                button.pressedSprite = "CubeDiamond";

                sprite.spriteName = "CubeDiamond";

                break;
            default:
                // Type 0 and any unlisted type remove the Background UISprite component itself,
                // not just its picture.
                Destroy(sprite);
                break;
        }
    }

    /// <summary>
    /// Creates the "Chain" child scaled to one tile on first use and reuses it afterwards; the
    /// sprite name "Chain1" marks the one-hit state.
    /// </summary>
    public void EnableChain1()
    {
        UISprite chainSprite = null;
        if (gameObject.transform.FindChild("Chain") == null)
        {

            GameObject backgroundObject = (GameObject)Instantiate(FruitChainPrefab);
            backgroundObject.transform.parent = gameObject.transform;
            backgroundObject.transform.localPosition = new Vector3(0, 0, 0);
			backgroundObject.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
            backgroundObject.name = "Chain";
            chainSprite = backgroundObject.GetComponent(typeof(UISprite)) as UISprite;
        }
        else
        {
            chainSprite = gameObject.transform.FindChild("Chain").GetComponent(typeof(UISprite)) as UISprite;
        }

        chainSprite.spriteName = "Chain1";
    }
    /// <summary>
    /// Same as EnableChain1 but marks "Chain2"; DestroyMe downgrades Chain2 to Chain1 and removes
    /// Chain1.
    /// </summary>
    public void EnableChain2()
    {
        UISprite chainSprite = null;
        if (gameObject.transform.FindChild("Chain") == null)
        {

            GameObject backgroundObject = (GameObject)Instantiate(FruitChainPrefab);
            backgroundObject.transform.parent = gameObject.transform;
            backgroundObject.transform.localPosition = new Vector3(0, 0, 0);
			backgroundObject.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
            backgroundObject.name = "Chain";
            chainSprite = backgroundObject.GetComponent(typeof(UISprite)) as UISprite;
        }
        else
        {
            chainSprite = gameObject.transform.FindChild("Chain").GetComponent(typeof(UISprite)) as UISprite;
        }

        chainSprite.spriteName = "Chain2";
    }
    /// <summary>
    /// Removes the chain child if present. Unity destroys it after the current frame's updates, so
    /// FindChild can still see it until then.
    /// </summary>
    public void DisableChain()
    {
        if (gameObject.transform.FindChild("Chain") == null)
        {
            return;
        }

        GameObject chainObject = gameObject.transform.FindChild("Chain").gameObject;

        Destroy(chainObject);
    }
    /// <summary>
    /// Reads chain state from the child's sprite name: "Chain1" gives true; no child or any other
    /// name gives false.
    /// </summary>
    public bool IsChain1() {
        if (gameObject.transform.FindChild("Chain") == null)
        {
            return false;
        }
        GameObject chainObject = gameObject.transform.FindChild("Chain").gameObject;
        UISprite sprite = chainObject.GetComponent(typeof(UISprite)) as UISprite;

        if (sprite.spriteName.Equals("Chain1"))
        {
            return true;
        }

        if (sprite.spriteName.Equals("Chain2"))
        {
            return false;
        }

        return false;
    }
    /// <summary>
    /// True only when the chain child's sprite name is "Chain2".
    /// </summary>
    public bool IsChain2() {
        if (gameObject.transform.FindChild("Chain") == null)
        {
            return false;
        }
        GameObject chainObject = gameObject.transform.FindChild("Chain").gameObject;
        UISprite sprite = chainObject.GetComponent(typeof(UISprite)) as UISprite;

        if (sprite.spriteName.Equals("Chain1"))
        {
            return false;
        }

        if (sprite.spriteName.Equals("Chain2"))
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// True when the chain sprite is "Chain1" or "Chain2"; OnPress ignores chained pieces.
    /// </summary>
    public bool IsChained()
    {
        if (gameObject.transform.FindChild("Chain") == null)
        {
            return false;
        }
        GameObject chainObject = gameObject.transform.FindChild("Chain").gameObject;
        UISprite sprite = chainObject.GetComponent(typeof(UISprite)) as UISprite;

        if (sprite.spriteName.Equals("Chain1"))
        {
            return true;
        }

        if (sprite.spriteName.Equals("Chain2"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes the object directly, without effects, scoring or any engine notification.
    /// </summary>
    public void DestroyMeIm()
    {
        if (this.gameObject != null)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Clears the once-per-cycle guard, so the next power hit on a trapped piece can add credit
    /// again.
    /// </summary>
    public void TrappedRefill()
    {
        _trappedFill = false;
    }

    private bool _trappedFill = false;
    /// <summary>
    /// Only types below 10 respond. DestroyMe runs first; for a trapped piece it only deselects, so
    /// the piece survives and, if the guard allows, gains one credit. Example: credit 4 of 5
    /// becomes 5, the piece is freed and RescueNum rises.
    /// </summary>
    public void DestroyMeByPower()
    {
        if (_type < 10)
        {
            DestroyMe();
            if (Trapped == true && _trappedFill == false)
            {
                Debug.Log("GameCube   trapped fruit  destroyed by power");
                // The setter redraws the overlays; Trapped = false runs after it, so the overlays
                // end hidden when the target is reached.
                TrappedCredit++;
                if ( TrappedCredit >= TargetTrappedCredit ){ 
                    Trapped = false;
                    StageManager.GetInstance().RescueNum++;
                }
                // Blocks further credit until TrappedRefill, even if more power hits arrive.
                _trappedFill = true;

                // The effect is parented to this piece at local z -1.
                GameObject trappedEffect = (GameObject)Instantiate(TrappedEffectPrefab);
                trappedEffect.transform.parent = gameObject.transform;
                trappedEffect.transform.localPosition = new Vector3(0, 0, -1);
                trappedEffect.transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }

    /// <summary>
    /// Entry point for destroying a piece. Trapped pieces are only deselected. A Chain1 piece loses
    /// its chain and a Chain2 piece drops to Chain1, and neither is removed. Any other piece starts
    /// the destroy sequence; a repeat call while pending only raises the delay.
    /// </summary>
    public void DestroyMe(int delayFrames = 0)
    {
        // Runs before every check below, so trapped and chained pieces also show the red effect.
        GameObject destroyingEffect = (GameObject)Instantiate(DestroyEffectRed);
        destroyingEffect.transform.position = gameObject.transform.position;
        StopSniff();
        if (Trapped == true)
        {
            if (Selected)
            {
                // Clears the direction line while the piece is still selected; SetSelectedType
                // does nothing once Selected is false.
                SetSelectedType(SELECTED_NONE);
                Selected = false;
            }
            return;
        }
        if (IsChain1() == true)
        {
            DisableChain();
            // The stage background for this cell is updated in step with the chain: blank once the
            // last chain is removed, Chain1 after a downgrade.
            StageManager.GetInstance().SetBackgroundBlank(_xCo, _yCo);
            SetSelectedType(SELECTED_NONE);
            Selected = false;
            GameEngine.GetInstance().NotifyCubeNChained(_xCo, _yCo, _type, gameObject);
            MusicManager.GetInstance().PlaySE(16, 100, 2);
        }
        else if (IsChain2() == true)
        {
            EnableChain1();
            SetSelectedType(SELECTED_NONE);
            Selected = false;
            StageManager.GetInstance().SetBackgroundChain1(_xCo, _yCo);
            MusicManager.GetInstance().PlaySE(16, 100, 2);
        }
        else
        {
            if (_pendingDestroy == true)
            {
                // Example: a pending destroy with delay 2 hit again with delay 5 keeps going with
                // delay 5; a later call with delay 1 changes nothing.
                if (delayFrames > _delayFrames) { 
                    _delayFrames = delayFrames;
                }
                return;
            }
            _delayFrames = delayFrames;
            _pendingDestroy = true;
            // The position is saved before InvokeDestroyEffect, which spawns effects and, through
            // NotifyDestroyed, reports and destroys the piece.
            lastPosition = gameObject.transform.localPosition;
            _pendingDestroyFrameCount = 0;
            InvokeDestroyEffect(true);
        }
    }

    /// <summary>
    /// Sends the piece below the board at y = -400 along the clearing path in Update; the speed
    /// factor is not reset here.
    /// </summary>
    public void FallClear()
    {
        _fallingClear = true;
        _moving = true;
    }

    public int GetCOX()
    {
        return _xCo;
    }

    public int GetCOY()
    {
        return _yCo;
    }

    public bool IsMoving()
    {
        return _moving;
    }

    /// <summary>
    /// Reports only the pending-destroy flag; a piece already passed to Destroy reads false once
    /// the flag is cleared.
    /// </summary>
    public bool IsDestroying()
    {
        return _pendingDestroy;
    }

    /// <summary>
    /// Includes the three-frame wait before StartFall, so the piece counts as falling as soon as a
    /// fall method is called.
    /// </summary>
    public bool IsFalling()
    {
        return _falling || _pendingFall;
    }

    /// <summary>
    /// -1 until the piece first arrives at a cell.
    /// </summary>
    public int GetPrevX(){
        return _prevCOX;
    }

    public int GetPrevY(){
        return _prevCOY;
    }
}
