using UnityEngine;

public class StoreRemoveIADButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Returns early while a purchase is running; otherwise buys ad removal.
    /// </summary>
    void OnClick()
    {
        if( IAPConnection.GetInstance().Purchasing)
        {
            return;
        }
        IAPConnection.GetInstance().Purchasing = true;
        IAPConnection.GetInstance().BuyDisableAD();
    }
}
