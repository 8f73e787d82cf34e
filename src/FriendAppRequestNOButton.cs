using UnityEngine;

public class FriendAppRequestNOButton : MonoBehaviour {
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void OnClick()
    {
        MusicManager.GetInstance().PlayButtonClickSound();
        // Declining closes the request window, then the panel is asked to check the next pending
        // request.
        MessageWindow.GetInstance().CloseFriendAppRequest();
        FacebookLeaderboardPannel.GetInstance().CheckPendingAppRequest();
    }
}
