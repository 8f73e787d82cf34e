/*
 * Shows the in-game top banner: the stage's goal panel, three star meters, a score slider and the
 * moves counter, all read from StageManager. ShowWindow resets the meters, slides the banner in to
 * y 0, turns on the panel for the current stage mode and fills it through UpdateTargetObj.
 * HideWindow slides the banner back up. During play GameView.AddScore calls UpdateStars with each
 * new total, which refreshes the goal panel, recomputes the star and slider fills and plays a
 * burst for each star that becomes full. GetStageStars reads the star count straight from those
 * fills.
 */
using UnityEngine;

public class GameTopBannerView : MonoBehaviour {
	/// <summary>
	/// Local y the banner slides to when hidden; ShowWindow uses 0 as the shown y.
	/// </summary>
	const int HIDE_POS_Y = 250;

	/// <summary>
	/// Set in Start, so GetInstance returns null until this component has started.
	/// </summary>
	static GameTopBannerView _instance = null;

	public GameObject targetMovesObj;

	public GameObject starsObj;

	// For Target Score
	public GameObject targetScoreObj;
	
	/// <summary>
	/// Besides its fill, this sprite's local x is moved so that it travels along the bar with the
	/// score.
	/// </summary>
	public UIFilledSprite _scoreSLider = null;
	
	public UIFilledSprite _scoreFill = null;
	
	public UILabel _stageScoreLabel = null;

	// For Target Mud
	public GameObject targetMudObj;
	
	public UILabel _mudLabel = null;

	// For Target Gather
	public GameObject targetGatherObj;
	
	public UISprite _gatherFruit1 = null;
	public UISprite _gatherFruit2 = null;
	public UISprite _gatherFruit3 = null;
	
	public UILabel _gatherNumLabel1 = null;
	public UILabel _gatherNumLabel2 = null;
	public UILabel _gatherNumLabel3 = null;
	
	public UISprite _gatherOK1 = null;
	public UISprite _gatherOK2 = null;
	public UISprite _gatherOK3 = null;

	// For Target Diamond
	public GameObject targetDiamondObj;
	
	public UILabel _diamondLabel = null;
	
	public UISprite _diamondSprite = null;

	// For Target Mushroom
	public GameObject targetMushroomObj;
	
	public UILabel _mushroomLabel = null;

	// For Target Rescue
	public GameObject targetRescueObj;
	
	public UILabel _rescueLabel = null;
	
	public UIFilledSprite _rescueFillSprite = null;

	/// <summary>
	/// Star meters. A fill of 1 or more marks the star as earned, which both GetStageStars and
	/// UpdateStars test.
	/// </summary>
	public UIFilledSprite _star1 = null;
	
	public UIFilledSprite _star2 = null;
	
	public UIFilledSprite _star3 = null;
	
	public UILabel _movesLabel = null;
	
	/// <summary>
	/// Seconds for both the show and the hide slide.
	/// </summary>
	public float tweenTime = 1;
	
	void Start () {
		_instance = this;
	}
	
	void Update () {
	}
	
	public static GameTopBannerView GetInstance()
	{
		return _instance;
	}
	
	/// <summary>
	/// Counts the full star meters, so it reflects the last UpdateStars call and gives 0 right
	/// after ShowWindow resets the fills.
	/// </summary>
	public int GetStageStars()
	{
		int result = 0;
		
		if (_star1.fillAmount >= 1)
			result ++;
		if (_star2.fillAmount >= 1)
			result ++;
		if (_star3.fillAmount >= 1)
			result ++;
		
		return result;
	}
	
	/// <summary>
	/// Moves only the y to HIDE_POS_Y and keeps x and z. The completion callback is named by string
	/// and must match a method on this object.
	/// </summary>
	public void HideWindow()
	{
		iTween.MoveTo(this.gameObject, iTween.Hash("position", 
							new Vector3(transform.localPosition.x, HIDE_POS_Y, transform.localPosition.z), 
							"time", tweenTime, "islocal", true,
							"onComplete", "OnWindowHideComplete", "onCompleteTarget", this.gameObject));
	}
	
	void OnWindowHideComplete()
	{
	}
	
	/// <summary>
	/// Must run after StageManager holds the new stage, since it reads moves, target score and mode
	/// from it.
	/// </summary>
	public void ShowWindow()
	{
		// A negative move count hides the moves box by scaling it to zero; scale 1 brings it back.
		if (StageManager.GetInstance().StageMoves < 0)
			targetMovesObj.transform.localScale = new Vector3(0, 0, 0);
		else
			targetMovesObj.transform.localScale = new Vector3(1, 1, 1);

		// Clears the stars and score bars so that fills left from the last stage do not count
		// toward GetStageStars.
		_star1.fillAmount = 0;
		_star2.fillAmount = 0;
		_star3.fillAmount = 0;
		
		_scoreSLider.fillAmount = 0;
		_scoreFill.fillAmount = 0;
		_stageScoreLabel.text = StageManager.GetInstance().TargetScore.ToString();
		// Puts the slider at minus half its width, the position UpdateStars computes for a fill of zero.
		_scoreSLider.transform.localPosition = new Vector3(-_scoreSLider.transform.localScale.x/2, 
																	_scoreSLider.transform.localPosition.y, _scoreSLider.transform.localPosition.z);
																	
		iTween.MoveTo(this.gameObject, iTween.Hash("position", 
							new Vector3(transform.localPosition.x, 0, transform.localPosition.z), 
							"time", tweenTime, "islocal", true,
							"onComplete", "OnWindowShowComplete", "onCompleteTarget", this.gameObject));

		// The goal banner is shown only while the score is zero or below, as it is at the start of
		// a stage.
		if (GameView.GetInstance().Score <= 0)
			MessageWindow.GetInstance().ShowStageTargetBanner();
			
		// Turns on exactly one goal panel for the mode and turns off the other five; a mode not
		// listed here leaves every panel as it was.
		switch (StageManager.GetInstance().StageMode)
		{
		case StageManager.STAGE_MODE_SCORE:
			targetScoreObj.SetActive(true);
			targetMudObj.SetActive(false);
			targetGatherObj.SetActive(false);
			targetDiamondObj.SetActive(false);
			targetMushroomObj.SetActive(false);
			targetRescueObj.SetActive(false);
			break;
		case StageManager.STAGE_MODE_MUD_CLEAR:
			targetScoreObj.SetActive(false);
			targetMudObj.SetActive(true);
			targetGatherObj.SetActive(false);
			targetDiamondObj.SetActive(false);
			targetMushroomObj.SetActive(false);
			targetRescueObj.SetActive(false);
			break;
		case StageManager.STAGE_MODE_GATHER:
			targetScoreObj.SetActive(false);
			targetMudObj.SetActive(false);
			targetGatherObj.SetActive(true);
			targetDiamondObj.SetActive(false);
			targetMushroomObj.SetActive(false);
			targetRescueObj.SetActive(false);
			break;
		case StageManager.STAGE_MODE_DIAMOND:
			targetScoreObj.SetActive(false);
			targetMudObj.SetActive(false);
			targetGatherObj.SetActive(false);
			targetDiamondObj.SetActive(true);
			targetMushroomObj.SetActive(false);
			targetRescueObj.SetActive(false);
			break;
		case StageManager.STAGE_MODE_MUSHROOM:
			targetScoreObj.SetActive(false);
			targetMudObj.SetActive(false);
			targetGatherObj.SetActive(false);
			targetDiamondObj.SetActive(false);
			targetMushroomObj.SetActive(true);
			targetRescueObj.SetActive(false);
			break;
		case StageManager.STAGE_MODE_RESCUE:
			targetScoreObj.SetActive(false);
			targetMudObj.SetActive(false);
			targetGatherObj.SetActive(false);
			targetDiamondObj.SetActive(false);
			targetMushroomObj.SetActive(false);
			targetRescueObj.SetActive(true);		
			break;
		}
		
		// Fills the newly shown panel at once instead of waiting for the first score change.
		UpdateTargetObj();
	}
	
	void OnWindowShowComplete()
	{
	}
	
	/// <summary>
	/// Rewrites the active mode's goal text from StageManager; score mode has nothing to update
	/// here. UpdateStars calls this on every score change, so the counts refresh with each added
	/// score.
	/// </summary>
	public void UpdateTargetObj()
	{
		switch (StageManager.GetInstance().StageMode)
		{
		case StageManager.STAGE_MODE_SCORE:
			break;
		case StageManager.STAGE_MODE_MUD_CLEAR:
			{
				int mudNum = StageManager.GetInstance().GetMudNum();
				int target = StageManager.GetInstance().GetTargetMud();
				
				// Shows cleared over target: with a target of 20 and 5 mud tiles left, the label
				// reads 15/20.
				_mudLabel.text = (target-mudNum).ToString() + "/" + target.ToString();
			}
			break;
		case StageManager.STAGE_MODE_GATHER:
			// Each sprite name joins Fruit with the gather type of its slot, one to three.
			_gatherFruit1.spriteName = "Fruit" + GameEngine.GetInstance().GetGatherType(1);
			_gatherFruit2.spriteName = "Fruit" + GameEngine.GetInstance().GetGatherType(2);
			_gatherFruit3.spriteName = "Fruit" + GameEngine.GetInstance().GetGatherType(3);
			
			_gatherNumLabel1.text = StageManager.GetInstance().GetGatherNum(1).ToString() + "/" + StageManager.GetInstance().GetGatherTarget(1).ToString();
			_gatherNumLabel2.text = StageManager.GetInstance().GetGatherNum(2).ToString() + "/" + StageManager.GetInstance().GetGatherTarget(2).ToString();
			_gatherNumLabel3.text = StageManager.GetInstance().GetGatherNum(3).ToString() + "/" + StageManager.GetInstance().GetGatherTarget(3).ToString();
		
			// An OK mark at alpha 0 means it is not shown yet, so the sound plays only on the call
			// where the goal is first met. Later calls at alpha 1 stay quiet, and falling below
			// the target resets the alpha to 0 so the sound can play again.
			if (StageManager.GetInstance().GetGatherNum(1) >= StageManager.GetInstance().GetGatherTarget(1))
			{
				if (_gatherOK1.alpha == 0)
					MusicManager.GetInstance().PlaySE(7);
				_gatherOK1.alpha = 1;
			}
			else
			{
				_gatherOK1.alpha = 0;
			}
			if (StageManager.GetInstance().GetGatherNum(2) >= StageManager.GetInstance().GetGatherTarget(2))
			{
				if (_gatherOK2.alpha == 0)
					MusicManager.GetInstance().PlaySE(7);
				_gatherOK2.alpha = 1;
			}
			else
			{
				_gatherOK2.alpha = 0;
			}
			if (StageManager.GetInstance().GetGatherNum(3) >= StageManager.GetInstance().GetGatherTarget(3))
			{
				if (_gatherOK3.alpha == 0)
					MusicManager.GetInstance().PlaySE(7);
				_gatherOK3.alpha = 1;
			}
			else
			{
				_gatherOK3.alpha = 0;
			}
			break;
		case StageManager.STAGE_MODE_DIAMOND:
			// Diamonds are shown as collected over target, not counted down.
			_diamondLabel.text = StageManager.GetInstance().DiamondNum.ToString() + "/" + StageManager.GetInstance().TargetDiamondNum.ToString();
			break;
		case StageManager.STAGE_MODE_MUSHROOM:
			{
				int mushroomNum = StageManager.GetInstance().MushroomNum;
				int target = StageManager.GetInstance().TargetMushroomNum;
				
				// Same form as mud: with a target of 10 and 4 left, the label reads 6/10.
				_mushroomLabel.text = (target-mushroomNum).ToString() + "/" + target.ToString();
			}
			break;
		case StageManager.STAGE_MODE_RESCUE:
		{
			int rescueNum = StageManager.GetInstance().RescueNum;
			int target = StageManager.GetInstance().TargetRescueNum;
			
			_rescueLabel.text = rescueNum.ToString() + "/" + target.ToString();
										
			// The bar drains as rescues rise: 1 of 4 gives 1 - 0.25 = 0.75.
			_rescueFillSprite.fillAmount = 1-rescueNum*1f/target;
		}
			break;
		}
	}
	
	/// <summary>
	/// Takes the running total. The star thresholds divide it by FullScore and the slider divides
	/// it by TargetScore, so both must be set for the current stage.
	/// </summary>
	public void UpdateStars(int currentScore)
	{
		bool firstStarObtained = true;
		bool secondStarObtained = true;
		bool thirdStarObtained = true;
		
		UpdateTargetObj();
		
		// A star that was already full before this call is ruled out, so its burst and sound are
		// not replayed on later score changes.
		if (_star1.fillAmount >= 1)
			firstStarObtained = false;
		if (_star2.fillAmount >= 1)
			secondStarObtained = false;
		if (_star3.fillAmount >= 1)
			thirdStarObtained = false;
			
		// Each star covers a third of FullScore, scaled to a 0..1 range by the factor 3. With
		// FullScore 3000 and a score of 1500: star1 = 1.5, star2 = (0.5 - 0.33333) * 3 = 0.5, and
		// star3 = (0.5 - 0.666667) * 3 = -0.5, which is clamped to 0.
		_star1.fillAmount = 1f*currentScore/StageManager.GetInstance().FullScore*3;
		_star2.fillAmount = (1f*currentScore/StageManager.GetInstance().FullScore-0.33333f)*3;
		if (_star2.fillAmount < 0)
			_star2.fillAmount = 0;
		
		_star3.fillAmount = (1f*currentScore/StageManager.GetInstance().FullScore-0.666667f)*3;
		if (_star3.fillAmount < 0)
			_star3.fillAmount = 0;

		// The slider fill is the share of TargetScore. Negative values are clamped to 0 because
		// the next step also uses the fill to set the slider's position.
		_scoreSLider.fillAmount = 1f*currentScore/StageManager.GetInstance().TargetScore;
		if (_scoreSLider.fillAmount < 0)
			_scoreSLider.fillAmount = 0;
									
		// x = width * fill - width / 2. With a scale x of 200, a fill of 0.25 puts the slider at
		// 50 - 100 = -50, and a fill of 1 puts it at +100.
		_scoreSLider.transform.localPosition = new Vector3(_scoreSLider.transform.localScale.x*_scoreSLider.fillAmount-_scoreSLider.transform.localScale.x/2, 
																	_scoreSLider.transform.localPosition.y, _scoreSLider.transform.localPosition.z);
		
		_scoreFill.fillAmount = 1f*currentScore/StageManager.GetInstance().TargetScore;
			
		// A flag survives only if the star is full now, so it is true just for stars that went
		// from below full to full in this call.
		if (_star1.fillAmount < 1)
			firstStarObtained = false;
		if (_star2.fillAmount < 1)
			secondStarObtained = false;
		if (_star3.fillAmount < 1)
			thirdStarObtained = false;

		// Spawns the star burst prefab under the star's parent, with the star's scale and position
		// and a z 0.1 lower than the star, then plays a sound.
		if (firstStarObtained)
		{
			GameObject starBang1 = Instantiate(GameEngine.GetInstance().starScaleOutPrefab) as GameObject;
			starBang1.transform.parent = _star1.transform.parent;
			starBang1.transform.localScale = new Vector3(_star1.transform.localScale.x, _star1.transform.localScale.y, _star1.transform.localScale.z);
			starBang1.transform.localPosition = new Vector3(_star1.transform.localPosition.x, _star1.transform.localPosition.y, _star1.transform.localPosition.z-0.1f);
			MusicManager.GetInstance().PlaySE(7);
		}
		if (secondStarObtained)
		{
			GameObject starBang2 = Instantiate(GameEngine.GetInstance().starScaleOutPrefab) as GameObject;
			starBang2.transform.parent = _star2.transform.parent;
			starBang2.transform.localScale = new Vector3(_star2.transform.localScale.x, _star2.transform.localScale.y, _star2.transform.localScale.z);
			starBang2.transform.localPosition = new Vector3(_star2.transform.localPosition.x, _star2.transform.localPosition.y, _star2.transform.localPosition.z-0.1f);
			MusicManager.GetInstance().PlaySE(7);
		}
		if (thirdStarObtained)
		{
			GameObject starBang3 = Instantiate(GameEngine.GetInstance().starScaleOutPrefab) as GameObject;
			starBang3.transform.parent = _star3.transform.parent;
			starBang3.transform.localScale = new Vector3(_star3.transform.localScale.x, _star3.transform.localScale.y, _star3.transform.localScale.z);
			starBang3.transform.localPosition = new Vector3(_star3.transform.localPosition.x, _star3.transform.localPosition.y, _star3.transform.localPosition.z-0.1f);
			MusicManager.GetInstance().PlaySE(7);
		}
	}
	
	/// <summary>
	/// Call this after StageManager.StageMoves changes. It updates the label and spawns a white
	/// square burst over it each time.
	/// </summary>
	public void UpdateMoves()
	{
		_movesLabel.text = StageManager.GetInstance().StageMoves.ToString();
		
		GameObject SquareBang = Instantiate(GameEngine.GetInstance().whiteSquareScaleOutPrefab) as GameObject;
		SquareBang.transform.parent = _movesLabel.transform.parent;
		// The burst uses a fixed size and does not take its size from the label.
		SquareBang.transform.localScale = new Vector3(100, 120, 1);
		SquareBang.transform.localPosition = new Vector3(_movesLabel.transform.localPosition.x, _movesLabel.transform.localPosition.y, _movesLabel.transform.localPosition.z-0.1f);
	}
}
