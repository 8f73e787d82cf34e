/*
 * Starts the Android billing plugin when its game object starts, shuts it down on destroy, and
 * exposes itself through a static instance that stays null until Start has run. Each Buy method
 * records its product id in PurchaseID before it requests the purchase, which lets the billing
 * response handler tell which item was bought. A second request made before the response arrives
 * replaces the recorded id.
 */
using UnityEngine;

public class IABConnection : MonoBehaviour {	
	// static instance
	private static IABConnection _instance;
	
	private string purchaseID;
	public string PurchaseID
	{
		get{
			return purchaseID;
		}
	}
	// Use this for initialization
	void Start () {
		AndroidPurchases.Load();
		_instance = this;
	}
	
	public static IABConnection GetInstance()
	{
		return _instance;
	}
	
	void OnDestroy() {
		AndroidPurchases.StopInAppBilling();
	}
	
	// Update is called once per frame
	void Update () {	
	}
	
	public void Buy140Corns()
	{		
		purchaseID = "gq_140coins";
		AndroidPurchases.PurchaseItem(purchaseID);
	}
	
	public void Buy760Corns()
	{		
		purchaseID = "gq_760coins";
		AndroidPurchases.PurchaseItem(purchaseID);
	}

	public void Buy1720Corns()
	{		
		purchaseID = "gq_1720coins";
		AndroidPurchases.PurchaseItem(purchaseID);
	}
	
	public void Buy4600Corns()
	{		
		purchaseID = "gq_4600coins";
		AndroidPurchases.PurchaseItem(purchaseID);
	}

	public void Buy9600Corns()
	{		
		purchaseID = "gq_9600coins";
		AndroidPurchases.PurchaseItem(purchaseID);
	}

	public void BuyExternalLifePack()
	{		
		purchaseID = "gq_extlifepack";
		AndroidPurchases.PurchaseItem(purchaseID);
	}
	
	public void BuyDisableAD()
	{		
		purchaseID = "gq_disablead";
		AndroidPurchases.PurchaseItem(purchaseID);
	}
}
