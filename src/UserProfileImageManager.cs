/*
 * Caches profile pictures in PlayerPrefs as base64 PNG text, together with their width and height,
 * keyed by Facebook id. RequestProfile downloads a picture from the Graph API in a coroutine,
 * saves it through SaveProfile and notifies the leaderboard panel. GetProfile rebuilds a Texture2D
 * from the stored text.
 */
using UnityEngine;
using System.Collections;

public class UserProfileImageManager : MonoBehaviour 
{
	private const string USER_PROFILE_IMAGE_RECORD_PREFIX = "UserProfileImageRecordPre-";
	private const string USER_PROFILE_IMAGE_WIDTH_PREFIX = "UserProfileImageWidthPre-";
	private const string USER_PROFILE_IMAGE_HEIGHT_PREFIX = "UserProfileImageHeightPre-";
	private static UserProfileImageManager _instance;
	// Use this for initialization
	void Start () 
	{
		_instance = this;
	}

	public static UserProfileImageManager GetInstance()
	{
		return _instance;
	}

	/// <summary>
	/// True only when a non-empty picture string is stored for fid.
	/// </summary>
	public bool IsHaveProfile(string fid)
	{
		string temp = PlayerPrefs.GetString(USER_PROFILE_IMAGE_RECORD_PREFIX + fid, string.Empty);
		if((temp == null) || (temp.Equals(string.Empty)))
		{
			return false;
		}
		return true;
	}

	public Texture2D GetProfile(string fid)
	{
		//load from playerprefs
		Debug.Log("UserProfileImageManager   GetProfile  enter");
		string temp = PlayerPrefs.GetString(USER_PROFILE_IMAGE_RECORD_PREFIX + fid, null);
		if((temp == null) || (temp.Equals(string.Empty)))
		{
			return null;
		}

		// GetInt returns 0 for a missing key; LoadImage resizes the texture to the decoded PNG, so
		// these values only set its starting size.
		int w = PlayerPrefs.GetInt(USER_PROFILE_IMAGE_WIDTH_PREFIX + fid);
		int h = PlayerPrefs.GetInt(USER_PROFILE_IMAGE_HEIGHT_PREFIX + fid);
		Debug.Log("UserProfileImageManager GetProfile width=" + w);
		Debug.Log("UserProfileImageManager GetProfile height=" + h);

		byte[] pngBytes = System.Convert.FromBase64String(temp);
		Texture2D t = new Texture2D(w, h);	
		t.LoadImage(pngBytes);
		return t;
	}

	public void SaveProfile(string fid, Texture2D texture)
	{
		Debug.Log("UserProfileImageManager  SaveProfile  enter");
		byte[] pngBytes = texture.EncodeToPNG();
		string pngText = System.Convert.ToBase64String(pngBytes);

		Debug.Log("UserProfileImageManager  SaveProfile length=" + pngText.Length);

		PlayerPrefs.SetString(USER_PROFILE_IMAGE_RECORD_PREFIX + fid, pngText);
		PlayerPrefs.SetInt(USER_PROFILE_IMAGE_WIDTH_PREFIX + fid, texture.width);
		PlayerPrefs.SetInt(USER_PROFILE_IMAGE_HEIGHT_PREFIX + fid, texture.height);
		PlayerPrefs.Save();
	}

	public void RequestProfile(string fid)
	{
		if(!FB.IsLoggedIn)
			return;
		// An access token is required because it is appended to the picture URL.
		if(FB.AccessToken.Equals(string.Empty))
		{
			return;
		}
		StartCoroutine(RequestProfileEx(fid));
	}

	IEnumerator RequestProfileEx(string fid) 
	{
		string url = "https://graph.facebook.com/" + fid + "/picture";
		url += "?access_token=" + FB.AccessToken;

		WWW www = new WWW(url);
		yield return www;
		Debug.Log("RequestProfileEx  www error == " + www.error);
		// The picture is saved and the panel notified only on success; an error is only logged.
		if(www.error == null)
		{
			SaveProfile(fid, www.texture);
			FacebookLeaderboardPannel.GetInstance().NotifyFriendsProfileLoaded();
		}
		yield break;
	}
}
