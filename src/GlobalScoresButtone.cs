using UnityEngine;

/// <summary>
/// Fills the global leaderboard and then switches to it.
/// </summary>
public class GlobalScoresButtone : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick(){
		// Building happens before ShowView(9), so the panel must already have run Start, or
		// GetInstance returns null.
		GlobalLeaderBoardPanel.GetInstance().ConstructLeaderBoard();
		UIManager.GetInstance().ShowView(9);
	}
}
