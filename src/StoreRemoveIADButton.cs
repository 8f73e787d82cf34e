using UnityEngine;

public class StoreRemoveIADButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Returns early while a purchase is running; nothing else is done.
    /// </summary>
    void OnClick()
    {
        if( IAPConnection.GetInstance().Purchasing)
        {
            return;
        }
    }
}
