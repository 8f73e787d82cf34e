/*
 * Wraps Unity's Social API for sign-in, achievements and leaderboards, and authenticates the local
 * user as soon as the component starts. Progress reports and the achievements view are dropped
 * silently when no user is signed in. A score is instead held and reported again once sign-in
 * succeeds.
 */
using UnityEngine;

public class GameCenterConnection : MonoBehaviour {
	
	private static GameCenterConnection _instance;
	
	// needed to keep score until authenticatedReportScore completes:
	private string _leaderBoardID;
	private long _score;
	
	// Use this for initialization
	void Start () {
		_instance = this;
		InitGameCenter();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public static GameCenterConnection GetInstance()
	{
		return _instance;
	}
	
	public void InitGameCenter() {
		Debug.Log("*** InitGameCenter: start = ");
		Social.localUser.Authenticate(HandleAuthenticated);
	}
	
	void HandleAuthenticated(bool success) {
		Debug.Log("*** HandleAuthenticated: success = " + success);
	}
	
	public void ReportProgress(string achievementId, double progress) {
		if (Social.localUser.authenticated) {
			Social.ReportProgress(achievementId, progress, HandleProgressReported);
		}		
	}
	
	void HandleProgressReported(bool success) {
		Debug.Log("*** HandleProgressReported: success = " + success);
	}
	
	public void ShowAchievements() {
		if (Social.localUser.authenticated) {
			Social.ShowAchievementsUI();
		}
	}
	
	public void ReportScore(string leaderboardId, long score) {
		if (Social.localUser.authenticated) {
			Social.ReportScore(score, leaderboardId, HandleScoreReported);
		} else {
			_leaderBoardID = leaderboardId;
			_score = score;
			// On success the callback calls ReportScore again, which then takes the authenticated
			// branch.
			Social.localUser.Authenticate(HandleAuthenticatedReportScore);
		}
	}
	
	void HandleAuthenticatedReportScore(bool success) {
		if (success) {
			ReportScore(_leaderBoardID, _score);
		}
	}
	
	public void HandleScoreReported(bool success) {
		Debug.Log("*** HandleScoreReported: success = " + success);
	}
	
	void HandleAuthenticatedShowLeaderboard(bool success) {
		if (success) {
			Social.ShowLeaderboardUI();
		}
	}
	
	public void ShowLeaderboard() {
		// Authentication is requested every time, and the board opens only if it succeeds.
		Social.localUser.Authenticate(HandleAuthenticatedShowLeaderboard);
	}
}
