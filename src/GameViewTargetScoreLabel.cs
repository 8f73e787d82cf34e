/*
 * Each frame shows StageManager's FullScore as the target, the score that fills all three stars.
 */
using UnityEngine;

public class GameViewTargetScoreLabel : MonoBehaviour {
	UILabel _label = null;
	
	void Start () {
		_label = GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
		_label.text = "Target score: " + StageManager.GetInstance().FullScore;
	}
}
