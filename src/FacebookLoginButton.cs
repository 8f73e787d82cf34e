/*
 * Gives a three-sprite login button press feedback and passes clicks on. Start caches the
 * background, icon and fruit sprites from named children. OnPress tints all three together.
 * OnClick plays the click sound, then tells the leaderboard panel that login was requested.
 */
using UnityEngine;

public class FacebookLoginButton : MonoBehaviour {
    private UISprite _bgSprite;
    private UISprite _iconSprite;
    private UISprite _fruitSprite;

    // Use this for initialization
    void Start () {
        // Child names must match exactly: a missing child makes FindChild return null, and the
        // GetComponent call then throws.
        _bgSprite = transform.FindChild("Sprite (facebookLoginButton)").GetComponent(typeof(UISprite)) as UISprite;
        _iconSprite = transform.FindChild("Sprite (facebookIcon)").GetComponent(typeof(UISprite)) as UISprite;
        _fruitSprite = transform.FindChild("Sprite (Fruit3)").GetComponent(typeof(UISprite)) as UISprite;
    }
    
    // Update is called once per frame
    void Update () {
        
    }

    void OnPress(bool p) {
		if (p)
		{
            // While held, all three sprites drop to 40% brightness with full alpha, so the button
            // darkens as one unit.
            _bgSprite.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
            _iconSprite.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
            _fruitSprite.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
		}
		else
		{
			_bgSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            _iconSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            _fruitSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
    }
    
    void OnClick()
    {
        MusicManager.GetInstance().PlayButtonClickSound();
        FacebookLeaderboardPannel.GetInstance().NotifyLoginButtonClicked();
    }
}
