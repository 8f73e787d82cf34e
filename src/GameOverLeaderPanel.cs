using UnityEngine;

/// <summary>
/// Lists the global top scores that HighScoreGlobal has stored. Each row is an itemPrefab
/// instance placed under the "grid" child and laid out by UIGrid.
/// </summary>
public class GameOverLeaderPanel : MonoBehaviour {
	static GameOverLeaderPanel _instance;

	public GameObject itemPrefab;

	private UIGrid grid;

	// Use this for initialization
	void Start () {
		_instance = this;

		grid = (transform.FindChild("grid").GetComponent(typeof(UIGrid)) as UIGrid);
	}

	static public GameOverLeaderPanel GetInstance(){
		return _instance;
	}

	/// <summary>
	/// Rebuilds the list on each call. Ranks run from 1 and stop at the first rank with no name,
	/// since a leaderboard shorter than LeaderBoardSize leaves the rest unset.
	/// </summary>
	public void ConstructLeaderBoard(){
		int ccount = grid.transform.childCount;
		// The count is taken once, since Destroy is deferred to the end of the frame.
		for(int i=0; i<ccount; i++){
			Destroy(grid.transform.GetChild(i).gameObject);
		}
		// Detaching removes the pending-destroyed rows at once so Reposition ignores them.
		grid.transform.DetachChildren();

		HighScoreGlobal hsg = HighScoreGlobal.GetInstance();
		for(int rank=1; rank<=hsg.LeaderBoardSize; rank++){
			string nickName = hsg.HighScoreNickName(rank);
			if (string.IsNullOrEmpty(nickName)) break;

			GameObject obj = Instantiate(itemPrefab) as GameObject;
			// Each row must contain children named Rank-Label, Name-Label, Score-Label and
			// Country-Label, or FindChild returns null and the lookup throws.
			UILabel rankLabel = (obj.transform.FindChild("Rank-Label").GetComponent(typeof(UILabel)) as UILabel);
			UILabel nameLabel = (obj.transform.FindChild("Name-Label").GetComponent(typeof(UILabel)) as UILabel);
			UILabel scoreLabel = (obj.transform.FindChild("Score-Label").GetComponent(typeof(UILabel)) as UILabel);
			UILabel countryLabel = (obj.transform.FindChild("Country-Label").GetComponent(typeof(UILabel)) as UILabel);

			// Scale and position are reset after parenting so the row takes the grid's space
			// rather than the prefab's own. The grid then places it on Reposition.
			obj.transform.parent = grid.transform;
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

			rankLabel.text = rank.ToString();
			nameLabel.text = nickName;
			scoreLabel.text = hsg.HighScoreScore(rank).ToString();
			countryLabel.text = hsg.HighScoreCountry(rank);
		}

		grid.Reposition();
	}
}
