/*
 * Button that starts one in-app purchase, chosen per instance by the PurchaseType set on the
 * component. The extra-life pack is greyed out and refused once the maximum lives reach 8. The
 * remove-ad purchase is greyed out and refused once ads are disabled. A shared Purchasing flag on
 * IAPConnection lets only one request run at a time.
 */
using UnityEngine;

public class PurchaseCoinsButtonFruitSplash : MonoBehaviour {
	
	public enum PurchaseType {
		PURCHASE_COINS_140,
		PURCHASE_COINS_760,
		PURCHASE_COINS_1720,
		PURCHASE_COINS_4600,
		PURCHASE_COINS_9600,
		PURCHASE_EXT_LIFE,
		REMOVE_AD
	}
	
	public PurchaseType _purchaseType;
	private UISprite _sprite;

	// Use this for initialization
	void Start () {
		_sprite = GetComponent(typeof(UISprite)) as UISprite;
		
		if (_purchaseType == PurchaseType.PURCHASE_EXT_LIFE && LifeManager.GetInstance().MaxLives >= 8) {			
			_sprite.color = new Color(0.4f, 0.4f, 0.4f);
		}
		if (_purchaseType == PurchaseType.REMOVE_AD && UserManager.GetInstance().AdDisabled) {
			_sprite.color = new Color(0.4f, 0.4f, 0.4f);
		}
	}
	
	// Update is called once per frame
	void Update () {}
	
	private void CheckExtLife() {}
	
	private void CheckRemoveAD() {}
	
	void OnClick() {
		// The state is checked again on click because it may have changed since Start, for example
		// after a purchase made from this screen.
		if (_purchaseType == PurchaseType.PURCHASE_EXT_LIFE && LifeManager.GetInstance().MaxLives >= 8) {			
			_sprite.color = new Color(0.4f, 0.4f, 0.4f);
			return;
		}
		
		if (_purchaseType == PurchaseType.REMOVE_AD && UserManager.GetInstance().AdDisabled) {
			_sprite.color = new Color(0.4f, 0.4f, 0.4f);
			return;
		}
		
		MusicManager.GetInstance().PlayButtonClickSound();
		
		// Blocks a second request while one is in flight. The flag is set before the buy call, so
		// the request counts as in progress from that point.
		if (IAPConnection.GetInstance().Purchasing) {
			MessageWindow.GetInstance().ShowWarning("Processing previous request. Please wait!");
			return;
		}
		IAPConnection.GetInstance().Purchasing = true;
		
		switch(_purchaseType) {
			case PurchaseType.PURCHASE_COINS_140:
				IAPConnection.GetInstance().Buy140Corns();
				break;
			case PurchaseType.PURCHASE_COINS_760:
				IAPConnection.GetInstance().Buy760Corns();
				break;
			case PurchaseType.PURCHASE_COINS_1720:
				IAPConnection.GetInstance().Buy1720Corns();
				break;
			case PurchaseType.PURCHASE_COINS_4600:
				IAPConnection.GetInstance().Buy4600Corns();
				break;
			case PurchaseType.PURCHASE_COINS_9600:
				IAPConnection.GetInstance().Buy9600Corns();
				break;
			case PurchaseType.PURCHASE_EXT_LIFE:
				IAPConnection.GetInstance().BuyExternalLifePack();
				break;
			case PurchaseType.REMOVE_AD:
				IAPConnection.GetInstance().BuyDisableAD();
				break;
		}
	}
}
