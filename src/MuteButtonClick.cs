/*
 * Acts as a checkbox for background music (when _forMusic is set) or for sound effects. Start
 * shows the saved setting on the sprite. OnClick reads the sprite name as the current state,
 * stores the flipped setting and sets the volume to 0 or 36.
 */
using UnityEngine;

public class MuteButtonClick : MonoBehaviour {
	public bool _forMusic;
	UISprite _sprite;
	// Use this for initialization
	void Start () {
		_sprite = (transform.GetComponent(typeof(UISprite)) as UISprite);
		if (_forMusic) {
			if (SettingManager.GetInstance().IsBGMEnable()) {
				_sprite.spriteName = "checkboxOn";
			}else{
				_sprite.spriteName = "checkbox";
			}
		}else{
			if (SettingManager.GetInstance().IsSEEnable()) {
				_sprite.spriteName = "checkboxOn";
			}else{
				_sprite.spriteName = "checkbox";
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnClick () {
		MusicManager.GetInstance().PlayButtonClickSound();

		if (_forMusic) {
			// The sprite name holds the on/off state, so Start must have run and the sprite must
			// keep these names.
			if (_sprite.spriteName.Equals("checkboxOn")) {
				SettingManager.GetInstance().SetBGMEnable(false);
				_sprite.spriteName = "checkbox";
				MusicManager.SetBGMVolume(0.0f);
			}else{
				SettingManager.GetInstance().SetBGMEnable(true);
				_sprite.spriteName = "checkboxOn";
				MusicManager.SetBGMVolume(36.0f);
			}
		}else{
			if (_sprite.spriteName.Equals("checkboxOn")) {
				SettingManager.GetInstance().SetSEEnable(false);
				_sprite.spriteName = "checkbox";
				MusicManager.SetSoundVolume(0.0f);
			}else{
				SettingManager.GetInstance().SetSEEnable(true);
				_sprite.spriteName = "checkboxOn";
				MusicManager.SetSoundVolume(36.0f);
			}
		}
	}
}
