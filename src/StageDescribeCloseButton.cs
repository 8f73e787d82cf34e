using UnityEngine;

/// <summary>
/// Returns to view 1 when clicked.
/// </summary>
public class StageDescribeCloseButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick(){
		MusicManager.GetInstance().PlayButtonClickSound();
		UIManager.GetInstance().ShowView(1);
	}
}
