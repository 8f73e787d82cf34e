using UnityEngine;

/// <summary>
/// Shows the city sprite for the chapter of the current stage.
/// </summary>
public class ChapterIcon : MonoBehaviour {
	UISprite _sprite;
	// Use this for initialization
	void Start () {
		_sprite = (GetComponent(typeof(UISprite)) as UISprite);
	}
	
	// Update is called once per frame
	void Update () {

		// Each chapter is 8 stages with a +2 offset, so stage 6 gives (6+2)/8 = 1 and stage 14
		// gives 2.
		int chapter = (UserManager.GetInstance().Stage+2)/8;

		_sprite.spriteName = "city" + chapter;
	}
}
