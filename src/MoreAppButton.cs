using UnityEngine;

/// <summary>
/// Switches the UI to view 10 when clicked.
/// </summary>
public class MoreAppButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick(){
		UIManager.GetInstance().ShowView(10);
	}
}
