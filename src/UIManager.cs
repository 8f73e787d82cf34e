using UnityEngine;

/// <summary>
/// Switches between the views. Views are root objects that stay active all the time, so every
/// view's scripts have started at load; a hidden view is only moved far off screen.
/// </summary>
public class UIManager : MonoBehaviour {
	public enum VIEWIDS { WINDOW_SETTING = 3, WINDOW_SHOP = 5 }

	// A hidden view sits this far above the place it is shown at.
	private const float HIDE_OFFSET = 10000.0f;

	private static UIManager _instance;

	// Indexed by view id: 1 home/map, 2 game, 3 settings, 5 shop, 7 chapter complete, 8 stage
	// passed, 9 global scores, 10 more apps, 12 stage description. Unused ids stay empty.
	public GameObject[] views;
	public Camera uiCamera;

	private Vector3[] _shownPositions;
	private int _currentView;
	private bool _newGameFlag;

	void Start () {
		_instance = this;

		// Each view's place in the scene is where it is shown; all start hidden but view 1.
		_shownPositions = new Vector3[views.Length];
		for (int i = 0; i < views.Length; i++) {
			if (views[i] != null) {
				_shownPositions[i] = views[i].transform.localPosition;
				HideView(i);
			}
		}
		// The first view is put in place directly: the friends panel shows itself once its SDK is ready.
		_currentView = 1;
		views[1].transform.localPosition = _shownPositions[1];
	}

	static public UIManager GetInstance(){
		return _instance;
	}

	public bool NewGameFlag {
		get { return _newGameFlag; }
		set { _newGameFlag = value; }
	}

	public Camera GetCamera(){
		return uiCamera;
	}

	/// <summary>
	/// The id last shown, even when it has no view object.
	/// </summary>
	public int CurrentView(){
		return _currentView;
	}

	/// <summary>
	/// Hides the current view and shows view id. An id with no view object only becomes the
	/// current view.
	/// </summary>
	public void ShowView(int id){
		int from = _currentView;
		HideView(_currentView);
		_currentView = id;

		if (HasView(id)) {
			views[id].transform.localPosition = _shownPositions[id];
		}

		switch (id) {
		case 2:
			// Every way into the board starts the player's stage, except the next-stage path from the
			// stage-passed or chapter view, which starts the next stage after its panel.
			if (from != 8 && from != 7)
				GameView.GetInstance().GameStartFromStage(UserManager.GetInstance().Stage);
			break;
		case 8:
			StagePassPanel.GetInstance().PanelLoaded();
			break;
		case 12:
			StageDescPanel.GetInstance().PanelPreload();
			break;
		}

		// The friends panel shows the highest-stage board on the map, the stage's scores on the stage
		// description and stage-passed views, and hides elsewhere.
		if (id == 1)
			FacebookLeaderboardPannel.GetInstance().ShowWindow(true);
		else if (id == 12 || id == 8)
			FacebookLeaderboardPannel.GetInstance().ShowWindow(false);
		else
			FacebookLeaderboardPannel.GetInstance().HideWindow();
	}

	private void HideView(int id){
		if (HasView(id)) {
			views[id].transform.localPosition = _shownPositions[id] + new Vector3(0, HIDE_OFFSET, 0);
		}
	}

	private bool HasView(int id){
		return id >= 0 && id < views.Length && views[id] != null;
	}
}
