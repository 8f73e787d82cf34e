/*
 * Each frame rewrites the label with GameView's current score as plain digits.
 */
using UnityEngine;

public class GameViewScoreLabel : MonoBehaviour {
	UILabel _label = null;
	
	void Start () {
		_label = GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
		_label.text = "" + GameView.GetInstance().Score;
	}
}
