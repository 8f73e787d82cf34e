using UnityEngine;

public class PauseResumeButton : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Only closes the pause window; nothing else about the game is changed here.
    /// </summary>
    void OnClick()
    {
        MessageWindow.GetInstance().ClosePauseWindow();
        MusicManager.GetInstance().PlayButtonClickSound();
    }
}
