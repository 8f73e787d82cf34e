/*
 * Drives one entry in the friends score list. The entry slides up into its laid-out position and
 * shows the friend's profile picture. Entries with noScore set also act as a button that starts a
 * friend invite. The picture comes from UserProfileImageManager: if it is not cached, the default
 * player material is shown, a request goes out, and UpdateFriendProfile must be called again once
 * the image exists. FacebookId has to be set before Start runs, because Start reads it.
 */
using UnityEngine;

public class FriendScoreItemScript : MonoBehaviour {
    private const int FLY_Y_OFFSET = 300;
    private const float MOVE_FRAMES = 24;
    private const float speedFactor = 0.05f;
    private const float speed = 12.5f ;
    public bool noScore = false;
    
    private Vector3 targetPos;
    private UISprite _inviteButton;
    private string _fId = string.Empty;
    
	private UITexture _friendIconTexture;
    private bool _moving = false;
    private int moveIndex = 0;
    
    public string FacebookId
    {
        
        get
        {
            return _fId;
        }
        set
        {
            _fId = value;
        }
    }
    
    // Use this for initialization
    void Start () {
        // The position given at layout becomes the end point; the item starts FLY_Y_OFFSET (300)
        // units lower.
        targetPos = this.transform.localPosition;
        this.transform.localPosition = new Vector3(targetPos.x, targetPos.y - FLY_Y_OFFSET, targetPos.z);
        _moving = true;
        moveIndex = 0;
        // Only some entries have an invite button child, so a missing one is allowed here.
        Transform trans = this.transform.FindChild("inviteButton");
        if (trans!=null)
        {
            _inviteButton = transform.FindChild("inviteButton").GetComponent(typeof(UISprite)) as UISprite;
        }
        _friendIconTexture = transform.FindChild("iconObj").FindChild("friendIcon").GetComponent(typeof(UITexture)) as UITexture;
        if(UserProfileImageManager.GetInstance().IsHaveProfile(this._fId)){
            // Each entry gets its own material so every row can show a different picture.
            Material m = new Material(Shader.Find("Unlit/Transparent Colored"));
            m.mainTexture = UserProfileImageManager.GetInstance().GetProfile(this._fId);
            _friendIconTexture.material = m;
        }
        else{
            _friendIconTexture.material = FacebookPlayer.GetInstance()._playerMDefault;
            UserProfileImageManager.GetInstance().RequestProfile(this._fId);
        }
    }
    
    // Update is called once per frame
    void Update () {
        if (_moving)
        {
            moveIndex ++;
            // Frames 1 to 25 each raise the item by speed (12.5, or 312.5 in total); on frame 26
            // it is set exactly to targetPos and the animation stops.
            if ( moveIndex > MOVE_FRAMES+1 ) {
                _moving = false;
                this.transform.localPosition = targetPos;
            } else {
                this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y + speed, this.transform.localPosition.z);
            }
        }
    }
	
	public void UpdateFriendProfile(){
        if(UserProfileImageManager.GetInstance().IsHaveProfile(this._fId)){
            Material m = new Material(Shader.Find("Unlit/Transparent Colored"));
            m.mainTexture = UserProfileImageManager.GetInstance().GetProfile(this._fId);
            _friendIconTexture.material = m;
        }
	}
    
    void OnPress(bool p) {
		// Scored rows ignore presses; only noScore rows, which carry the invite button, react.
		if(!this.noScore)
            return;
        if (p)
        { 
            _inviteButton.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
        }
        else
        {
            _inviteButton.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        // MarkAsChanged makes NGUI redraw the sprite with its new tint.
        _inviteButton.MarkAsChanged();
    }
    
    void OnClick()
    {
		if(!this.noScore)
            return;
        MusicManager.GetInstance().PlayButtonClickSound();
        FacebookLeaderboardPannel.GetInstance().InviteFriendsNonPlay();
    }
}
