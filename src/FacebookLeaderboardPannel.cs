/*
 * Drives a Facebook panel that slides up from below the screen and switches between four
 * sub-views: login, loading, a highest-stage ranking and a per-stage score ranking. Start calls
 * FB.Init. SetInit, or LoginCallback after a manual login, then fetches the profile and up to
 * FRIENDS_LIMIT friends and caches the raw response in PlayerPrefs. NotifyFriendsLoaded then asks
 * ParseConnection for scores, and NotifyScoresLoaded rebuilds a leaderboard grid from them. App
 * requests named in the launch URL are fetched from the Graph API, queued in gRequestItems and
 * shown one at a time, and the give-life callback resumes that queue. The invite button sits
 * behind a 24-hour cooldown whose start time is kept in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookLeaderboardPannel : MonoBehaviour
{
	/// <summary>
	/// Local y positions the whole panel moves between. Start snaps it to HIDE_POS_Y, and
	/// ShowWindow tweens it to SHOW_POS_Y over tweenTime seconds.
	/// </summary>
	private const int HIDE_POS_Y = -700;	
	private const int SHOW_POS_Y = -425;
	/// <summary>
	/// Goes into the friends.limit(...) field of both /me queries, so each call asks for at most
	/// this many friends.
	/// </summary>
	private const int FRIENDS_LIMIT = 100;
	
	/// <summary>
	/// View ids understood by ShowView. Any other value matches no case and leaves every sub-view
	/// where it is.
	/// </summary>
	private const int VIEW_LOGIN = 1;
	private const int VIEW_LOADING = 2;
	private const int VIEW_HIGHEST_STAGE = 3;
	private const int VIEW_STAGE_SCORE = 4;
	
	/// <summary>
	/// PlayerPrefs keys for the raw /me JSON kept for offline reuse, the last access token, and the
	/// invite time stored as DateTime.ToString text.
	/// </summary>
	private const string FACEBOOK_FRIENDS_RECORD = "FacebookFriendsRecord";
	private const string FACEBOOK_TOKEN_RECORD = "FacebookTokenRecord";
	private const string LAST_INVITE_TIME_RECORD = "LastInviteTimeRecord";
	
	private static FacebookLeaderboardPannel _instance;
	
	public GameObject facebookLoginObj;
	public GameObject facebookLoadingObj;
	public UILabel loadingText;
	public GameObject facebookStageLeaderboardObj;
	public UIGrid facebookStageLeaderboardUIGrid;
	public UIDraggablePanel fStageDraggablePanel;
	public GameObject facebookStageScoreLeaderboardObj;
	public UIGrid facebookStageScoreUIGrid;
	public UIDraggablePanel fStageScoreDraggablePanel;
	public GameObject inviteRewardObj;
	public UILabel inviteRewardButtonLabel;
	public UISprite inviteRewardButton;
	public InviteRewardButton inviteRewardButtonScript;
	public GameObject friendScorePrefab;
	public GameObject friendNoScorePrefab;
	
	/// <summary>
	/// Duration in seconds of both the show tween and the hide tween.
	/// </summary>
	private float tweenTime = 1.0f;
	/// <summary>
	/// Set by SetInit and checked by ShowWindow, so the panel cannot slide in before the SDK init
	/// callback has run.
	/// </summary>
	private bool _inited = false;
	private int _currentView = VIEW_LOGIN;
	private bool _pendingStageLeaderboard = false;
	
	/// <summary>
	/// Both start empty in Start and are replaced as a whole by each successful friends query or
	/// cached record. Each entry in friends is a Dictionary&lt;string,object&gt; row that is read
	/// for id and first_name.
	/// </summary>
	private Dictionary<string, string> profile;
	private List<object> friends;
	/// <summary>
	/// Start of the current invite cooldown. When nothing is saved, Start sets a far-past value so
	/// the button is available at once.
	/// </summary>
	private System.DateTime _lastInviteTime;
	
	/// <summary>
	/// urlRequestIds first holds ids parsed from the launch URL. ParseAppRequestResult then
	/// replaces it with each request's sender id, and requestIDsToBeDeleted with the request's own
	/// id at the same index.
	/// </summary>
	private string[] urlRequestIds;
	private string[] requestIDsToBeDeleted;
	
	/// <summary>
	/// Queue of raw request rows (Dictionary&lt;string,object&gt;). CheckPendingAppRequest always
	/// works on index 0.
	/// </summary>
	private ArrayList gRequestItems;
	
	/// <summary>
	/// _instance is assigned in Start, so this returns null until that Start has run.
	/// </summary>
	public static FacebookLeaderboardPannel GetInstance()
	{
		return _instance;
	}
	
	/// <summary>
	/// Recomputes the cooldown every frame. Example: 2 h 30 min after the last invite, left = 86400
	/// - 9000 = 77400 s, which gives h=21, m=30, s=0 and the label 21:30:00.
	/// </summary>
	void Update()
	{
		System.DateTime now = System.DateTime.Now;
		if(now.Subtract(_lastInviteTime).TotalHours>=24)
		{
			inviteRewardButtonScript.SetEnable(true);
			inviteRewardButtonLabel.text = "Invite";
		}
		else
		{
			inviteRewardButtonScript.SetEnable(false);
			// Seconds still to wait before 24 hours have passed. The cast drops the fractional
			// part.
			int left = (int)(24*60*60-now.Subtract(_lastInviteTime).TotalSeconds);
			int h = left/3600;
			int m = left/60%60;
			int s = left%60;
			inviteRewardButtonLabel.text = h.ToString("00")+":"+m.ToString("00")+":"+s.ToString("00");
		}
		
	}
	
	/// <summary>
	/// Plays the click sound, then routes through the singleton, so the invite is sent from the
	/// instance that Start registered.
	/// </summary>
	public void NotifyInviteRewardButtonClick()
	{
		MusicManager.GetInstance().PlayButtonClickSound();
		
		GetInstance().InviteFriendsNonPlay();
	}
	
	/// <summary>
	/// The parameter is ignored and the value is read straight from FB.AccessToken. Nothing is
	/// saved while logged out or while the token is empty.
	/// </summary>
	void SaveFacebookToken(string t)
	{
		if(!FB.IsLoggedIn)
			return;
		if(FB.AccessToken.Equals(string.Empty))
			return;
		
		PlayerPrefs.SetString(FACEBOOK_TOKEN_RECORD, FB.AccessToken);
		PlayerPrefs.Save();		
	}
	
	/// <summary>
	/// Prefers the live token. Otherwise it falls back to the last one saved by SaveFacebookToken,
	/// or to an empty string if none was saved.
	/// </summary>
	string RetrieveFacebookToken()
	{
		//all good.
		if(FB.IsLoggedIn && !FB.AccessToken.Equals(string.Empty))
		{
			return FB.AccessToken;
		}
		
		return PlayerPrefs.GetString(FACEBOOK_TOKEN_RECORD, string.Empty);
	}
	
	/// <summary>
	/// txt is the whole /me response, with profile fields and friends list together, so both can be
	/// rebuilt from it later.
	/// </summary>
	void SaveFriendsRecord(string txt)
	{
		PlayerPrefs.SetString(FACEBOOK_FRIENDS_RECORD, txt);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Offline path used when the friends query fails. It rebuilds profile and friends from the
	/// cached response and moves on to the score fetch. With no cache it returns and leaves both as
	/// they were.
	/// </summary>
	void RetrieveFriendsRecord()
	{
		string txt = PlayerPrefs.GetString(FACEBOOK_FRIENDS_RECORD, string.Empty);
		
		if(txt.Equals(string.Empty))
			return;
		
		profile = FBUtil.DeserializeJSONProfile(txt);
		FacebookPlayer.GetInstance().SetPlayerName(profile["first_name"]);
		
		friends = FBUtil.DeserializeJSONFriends(txt);
		
		NotifyFriendsLoaded();
	}
	
	void Start () 
	{
		Debug.Log("FacebookLeaderboardPannel  Start  enter!!!!!!!!!!!!!!!");
		_instance = this;
		
		// The flag is cleared after FB.Init is called. SetInit sets it again, and until then
		// ShowWindow does nothing.
		FB.Init(SetInit, OnHideUnity);
		_inited = false;
		
		transform.localPosition = new Vector3(transform.localPosition.x, HIDE_POS_Y, transform.localPosition.z);

		profile = new Dictionary<string, string>();
		friends = new List<object>();
		
		ShowView(VIEW_LOGIN);
		
		string timerec = PlayerPrefs.GetString(LAST_INVITE_TIME_RECORD, string.Empty);
		if(timerec.Equals(string.Empty))
		{
			_lastInviteTime = new System.DateTime(2000,1,1);
		}
		else
		{
			// Reads the text that InviteCallback wrote with DateTime.ToString. Both calls use the
			// current culture's format.
			_lastInviteTime = System.DateTime.Parse(timerec);
		}
		
		
		gRequestItems = new ArrayList();
		
	}
	/// <summary>
	/// Empty handler passed to FB.GetAuthResponse in SetInit. Its result is not used.
	/// </summary>
	void Callback(FBResult result) {
    	
    }
	
	/// <summary>
	/// Takes the launch URL and source app from IAPConnection and returns if either is null. It
	/// hand-decodes a fixed set of percent escapes, then pulls out the comma-separated ids between
	/// request_ids= and &amp;ref=.
	/// </summary>
	public void CheckURI()
	{
		string theURL = IAPConnection.GetInstance().GetFURL();
		string sourceApp = IAPConnection.GetInstance().GetFSourceApp();
		if(theURL == null || sourceApp == null)
			return;
		
		theURL = theURL.Replace("%20", " ");
		theURL = theURL.Replace("%22", "\"");
		theURL = theURL.Replace("%23", "#");
		theURL = theURL.Replace("%25", "%");
		theURL = theURL.Replace("%26", "&");
		theURL = theURL.Replace("%28", "(");
		theURL = theURL.Replace("%29", ")");
		theURL = theURL.Replace("%2B", "+");
		theURL = theURL.Replace("%2C", ",");
		theURL = theURL.Replace("%2F", "/");
		theURL = theURL.Replace("%3A", ":");
		theURL = theURL.Replace("%3B", ";");
		theURL = theURL.Replace("%3C", "<");
		theURL = theURL.Replace("%3D", "=");
		theURL = theURL.Replace("%3E", ">");
		theURL = theURL.Replace("%3F", "?");
		theURL = theURL.Replace("%40", "@");
		theURL = theURL.Replace("%5C", "\\");
		theURL = theURL.Replace("%7C", "|");
		
		Debug.Log("URL = "+theURL);

		int indexOfRequestIds= theURL.IndexOf("request_ids=");
		int indexOfREF = theURL.IndexOf("&ref=");
		
		Debug.Log("index request_ids = "+indexOfRequestIds+", ref index="+indexOfREF);
		
		string t ;
		// 12 is the length of "request_ids=", and the check needs at least one character before
		// &ref=. Example: for "...request_ids=11,22&ref=x", t is "11,22" and urlRequestIds becomes
		// {"11","22"}.
		if(indexOfRequestIds>=0&&indexOfREF>=0&&indexOfREF>indexOfRequestIds+12)
		{
			t = theURL.Substring(indexOfRequestIds+12, indexOfREF-indexOfRequestIds-12);
			Debug.Log("request id string="+t);
			
			urlRequestIds = t.Split(',');
			
			for(int i=0; i<urlRequestIds.Length; i++)
			{
				Debug.Log("Request id["+i+"]="+urlRequestIds[i]);
			}
		}
		
		// The fetch runs whenever urlRequestIds holds entries. This includes entries left from an
		// earlier parse when this URL had none, because the field is not reset here.
		if(urlRequestIds != null && urlRequestIds.Length>0)
		{
			FB.API("/me/apprequests", Facebook.HttpMethod.GET, RetrieveAppRequestCallback);
		}
	}
	
	/// <summary>
	/// Returns on a null result or any error. Otherwise it passes the JSON body to
	/// ParseAppRequestResult, which refills the queue and starts processing it.
	/// </summary>
	void RetrieveAppRequestCallback(FBResult result)
	{
		Debug.Log("RetrieveAppRequestCallback  enter");
		
		if(result == null)
		{
			Debug.Log("RetrieveAppRequestCallback  result is null");
			return;
		}
		
		Debug.Log("RetrieveAppRequestCallback  result.text="+result.Text);
		
		if(result.Error!=null)
		{
			Debug.Log("RetrieveAppRequestCallback  error occured");
			return;
		}
		
		ParseAppRequestResult(result.Text);
		
	}
	
	/// <summary>
	/// Handles at most one recognised request per call. It shows its message window and returns,
	/// and the callbacks that follow call back in here for the next one. Friend invites, requests
	/// from another application id, or with an unknown data prefix, are dropped in the same call
	/// without any UI.
	/// </summary>
	public void CheckPendingAppRequest()
	{
		Debug.Log("CheckPendingAppRequest  enter  requestItems count="+gRequestItems.Count);
		//get first request
		if(gRequestItems.Count<=0)
			return;
		
		Dictionary<string, object> dict;
		Dictionary<string, object> app;
		while(gRequestItems.Count>0)
		{
			Debug.Log("CheckPendingAppRequest  LOOP  requestItems count="+gRequestItems.Count);
	

			// The row at index 0 is only read here. It is removed once its branch is decided, so a
			// return leaves the remaining rows for the next call.
			dict = gRequestItems[0] as Dictionary<string, object>;
			
			app = dict["application"] as Dictionary<string, object>;
			//unhandled
			if(!app["id"].Equals("YOUR_FACEBOOK_APP_ID"))
			{
				gRequestItems.RemoveAt(0);
				continue;
			}
			else
			{
				Debug.Log("PQPQPQPQPQ   application id="+app["id"]);
			}
			Debug.Log("PQPQPQPQPQ   request id="+dict["id"]);
			
			//handled app request
			if(dict.ContainsKey("data") && (dict["data"] as string).StartsWith("FriendLifeRequest"))
			{
				Dictionary<string, object> fa = dict["from"] as Dictionary<string,object>;
				Debug.Log("PQPQPQPQPQ   request from id="+fa["id"]);
				
				// The last argument tells MessageWindow which branch this is: 1 here and 2 in the
				// ConfirmFriendLifeRequest branch.
				MessageWindow.GetInstance().ShowFriendAppRequest(fa["id"].ToString(), fa["name"].ToString(), dict["message"].ToString(),1);
				
				RemoveRequestId(fa["id"].ToString());
				
				//remove request
				
				gRequestItems.RemoveAt(0);
				// The row leaves the local queue, and when logged in a DELETE is sent for it, so a
				// later fetch of /me/apprequests should not return it again.
				RemoveAppRequestById(dict["id"].ToString());
				return;
			}
			else if(dict.ContainsKey("data") && (dict["data"] as string).StartsWith("ConfirmFriendLifeRequest"))
			{
				Dictionary<string, object> fa = dict["from"] as Dictionary<string,object>;
				Debug.Log("PQPQPQPQPQ   request from id="+fa["id"]);
				
				MessageWindow.GetInstance().ShowFriendAppRequest(fa["id"].ToString(), fa["name"].ToString(), fa["name"].ToString()+" gives you a life! "+dict["message"].ToString(),2);
				
				RemoveRequestId(fa["id"].ToString());
			
				
				// The life is granted as soon as the message is shown, before the player does
				// anything in the window.
				LifeManager.GetInstance().AddLife();
				
				//remove request
				
				gRequestItems.RemoveAt(0);
				RemoveAppRequestById(dict["id"].ToString());
				return;
			}
			else if(dict.ContainsKey("data") && 
				(dict["data"] as string).StartsWith("FriendInviteRequest"))
			{
				// Invite requests are only cleaned up. The loop goes straight on to the next row
				// without showing anything.
				RemoveRequestId((dict["from"] as Dictionary<string,object>)["id"].ToString());
				
				//remove request
				
				gRequestItems.RemoveAt(0);
				RemoveAppRequestById(dict["id"].ToString());
				continue;
			}
			else
			{
				//unhandled app request
				gRequestItems.RemoveAt(0);
				continue;
			}
		}
	}
	
	/// <summary>
	/// Sends a Graph API DELETE for the request id when logged in. The reply goes to an empty
	/// callback, so the outcome is not checked.
	/// </summary>
	void RemoveAppRequestById(string id)
	{
		if(!FB.IsLoggedIn)
			return;
		
		//delete
		FB.API("/"+id, Facebook.HttpMethod.DELETE, DeleteAppRequestCallback);
	}
	
	void DeleteAppRequestCallback(FBResult response)
	{
	}
	
	/// <summary>
	/// Linear match against urlRequestIds. The array must already have been set by CheckURI or
	/// ParseAppRequestResult.
	/// </summary>
	bool RequestsContainsId(string ffid)
	{
		for(int i=0; i<urlRequestIds.Length;i++)
		{
			if(ffid.Equals(urlRequestIds[i]))
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Blanks every entry equal to ffid instead of removing it, so indexes stay aligned with
	/// requestIDsToBeDeleted.
	/// </summary>
	void RemoveRequestId(string ffid)
	{
		for(int i=0; i<urlRequestIds.Length;i++)
		{
			if(ffid.Equals(urlRequestIds[i]))
			{	
				urlRequestIds[i] = string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Expects a Graph response with a top-level data list. The id arrays are sized to data.Count
	/// and indexed by row, so a row without from.id leaves null at its index. Only rows that have a
	/// sender id enter the queue, in server order. With an empty list the queue is cleared, but
	/// both arrays keep their previous contents.
	/// </summary>
	void ParseAppRequestResult(string txt)
	{

		Debug.Log("ParseAppRequestResult  enter");
		
		var dict = MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
		
		List<object> data = dict["data"] as List<object>;
		if(data.Count>0)
		{
			urlRequestIds = new string[data.Count];
			requestIDsToBeDeleted = new string[data.Count];
		}
		gRequestItems.Clear();
		for(int i=0; i < data.Count; i++)
		{
			Dictionary<string, object> row = data[i] as Dictionary<string, object>;

			if(row.ContainsKey("from"))
			{
				Dictionary<string, object> d = row["from"] as Dictionary<string,object>;
				if(d.ContainsKey("id"))
				{
					urlRequestIds[i] = d["id"].ToString();
					requestIDsToBeDeleted[i] = row["id"].ToString();
					gRequestItems.Add(row);
				}
			}
		}
		
		CheckPendingAppRequest();
		
	}
	
	void GiveFriendLifeCallback(FBResult response)
	{
		if(response.Text.StartsWith("fbconnect://success"))
		{
			LifeManager.GetInstance().UseLife();
		}
		else
		{
		}
		
		CheckPendingAppRequest();
		
	}

	/// <summary>
	/// Sends an app request to one friend, with data set to "ConfirmFriendLifeRequest:" plus the
	/// local user id. CheckPendingAppRequest on the receiving side adds a life when it reads that
	/// prefix.
	/// </summary>
	public void GiveFriendLife(string fid)
	{
		string[] v = new string[1];
		v[0] = fid;
		
		FB.AppRequest("Have fun and play with me !!", v, string.Empty,null,null,
			"ConfirmFriendLifeRequest:"+FB.UserId, FacebookPlayer.GetInstance().PlayerName+" Give you a life!!",
			GiveFriendLifeCallback);
	}
	
	void InviteCallback(FBResult response)
	{
		Debug.Log("LogCallback  enter  text="+response.Text);

		
		if(response.Text.StartsWith("fbconnect://success"))
		{
			if(System.DateTime.Now.Subtract(_lastInviteTime).TotalHours>=24)
			{
				_lastInviteTime = System.DateTime.Now;
				PlayerPrefs.SetString(LAST_INVITE_TIME_RECORD, _lastInviteTime.ToString());
				PlayerPrefs.Save();
				
				UserManager.GetInstance().AddCorns(50);
				MessageWindow.GetInstance().ShowWarning("Invitation sent. Reward 50 coins! Have fun!");
				
			}
			else
			{
			}
			
		}
		else
		{
			
		}
	}
	
	/// <summary>
	/// Targets app_non_users through the filter argument with no fixed recipients. It tags the
	/// request "FriendInviteRequest:" plus the user id, which CheckPendingAppRequest discards
	/// without UI.
	/// </summary>
	public void InviteFriendsNonPlay()
	{
		if(!FB.IsLoggedIn)
			return;
		
		
		FB.AppRequest("I am playing \"Fruit Splash\". It is awesome! Try it and play with me!", null,
		"app_non_users",null, null,
			"FriendInviteRequest:"+FB.UserId, "Play Fruit Splash with me! It is AWESOME!!",
			InviteCallback);
	}
   
    /// <summary>
    /// Init callback from FB.Init, and it runs once. It slides the panel in without building a
    /// board when UIManager reports view 1, 12 or 8. For a user who is already logged in, it starts
    /// the score, friends and picture loads and handles any requests from the launch URL.
    /// </summary>
    void SetInit()
    {
    	Debug.Log(" FacebookLeaderboardPannel SetInit   enter!!!!!!!!!!!!!!!");

        if(_inited) return;
        
        _inited = true;
		
		FB.GetAuthResponse(Callback);
        if(UIManager.GetInstance().CurrentView()==1 || 
			UIManager.GetInstance().CurrentView()==12 ||
			UIManager.GetInstance().CurrentView()==8
		)
        	ShowWindow(true, true);
		
        if(FB.IsLoggedIn)
        {
        	Debug.Log(" FacebookLeaderboardPannel SetInit   IsLoggedIn");
			_pendingStageLeaderboard = true;
        	
			ShowView(VIEW_LOADING);
			loadingText.text = "Loading your friends...";
			
			ParseConnection.GetInstance().UpdateMyScoresToLocal();
			
			// With an empty token the friends query is skipped and NotifyFriendsLoaded runs on the
			// list Start left empty, so the label ends at "No friends loaded...".
			if(!FB.AccessToken.Equals(string.Empty))
			{
				GetFriendsList();
			
				if(!FacebookPlayer.GetInstance().HavePlayerTexture())
			 		StartCoroutine("GetProfilePicture");
			}
			else
			{
				NotifyFriendsLoaded();
			}
			
			CheckURI();
        }
    }
	
	public void NotifyStageFinished(int ss)
	{
		if(!FB.IsLoggedIn)
			return;

	}
	
	void FeedStageFinishCallback(FBResult response)
	{
	}
	
	/// <summary>
	/// Builds the highest-stage board on success, or on failure when ParseConnection still holds
	/// scores from before. Only when neither holds does it show the failure text.
	/// </summary>
	public void NotifyScoresLoaded(bool succees)
	{
		if(succees)
		{
			FacebookLeaderboardPannel.GetInstance().ConstructStageLeaderBoard();
		}
		else if(ParseConnection.GetInstance().HaveScores())
		{
			FacebookLeaderboardPannel.GetInstance().ConstructStageLeaderBoard();
		}
		else
		{
			loadingText.text = "Reading score failed...";
		}
	}
	
	
    void OnHideUnity(bool isGameShown){ //This script is observing the visibility of Unity during game runtime by using this method of FBComponent.
        if(isGameShown){
        } else {
        }
    }
	
	/// <summary>
	/// Starts a login only while logged out, asking for email and publish_actions. The result
	/// arrives in LoginCallback.
	/// </summary>
	public void NotifyLoginButtonClicked()
	{
		Debug.Log("NotifyLoginButtonClicked  enter");
		
	    if(!FB.IsLoggedIn)
	    {
			Debug.Log("NotifyLoginButtonClicked  call login");
			FB.Login("email,publish_actions", LoginCallback);
			loadingText.text = "Login to facebook...";
		}
	}
	
	/// <summary>
	/// After a successful login it switches to the loading view and pays the one-time 70-coin
	/// reward tracked by UserRewardManager. It then syncs scores both ways through ParseConnection
	/// and saves the token. Next it handles launch-URL requests, and finally fetches profile and
	/// friends into APICallback and starts the picture download.
	/// </summary>
	void LoginCallback(FBResult result)
    {
    	Debug.Log("LoginCallback  enter  result="+result);
		Debug.Log("login result: "+result.Text);
		Debug.Log("login result  error: "+result.Error);
    	if(result.Error !=null)
    	{
			MessageWindow.GetInstance().ShowWarning("Facebook login failed! error="+result.Error);
    		Debug.Log("LoginCallback   result error="+result.Error);
    		return;
    	}
    	
    	if(!FB.IsLoggedIn)
    	{
			Debug.Log("LoginCallback   login failed");
			
			MessageWindow.GetInstance().ShowWarning("Facebook login failed!");
			
			ShowView(VIEW_LOGIN);
    	}
    	else
    	{
    		ShowView(VIEW_LOADING);
			if(!UserRewardManager.GetInstance().FacebookLoginRewarded)
			{
				UserRewardManager.GetInstance().FacebookLoginRewarded = true;
				UserManager.GetInstance().AddCorns(70);
				MessageWindow.GetInstance().ShowWarning("Facebook login success! Reward 70 coins! Have fun!");
			}
			
			ParseConnection.GetInstance().UpdateLocalScoreToServer();
			ParseConnection.GetInstance().UpdateMyScoresToLocal();
			
			SaveFacebookToken(FB.AccessToken);
			CheckURI();
			
			
			
			Debug.Log("LoginCallback  user id="+FB.UserId);
			
			// Same query as GetFriendsList, but its callback APICallback logs out on failure
			// instead of falling back to the cached record.
			FB.API("/me?fields=id,first_name,friends.limit("+FRIENDS_LIMIT+").fields(first_name,id)", Facebook.HttpMethod.GET, APICallback);
			
			StartCoroutine("GetProfilePicture");
    	}
    }
	
	void GetFriendsList()
	{
		if(!FB.IsLoggedIn)
			return;
		
		FB.API("/me?fields=id,first_name,friends.limit("+FRIENDS_LIMIT+").fields(first_name,id)", Facebook.HttpMethod.GET, GetFriendsListCallback);
	}
	
	/// <summary>
	/// On error the cached response, if any, stands in for the live one. Success follows the same
	/// path as APICallback, minus the logout handling.
	/// </summary>
	void GetFriendsListCallback(FBResult result)
	{
		Debug.Log("GetFriendsListCallback  enter  result.text="+result.Text);
		
		if(result.Error != null)
    	{
    		Debug.LogError(result.Error);
    		loadingText.text = "Loading friends failed...";
			
			loadingText.text = "Reading friends record...";
			RetrieveFriendsRecord();
			
    		NotifyFriendsLoaded();
    		return;
    	}
    	
    	// The response is cached before it is parsed, so later offline launches can rebuild
    	// profile and friends from it.
    	SaveFriendsRecord(result.Text);
		
    	profile = FBUtil.DeserializeJSONProfile(result.Text);
		
    	Debug.Log("GetFriendsListCallback  first name="+profile["first_name"]);
		FacebookPlayer.GetInstance().SetPlayerName(profile["first_name"]);
    	friends = FBUtil.DeserializeJSONFriends(result.Text);
    	NotifyFriendsLoaded();
	}
	
	//facebook
	IEnumerator GetProfilePicture()
	{
	 	Debug.Log("GetProfilePicture  enter == ");
	  	if(FB.IsLoggedIn)
	   	{
		    string url = "https://graph.facebook.com/" + FB.UserId + "/picture";
			url += "?access_token=" + FB.AccessToken;
			WWW www = new WWW(url);
		    yield return www;
			
			Debug.Log("GetProfilePicture  www error == "+www.error);
			
			if(www.error==null)
			{
				FacebookPlayer.GetInstance().SetPlayerTexture(www.texture);
			}
	   }
    }
	/// <summary>
	/// A null or failed result logs the user out and returns to the login view. Success caches and
	/// parses the response like GetFriendsListCallback.
	/// </summary>
	void APICallback(FBResult result)
	{
		if(result == null)
    	{
    		Debug.LogError("APICallback  result is null");
    		loadingText.text = "Loading friends failed...";
			
			FB.Logout();
			ShowView(VIEW_LOGIN);
    		return;
    	}
		
		Debug.Log("APICallback  enter  result.text="+result.Text);
		
		if(result.Error != null)
    	{
    		Debug.LogError(result.Error);
    		loadingText.text = "Loading friends failed...";
			
			FB.Logout();
			ShowView(VIEW_LOGIN);
    		return;
    	}
    	
    	SaveFriendsRecord(result.Text);
		
    	profile = FBUtil.DeserializeJSONProfile(result.Text);
		
    	Debug.Log("APICallback  first name="+profile["first_name"]);
		FacebookPlayer.GetInstance().SetPlayerName(profile["first_name"]);
    	friends = FBUtil.DeserializeJSONFriends(result.Text);
		
    	NotifyFriendsLoaded();
	}
	
	/// <summary>
	/// Gate before the score fetch. With an empty friends list it stops at a message. Otherwise it
	/// asks ParseConnection to retrieve scores from the server.
	/// </summary>
	public void NotifyFriendsLoaded()
	{
		Debug.Log("NotifyFriendsLoaded  enter");
		
		if(friends.Count<=0)
		{
			loadingText.text = "No friends loaded...";
			return;
		}
		
		
		loadingText.text = "Reading your friends score...";
		
		ParseConnection.GetInstance().RetrieveScoresFromServer();
	}
	
	public int GetFriendsCount()
	{
		return friends.Count;
	}
	
	/// <summary>
	/// Returns null for an index outside the friends list instead of throwing.
	/// </summary>
	public string GetFriendsId(int index)
	{
		if(index<0 || index>=friends.Count)
			return null;
		
		Dictionary<string, object> row = friends[index] as Dictionary<string,object>;
		
		return row["id"].ToString();
	}
	
	/// <summary>
	/// Logs and ignores errors. Otherwise it stores result.Texture as the player texture.
	/// </summary>
	void MyPictureCallback(FBResult result)
	{
		Debug.Log("MyPictureCallback  enter");
		Debug.Log("MyPictureCallback  result text="+result.Text);
		Debug.Log("MyPictureCallback  result error="+result.Error);
		
		if(result.Error != null)
		{
			Debug.LogError(result.Error);
			return;
		}
		
		Debug.Log("MyPictureCallback  set player texture  texture="+result.Texture);
		FacebookPlayer.GetInstance().SetPlayerTexture(result.Texture);
	}

	//ui
	public void ShowView(int viewIndex)
	{
		switch(viewIndex)
		{
		case VIEW_LOGIN:
			facebookLoginObj.transform.localPosition = new Vector3(0,0,0);
			facebookLoadingObj.transform.localPosition = new Vector3(10000,10000,1);
			facebookStageLeaderboardObj.transform.localPosition = new Vector3(10000,10000,1);
			facebookStageScoreLeaderboardObj.transform.localPosition = new Vector3(10000,10000,1);
			inviteRewardObj.transform.localPosition = new Vector3(10000,10000,1);
			break;
		case VIEW_LOADING:
			facebookLoginObj.transform.localPosition = new Vector3(10000,10000,1);
			facebookLoadingObj.transform.localPosition = new Vector3(0,0,0);
			facebookStageLeaderboardObj.transform.localPosition = new Vector3(10000,10000,1);
			facebookStageScoreLeaderboardObj.transform.localPosition = new Vector3(10000,10000,1);
			inviteRewardObj.transform.localPosition = new Vector3(10000,10000,1);
			break;
		case VIEW_HIGHEST_STAGE:
			facebookLoginObj.transform.localPosition = new Vector3(10000,10000,1);
			facebookLoadingObj.transform.localPosition = new Vector3(10000,10000,1);
			facebookStageLeaderboardObj.transform.localPosition = new Vector3(0,0,0);
			facebookStageScoreLeaderboardObj.transform.localPosition = new Vector3(10000,10000,1);
			inviteRewardObj.transform.localPosition = new Vector3(0,0,0);
			break;
		case VIEW_STAGE_SCORE:
			facebookLoginObj.transform.localPosition = new Vector3(10000,10000,1);
			facebookLoadingObj.transform.localPosition = new Vector3(10000,10000,1);
			facebookStageLeaderboardObj.transform.localPosition = new Vector3(10000,10000,1);
			facebookStageScoreLeaderboardObj.transform.localPosition = new Vector3(0,0,0);
			inviteRewardObj.transform.localPosition = new Vector3(0,0,0);
			break;
		}
	}
	
	
	
	/// <summary>
	/// Tweens the panel back to HIDE_POS_Y in local space. The named completion target,
	/// OnWindowHideComplete, is empty.
	/// </summary>
	public void HideWindow()
	{
		iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(transform.localPosition.x, HIDE_POS_Y, transform.localPosition.z), 
			"time", tweenTime, "islocal", true,
			"onComplete", "OnWindowHideComplete", "onCompleteTarget", gameObject));
	}
	
	private void OnWindowHideComplete()
	{
	}
	
	/// <summary>
	/// Does nothing before SetInit has run. With donotConstructLeaderBoard it only slides in.
	/// Otherwise, when logged in, it builds the per-stage board for UserManager's current stage or
	/// the highest-stage board.
	/// </summary>
	public void ShowWindow(bool highestStage, bool donotConstructLeaderBoard = false)
	{
		if(!_inited)
			return;
		Debug.Log(" FacebookLeaderboardPannel  ShowWindow   enter!!!!!!!!!!!!!!!");
		
		iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(transform.localPosition.x, SHOW_POS_Y, transform.localPosition.z), 
			"time", tweenTime, "islocal", true,
			"onComplete", "OnWindowShowComplete", "onCompleteTarget", gameObject));
			
			
		if(donotConstructLeaderBoard)
			return;
			
		if(!highestStage&&FB.IsLoggedIn)
		{
			ConstructScoresLeaderBoard(UserManager.GetInstance().Stage);
		}
		if(highestStage&&FB.IsLoggedIn&&_inited)
		{
			ConstructStageLeaderBoard();
		}
	}
	
	private void OnWindowShowComplete()
	{
	}
	
	/// <summary>
	/// Linear search of friends by id. Any id not in the list gives "Name?".
	/// </summary>
	public string GetFriendNameByFacebookId(string id)
	{
		for(int i = 0; i<friends.Count; i++)
		{
			Dictionary<string, object> fo = friends[i] as Dictionary<string,object>;
			if(fo["id"].ToString().Equals(id))
				return fo["first_name"].ToString();
		}
		
		return "Name?";
	}
	
	/// <summary>
	/// Sorts ParseConnection's scores for targetStage, then fills the grid in two passes. Ranked
	/// rows come first for every id that has a score, in sorted order, followed by plain rows for
	/// friends with no score. Example: with scores for A and B and friends A, B and C, A and B get
	/// ranks 1 and 2 and C gets a no-score row.
	/// </summary>
	public void ConstructScoresLeaderBoard(int targetStage)
	{
		Debug.Log("|||||||||||||||||||||||ConstructScoresLeaderBoard  enter");
		
		if(!FB.IsLoggedIn)
			return;
		
		ParseConnection.GetInstance().SortByStageScore(targetStage);
		
		int i = 1;
		string id = "DeID";
		string name = "DeName";
		int stagescore = 100;
		
		// With no friends it falls back to the loading view and leaves the old rows in place.
		if(friends.Count<=0)
		{
			ShowView(VIEW_LOADING);
			loadingText.text = "Loading your friends...";
			
			return;
		}
		
		GameObject sender;
		
		// Destroy takes effect only later in the frame, so DetachChildren is what removes the old
		// rows before Reposition runs below.
		for(int count = 0; count<facebookStageScoreUIGrid.transform.childCount; count++)
		{
			sender = facebookStageScoreUIGrid.transform.GetChild(count).gameObject;
			Destroy(sender);
		}
		facebookStageScoreUIGrid.transform.DetachChildren();
		
		UILabel rankLabel; 
		UILabel friendNameLabel;
		UILabel friendScoreLabel;
		UIDragPanelContents dragPanelContents;
		FriendScoreItemScript itemScript;
		GameObject iconObj;
		for(int count = 0; count < ParseConnection.GetInstance().GetFacebookFriendsScoreCount(); count++)
		{
			id = ParseConnection.GetInstance().GetFacebookIdByIndex(count);
			
			name = GetFriendNameByFacebookId(id);
			
			stagescore = ParseConnection.GetInstance().GetStageScore(id,targetStage);

			sender = Instantiate(friendScorePrefab) as GameObject;
			sender.transform.parent = facebookStageScoreUIGrid.transform;
			sender.transform.localScale = new Vector3(1,1,1);	
			sender.transform.localPosition = new Vector3(0,0,-5); 

			itemScript = sender.GetComponent(typeof(FriendScoreItemScript)) as FriendScoreItemScript;
			itemScript.FacebookId = id;
			
			iconObj = sender.transform.FindChild("iconObj").gameObject;
			// Each icon gets a small random tilt. With int arguments Random.Range excludes its
			// maximum, so the angle is -5 to 4 degrees.
			iconObj.transform.Rotate(new Vector3(0,0,1), Random.Range(-5,5));

			dragPanelContents = sender.GetComponent(typeof(UIDragPanelContents)) as UIDragPanelContents;
			dragPanelContents.draggablePanel = fStageScoreDraggablePanel;
			
			rankLabel = sender.transform.FindChild("iconObj").FindChild("Rank-Label").GetComponent(typeof(UILabel)) as UILabel;
            friendNameLabel = sender.transform.FindChild("friendName-Label").GetComponent(typeof(UILabel)) as UILabel;
			friendScoreLabel = sender.transform.FindChild("friendScore-Label").GetComponent(typeof(UILabel)) as UILabel;

    		rankLabel.text = i.ToString();
			// The player's own row reads "me" instead of a name from the friends list.
			if(id.Equals(FB.UserId))
			{
				friendNameLabel.text = "me";
			}
			else
			{
				friendNameLabel.text = name.ToString();
			}
			friendScoreLabel.text = stagescore.ToString();
			
			i++;
			
		}


		//non score owener
		for(int count = 0; count < friends.Count; count++)
		{
			
			Dictionary<string, object> row = friends[count] as Dictionary<string,object>;
			// Friends who already have a ranked row are skipped, so each such friend appears only
			// once.
			if(ParseConnection.GetInstance().ContainsScoreFacebookId(row["id"].ToString()))
				continue;
			
			name = GetFriendNameByFacebookId(row["id"].ToString());

			sender = Instantiate(friendNoScorePrefab) as GameObject;
			sender.transform.parent = facebookStageScoreUIGrid.transform;
			sender.transform.localScale = new Vector3(1,1,1);	
			sender.transform.localPosition = new Vector3(0,0,-5); 

			itemScript = sender.GetComponent(typeof(FriendScoreItemScript)) as FriendScoreItemScript;
			itemScript.FacebookId = row["id"].ToString();
			
			iconObj = sender.transform.FindChild("iconObj").gameObject;
			iconObj.transform.Rotate(new Vector3(0,0,1), Random.Range(-5,5));
			
			dragPanelContents = sender.GetComponent(typeof(UIDragPanelContents)) as UIDragPanelContents;
			dragPanelContents.draggablePanel = fStageScoreDraggablePanel;	
			friendNameLabel = sender.transform.FindChild("iconObj").FindChild("friendName-Label").GetComponent(typeof(UILabel)) as UILabel;
			friendNameLabel.text = name.ToString();
			
			// i keeps counting here, but no rank label is written on no-score rows.
			i++;
			
		}
		
		// Lays out the new children in the grid before the view is switched to show them.
		facebookStageScoreUIGrid.Reposition();
		
		//popup window
		ShowView(VIEW_STAGE_SCORE);
	}
	
	/// <summary>
	/// Same two-pass layout as ConstructScoresLeaderBoard, but ranked by highest stage reached.
	/// </summary>
	public void ConstructStageLeaderBoard()
	{
		Debug.Log("|||||||||||||||||||||||ConstructStageLeaderBoard  enter");
		
		if(!FB.IsLoggedIn)
			return;
		
		ParseConnection.GetInstance().SortByHighestStage();
		
		int i = 1;
		string id = "DeID";
		string name = "DeName";
		int stagescore = 1;
		
		if(friends.Count<=0)
		{
			ShowView(VIEW_LOADING);
			loadingText.text = "Loading your friends...";
			
			return;
		}
		
		GameObject sender;
		
		for(int count = 0; count<facebookStageLeaderboardUIGrid.transform.childCount; count++)
		{
			sender = facebookStageLeaderboardUIGrid.transform.GetChild(count).gameObject;
			Destroy(sender);
		}
		facebookStageLeaderboardUIGrid.transform.DetachChildren();
		
		UILabel rankLabel; 
		UILabel friendNameLabel;
		UILabel friendScoreLabel;
		UIDragPanelContents dragPanelContents;
		FriendScoreItemScript itemScript;
		GameObject iconObj;
		for(int count = 0; count < ParseConnection.GetInstance().GetFacebookFriendsScoreCount(); count++)
		{
			id = ParseConnection.GetInstance().GetFacebookIdByIndex(count);
			
			name = GetFriendNameByFacebookId(id);
			
			stagescore = ParseConnection.GetInstance().GetHighestStage(id);

			sender = Instantiate(friendScorePrefab) as GameObject;
			sender.transform.parent = facebookStageLeaderboardUIGrid.transform;
			sender.transform.localScale = new Vector3(1,1,1);	
			sender.transform.localPosition = new Vector3(0,0,-2); 
			
			itemScript = sender.GetComponent(typeof(FriendScoreItemScript)) as FriendScoreItemScript;
			itemScript.FacebookId = id;
			
			iconObj = sender.transform.FindChild("iconObj").gameObject;
			iconObj.transform.Rotate(new Vector3(0,0,1), Random.Range(-5,5));
			
			dragPanelContents = sender.GetComponent(typeof(UIDragPanelContents)) as UIDragPanelContents;
			dragPanelContents.draggablePanel = fStageDraggablePanel;
			
			rankLabel = sender.transform.FindChild("iconObj").FindChild("Rank-Label").GetComponent(typeof(UILabel)) as UILabel;
            friendNameLabel = sender.transform.FindChild("friendName-Label").GetComponent(typeof(UILabel)) as UILabel;
			friendScoreLabel = sender.transform.FindChild("friendScore-Label").GetComponent(typeof(UILabel)) as UILabel;

    		rankLabel.text = i.ToString();
			if(id.Equals(FB.UserId))
			{
				friendNameLabel.text = "me";
			}
			else
			{
				friendNameLabel.text = name.ToString();
			}
			// Here the value is the highest stage reached, shown as "stage N" rather than as a
			// bare number.
			friendScoreLabel.text = "stage "+stagescore.ToString();
			
			i++;
			
		}
		

		
		//non score owener
		for(int count = 0; count < friends.Count; count++)
		{
			
			Dictionary<string, object> row = friends[count] as Dictionary<string,object>;
			if(ParseConnection.GetInstance().ContainsScoreFacebookId(row["id"].ToString()))
				continue;
			
			name = GetFriendNameByFacebookId(row["id"].ToString());

			sender = Instantiate(friendNoScorePrefab) as GameObject;
			sender.transform.parent = facebookStageLeaderboardUIGrid.transform;
			sender.transform.localScale = new Vector3(1,1,1);	
			sender.transform.localPosition = new Vector3(0,0,-2); 

			itemScript = sender.GetComponent(typeof(FriendScoreItemScript)) as FriendScoreItemScript;
			itemScript.FacebookId = row["id"].ToString();
			
			iconObj = sender.transform.FindChild("iconObj").gameObject;
			iconObj.transform.Rotate(new Vector3(0,0,1), Random.Range(-5,5));
			
			dragPanelContents = sender.GetComponent(typeof(UIDragPanelContents)) as UIDragPanelContents;
			dragPanelContents.draggablePanel = fStageDraggablePanel;
			
			friendNameLabel = sender.transform.FindChild("iconObj").FindChild("friendName-Label").GetComponent(typeof(UILabel)) as UILabel;
			friendNameLabel.text = name.ToString();
			
			i++;
			
		}
		
		facebookStageLeaderboardUIGrid.Reposition();
		//popup window
		ShowView(VIEW_HIGHEST_STAGE);
	}
	
	/// <summary>
	/// Asks every row in both grids to refresh its friend profile. Each child must carry a
	/// FriendScoreItemScript, since the component is used without a null check.
	/// </summary>
	public void NotifyFriendsProfileLoaded()
	{
		GameObject sender;
		FriendScoreItemScript itemScript;
		
		for(int count = 0; count<facebookStageLeaderboardUIGrid.transform.childCount; count++)
		{
			sender = facebookStageLeaderboardUIGrid.transform.GetChild(count).gameObject;
			itemScript = sender.GetComponent(typeof(FriendScoreItemScript)) as FriendScoreItemScript;
			itemScript.UpdateFriendProfile();
		}
		
		for(int count = 0; count<facebookStageScoreUIGrid.transform.childCount; count++)
		{
			sender = facebookStageScoreUIGrid.transform.GetChild(count).gameObject;
			itemScript = sender.GetComponent(typeof(FriendScoreItemScript)) as FriendScoreItemScript;
			itemScript.UpdateFriendProfile();
		}
	}
}
