using UnityEngine;

/// <summary>
/// Picks the title artwork that matches the current language.
/// </summary>
public class GameTitle : MonoBehaviour {
	UISprite _sprite;

	// Use this for initialization
	void Start () {
		_sprite = (GetComponent(typeof(UISprite)) as UISprite);

		// Chinese gets the "Title" sprite, and every other language gets "Title-en".
		if(LangManager.GetInstance().IsChinese()){
			_sprite.spriteName = "Title";
		}else{
			_sprite.spriteName = "Title-en";
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
