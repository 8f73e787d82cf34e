/*
 * Clicking plays the click sound and opens the gold purchase window. Pressing darkens the child
 * sprite to 40% brightness until it is released.
 */
using UnityEngine;

public class PurchaseCoinsButton : MonoBehaviour {
	UISprite _targetSprite;

	// Use this for initialization
	void Start () {
		// Needs a child with exactly this name, or Start throws.
		_targetSprite = (transform.FindChild("Sprite (purchaseButton)").GetComponent(typeof(UISprite)) as UISprite);
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnClick(){
		MusicManager.GetInstance().PlayButtonClickSound();
		MusicManager.GetInstance().PlayButtonClickSound();
		MessageWindow.GetInstance().PurchaseGoldCorns();
	}

	void OnPress(bool pressed){
		if(pressed){
			_targetSprite.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
		}else{
			_targetSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
	}
}
