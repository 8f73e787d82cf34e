using UnityEngine;

public class FriendAppRequestOKButton : MonoBehaviour {
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void OnClick()
    {
        MusicManager.GetInstance().PlayButtonClickSound();
        MessageWindow.GetInstance().CloseFriendAppRequest();
        // The window is closed before confirming the request.
        MessageWindow.GetInstance().ConfirmFriendAppRequest();
    }
}
