using UnityEngine;

/// <summary>
/// Asks HighScoreGlobal for the player's rank and the global leaderboard again when clicked.
/// </summary>
public class RefreshRanksButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick(){
		HighScoreGlobal.GetInstance().GetRanks();
		HighScoreGlobal.GetInstance().GetLeaderBoard();
	}
}
