/*
 * A single scene-wide instance spawns popup windows and banners from prefabs as its own children
 * and animates them with iTween. Most animated windows enter from y=1136 (local) and drop to
 * -boundValue, a 40-unit overshoot. They then settle at 0. Closing reverses this: a dip to
 * -boundValue, a rise to 1136 or 1400, then destruction in a completion callback. iTween finds
 * each next step by the method name passed as "onComplete" on this gameObject, so renaming a
 * callback silently breaks its chain. Each window kind has its own field, which stays non-null
 * while that window exists, and Show methods use it to refuse duplicates.
 */
using UnityEngine;

public class MessageWindow : MonoBehaviour {

	/// <summary>
	/// Returns the instance stored in Start, so it is null until this component's Start has run.
	/// </summary>
	static public MessageWindow GetInstance(){
		return _instance;
	}
	/// <summary>
	/// Window type codes stored in _type and read back through Type; the message and warning
	/// windows take these values.
	/// </summary>
	public const int MESSAGE_WINDOW_NEW_GAME_CONFIRM=1;
	public const int MESSAGE_WINDOW_BUY_CORNS_CONFIRM=2;
	public const int MESSAGE_WINDOW_WARNING=3;	
		
	public const int MESSAGE_WINDOW_PRUCHASE_CORNS=4;
	public const int MESSAGE_WINDOW_PURCHASE_IN_GAME=5;
	public const int MESSAGE_WINDOW_CUSTOMER_REVIEW=6;

	public const int MESSAGE_WINDOW_EXIT_GAME_CONFIRM=7;
	public const int MESSAGE_WINDOW_QUIT_GAME=8;
	public enum WINDOWTYPE { FREELIFE = 11, PURCHASELINE, PURCHASEGOLD, RATE, LOGOUT } // no window's Type takes these yet (it is 3 or 4)
	/// <summary>
	/// Seconds per tween leg; banners use tweenTime*2, so each of their legs takes 0.4 s.
	/// </summary>
	private float tweenTime=0.2f;
	/// <summary>
	/// Overshoot distance: an entering window passes y=-40 before settling at 0, and a closing
	/// window dips to -40 before rising off screen.
	/// </summary>
	private float boundValue=40;
	/// <summary>
	/// Frames a settled banner stays up before Update closes it; the count is per frame, so the
	/// time shown depends on the frame rate (about 1.7 s at 60 fps).
	/// </summary>
	public const int BANNER_FRAME_MAX=100;
	/// <summary>
	/// Prefabs assigned in the inspector; each Show method instantiates one of them.
	/// </summary>
	public GameObject messageWindowPrefab;
	public GameObject warningWindowPrefab;

	public GameObject goldCornsPurchaseWindowPrefab;
	public GameObject lifePurchaseWindowPrefab;
	public GameObject stageFailedWindowPrefab;

	public GameObject friendAppRequestWindowPrefab;

	public GameObject settingWindowPrefab;

	public GameObject stageTargetBannerPrefab;
	public GameObject splashTimeBannerPrefab;
	public GameObject pauseWindowPrefab;
	public GameObject reviewWindowPrefab;
	void Start(){
		// The last instance to start becomes the one returned by GetInstance.
		_instance=this;
	}

	/// <summary>
	/// Drives two frame counters. Each counter is started by an in-tween completion callback and
	/// triggers its banner's close once it passes its limit.
	/// </summary>
	void Update() {
		if (_showBanner){
			_bannerIndex+=1;

			// Fires on frame 101 after the banner settled, because the check is strictly greater
			// than 100.
			if (_bannerIndex>BANNER_FRAME_MAX){
				_showBanner=false;
				// Timed training banners also close through this path, so their close ends in
				// OnCloseBannerComplete2 and never in CheckNextTrainingStep.
				CloseStageTargetBanner();
			}
		}

		if (_splashTimeBanner){
			_splashTimeBannerIndex+=1;
			
			// The splash time banner uses a fixed 50-frame limit, so it closes on frame 51.
			if (_splashTimeBannerIndex>50){
				_splashTimeBanner=false;
				CloseSplashTimeBanner();
			}
		}
	}

	public void ShowWarning(string message){

		// The warning shares _window with ShowMessage, so Hide removes any earlier message or
		// warning first. Any _dialog is destroyed at once, with no out tween.
		Hide ();
		if (_dialog!=null){
			
			Destroy (_dialog);
			_dialog=null;
		}
		// Shown without a tween, directly at its final spot.
		_window = Instantiate(warningWindowPrefab) as GameObject;
		
		// Setting parent keeps the world transform, so scale and position are reset afterwards to
		// make them relative to this object.
		_window.transform.parent = this.transform;
		_window.transform.localScale = new Vector3 (1, 1, 1);
		_window.transform.localPosition = new Vector3 (0, 0, -12);
		
		// The prefab must have a child named "Message-Label" carrying a UILabel; otherwise this
		// line throws a null reference.
		UILabel label = _window.transform.FindChild("Message-Label").GetComponent (typeof(UILabel)) as UILabel;
		label.text=message;
		
		_type = MESSAGE_WINDOW_WARNING;
		
		
		
	}
	//显示弹出窗口
	public void ShowMessage(string title,string message,int type){
		
		// Works like ShowWarning but uses the message prefab at z -8 and stores the caller's type
		// code, which Type then reports.
		Hide ();
		if (_dialog!=null){
			
			Destroy (_dialog);
			_dialog=null;
		}
		_window = Instantiate(messageWindowPrefab) as GameObject;
		
		_window.transform.parent = this.transform;
		_window.transform.localScale = new Vector3 (1, 1, 1);
		_window.transform.localPosition = new Vector3 (0, 0, -8);
		
		UILabel label = _window.transform.FindChild("Message-Label").GetComponent (typeof(UILabel)) as UILabel;
		label.text=message;
		
		_type = type;
		
		
	}

	
	//某一关游戏开始
	public void CloseStagePlayDialog(){
		
		// First out leg; the null check covers only this start, and the callbacks assume the
		// dialog still exists.
		if (_stagePlayDialog != null) {
			iTween.MoveTo (_stagePlayDialog, 
			               iTween.Hash ("position", new Vector3 (0, -boundValue, -8), "time", tweenTime, "islocal", true,"onComplete","OnOutComplete11","onCompleteTarget",gameObject));
			
		}
		
	}
	/// <summary>
	/// Second out leg carries the dialog off screen to y=1136; OnOutComplete12 then destroys it.
	/// </summary>
	void OnOutComplete11(){
		iTween.MoveTo (_stagePlayDialog, 
		               iTween.Hash ("position", new Vector3 (0, 1136, -8), "time", tweenTime, "islocal", true,"onComplete","OnOutComplete12","onCompleteTarget",gameObject));		
	}
	void OnOutComplete12(){		
		if (_stagePlayDialog != null) {
			Destroy (_stagePlayDialog);
			_stagePlayDialog=null;
		}
	}

	public void ShowStagePlayDialog(){
		
	}
	/// <summary>
	/// Final in leg for the stage play dialog; it lands at z -9.
	/// </summary>
	public void OnInComplete11(){
		iTween.MoveTo (_stagePlayDialog, 
		               iTween.Hash ("position", new Vector3 (0, 0, -9), "time", tweenTime, "islocal", true));
	}
	//某关游戏通过
	public void ShowGamePassDialog(){
	
	}
	public void AddBonus(){
		
	}
	/// <summary>
	/// Runs after OnStagePassInComplete has settled _dialog, so the bonus step comes only once the
	/// dialog is still.
	/// </summary>
	void OnStagePassInComplete1(){
		AddBonus();
	}
	void OnStagePassInComplete(){
		// Settles _dialog at y=0 and then chains into OnStagePassInComplete1.
		iTween.MoveTo (_dialog, 
		               iTween.Hash ("position", new Vector3 (0, 0, -8), "time", tweenTime, "islocal", true,"onComplete","OnStagePassInComplete1","onCompleteTarget",gameObject));
	}

	public void ShowStagePass(int s){
		
	}
	void OnInComplete1(){
		// Final settle leg for _dialog, with no further callback.
		iTween.MoveTo (_dialog, 
		               iTween.Hash ("position", new Vector3 (0, 0, -8), "time", tweenTime, "islocal", true));
	}

	public void ShowPauseDialog(){
		
	}



	//显示重复足迹提示
	public void ShowStepUp(){


	}
	//限时消除计时到0
	public void ShowTimeUp(){
		
	}
	//关闭任何弹出窗口
	public void CloseDialog(){
			
		// Does nothing when _dialog is null. The Close methods of other windows call this
		// afterwards, so it only has an effect when a _dialog is present.
		if (_dialog != null) {
			iTween.MoveTo (_dialog, 
			               iTween.Hash ("position", new Vector3 (0, -boundValue, -8), "time", tweenTime, "islocal", true,"onComplete","OnOutComplete1","onCompleteTarget",gameObject));
			
		}
	}
	/// <summary>
	/// Second leg of the _dialog close; OnOutComplete2 destroys the dialog once it is off screen.
	/// </summary>
	void OnOutComplete1(){
		Debug.Log ("OnOutComplete1 enter");
		iTween.MoveTo (_dialog, 
		               iTween.Hash ("position", new Vector3 (0, 1136, -8), "time", tweenTime, "islocal", true,"onComplete","OnOutComplete2","onCompleteTarget",gameObject));		
	}
	void OnOutComplete2(){
		Debug.Log ("OnOutComplete2 enter");
		if (_dialog != null) {
			Debug.Log ("OnOutComplete2 destroy dialog");
			Destroy (_dialog);
			_dialog=null;
		}
	}

	//ReviewWindow
	public void CloseReviewWindow(){
		// Close chain for the review window: dip to -40, rise to 1400 (above the 1136 start), then
		// destroy and CloseDialog.
		iTween.MoveTo (_reviewWindow, 
		               iTween.Hash ("position", new Vector3 (0, -boundValue, -11), "time", tweenTime, "islocal", true,"onComplete","OnCloseReviewWindowComplete1","onCompleteTarget",gameObject));
		
	}

	void OnCloseReviewWindowComplete1(){		
		iTween.MoveTo (_reviewWindow, 
		               iTween.Hash ("position", new Vector3 (0, 1400, -11), "time", tweenTime, "islocal", true,"onComplete","OnCloseReviewWindowComplete2","onCompleteTarget",gameObject));		
	}
	void OnCloseReviewWindowComplete2(){
		if (_reviewWindow != null) {
			Destroy (_reviewWindow);
			_reviewWindow=null;
		}
		
		CloseDialog();
	}

	public void ShowReviewWindow(){
		// Only one review window at a time; a repeat call while one exists does nothing.
		if (_reviewWindow != null) {
			return;
		}
		
		Hide();
		_reviewWindow = Instantiate(reviewWindowPrefab) as GameObject;
		
		_reviewWindow.transform.parent = this.transform;
		_reviewWindow.transform.localScale = new Vector3 (1, 1, 1);
		_reviewWindow.transform.localPosition = new Vector3 (0, 1136, -11);
		// Z stays -11 through the overshoot; the settle leg in OnReviewWindowInComplete1 changes
		// it to -10.
		iTween.MoveTo (_reviewWindow, 
		               iTween.Hash ("position", new Vector3 (0, -boundValue, -11), "time", tweenTime, "islocal", true,"onComplete","OnReviewWindowInComplete1","onCompleteTarget",gameObject));
		
		
	}
	void OnReviewWindowInComplete1(){
		Debug.Log ("OnOutComplete1 enter");
		iTween.MoveTo (_reviewWindow, 
		               iTween.Hash ("position", new Vector3 (0, 0, -10), "time", tweenTime, "islocal", true,"onComplete","OnReviewWindowInComplete2","onCompleteTarget",gameObject));		
	}
	void OnReviewWindowInComplete2(){

	}


	//Close pause window	
	public void ClosePauseWindow(){
		// Same two-leg close as the review window. The game stays paused until the window is
		// destroyed.
		iTween.MoveTo (_pauseWindow, 
		               iTween.Hash ("position", new Vector3 (0, -boundValue, -11), "time", tweenTime, "islocal", true,"onComplete","OnClosePauseWindowComplete1","onCompleteTarget",gameObject));
		
	}
	
	void OnClosePauseWindowComplete1(){		
		iTween.MoveTo (_pauseWindow, 
		               iTween.Hash ("position", new Vector3 (0, 1400, -11), "time", tweenTime, "islocal", true,"onComplete","OnClosePauseWindowComplete2","onCompleteTarget",gameObject));		
	}
	void OnClosePauseWindowComplete2(){
		if (_pauseWindow != null) {
			Destroy (_pauseWindow);
			_pauseWindow=null;
		}

		CloseDialog();
		// Resume waits until after both out legs (0.4 s in total), so play does not restart while
		// the window is still sliding.
		GameEngine.GetInstance().GameResume();
	}
	
	public void ShowPauseWindow(){
		if (_pauseWindow != null) {
			return;
		}
		
		Hide();
		// Pauses before the window exists, so the game is already stopped while the window slides
		// in.
		GameEngine.GetInstance().GamePause();
		_pauseWindow = Instantiate(pauseWindowPrefab) as GameObject;
		
		_pauseWindow.transform.parent = this.transform;
		_pauseWindow.transform.localScale = new Vector3 (1, 1, 1);
		_pauseWindow.transform.localPosition = new Vector3 (0, 1136, -11);
		iTween.MoveTo (_pauseWindow, 
		               iTween.Hash ("position", new Vector3 (0, -boundValue, -11), "time", tweenTime, "islocal", true,"onComplete","OnPauseWindowInComplete1","onCompleteTarget",gameObject));
		
		
	}
	void OnPauseWindowInComplete1(){
		Debug.Log ("OnOutComplete1 enter");
		iTween.MoveTo (_pauseWindow, 
		               iTween.Hash ("position", new Vector3 (0, 0, -10), "time", tweenTime, "islocal", true,"onComplete","OnPauseWindowInComplete2","onCompleteTarget",gameObject));		
	}
	void OnPauseWindowInComplete2(){

	}




	////Close SplashTimeBanner
	public void CloseSplashTimeBanner(){
		// Close chain for the splash time banner, started by Update after 50 frames.
		iTween.MoveTo (_splashTimeBannerObject, 
		               iTween.Hash ("position", new Vector3 (0, -boundValue, -11), "time", tweenTime, "islocal", true,"onComplete","OnCloseSplashTimeBannerComplete1","onCompleteTarget",gameObject));
		
	}
	
	void OnCloseSplashTimeBannerComplete1(){		
		iTween.MoveTo (_splashTimeBannerObject, 
		               iTween.Hash ("position", new Vector3 (0, 1400, -11), "time", tweenTime, "islocal", true,"onComplete","OnCloseSplashTimeBannerComplete2","onCompleteTarget",gameObject));		
	}
	void OnCloseSplashTimeBannerComplete2(){
		if (_splashTimeBannerObject != null) {
			Destroy (_splashTimeBannerObject);
			_splashTimeBannerObject=null;
		}
		
		CloseDialog();
		// Splash time is announced only after the banner is gone.
		GameEngine.GetInstance().NotifySplashTimeStart();
	}
	
	public void ShowSplashTimeBanner(){
		if (_splashTimeBannerObject != null) {
			return;
		}
		
		Hide();
		// The sound starts together with the slide-in, not after it.
		MusicManager.GetInstance().PlaySE (10, BANNER_FRAME_MAX, 2);
		_splashTimeBannerObject = Instantiate(splashTimeBannerPrefab) as GameObject;
		
		_splashTimeBannerObject.transform.parent = this.transform;
		_splashTimeBannerObject.transform.localScale = new Vector3 (1, 1, 1);
		_splashTimeBannerObject.transform.localPosition = new Vector3 (0, 1136, -11);
		iTween.MoveTo (_splashTimeBannerObject, 
		               iTween.Hash ("position", new Vector3 (0, -boundValue, -11), "time", tweenTime, "islocal", true,"onComplete","OnSplashTimeBannerInComplete1","onCompleteTarget",gameObject));
		
		
	}
	void OnSplashTimeBannerInComplete1(){
		iTween.MoveTo (_splashTimeBannerObject, 
		               iTween.Hash ("position", new Vector3 (0, 0, -10), "time", tweenTime, "islocal", true,"onComplete","OnSplashTimeBannerInComplete2","onCompleteTarget",gameObject));		
	}
	void OnSplashTimeBannerInComplete2(){
		// Counting starts only once the banner has settled, so the 50 frames do not include the
		// 0.4 s entrance.
		_splashTimeBanner=true;
		_splashTimeBannerIndex=0;
	}

	public void ShowTrainingBanner(string text,bool timed,int targetP){

		// Shares _stageTargetBanner with the stage target banner, so it returns early while either
		// kind of banner is up.
		if (_stageTargetBanner != null) {
			return;
		}
		Hide();
		_timedFlag=timed;
		// Final local y of the banner. For example, targetP 220 enters through y=180 and then
		// settles at 220; targetP 0 behaves like the stage target banner.
		trainingTargetPos=targetP;
		_stageTargetBanner = Instantiate(stageTargetBannerPrefab) as GameObject;
		
		_stageTargetBanner.transform.parent = this.transform;
		_stageTargetBanner.transform.localScale = new Vector3 (1, 1, 1);
		_stageTargetBanner.transform.localPosition = new Vector3 (0, 1136, -11);


		UILabel label = _stageTargetBanner.transform.FindChild("Label").GetComponent (typeof(UILabel)) as UILabel;
		label.text=text;

		UISprite whiteBg = _stageTargetBanner.transform.FindChild("SlicedSprite (whiteBg)").GetComponent (typeof(UISprite)) as UISprite;
		// Training banners hide the white background; the stage target path leaves it as the
		// prefab has it.
		whiteBg.alpha=0;
		whiteBg.gameObject.SetActive (false);

		
		iTween.MoveTo (_stageTargetBanner, 
		               iTween.Hash ("position", new Vector3 (0,trainingTargetPos-boundValue, -11), "time", tweenTime*2, "islocal", true,"onComplete","OnTrainingInComplete1","onCompleteTarget",gameObject));
		
		
	}
	void OnTrainingInComplete1(){
		Debug.Log ("OnOutComplete1 enter");
		iTween.MoveTo (_stageTargetBanner, 
		               iTween.Hash ("position", new Vector3 (0, trainingTargetPos, -10), "time", tweenTime*2, "islocal", true,"onComplete","OnTrainingInComplete2","onCompleteTarget",gameObject));		
	}
	void OnTrainingInComplete2(){
		// Timed banners are closed by Update after BANNER_FRAME_MAX frames. Untimed ones stay
		// until CloseTrainingBanner is called.
		if (_timedFlag){
			_showBanner=true;
			_bannerIndex=0;
		}

	}

	public void CloseTrainingBanner(){
		if (_stageTargetBanner == null){
			return;
		}
		// The out path is relative to the target: 220 dips to 180 and then rises to 1400.
		iTween.MoveTo (_stageTargetBanner, 
		               iTween.Hash ("position", new Vector3 (0, trainingTargetPos-boundValue, -11), "time", tweenTime*2, "islocal", true,"onComplete","OnCloseTrainingComplete1","onCompleteTarget",gameObject));
		
	}
	
	void OnCloseTrainingComplete1(){		
		iTween.MoveTo (_stageTargetBanner, 
		               iTween.Hash ("position", new Vector3 (0, 1400, -11), "time", tweenTime*2, "islocal", true,"onComplete","OnCloseTrainingComplete2","onCompleteTarget",gameObject));		
	}
	/// <summary>
	/// The banner is destroyed and its field nulled before CheckNextTrainingStep runs; otherwise
	/// ShowTrainingBanner would see the field set and return early, and the next hint would never
	/// appear.
	/// </summary>
	void OnCloseTrainingComplete2(){
		if (_stageTargetBanner != null) {
			Destroy (_stageTargetBanner);
			_stageTargetBanner=null;
		}
		
		CloseDialog();
		CheckNextTrainingStep ();

	}
	
	/// <summary>
	/// Stages 1 and 2 have one hint, then a timed goal banner. Stage 3 walks trainingStepIndex from 1
	/// to 2 to 3. At 3 and on other stages nothing further is shown.
	/// </summary>
	public void CheckNextTrainingStep(){
		// Stages 1 and 2 reach here only from their single untimed hint. Their follow-up banner is
		// timed and closes through OnCloseBannerComplete2, which does not call back here, so each
		// of these chains ends after one step.
		if (UserManager.GetInstance ().Stage == 1) {
			ShowTrainingBanner("Good job! Go on and get 10000 score to finish this level!",true,0);
			GameEngine.GetInstance().UnCoverAllCubes();
		} else if (UserManager.GetInstance ().Stage == 2) {
			ShowTrainingBanner("Great! Go on and get 15000 score to finish this level!",true,0);
			GameEngine.GetInstance().UnCoverAllCubes();
		} else if (UserManager.GetInstance ().Stage == 3) {
			
			if (trainingStepIndex==1){
				trainingStepIndex=2;
				ShowTrainingBanner("Fruits stop falling blocked by the stone. Try to drag fruit next to it! This will not cost your moves",false,220);
				// The argument is a cube type. All other cubes are covered, then two single cells
				// at (4,2) and (4,4) are uncovered again.
				GameEngine.GetInstance().CoverCubesExceptType(8);
				GameEngine.GetInstance().UnCoverCube(4,2);
				GameEngine.GetInstance().UnCoverCube(4,4);
			}else if(trainingStepIndex==2){
				// Step 3 is timed, so its close does not return here; index 3 also matches no
				// branch.
				trainingStepIndex=3;
				ShowTrainingBanner("Great! Go on and get 21000 score to finish this level! You have 15 moves!",true,0);
				GameEngine.GetInstance().UnCoverAllCubes();				
			}

		}
	}

	////Close StageTargetBanner
	public void CloseStageTargetBanner(){
		// Always dips to y=-40 whatever the banner's current y; this is correct for banners
		// settled at 0.
		iTween.MoveTo (_stageTargetBanner, 
		               iTween.Hash ("position", new Vector3 (0, -boundValue, -11), "time", tweenTime*2, "islocal", true,"onComplete","OnCloseBannerComplete1","onCompleteTarget",gameObject));
		
	}
	
	void OnCloseBannerComplete1(){		
		iTween.MoveTo (_stageTargetBanner, 
		               iTween.Hash ("position", new Vector3 (0, 1400, -11), "time", tweenTime*2, "islocal", true,"onComplete","OnCloseBannerComplete2","onCompleteTarget",gameObject));		
	}
	void OnCloseBannerComplete2(){
		if (_stageTargetBanner != null) {
			Destroy (_stageTargetBanner);
			_stageTargetBanner=null;
		}
		
		CloseDialog();
		// Every tenth stage (10, 20, ...) offers the review window unless the review reward was
		// already given; Stage 0 also passes the modulo test.
		if (UserManager.GetInstance ().Stage % 10 == 0 && !UserRewardManager.GetInstance ().ReviewRewarded) {
			ShowReviewWindow();
		}

		// Writes to the same file name on every close, replacing the previous screenshot.
		Application.CaptureScreenshot("FruitSplash-level.png");
	}
	
	public void ShowStageTargetBanner(){
		// Stages 1 to 3 hand off to the tutorial banners and return before the duplicate check, so
		// ShowTrainingBanner's own check applies to them instead.
		if (UserManager.GetInstance ().Stage==1) {
			ShowTrainingBanner("Try to connect fruits with the same color!",false,120);
			GameEngine.GetInstance().CoverCubesExceptType(2);
			return;
		}else if (UserManager.GetInstance ().Stage==2) {
			ShowTrainingBanner("Draw a long line to generate a powerful fruit!",false,220);
			GameEngine.GetInstance().CoverCubesExceptType(3);
			return;
		}else if (UserManager.GetInstance ().Stage==3) {
			// Set before ShowTrainingBanner's guard, so a repeat call resets stage 3 to step 1
			// even when the banner is refused.
			trainingStepIndex=1;
			ShowTrainingBanner("Connect fruits under a stone to see what will happen!",false,220);
			GameEngine.GetInstance().CoverCubesExceptType(3);
			return;
		}

		if (_stageTargetBanner != null) {
			return;
		}
		
		Hide();
		_stageTargetBanner = Instantiate(stageTargetBannerPrefab) as GameObject;
		
		_stageTargetBanner.transform.parent = this.transform;
		_stageTargetBanner.transform.localScale = new Vector3 (1, 1, 1);
		_stageTargetBanner.transform.localPosition = new Vector3 (0, 1136, -11);

		UILabel label = _stageTargetBanner.transform.FindChild("Label").GetComponent (typeof(UILabel)) as UILabel;

		// A mode not listed here leaves the label with the prefab's text. The moves line is added
		// only when StageMoves > 0. For example, score mode with target 10000 and 20 moves reads
		// "Get 10000 score.\nYou have 20 moves".
		switch (StageManager.GetInstance().StageMode){
		
		case StageManager.STAGE_MODE_SCORE:
			label.text="Get "+StageManager.GetInstance().TargetScore+" score.";


			if (StageManager.GetInstance().StageMoves>0){
				label.text=label.text+"\n"+"You have " +StageManager.GetInstance().StageMoves+ " moves";
			}
			break;
		case StageManager.STAGE_MODE_MUD_CLEAR:
			label.text="Clear all this mud";
			if (StageManager.GetInstance().StageMoves>0){
				label.text=label.text+"\n"+"You have " +StageManager.GetInstance().StageMoves+ " moves";
			}
			
			break;
		case StageManager.STAGE_MODE_GATHER:			
			label.text="Gather fruits";
			if (StageManager.GetInstance().StageMoves>0){
				label.text=label.text+"\n"+"You have " +StageManager.GetInstance().StageMoves+ " moves";
			}
			
			break;
		case StageManager.STAGE_MODE_DIAMOND:
			
			label.text="Bring "+StageManager.GetInstance().TargetDiamondNum+" diamonds to the bottom.";
			if (StageManager.GetInstance().StageMoves>0){
				label.text=label.text+"\n"+"You have " +StageManager.GetInstance().StageMoves+ " moves";
			}
			break;
		case StageManager.STAGE_MODE_MUSHROOM:
			
			label.text="Clear all mushrooms";
			if (StageManager.GetInstance().StageMoves>0){
				label.text=label.text+"\n"+"You have " +StageManager.GetInstance().StageMoves+ " moves";
			}
			break;
		case StageManager.STAGE_MODE_RESCUE:
			
			label.text="Rescue trapped fruits. You must use fruit power to do this!";
			if (StageManager.GetInstance().StageMoves>0){
				label.text=label.text+"\n"+"You have " +StageManager.GetInstance().StageMoves+ " moves";
			}			
			break;
		
		}
		
		iTween.MoveTo (_stageTargetBanner, 
		               iTween.Hash ("position", new Vector3 (0, -boundValue, -11), "time", tweenTime*2, "islocal", true,"onComplete","OnBannerInComplete1","onCompleteTarget",gameObject));

		
	}
	void OnBannerInComplete1(){
		iTween.MoveTo (_stageTargetBanner, 
		               iTween.Hash ("position", new Vector3 (0, 0, -10), "time", tweenTime*2, "islocal", true,"onComplete","OnBannerInComplete2","onCompleteTarget",gameObject));		
	}
	void OnBannerInComplete2(){
		// Starts the auto-close frame count once the banner has settled.
		_showBanner=true;
		_bannerIndex=0;
	}
	//Close SettingWindow	
	public void CloseSettingWindow(){
		
		// The settings, friend request, stage failed and purchase windows are destroyed at once
		// with no out tween; CloseDialog then handles any _dialog.
		if (_settingWindow != null) {

			Destroy (_settingWindow);
			_settingWindow=null;


		}
		CloseDialog ();
	}
	
	public void ShowSettingWindow(){
		// Same entrance as the other windows, kept at z -10 throughout.
		if (_settingWindow != null) {
			return;
		}
		Hide ();
		_settingWindow = Instantiate(settingWindowPrefab) as GameObject;
		
		_settingWindow.transform.parent = this.transform;
		_settingWindow.transform.localScale = new Vector3 (1, 1, 1);
		_settingWindow.transform.localPosition = new Vector3 (0, 1136, -10);
		iTween.MoveTo (_settingWindow, 
		               iTween.Hash ("position", new Vector3 (0, -boundValue, -10), "time", tweenTime, "islocal", true,"onComplete","OnSettingWindowInComplete1","onCompleteTarget",gameObject));
		
		
	}
	void OnSettingWindowInComplete1(){
		Debug.Log ("OnOutComplete1 enter");
		iTween.MoveTo (_settingWindow, 
		               iTween.Hash ("position", new Vector3 (0, 0, -10), "time", tweenTime, "islocal", true,"onComplete","OnSettingWindowInComplete2","onCompleteTarget",gameObject));		
	}
	void OnSettingWindowInComplete2(){
		
	}


	public void ConfirmFriendAppRequest(){
		// Acts on the type and friend id stored by the last ShowFriendAppRequest. Only the life
		// type gives a life; the confirm and none types do nothing. The window is not closed here.
		switch (friendAppRequestType){
		case FRIEND_APP_REQUEST_TYPE_NONE:

			break;
		case FRIEND_APP_REQUEST_TYPE_LIFE:
			FacebookLeaderboardPannel.GetInstance().GiveFriendLife(friendId);
			break;
		default:

			break;
		
		}
	}
	public void CloseFriendAppRequest(){
		
		if (_friendAppRequestWindow != null) {
			
			Destroy (_friendAppRequestWindow);
			_friendAppRequestWindow=null;
			
			
		}
		CloseDialog ();
	}

	public const int FRIEND_APP_REQUEST_TYPE_NONE=0;
	public const int FRIEND_APP_REQUEST_TYPE_LIFE=1;
	public const int FRIEND_APP_REQUEST_TYPE_LIFE_CONFIRM=2;
	public void ShowFriendAppRequest(string fid,string friendName,string message,int requestType){
		if (_friendAppRequestWindow != null) {
			return;
		}
		Hide ();
		// A null message keeps the text from the previous request, which is still null on the
		// first call.
		if (message != null) {
			appRequestMessage=message;
		}
		friendId = fid;
		Debug.Log ("ShowFriendAppRequest  request type="+requestType);
		if (friendName==null) {
			// Without a name from the caller, the name is looked up by the id.
			friendName=FacebookLeaderboardPannel.GetInstance().GetFriendNameByFacebookId(fid);
		}

		_friendAppRequestWindow = Instantiate (friendAppRequestWindowPrefab) as GameObject;
		
		_friendAppRequestWindow.transform.parent = this.transform;
		_friendAppRequestWindow.transform.localScale = new Vector3 (1, 1, 1);
		_friendAppRequestWindow.transform.localPosition = new Vector3 (0, 1136, -10);

		UILabel nameLabel = _friendAppRequestWindow.transform.FindChild ("FriendName-Label").GetComponent (typeof(UILabel)) as UILabel;
		nameLabel.text = friendName;

		// The confirm type becomes a one-button notice: YES and its label are hidden, and NO and
		// its label move to x=0 with y and z kept.
		if (requestType== FRIEND_APP_REQUEST_TYPE_LIFE_CONFIRM){
			UILabel label = _friendAppRequestWindow.transform.FindChild ("Message-Label").GetComponent (typeof(UILabel)) as UILabel;
			label.text=appRequestMessage;

			GameObject btn=_friendAppRequestWindow.transform.FindChild ("YESButton").gameObject;
			btn.SetActive(false);
			btn=_friendAppRequestWindow.transform.FindChild ("YESButton-Label").gameObject;
			btn.SetActive(false);
			
			btn=_friendAppRequestWindow.transform.FindChild ("NOButton").gameObject;
			btn.transform.localPosition=new Vector3(0,btn.transform.localPosition.y,btn.transform.localPosition.z);
			btn=_friendAppRequestWindow.transform.FindChild ("NOButton-Label").gameObject;
			btn.transform.localPosition=new Vector3(0,btn.transform.localPosition.y,btn.transform.localPosition.z);
			
			// At this point btn holds the NO label object, so its own UILabel is relabelled "OK".
			UILabel noLabel=btn.GetComponent (typeof(UILabel)) as UILabel;
			noLabel.text="OK";
		}else{
			UILabel label = _friendAppRequestWindow.transform.FindChild ("Message-Label").GetComponent (typeof(UILabel)) as UILabel;
			label.text=appRequestMessage;	
		}

		UITexture profileTexture = _friendAppRequestWindow.transform.FindChild ("FriendProfile-Texture").GetComponent (typeof(UITexture)) as UITexture;
		
		
		
		
		Texture2D profileImage = UserProfileImageManager.GetInstance ().GetProfile (fid);
		// A fetched image gets a new material on every show; without one, the player's default
		// material is used.
		if (profileImage) {
			
			profileTexture.material = new Material (Shader.Find ("Unlit/Transparent Colored"));
			profileTexture.material.mainTexture = profileImage;
		} else {
			profileTexture.material=FacebookPlayer.GetInstance()._playerMDefault;			
		}
		
		
		// The friend request, stage failed and both purchase windows all set this same code, so
		// Type cannot tell them apart.
		_type = MESSAGE_WINDOW_PRUCHASE_CORNS;
		friendAppRequestType = requestType;
		iTween.MoveTo (_friendAppRequestWindow, 
		               iTween.Hash ("position", new Vector3 (0, -boundValue, -10), "time", tweenTime, "islocal", true,"onComplete","OnFriendAppRequestInComplete1","onCompleteTarget",gameObject));

	}
	void OnFriendAppRequestInComplete1(){
		Debug.Log ("OnOutComplete1 enter");
		iTween.MoveTo (_friendAppRequestWindow, 
		               iTween.Hash ("position", new Vector3 (0, 0, -10), "time", tweenTime, "islocal", true,"onComplete","OnFriendAppRequestInComplete2","onCompleteTarget",gameObject));		
	}
	void OnFriendAppRequestInComplete2(){

	}


	public void StageFailedClose(){
		
		if (_stageFailedWindow != null) {
			
			Destroy (_stageFailedWindow);
			_stageFailedWindow=null;
			
			
		}
		CloseDialog ();
	}
	
	/// <summary>
	/// Appears at z -7, in front of the other animated windows, which use -9 to -11.
	/// </summary>
	public void StageFailed(){
		if (_stageFailedWindow != null) {
			return;
		}
		Hide ();
		_stageFailedWindow = Instantiate(stageFailedWindowPrefab) as GameObject;
		
		_stageFailedWindow.transform.parent = this.transform;
		_stageFailedWindow.transform.localScale = new Vector3 (1, 1, 1);
		_stageFailedWindow.transform.localPosition = new Vector3 (0, 1136, -7);
		_type = MESSAGE_WINDOW_PRUCHASE_CORNS;
		iTween.MoveTo (_stageFailedWindow, 
		               iTween.Hash ("position", new Vector3 (0, -boundValue, -7), "time", tweenTime, "islocal", true,"onComplete","OnStageFailedInComplete","onCompleteTarget",gameObject));
		
		
	}
	void OnStageFailedInComplete(){
		Debug.Log ("OnOutComplete1 enter");
		iTween.MoveTo (_stageFailedWindow, 
		               iTween.Hash ("position", new Vector3 (0, 0, -7), "time", tweenTime, "islocal", true,"onComplete","OnStageFailedOutComplete","onCompleteTarget",gameObject));		
	}
	void OnStageFailedOutComplete(){
		
	}
	////Close PurchaseWindow	
	public void PurchaseClose(){
		
		if (_coinsPurchaseWindow != null) {
			
			
			Destroy (_coinsPurchaseWindow);
			_coinsPurchaseWindow=null;

			
		}
		CloseDialog ();
	}
	public void PurchaseLifeClose(){
		
		if (_lifePurchaseWindow != null) {
						
			
			Destroy (_lifePurchaseWindow);
			_lifePurchaseWindow=null;

			
		}
		CloseDialog ();
	}
	
	public void PurchaseLife(){
		if (_lifePurchaseWindow != null) {
			return;
		}
		Hide ();
		_lifePurchaseWindow = Instantiate(lifePurchaseWindowPrefab) as GameObject;
		
		_lifePurchaseWindow.transform.parent = this.transform;
		_lifePurchaseWindow.transform.localScale = new Vector3 (1, 1, 1);
		_lifePurchaseWindow.transform.localPosition = new Vector3 (0, 1136, -9);
		_type =MESSAGE_WINDOW_PRUCHASE_CORNS;
		iTween.MoveTo (_lifePurchaseWindow, 
		               iTween.Hash ("position", new Vector3 (0, -boundValue, -9), "time", tweenTime, "islocal", true,"onComplete","OnPurchaseLifeInComplete","onCompleteTarget",gameObject));
		
		
	}
	void OnPurchaseLifeInComplete(){
		Debug.Log ("OnOutComplete1 enter");
		iTween.MoveTo (_lifePurchaseWindow, 
		               iTween.Hash ("position", new Vector3 (0, 0, -9), "time", tweenTime, "islocal", true,"onComplete","OnPurchaseLifeOutComplete2","onCompleteTarget",gameObject));		
	}
	void OnPurchaseLifeOutComplete2(){
		
	}
	
	public void PurchaseGoldCorns(){
		if (_coinsPurchaseWindow != null) {
			return;
		}
		Hide ();
		// The life window is removed at once, so the two purchase windows never show together.
		this.PurchaseLifeClose ();
		_coinsPurchaseWindow = Instantiate(goldCornsPurchaseWindowPrefab) as GameObject;
		
		_coinsPurchaseWindow.transform.parent = this.transform;
		_coinsPurchaseWindow.transform.localScale = new Vector3 (1, 1, 1);
		_coinsPurchaseWindow.transform.localPosition = new Vector3 (0, 1136, -9);
		_type = MESSAGE_WINDOW_PRUCHASE_CORNS;
		iTween.MoveTo (_coinsPurchaseWindow, 
		               iTween.Hash ("position", new Vector3 (0, -boundValue, -9), "time", tweenTime, "islocal", true,"onComplete","OnPurchaseInComplete","onCompleteTarget",gameObject));
		
		
	}
	void OnPurchaseInComplete(){
		Debug.Log ("OnOutComplete1 enter");
		iTween.MoveTo (_coinsPurchaseWindow, 
		               iTween.Hash ("position", new Vector3 (0, 0, -9), "time", tweenTime, "islocal", true,"onComplete","OnPurchaseOutComplete2","onCompleteTarget",gameObject));		
	}
	void OnPurchaseOutComplete2(){
		
	}
	//隐藏弹出窗口
	public void Hide(){
		
		// Removes only the message or warning window; the other windows and banners are left
		// alone.
		if (_window!=null){
			Destroy(_window);
			_window=null;
		}
	}
	
	public int Type{
		// The last code set by a Show method; it stays 0 until one of them runs.
		get{return _type;}
	}
	
	public bool DialogOn{
		// True while a _dialog object exists, including during its out tween until OnOutComplete2
		// destroys it.
		get{return _dialog!=null;}
	}

	public bool IsMessageWindowOn(){
		// Same test as Hide uses: whether a message or warning window exists.
		if (_window!=null){
			return true;
		}
		return false;
	}

	

	/// <summary>
	/// Each window field holds its live GameObject and is nulled after Destroy; Show methods test
	/// it to refuse a second copy.
	/// </summary>
	private GameObject _dialog;
	private GameObject _coinsPurchaseWindow;
	private GameObject _lifePurchaseWindow;
	private GameObject _stageFailedWindow;
	private GameObject _stagePlayDialog;
	private GameObject _friendAppRequestWindow;
	private GameObject _backupDialog;
	private GameObject _settingWindow;
	/// <summary>
	/// Shared by the training banners and the stage target banner, so only one of them can exist at
	/// a time.
	/// </summary>
	private GameObject _stageTargetBanner;
	private GameObject _splashTimeBannerObject;
	private GameObject _pauseWindow;
	private GameObject _reviewWindow;
	/// <summary>
	/// Holds the message or warning window, which Hide clears.
	/// </summary>
	private GameObject _window;		
	private GameObject _purchaseWindow;
	private static MessageWindow _instance;
	private int bonus;
	private int _type;
	/// <summary>
	/// Frame counter and flag for the splash time banner, used by Update.
	/// </summary>
	private bool _splashTimeBanner=false;
	private int _splashTimeBannerIndex=0;
	/// <summary>
	/// Final y of the current training banner, also used as the starting point of its close path.
	/// </summary>
	private int trainingTargetPos;
	/// <summary>
	/// Tutorial step for stage 3: 1 for the first hint, 2 for the stone hint, 3 once the timed goal
	/// is shown.
	/// </summary>
	private int trainingStepIndex;
	/// <summary>
	/// Whether the current training banner auto-closes after it settles.
	/// </summary>
	private bool _timedFlag;
	/// <summary>
	/// Frame counter and flag for the stage target banner, started in OnBannerInComplete2 or
	/// OnTrainingInComplete2.
	/// </summary>
	private bool _showBanner=false;
	private int _bannerIndex=0;
	/// <summary>
	/// State kept from ShowFriendAppRequest for ConfirmFriendAppRequest and for reuse of the
	/// message text.
	/// </summary>
	private int friendAppRequestType;
	private string friendId;
	private string appRequestMessage;
}
