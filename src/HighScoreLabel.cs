/*
 * Each frame sets the label to the user name stored in UserManager.
 */
using UnityEngine;

public class HighScoreLabel : MonoBehaviour {
	UILabel _label = null;
	
	void Start () {
		_label = transform.GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
		_label.text = UserManager.GetInstance().GetUserName();
	}
}
