using UnityEngine;

/// <summary>
/// Shows HighScoreGlobal's high score every frame. The _prefix flag is not read here.
/// </summary>
public class MyHighScore : MonoBehaviour {
	UILabel _label;
	public bool _prefix;
	// Use this for initialization
	void Start () {
		_label = (GetComponent(typeof(UILabel)) as UILabel);
	}
	
	// Update is called once per frame
	void Update () {
		_label.text = HighScoreGlobal.GetInstance().MyHighScore.ToString();
	}
}
