using UnityEngine;

/// <summary>
/// Opens the leaderboard through GameCenterConnection when the button is clicked.
/// </summary>
public class GameCenterButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick () {
		GameCenterConnection.GetInstance().ShowLeaderboard();
	}
}
