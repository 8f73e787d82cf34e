using UnityEngine;

/// <summary>
/// Returns to view 1.
/// </summary>
public class ContinueBackButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick(){
		UIManager.GetInstance().ShowView(1);
	}
}
