using UnityEngine;

/// <summary>
/// Local leaderboard panel that currently only empties its "grid".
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
	/// Clears all rows. The grid is left empty after the call.
	/// </summary>
	public void ConstructLeaderBoard(){
		int ccount = grid.transform.childCount;
		// The count is taken once, since Destroy is deferred to the end of the frame.
		for(int i=0; i<ccount; i++){
			Destroy(grid.transform.GetChild(i).gameObject);
		}
		// Detaching removes the pending-destroyed rows at once so Reposition ignores them.
		grid.transform.DetachChildren();
		grid.Reposition();
	}
}
