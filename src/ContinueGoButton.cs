using UnityEngine;

/// <summary>
/// Forwards the click to GameView's clear-finish handler.
/// </summary>
public class ContinueGoButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick(){
		GameView.GetInstance().NotifyGameClearFinishExt();
	}
}
