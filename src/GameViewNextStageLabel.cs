/*
 * Each frame shows the next stage, GameView.Stage + 1. The level complete label is hidden only
 * while the text reads Stage 1, which is when Stage is still 0.
 */
using UnityEngine;

public class GameViewNextStageLabel : MonoBehaviour {
	UILabel _label = null;
	UILabel _stageCompleteLabel = null;
	
	void Start () {
		_label = transform.GetComponent(typeof(UILabel)) as UILabel;
		_stageCompleteLabel = transform.parent.FindChild ("LevelComplete-Label").GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
		_label.text = "Stage " + (GameView.GetInstance().Stage+1);
		
		if (_label.text.Equals("Stage 1")){
			_stageCompleteLabel.alpha = 0;
		}else{
			_stageCompleteLabel.alpha = 1;
		}
	}
}
