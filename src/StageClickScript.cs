/*
 * Drives one stage button on the map. Start reads the stage number from the object's name and
 * shows the button as locked or with its star sprite. MapPanel calls UpdateStatus to refresh that
 * look. A click on an unlocked stage selects it, goes to it and opens view 12.
 */
using UnityEngine;

public class StageClickScript : MonoBehaviour {
	UISprite _sprite;
	UILabel _label;
	int _stage = 1;
	bool _locked=true;
	int _stars;
	
	// Use this for initialization
	void Start () {
		string name = gameObject.name;
		// The number follows the first five characters, so "Stage37" gives 37. A name with
		// anything else after them makes int.Parse throw.
		_stage =  int.Parse(name.Substring(5));
		
		_label = (transform.FindChild("stageLabel").GetComponent(typeof(UILabel)) as UILabel);
		_sprite = (transform.FindChild("stageBg").GetComponent(typeof(UISprite)) as UISprite);
		_label.text = _stage.ToString();

		_locked = StageManager.StageLocked(_stage);
		if (_locked){
			_sprite.spriteName = "StageOff";
			_label.alpha = 0.0f;
		}else{
			_stars = StageManager.StageStars(_stage);
			// A star count outside 1 to 3 keeps the prefab's sprite here. In UpdateStatus it shows
			// "StageOn" instead.
			switch(_stars){
			case 1:
				_sprite.spriteName = "StageStar1";
				break;
			case 2:
				_sprite.spriteName = "StageStar2";
				break;
			case 3:
				_sprite.spriteName = "StageStar3";
				break;
			}
		}
		_sprite.MarkAsChanged();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void UpdateStatus(){
		_locked = StageManager.StageLocked(_stage);
		_stars = StageManager.StageStars(_stage);
		if (_locked){
			_sprite.spriteName = "StageOff";
			_label.alpha = 0.0f;
		}else{
			_sprite.spriteName = "StageOn";
			_label.alpha = 1.0f; 
			switch(_stars){
			case 1:
				_sprite.spriteName = "StageStar1";
				break;
			case 2:
				_sprite.spriteName = "StageStar2";
				break;
			case 3:
				_sprite.spriteName = "StageStar3";
				break;
			}
		}
		_sprite.MarkAsChanged();
	}
	
	void OnClick(){
		if (_locked)
			return;
		MusicManager.GetInstance().PlayButtonClickSound();

		// The user's stage is set before GotoStage runs, so both hold the same stage number.
		UserManager.GetInstance().Stage = _stage;

		StageManager.GetInstance().GotoStage(_stage);
		UIManager.GetInstance().ShowView(12);
	}
	
	void OnPress(bool pressed) {
		if (_locked == true)
			return;
		
		if (pressed){
			_sprite.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
		}else{
			_sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
	}
}
