using UnityEngine;

/// <summary>
/// Shows HighScoreGlobal's rank for the player every frame.
/// </summary>
public class MyRanks : MonoBehaviour {
	UILabel _label;
	// Use this for initialization
	void Start () {
		_label = (GetComponent(typeof(UILabel)) as UILabel);
	}
	
	// Update is called once per frame
	void Update () {
		_label.text = HighScoreGlobal.GetInstance().MyRanks.ToString();
	}
}
