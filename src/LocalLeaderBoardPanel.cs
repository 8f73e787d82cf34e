using UnityEngine;

/// <summary>
/// Lists the local high scores that HighScoreGlobal keeps. Each row is an itemPrefab instance
/// placed under the "grid" child and laid out by UIGrid.
/// </summary>
public class LocalLeaderBoardPanel : MonoBehaviour {
	static LocalLeaderBoardPanel _instance;

	public GameObject itemPrefab;

	private UIGrid grid;
	// Use this for initialization
	void Start () {
		_instance = this;
		
		grid = (transform.FindChild("grid").GetComponent(typeof(UIGrid)) as UIGrid);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static LocalLeaderBoardPanel GetInstance(){
		return _instance;
	}

	/// <summary>
	/// Rebuilds the list on each call. Ranks run from 1 and stop at the first entry without a score.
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
		for(int rank=1; rank<=hsg.LocalLeaderBoardSize; rank++){
			if (hsg.GetLocalScoreValue(rank) <= 0) break;

			GameObject obj = Instantiate(itemPrefab) as GameObject;
			UILabel rankLabel = (obj.transform.FindChild("Rank-Label").GetComponent(typeof(UILabel)) as UILabel);
			UILabel nameLabel = (obj.transform.FindChild("Name-Label").GetComponent(typeof(UILabel)) as UILabel);
			UILabel scoreLabel = (obj.transform.FindChild("Score-Label").GetComponent(typeof(UILabel)) as UILabel);

			obj.transform.parent = grid.transform;
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

			rankLabel.text = rank.ToString();
			nameLabel.text = hsg.GetLocalScoreName(rank);
			scoreLabel.text = hsg.GetLocalScoreValue(rank).ToString();
		}

		grid.Reposition();
	}
}
