/*
 * Makes an NGUI sprite pulse while its sniff flag is set. Update raises the sprite's alpha every
 * frame and wraps it back to alphaLevel once it passes 1. The two finish callbacks start iTween
 * colour tweens that call each other until Sniff turns the flag off.
 */
using UnityEngine;

public class ArrowSniff : MonoBehaviour {
	UISprite _sprite;
	bool sniff;

	float alphaLevel = 0.6f;
	float tweenTime;
	float alphaStep = 0.03f;

	// Use this for initialization
	void Start () {
		
		tweenTime = 0.2f;
		_sprite = (GetComponent(typeof(UISprite)) as UISprite);
		sniff = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(sniff){
			_sprite.alpha += alphaStep;
			// Starting at 0.6 with steps of 0.03, the alpha passes 1.0 after about fourteen frames
			// and restarts.
			if(_sprite.alpha > 1.0f){
				_sprite.alpha = alphaLevel;
			}
			_sprite.MarkAsChanged();
		}
	}

	void FadeInFinish(){
		if(sniff == false)
			return;
		Debug.Log("Arrow sniff pang");
		iTween.ColorTo(gameObject, iTween.Hash("color", new Color(1.0f,1.0f,1.0f, 1.0f), "time", tweenTime ,"onComplete" , "FadeOutFinish", "onCompleteTarget" , gameObject));
	}
	
	void FadeOutFinish(){
		if(sniff == false)
			return;
		Debug.Log("Arrow sniff ping");
		iTween.ColorTo(gameObject, iTween.Hash("color", new Color(1.0f,1.0f,1.0f, 0.6f), "time", tweenTime , "onComplete" , "FadeInFinish" , "onCompleteTarget" , gameObject));
	}

	public void Sniff(bool on){
		sniff = on;
		if(!on){
			// Switching off leaves the sprite resting at the lower alpha.
			_sprite.alpha = alphaLevel;
		}
	}
}
