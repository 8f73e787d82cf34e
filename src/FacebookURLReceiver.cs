using UnityEngine;

public class FacebookURLReceiver : MonoBehaviour {
    
    // Use this for initialization
    void Start () {
        
    }
    
    // Update is called once per frame
    void Update () {
        
    }
    
    /// <summary>
    /// Shows the incoming link in a warning window and logs it; nothing else is done with it.
    /// </summary>
    public void OnReceiveFacebookURL(string uri){
        MessageWindow.GetInstance().ShowWarning("URI="+uri);
        Debug.Log("FacebookURLReceiver  OnReceiveFacebookURL  uri="+uri);
    }
}
