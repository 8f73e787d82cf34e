/*
 * Each frame shows GameView's Target value after the word Target.
 */
using UnityEngine;

public class GameViewTargetLabel : MonoBehaviour {
	UILabel _label = null;
	
	void Start () {
		_label = GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
		_label.text = "Target " + GameView.GetInstance().Target;
	}
}
