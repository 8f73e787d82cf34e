using UnityEngine;

/// <summary>
/// The click handler is empty, so clicking does nothing.
/// </summary>
public class ChapterOKButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick(){
	}
}
