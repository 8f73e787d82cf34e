/*
 * Rewrites a label every frame with the current stage's goal, read from the StageManager
 * singleton. Each mode has its own first line. A second line giving the move allowance is added
 * only when StageMoves is above 0.
 */
using UnityEngine;

public class StageTargetBannerText : MonoBehaviour {
	
	private UILabel _label;
	
	// Use this for initialization
	void Start () {
		// The label is looked up once in Start, so this component needs a UILabel on the same
		// GameObject.
		_label = gameObject.GetComponent(typeof(UILabel)) as UILabel;
	}
	
	// Update is called once per frame
	void Update () {
		// The text is rebuilt from scratch each frame, so it follows changes to moves and targets
		// at once. A mode code outside the six cases leaves the previous text.
		switch(StageManager.GetInstance().StageMode)
		{	
		case StageManager.STAGE_MODE_SCORE:
			_label.text = "Get " + StageManager.GetInstance().TargetScore + " score.";
			if(StageManager.GetInstance().StageMoves > 0)
				_label.text +=  "\nYou can draw " + StageManager.GetInstance().StageMoves + " lines";
			break;
		case StageManager.STAGE_MODE_MUD_CLEAR:
			_label.text = "Clear all this mud" ;
			if(StageManager.GetInstance().StageMoves > 0)
				_label.text +=  "\nYou can draw " + StageManager.GetInstance().StageMoves + " lines";
			break;
		case StageManager.STAGE_MODE_GATHER:
			_label.text = "Gather fruits";
			if(StageManager.GetInstance().StageMoves > 0)
				_label.text +=  "\nYou can draw " + StageManager.GetInstance().StageMoves + " lines";
			break;
		case StageManager.STAGE_MODE_DIAMOND:
			_label.text = "Collect " + StageManager.GetInstance().TargetDiamondNum 
				+ " diamonds";
			if(StageManager.GetInstance().StageMoves > 0)
				_label.text +=  "\nYou can draw " + StageManager.GetInstance().StageMoves + " lines";
			break;
		case StageManager.STAGE_MODE_MUSHROOM:
			_label.text = "Clear all mushrooms";
			if(StageManager.GetInstance().StageMoves > 0)
				_label.text +=  "\nYou can draw " + StageManager.GetInstance().StageMoves + " lines";
			break;
		case StageManager.STAGE_MODE_RESCUE:
			_label.text = "Rescue trapped fruits";
			if(StageManager.GetInstance().StageMoves > 0)
				_label.text +=  "\nYou can draw " + StageManager.GetInstance().StageMoves + " lines";
			break;
		}
	}
}
