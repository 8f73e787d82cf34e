/*
 * Gives the invite-reward button a disabled state. SetEnable greys the sprite when switched off
 * and restores white when switched on. While disabled, presses and clicks are ignored, so the
 * leaderboard panel is not notified.
 */
using UnityEngine;

public class InviteRewardButton : MonoBehaviour {
    private UISprite _sprite;
	private bool _enabled = true;
    
    // Use this for initialization
    void Start () {
        _sprite = this.GetComponent(typeof(UISprite)) as UISprite;
    }
    
    // Update is called once per frame
    void Update () {
        
    }
	
	public void SetEnable(bool f){
		// The colour changes only on a real state change, so repeated calls keep any current tint.
		if(f && !this._enabled){
			_sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		if(!f && this._enabled){
			_sprite.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
		}
		_enabled = f;
	}
    
    void OnPress(bool p) {
		if(!_enabled)
			return;
        if (p)
        { 
            _sprite.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
        }
        else
        {
            _sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
    }
    
    void OnClick()
    {
		if(!_enabled)
			return;
        FacebookLeaderboardPannel.GetInstance().NotifyInviteRewardButtonClick();
    }
}
