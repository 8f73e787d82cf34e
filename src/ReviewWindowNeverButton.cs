using UnityEngine;

public class ReviewWindowNeverButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Sets the same flag as a granted reward so the prompt stops, but gives no coins.
    /// </summary>
    void OnClick()
    {
        MessageWindow.GetInstance().CloseReviewWindow();
        MusicManager.GetInstance().PlayButtonClickSound();
        UserRewardManager.GetInstance().ReviewRewarded = true;
    }
}
