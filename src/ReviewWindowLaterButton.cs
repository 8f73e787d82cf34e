using UnityEngine;

public class ReviewWindowLaterButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Only closes the window and sets no flag, so the review prompt may come back.
    /// </summary>
    void OnClick()
    {
        MessageWindow.GetInstance().CloseReviewWindow();
        MusicManager.GetInstance().PlayButtonClickSound();
    }
}
