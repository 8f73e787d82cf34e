/*
 * Runs the round flow around the board. It holds the stage, score and target, adds score and
 * passes each total to the top banner, and moves panels in and out with iTween. Most steps chain
 * through iTween completion callbacks named by string, so those names must match methods on this
 * object. The next stage panel scales in, calls NextStage, scales down and then starts the next
 * stage. Update counts frames after OnTimeupFadeInCompleteEx before it runs the time-up step, and
 * a _pause flag guards the pause, resume, restart and new game paths.
 */
using UnityEngine;

public class GameView : MonoBehaviour {
	/// <summary>
	/// Number of frames Update waits after OnTimeupFadeInCompleteEx. The step runs on frame 61,
	/// since the test is greater than.
	/// </summary>
	const int TIME_UP_LAST_FRAMES = 60;

	/// <summary>
	/// Set in Start; GetInstance returns null before that.
	/// </summary>
	static GameView _instance = null;

	public UIPanel _gameoverPanel;
	UIPanel _timeupPanel	=	null;
	Vector3 _timeupPanelOrigPosition;

	/// <summary>
	/// Private alias that Start sets to the public _gameoverPanel; every game over tween uses this
	/// one.
	/// </summary>
	UIPanel _gameOverPanel	=	null;
	
	public UIPanel _newScorePanel;
		
	public UIPanel _nextStagePanel;
	
	public UIPanel _completeLevelPanel;

	UIPanel _pausePanel = null;

	UILabel _scoreLabel = null;
	NumberLabel _scoreScript = null;
	
	public float tweenInTime = 2;
	public float tweenOutTime = 1;
	
	Vector3 _stagePanelPos = new Vector3(-55, 426, -1);
	
	/// <summary>
	/// Near-zero scale that panels shrink to when they scale out.
	/// </summary>
	Vector3 scaleToAmt = new Vector3(0.001f, 0.001f, 0.001f);
	
	/// <summary>
	/// Time-up countdown state. OnTimeupFadeInCompleteEx sets it, Update advances it, and
	/// OnTimeupFadeInComplete clears it so that the step runs once.
	/// </summary>
	bool timeupStart =	false;
	int timeupFrameCount = 0;
	
	/// <summary>
	/// True from GamePause until the resume finishes or a restart, new game or return to the menu
	/// clears it.
	/// </summary>
	bool _pause	=	false;

	void Start () {
		_instance = this;
		
		_pause	=	false;

		// These lookups go by name, so the scene's object names must match these strings.
		_timeupPanel	=	transform.FindChild("TimesUp-Panel").GetComponent(typeof(UIPanel)) as UIPanel;
		_timeupPanelOrigPosition	=	_timeupPanel.transform.localPosition;
		
		_pausePanel	=	transform.FindChild("Pause-Panel").GetComponent(typeof(UIPanel)) as UIPanel;
		_gameOverPanel	=	_gameoverPanel;

		_scoreLabel = GameObject.Find("GameScore-Label").GetComponent(typeof(UILabel)) as UILabel;
		_scoreScript = _scoreLabel.GetComponent(typeof(NumberLabel)) as NumberLabel;
	}
	
	void Update () {
		if(timeupStart){
			timeupFrameCount ++;
			if(timeupFrameCount > TIME_UP_LAST_FRAMES){
				OnTimeupFadeInComplete();
			}
		}
	}
	
	void OnApplicationPause(bool pause) {  
	}	
	
	void OnApplicationFocus(bool hasFocus)
	{
	}
	
	public static GameView GetInstance()
	{
		return _instance;
	}

	/// <summary>
	/// First of three steps: the panel scales in, OnGameOverScaleInComplete scales it out, and
	/// OnGameOverScaleOutComplete ends the game and shows view 1.
	/// </summary>
	public void TimeUp(){
		Debug.Log("TimeUp  enter");
		iTween.ScaleTo(_gameOverPanel.gameObject, iTween.Hash("scale", new Vector3(1f,1f,1f), "time", tweenInTime, "islocal", true,
									 "onComplete", "OnGameOverScaleInComplete", "onCompleteTarget", this.gameObject));
	}
	
	public void OnGameOverScaleInComplete()
	{
		Debug.Log("OnGameOverScaleInComplete  enter");
		iTween.ScaleTo(_gameOverPanel.gameObject, iTween.Hash("scale", scaleToAmt, "time", tweenOutTime, "islocal", true,
									 "onComplete", "OnGameOverScaleOutComplete", "onCompleteTarget", this.gameObject));
	}
	
	public void OnGameOverScaleOutComplete()
	{
		Debug.Log("OnGameOverScaleOutComplete  enter");
		GameEngine.GetInstance().GameDestroy();
		UIManager.GetInstance().ShowView(1);
	}
	
	/// <summary>
	/// Starts the frame countdown instead of a tween. Update calls OnTimeupFadeInComplete once the
	/// count passes TIME_UP_LAST_FRAMES.
	/// </summary>
	public void OnTimeupFadeInCompleteEx(){
		this.timeupStart	=	true;
		this.timeupFrameCount	=	0;
	}
	
	public void StageLose()
	{
		Debug.Log("StageLose=================enter");
		// show failed window
		MessageWindow.GetInstance().StageFailed();
	}
	
	/// <summary>
	/// Ends the board, preloads the pass panel and shows it as view 8, then records the score and
	/// unlocks the next stage.
	/// </summary>
	public void StageVictory()
	{
		GameEngine.GetInstance().GameDestroy();
		StagePassPanel.GetInstance().PanelPreload();
		UIManager.GetInstance().ShowView(8);
		MusicManager.GetInstance().PlaySE(12);
		// The final score goes to the global board, Game Center and the local board.
		HighScoreGlobal.GetInstance().UpdateHighScore(_score);
		HighScoreGlobal.GetInstance().SubmitLocalScore(_score, UserManager.GetInstance().GetUserName());
		// The map marker moves on only while the won stage is above the highest one.
		FacebookPlayer.GetInstance().GotoStage(UserManager.GetInstance().Stage);
		
		// Unlocks the stage after the won one and refreshes its map marker. HighestStage is set to
		// the won stage as it stands.
		StageManager.SetStageLocked(UserManager.GetInstance().Stage+1,false);
		StageManager.HighestStage	=	UserManager.GetInstance().Stage;
		MapPanel.GetInstance().UpdateStageStatus(UserManager.GetInstance().Stage+1);
		
		// The interstitial is shown only when ads are not disabled for the user.
		if(UserManager.GetInstance().AdDisabled == false){
			Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@  Start  call ChartBoost init");
			AdBannerManager.GetInstance().ShowInterstitialAD();
		}
	}
	
	/// <summary>
	/// Advances StageManager before the panel shrinks; OnCompleteLevelFadeOutComplete then calls
	/// GameClear.
	/// </summary>
	public void OnCompleteLevelFadeInComplete()
	{
		StageManager.GetInstance().GotoNextStage();
		iTween.ScaleTo(_completeLevelPanel.gameObject, iTween.Hash("scale", scaleToAmt, "time", tweenOutTime, "islocal", true,
									 "onComplete", "OnCompleteLevelFadeOutComplete", "onCompleteTarget", this.gameObject));
	}
	
	public void NotifyGameClearFinishExt(){
		UIManager.GetInstance().ShowView(2);
		(_nextStagePanel.GetComponent(typeof(NextStageClick)) as NextStageClick).SetStage(_stage+1);
		_nextStagePanel.transform.localPosition = new Vector3(0, 0, -2);
		iTween.ScaleTo(_nextStagePanel.gameObject, iTween.Hash("scale", new Vector3(1f,1f,1f), "time", tweenInTime, "islocal", true,
									 "onComplete", "OnNextStagePanelFadeInComplete", "onCompleteTarget", this.gameObject));
	}
	
	/// <summary>
	/// Every eighth stage starting at 1 (1, 9, 17) goes to view 7. Other stages show the next stage
	/// panel for _stage + 1.
	/// </summary>
	public void NotifyGameClearFinish()
	{
		Debug.Log("NotifyGameClearFinish   stage=" + UserManager.GetInstance().Stage);
		if (UserManager.GetInstance().Stage % 8 == 1){
			GameEngine.GetInstance().GameDestroy();
			UIManager.GetInstance().ShowView(7);
		}else{
			GameEngine.GetInstance().GameDestroy();
			(_nextStagePanel.GetComponent(typeof(NextStageClick)) as NextStageClick).SetStage(_stage+1);
			_nextStagePanel.transform.localPosition = new Vector3(0, 0, -2);
			iTween.ScaleTo(_nextStagePanel.gameObject, iTween.Hash("scale", new Vector3(1f,1f,1f), "time", tweenInTime, "islocal", true,
										 "onComplete", "OnNextStagePanelFadeInComplete", "onCompleteTarget", this.gameObject));
		}
	}
	
	public void OnCompleteLevelFadeOutComplete()
	{
		GameEngine.GetInstance().GameClear();

	}
	
	/// <summary>
	/// Clears timeupStart first so that Update does not call this again.
	/// </summary>
	public void OnTimeupFadeInComplete()
	{
		timeupStart	=	false;		
		GameEngine.GetInstance().GameDestroy();

		iTween.MoveTo(_timeupPanel.gameObject, iTween.Hash("position", new Vector3(-768, 0, 0), "time", 2, "islocal", true,
														"onComplete", "OnTimeupFadeOutComplete", "onCompleteTarget", this.gameObject));
		
		// With a score below target, a score at least equal to the saved high score, ties
		// included, is stored and the new score panel is shown; otherwise the game over panel is
		// shown. A score at or above target moves neither panel.
		if (_score < _target)
		{
	        if (_score >= UserManager.GetInstance().GetHighScore())
	        {
	           UserManager.GetInstance().SetNewHighScore(_score);
	            
				iTween.MoveTo(_newScorePanel.gameObject, iTween.Hash("position", new Vector3(0, 0, -2), "time", 2, "islocal", true,
															  "onComplete", "OnNewScorePanelFadeInComplete", "onCompleteTarget", this.gameObject));
	        }
	        else
	        {	
				iTween.MoveTo(_gameOverPanel.gameObject, iTween.Hash("position", new Vector3(0, 0, -2), "time", 2, "islocal", true));
	        }
		}
        
	}
	
	public void OnGameOverPanelFadeOutComplete()
	{
		GameEngine.GetInstance().GameStart();
	}
	
	public void OnGameOverPanelFadeInComplete()
	{
	}

	public void OnTimeupFadeOutComplete()
	{
	}
	
	public void OnNextStagePanelFadeInComplete()
	{
		NextStage();
	}
	
	/// <summary>
	/// Last step of the next stage chain. It advances _stage, copies it to UserManager, resets the
	/// score display at once and starts the engine.
	/// </summary>
	public void OnNextStagePanelFadeOutComplete()
	{
		_stage ++;
		UserManager.GetInstance().Stage = _stage;
		_scoreScript.SetNumberIm(0);
		GameEngine.GetInstance().GameStart();
	}
	
	public void FirstStage()
	{
	}
	
	public void NextStage()
	{
		MusicManager.GetInstance().PlaySE(15);
		iTween.ScaleTo(_nextStagePanel.gameObject, iTween.Hash("scale", new Vector3(0.2f,0.2f,0.2f), "time", tweenOutTime, "islocal", true,
									 "onComplete", "OnNextStagePanelFadeOutComplete", "onCompleteTarget", this.gameObject));
	}
	
	/// <summary>
	/// Pauses only while the game clock runs, the pause menu is not already up and the engine is
	/// not already paused. Each failed check returns silently.
	/// </summary>
	public void GamePause()
	{
		if (!GameEngine.GetInstance().GameTimePlaying()){
			return;
		}
		
		if (_pause){
			return;
		}
		
		if (GameEngine.GetInstance().IsGamePause()){
			return;
		}
		
		GameEngine.GetInstance().GamePause();
				
		_pause = true;
		iTween.MoveTo(_pausePanel.gameObject, iTween.Hash("position", new Vector3(0, 0, -2), "time", 1, "islocal", true
																));
	}
	/// <summary>
	/// RestartLevel and NewGame work only from the pause menu. Both clear _pause at once and end
	/// the board.
	/// </summary>
	public void RestartLevel()
	{
		if (!_pause)
			return;
			
		_pause = false;
		iTween.MoveTo(_pausePanel.gameObject, iTween.Hash("position", new Vector3(-768, 0, 0), "time", 1, "islocal", true
																));
		GameEngine.GetInstance().GameDestroy();
		UIManager.GetInstance().ShowView(2);
	}
	
	public void NewGame()
	{
		if (!_pause)
			return;
			
		_pause = false;
		iTween.MoveTo(_pausePanel.gameObject, iTween.Hash("position", new Vector3(-768, 0, 0), "time", 1, "islocal", true
																));
		GameEngine.GetInstance().GameDestroy();
		GameStart();
	}
	
	public void OnPausePanelFadeOutCompleteForNewGame()
	{
    }
	
	/// <summary>
	/// Leaves _pause true until the slide-out completes, so a second pause cannot start mid-slide.
	/// OnPausePanelFadeOutComplete then resumes the engine and clears the flag.
	/// </summary>
	public void GameResume()
	{
		if (!_pause)
			return;
			
		iTween.MoveTo(_pausePanel.gameObject, iTween.Hash("position", new Vector3(-768, 0, 0), "time", 1, "islocal", true
																					, "onComplete", "OnPausePanelFadeOutComplete", "onCompleteTarget", this.gameObject
																));
	}
	
	public void OnPausePanelFadeOutComplete()
	{
		GameEngine.GetInstance().GameResume();
		_pause = false;
	}
	
	/// <summary>
	/// Shows the kept _score instead of resetting it, and goes to stage 1 without starting the
	/// engine.
	/// </summary>
	public void GameStartFromRecord()
	{
		_stage = 1;
		
		_scoreScript.SetNumberIm(_score);
		
		StageManager.GetInstance().GotoStage(1);
	}
	
	public void GameStartFromStage(int stage)
	{
		Debug.Log("GameStartFromStage  enter  stage=" + stage);
		_stage = stage;
		_score = 0;
		
		_scoreScript.SetNumberIm(0);
		
		StageManager.GetInstance().GotoStage(stage);
		
		GameEngine.GetInstance().GameStart();
	}
	
	/// <summary>
	/// Sets _stage to 0 so the panel offers stage 1. The chain through NextStage and
	/// OnNextStagePanelFadeOutComplete then raises _stage to 1 and starts the engine.
	/// </summary>
	public void GameStart()
	{
		Debug.Log("GameStart   enter");
		_stage = 0;
		_score = 0;
		
		_scoreScript.SetNumberIm(0);
		
		(_nextStagePanel.GetComponent(typeof(NextStageClick)) as NextStageClick).SetStage(_stage+1);
		_nextStagePanel.transform.localPosition = new Vector3(0, 0, -2);
		iTween.ScaleTo(_nextStagePanel.gameObject, iTween.Hash("scale", new Vector3(1f,1f,1f), "time", tweenInTime, "islocal", true,
									 "onComplete", "OnNextStagePanelFadeInComplete", "onCompleteTarget", this.gameObject));
	}
	
	public void Replay()
	{
		GameStart();
	}
	
	public void BackMainMenuEx()
	{
		iTween.MoveTo(_pausePanel.gameObject, iTween.Hash("position", 
														new Vector3(-768, 0, 0), "time", 2, "islocal", true));
		
		_pause = false;
		
		UIManager.GetInstance().ShowView(1);	
	}
	
	/// <summary>
	/// Slides the game over panel to x 768 and returns to view 1.
	/// </summary>
	public void BackMainMenu()
	{
		iTween.MoveTo(_gameOverPanel.gameObject, iTween.Hash("position", new Vector3(768, 0, 0), "time", 2, "islocal", true));
		UIManager.GetInstance().ShowView(1);	
	}
	
	/// <summary>
	/// Saves the entered name, slides the new score panel away and brings the game over panel in.
	/// </summary>
	public void NewScoreInputComplete(string name)
	{
		UserManager.GetInstance().SetUserName(name);

		iTween.MoveTo(_newScorePanel.gameObject, iTween.Hash("position", new Vector3(-768, 0, 0), "time", 2, "islocal", true,
															  "onComplete", "OnNewScorePanelFadeInComplete", "onCompleteTarget", this.gameObject));

		iTween.MoveTo(_gameOverPanel.gameObject, iTween.Hash("position", new Vector3(0, 0, -2), "time", 2, "islocal", true
																			));
	}
	
	private int _stage = 0;
	public int Stage
	{
		get { return _stage; }
		set { _stage = value; }
	}
	
	private int _target = 0;
	public int Target
	{
		get { return _target; }
		set { _target = value; }
	}
	
	private int _score = 0;
	public int Score
	{
		get { return _score; }
		set { _score = value; }
	}
	
	/// <summary>
	/// Values of 0 or less are ignored. A value above 80 adds a praise line, and the highest
	/// matching threshold wins: 250 gives Excelent!, while exactly 80 gives none.
	/// </summary>
	public void AddScoreByCombo(int v)
	{
		if (v <= 0)
			return;
		FloatingTextManager.GetInstance().DisplayTextAt(transform, 280, 280, "+"+v);
		if (v > 300){
			FloatingTextManager.GetInstance().DisplayTextAt(transform, 220, 200, "Wowooooo!", 1.5f, 0.2f);
		}else if (v > 200){
			FloatingTextManager.GetInstance().DisplayTextAt(transform, 220, 200, "Excelent!", 1.5f, 0.2f);
		}else if (v > 120){
			FloatingTextManager.GetInstance().DisplayTextAt(transform, 220, 200, "Great!", 1.5f, 0.2f);
		}else if (v > 80){
			FloatingTextManager.GetInstance().DisplayTextAt(transform, 220, 200, "Good!", 1.5f, 0.2f);
		}
		AddScore(v);
	}
	
	/// <summary>
	/// Every score change goes through here, so the top banner's stars, slider and goal text follow
	/// each new total.
	/// </summary>
	public void AddScore(int v)
	{
		_score += v;
		_scoreScript.SetNumber(_score);
		GameTopBannerView.GetInstance().UpdateStars(_score);
	}
}
