/*
 * Makes a sprite bob up and down while its sniff flag is set. Sniff(true) moves it 5 units above
 * the position saved in Start. After that, the two move callbacks tween it between that point and
 * the saved position. A separate pair of callbacks makes the scale pulse between scaleMin and
 * scaleMax.
 */
using UnityEngine;

public class WenHaoSniff : MonoBehaviour {
	UISprite _sprite;
	bool sniff;

	Vector3 scaleMin = new Vector3(120, 84, 1);
	Vector3 scaleMax = new Vector3(130, 91, 1);
	/// <summary>
	/// Saved once in Start. Sniff must be called after Start, or the object bobs around the zero
	/// vector.
	/// </summary>
	Vector3 origPosition;
	float tweenTime;

	float rotateSpeed;
	// Use this for initialization
	void Start () {
		tweenTime = 0.2f;
		rotateSpeed = 100.0f;
		_sprite = (GetComponent(typeof(UISprite)) as UISprite);

		origPosition = transform.localPosition;

		sniff = false;
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Neither scale callback checks the flag, so once started this pulse runs on without end.
	/// </summary>
	void FadeInFinish(){
		iTween.ScaleTo(gameObject, iTween.Hash("scale", scaleMin, "time", tweenTime ,"islocal" , true, "onComplete" , "FadeOutFinish", "onCompleteTarget" , gameObject));
	}
	
	void FadeOutFinish(){
		iTween.ScaleTo(gameObject, iTween.Hash("scale", scaleMax, "time", tweenTime ,"islocal" , true, "onComplete" , "FadeInFinish" , "onCompleteTarget" , gameObject));
	}

	void MoveUpFinish(){
		if(sniff == false)
			return;
		iTween.MoveTo(gameObject, iTween.Hash("position", origPosition, "time", tweenTime ,"islocal" , true, "onComplete" , "MoveDownFinish", "onCompleteTarget" , gameObject));
	}
	
	void MoveDownFinish(){
		if(sniff == false)
			return;
		iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(origPosition.x, origPosition.y+5.0f, origPosition.z), "time", tweenTime ,"islocal" , true, "onComplete" , "MoveUpFinish" , "onCompleteTarget" , gameObject));
	}

	public void Sniff(bool on){
		// Turning the flag off does not stop the tween already running. The chain ends at the next
		// callback, so the object stays at the origin or 5 units above it.
		sniff = on;
		if(on){
			iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(origPosition.x, origPosition.y+5.0f, origPosition.z), "time", tweenTime ,"islocal" , true, "onComplete" , "MoveUpFinish" , "onCompleteTarget" , gameObject));
		}
	}
}
