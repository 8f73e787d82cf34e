/*
 * Keeps a cached leaderboard of friends' per-stage scores, syncs it with a remote GameScore class
 * over HTTP, and stores it in PlayerPrefs. Start loads the last upload and retrieve times, the
 * server object id and the cached JSON. UpdateLocalScoreToServer creates or replaces this player's
 * row, and RetrieveScoresFromServer fetches the rows for the leaderboard panel's friend ids. Each
 * call is allowed at most once per 24 hours, measured from the time its response handler saved.
 * friendsScore holds one dictionary per row, and UpdateMyScoresToLocal writes the local player's
 * current stage scores into it before the query, sort and lookup methods read it.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class ParseConnection : MonoBehaviour 
{
	private const string PARSE_APP_ID = "YOUR_PARSE_APP_ID";
	private const string REST_API_KEY = "YOUR_PARSE_REST_API_KEY";
	/// <summary>
	/// Sent as the query's limit, so a retrieve returns at most 120 rows.
	/// </summary>
	const int RECORD_NUM = 120;
	const string PARSE_LAST_UPDATE_DATETIME_RECORD = "ParseLastUpdateDatetimeRecord";
	const string PARSE_LAST_RETRIEVE_DATETIME_RECORD = "ParseLastRetrieveDatetimeRecord";
	const string PARSE_OBJECT_ID_RECORD = "ParseObjectIdRecord";
	const string SCORES_RECORD_NUM = "LocalScoresRecordNum";
	const string SCORES_RECORD = "LocalScoresRecord";
	/// <summary>
	/// 24*60 = 1440 minutes, so uploads are allowed once a day.
	/// </summary>
	private const int PARSE_UPDATE_TIMEGAP_CONTROL = 24*60; //in minutes
	private const int PARSE_RETRIEVE_TIMEGAP_CONTROL = 24*60; //in minutes
	/// <summary>
	/// Assigned in Start, so GetInstance returns null until this component has started.
	/// </summary>
	private static ParseConnection _instance;
	private System.DateTime _lastUpdateTime;
	private System.DateTime _lastRetrieveTime;
	private string _parseObjectId;
	private int _scoresRecordNum;
	private string _scoresJsonTxt;
	/// <summary>
	/// Parsed "results" array of row dictionaries; null means nothing has been cached or retrieved,
	/// and every reader checks for that.
	/// </summary>
	List<object> friendsScore;
	private bool _pendingRetrieveOperation;
	
	// Use this for initialization
	void Start () 
	{
		_instance = this;
		GetUpdateTime();
		GetRetrieveTime();
		GetParseObjectId();
		// Runs last and, when the player is logged in, also writes the player's own scores into
		// the cached rows.
		GetScoresJsonTxt();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public static ParseConnection GetInstance()
	{
		return _instance;
	}

	/// <summary>
	/// Setting both times to 2000-01-01 lets the next upload and retrieve pass the time gate, and
	/// clearing the object id makes the next upload POST a new row. friendsScore stays in memory
	/// until the next load or retrieve.
	/// </summary>
	public void ClearPlayerRecord()
	{
		Debug.Log("ParseConnection  clear all records!");
		SaveScoresJsonTxt(string.Empty);

		_lastUpdateTime = new System.DateTime(2000, 1, 1, 1, 1, 1);
		PlayerPrefs.SetString(PARSE_LAST_UPDATE_DATETIME_RECORD, _lastUpdateTime.ToString());
		_lastRetrieveTime = new System.DateTime(2000, 1, 1, 1, 1, 1);
		PlayerPrefs.SetString(PARSE_LAST_RETRIEVE_DATETIME_RECORD, _lastRetrieveTime.ToString());
		_parseObjectId = string.Empty;
		PlayerPrefs.SetString(PARSE_OBJECT_ID_RECORD, string.Empty);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// An empty stored string sets friendsScore to null. Otherwise the text is parsed and its
	/// "results" key is read without a check, so the stored text must be a full query response, as
	/// RetrieveScoresFromServerHandler saves it.
	/// </summary>
	private string GetScoresJsonTxt()
	{
		Debug.Log("GetScoresJsonTxt   enter");
		_scoresJsonTxt = PlayerPrefs.GetString(SCORES_RECORD, string.Empty);
		
		if(_scoresJsonTxt.Equals(string.Empty))
		{
			Debug.Log("GetScoresJsonTxt   No scores record");
			friendsScore = null;
		}
		else
		{
			var original = Json.Deserialize(_scoresJsonTxt) as Dictionary<string, object>;
			Debug.Log("GetScoresJsonTxt   _scoresJsonTxt.=" + _scoresJsonTxt);
			friendsScore = original["results"] as List<object>;

			UpdateMyScoresToLocal();
		}
		return _scoresJsonTxt;
	}

	public bool HaveScores()
	{
		if(friendsScore == null)
			return false;

		return true;
	}

	private void SaveScoresJsonTxt(string txt)
	{
		_scoresJsonTxt = txt;
		PlayerPrefs.SetString(SCORES_RECORD, _scoresJsonTxt);
		PlayerPrefs.Save();
	}

	private void SaveUpdateTime()
	{
		_lastUpdateTime = System.DateTime.Now;
		PlayerPrefs.SetString(PARSE_LAST_UPDATE_DATETIME_RECORD, _lastUpdateTime.ToString());
		PlayerPrefs.Save();
	}

	private void SaveRetrieveTime()
	{
		_lastRetrieveTime = System.DateTime.Now;
		PlayerPrefs.SetString(PARSE_LAST_RETRIEVE_DATETIME_RECORD, _lastRetrieveTime.ToString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// A missing or unparsable value falls back to 2000-01-01 01:01:01, which is far more than 1440
	/// minutes ago, so the first upload is never blocked by the time gate.
	/// </summary>
	private System.DateTime GetUpdateTime()
	{
		string temptime = PlayerPrefs.GetString(PARSE_LAST_UPDATE_DATETIME_RECORD, null);
		if((temptime == null) || (temptime.Equals(string.Empty)))
		{
			_lastUpdateTime = new System.DateTime(2000, 1, 1, 1, 1, 1);
			Debug.Log("ParseConnection  GetUpdateTime  default   last update time=" + _lastUpdateTime.ToString());
		}
		else
		{
			try
			{
				// DateTime.Parse reads the text that SaveUpdateTime wrote with ToString; both use
				// the current culture.
				_lastUpdateTime = System.DateTime.Parse(temptime);
			}
			catch (System.Exception )
			{
				_lastUpdateTime = new System.DateTime(2000, 1, 1, 1, 1, 1);
			}
			
			Debug.Log("ParseConnection  GetUpdateTime  leave  last update time=" + _lastUpdateTime.ToString());
		}
		return _lastUpdateTime;
	}

	/// <summary>
	/// Same fallback as GetUpdateTime, applied to the retrieve time gate.
	/// </summary>
	private System.DateTime GetRetrieveTime()
	{
		string temptime = PlayerPrefs.GetString(PARSE_LAST_RETRIEVE_DATETIME_RECORD, null);
		if((temptime == null) || (temptime.Equals(string.Empty)))
		{
			_lastRetrieveTime = new System.DateTime(2000, 1, 1, 1, 1, 1);
			Debug.Log("ParseConnection  GetRetrieveTime  default   last retrieve time=" + _lastRetrieveTime.ToString());
		}
		else
		{
			try
			{
				_lastRetrieveTime = System.DateTime.Parse(temptime);
			}
			catch (System.Exception )
			{
				_lastRetrieveTime = new System.DateTime(2000, 1, 1, 1, 1, 1);
			}
			
			Debug.Log("ParseConnection  GetRetrieveTime  leave  last retrieve time=" + _lastRetrieveTime.ToString());
		}
		return _lastRetrieveTime;
	}

	/// <summary>
	/// An empty id means no server row exists yet, which makes UpdateLocalScoreToServer POST
	/// instead of PUT.
	/// </summary>
	private string GetParseObjectId()
	{
		string temp = PlayerPrefs.GetString(PARSE_OBJECT_ID_RECORD, null);
		if((temp == null) || (temp.Equals(string.Empty)))
		{
			_parseObjectId = string.Empty;
			Debug.Log("ParseConnection  GetParseObjectId  default   ");
		}
		else
		{
			_parseObjectId = temp;
			Debug.Log("ParseConnection  GetRetrieveTime  leave  _parseObjectId=" + _parseObjectId);
		}
		return _parseObjectId;
	}

	/// <summary>
	/// Persists whatever _parseObjectId holds, so callers set the field first.
	/// </summary>
	private void SetParseObjectId()
	{
		PlayerPrefs.SetString(PARSE_OBJECT_ID_RECORD, _parseObjectId);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Builds the JSON body by hand from facebookId and level1..levelN. For example, with STAGE_NUM
	/// 3 and scores 5, 2, 0 it builds {"facebookId":"&lt;id&gt;","level1":5,"level2":2,"level3":0}.
	/// It returns early when the player is not logged in or when fewer than 1440 minutes have
	/// passed since the last saved upload.
	/// </summary>
	public void UpdateLocalScoreToServer()
	{
		Debug.Log("UpdateLocalScoreToServer   enter");
		if(!FB.IsLoggedIn)
		{
			Debug.Log("UpdateLocalScoreToServer   !IsLoggedIn");
			return;
		}
		
		// Replaces the process-wide validation callback with one that accepts a server certificate
		// only when no SSL policy errors are reported.
		System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
		
		System.DateTime nowTime = System.DateTime.Now;
		System.TimeSpan intervalTime = nowTime.Subtract(_lastUpdateTime);
		double intervalMinutes = intervalTime.TotalMinutes;
		
		if(intervalMinutes >= PARSE_UPDATE_TIMEGAP_CONTROL)
		{
			// With no stored id, the POST creates a row, and its handler stores the returned
			// objectId so that later uploads PUT to that row.
			if(_parseObjectId.Equals(string.Empty))
			{
				string level_temp = "{\"facebookId\":\"" + FB.UserId + "\",";
				for(int i=0; i<MapPanel.STAGE_NUM; i++)
				{
					level_temp += "\"level" + (i + 1) + "\":" + StageManager.StageScore(i + 1);
					
					// Adds a comma after every field except the last, so the body stays valid
					// JSON.
					if(i < MapPanel.STAGE_NUM - 1)
					{
						level_temp += ",";
					}
				}
				level_temp += "}";
				Debug.Log("UpdateLocalScoreToServer   new object to server  text=" + level_temp);
				byte[] bodyRaw = (new System.Text.UTF8Encoding()).GetBytes(level_temp);
				HTTP.Request request = new HTTP.Request("POST", "https://api.parse.com/1/classes/GameScore", bodyRaw);
				request.AddHeader("X-Parse-Application-Id", PARSE_APP_ID);
				request.AddHeader("X-Parse-REST-API-Key", REST_API_KEY);
				request.AddHeader("Content-Type", "application/json");
				request.Send(NewLocalScoreToServerHandler);
			}
			else
			{
				string level_temp = "{\"facebookId\":\"" + FB.UserId + "\",";
				for(int i=0; i<MapPanel.STAGE_NUM; i++)
				{
					level_temp += "\"level" + (i + 1) + "\":" + StageManager.StageScore(i + 1).ToString();
					
					if(i < MapPanel.STAGE_NUM - 1)
					{
						level_temp += ",";
					}
				}
				level_temp += "}";
				byte[] bodyRaw = (new System.Text.UTF8Encoding()).GetBytes(level_temp);
				HTTP.Request request = new HTTP.Request("PUT", "https://api.parse.com/1/classes/GameScore/" + _parseObjectId, bodyRaw);
				request.AddHeader("X-Parse-Application-Id", PARSE_APP_ID);
				request.AddHeader("X-Parse-REST-API-Key", REST_API_KEY);
				request.AddHeader("Content-Type", "application/json");
				request.Send(UpdateLocalScoreToServerHandler);

				Debug.Log("UpdateLocalScoreToServer   update object to server");
			}
		}
		else
		{
			Debug.Log("UpdateLocalScoreToServer   declined by time control");
		}
	}

	/// <summary>
	/// Stores the upload time whatever the response text is, which restarts the 24-hour gate.
	/// </summary>
	private void UpdateLocalScoreToServerHandler(HTTP.Response response)
	{
		SaveUpdateTime();
		Debug.Log("!!!!!!!! UpdateLocalScoreToServerHandler Text=" + response.Text);
	}

	/// <summary>
	/// The objectId is stored before the upload time is saved; the response must contain
	/// "objectId", because the key is read without a check.
	/// </summary>
	private void NewLocalScoreToServerHandler(HTTP.Response response)
	{
		Debug.Log("!!!!!!!! NewLocalScoreToServerHandler Text=" + response.Text);
		var dict = Json.Deserialize(response.Text) as Dictionary<string, object>;                              
		Debug.Log("!!!!!!!! NewLocalScoreToServerHandler id=" + dict["objectId"]);
		_parseObjectId = dict["objectId"].ToString();
		SetParseObjectId();
		SaveUpdateTime();
	}

	/// <summary>
	/// When the player is not logged in or the gate blocks the call, it tells the leaderboard panel
	/// right away that loading failed. Otherwise it builds a where filter over the panel's friend
	/// ids; for friends a and b that gives where={"facebookId":{"$in":["a","b"]}}.
	/// </summary>
	public void RetrieveScoresFromServer()
	{
		Debug.Log("RetrieveScoresFromServer   enter  11");
		if(!FB.IsLoggedIn)
		{
			Debug.Log("RetrieveScoresFromServer   !IsLoggedIn");
			FacebookLeaderboardPannel.GetInstance().NotifyScoresLoaded(false);
			return;
		}
		
		System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
		
		System.DateTime nowTime = System.DateTime.Now;
		System.TimeSpan intervalTime = nowTime.Subtract(_lastRetrieveTime);
		double intervalMinutes = intervalTime.TotalMinutes;
		
		if(intervalMinutes >= PARSE_RETRIEVE_TIMEGAP_CONTROL)
		{
			Debug.Log("RetrieveScoresFromServer  enter  22");
			var json = new Dictionary<string, object>();
			// The body is the serialized empty dictionary, "{}".
			byte[] bodyRaw = (new System.Text.UTF8Encoding()).GetBytes(Json.Serialize(json));         

			string apiUrl = "https://api.parse.com/1/classes/GameScore?limit=" + RECORD_NUM +
				"&where={\"facebookId\":{\"$in\":["; 
			for(int i=0; i<FacebookLeaderboardPannel.GetInstance().GetFriendsCount(); i++)
			{
				apiUrl += "\"" + FacebookLeaderboardPannel.GetInstance().GetFriendsId(i) + "\"";
				if(i < FacebookLeaderboardPannel.GetInstance().GetFriendsCount() - 1)
				{
					apiUrl += ",";
				}
			}
			apiUrl += "]}}";
			Debug.Log("GetLeaderBoard   enter. tempStr=" + apiUrl);

			HTTP.Request request = new HTTP.Request("GET", apiUrl, bodyRaw);
			request.AddHeader("X-Parse-Application-Id", PARSE_APP_ID);
			request.AddHeader("X-Parse-REST-API-Key", REST_API_KEY);
			request.Send(RetrieveScoresFromServerHandler);

			_pendingRetrieveOperation = true;
		}
		else
		{
			FacebookLeaderboardPannel.GetInstance().NotifyScoresLoaded(false);
			Debug.Log("RetrieveScoresFromServer  declined by time control");
		}
	}

	/// <summary>
	/// If the response has no "results" key, it reports failure and leaves the cache and retrieve
	/// time unchanged. On success it saves the raw text so the next Start can restore it, writes
	/// the local scores into the rows, restarts the retrieve gate and reports success.
	/// </summary>
	private void RetrieveScoresFromServerHandler(HTTP.Response response)
	{
		Debug.Log("RetrieveScoresFromServerHandler   response.=" + response.Text);
		var original = Json.Deserialize(response.Text) as Dictionary<string, object>;
		if((original == null) || !original.ContainsKey("results"))
		{
			FacebookLeaderboardPannel.GetInstance().NotifyScoresLoaded(false);
			return;
		}
		Debug.Log("RetrieveScoresFromServerHandler   results.=" + original["results"]);
		
		SaveScoresJsonTxt(response.Text);

		friendsScore = original["results"] as List<object>;

		UpdateMyScoresToLocal();

		SaveRetrieveTime();
		_pendingRetrieveOperation = false;
		FacebookLeaderboardPannel.GetInstance().NotifyScoresLoaded(true);
	}

	/// <summary>
	/// Returns -1 when there is no data or no row matches fid. For a matching row it counts
	/// consecutive stages from 1 whose score is above 0: level1=5, level2=3, level3=0 gives 2, and
	/// level1=0 gives 0. Each levelN value must be numeric text, because it goes through int.Parse.
	/// </summary>
	public int GetHighestStage(string fid)
	{
		if(friendsScore == null)
		{
			return -1;
		}
		
		int score=-1;

		int friendsNum = friendsScore.Count;
		for(int i=0; i<friendsNum; i++)
		{
			var dictionary = (Dictionary<string, object>)friendsScore[i];
			if(dictionary["facebookId"].ToString().Equals(fid))
			{
				score = 0;
				int tempscore = 0;
				for(int j=1; j<=MapPanel.STAGE_NUM; j++)
				{
					tempscore = int.Parse(dictionary["level" + j].ToString());
					if(tempscore > 0)
						score = j;
					else
						return score;
				}
			}
		}

		return score;
	}


	/// <summary>
	/// Returns levelN from the last row whose facebookId matches, or -1 when there is no data or no
	/// match.
	/// </summary>
	public int GetStageScore(string fid, int stage)
	{
		if(friendsScore == null)
		{
			return -1;
		}
		
		int score=-1;

		int friendsNum = friendsScore.Count;
		for(int i=0; i<friendsNum; i++)
		{
			var dictionary = (Dictionary<string, object>)friendsScore[i];
			if(dictionary["facebookId"].ToString().Equals(fid))
			{
				score = int.Parse(dictionary["level" + stage].ToString());
			}
		}

		return score;
	}

	/// <summary>
	/// Sorts the rows in place by levelN, highest first; this changes which id GetFacebookIdByIndex
	/// returns for each index.
	/// </summary>
	public void SortByStageScore(int stage)
	{
		if(friendsScore == null)
			return;
		
		friendsScore.Sort((object a, object b) => 
		                             {
			Dictionary<string, object> aobj = a as Dictionary<string, object>;
			Dictionary<string, object> bobj = b as Dictionary<string, object>;
			int aScore = int.Parse(aobj["level"+stage].ToString());
			int bScore = int.Parse(bobj["level"+stage].ToString());
			return bScore.CompareTo(aScore);
		}
		);
	}

	/// <summary>
	/// Ranks each row by the same consecutive-stage count as GetHighestStage and sorts the rows in
	/// place, highest first.
	/// </summary>
	public void SortByHighestStage()
	{
		if(friendsScore == null)
			return;
		
		friendsScore.Sort((object a, object b) => 
		                             {
			Dictionary<string, object> aobj = a as Dictionary<string, object>;
			Dictionary<string, object> bobj = b as Dictionary<string, object>;
			int aScore = 0;
			int tempscore = 0;
			for(int i=1; i<=MapPanel.STAGE_NUM; i++)
			{
				tempscore = int.Parse(aobj["level" + i].ToString());
				if(tempscore > 0)
					aScore = i;
				else
					break;
			}
			int bScore = 0;
			for(int i=1; i<=MapPanel.STAGE_NUM; i++)
			{
				tempscore = int.Parse(bobj["level" + i].ToString());
				if(tempscore > 0)
					bScore = i;
				else
					break;
			}
			return bScore.CompareTo(aScore);
		}
		);
	}

	public int GetFacebookFriendsScoreCount()
	{
		if(friendsScore == null)
			return 0;
		return friendsScore.Count;
	}

	/// <summary>
	/// Returns null when there is no data or the index is out of range.
	/// </summary>
	public string GetFacebookIdByIndex(int index)
	{
		if(friendsScore == null)
			return null;
		if((index<0) || (index >= friendsScore.Count))
			return null;
		var dictionary = (Dictionary<string, object>)friendsScore[index];
		return dictionary["facebookId"].ToString();
	}

	/// <summary>
	/// Compares fid with every value in each row, not only the facebookId entry.
	/// </summary>
	public bool ContainsScoreFacebookId(string fid)
	{
		if(friendsScore == null)
			return false;
		
		int size = friendsScore.Count;
		for(int i=0; i<size; i++)
		{
			var dictionary = (Dictionary<string, object>)friendsScore[i];
			if(dictionary.ContainsValue(fid))
				return true;
		}
		return false;
	}

	/// <summary>
	/// In the player's own row, each levelN is overwritten with the current StageManager score as a
	/// string. If there is no such row, a new one is appended, so the leaderboard shows local
	/// progress even before an upload. The string values still pass the int.Parse calls in the
	/// readers.
	/// </summary>
	public void UpdateMyScoresToLocal()
	{
		if(friendsScore == null)
			return;

		if(!FB.IsLoggedIn)
			return;

		bool bContain = false;
		int size = friendsScore.Count;
		Dictionary<string, object> dictionary;
		for(int i=0; i<size; i++)
		{
			dictionary = (Dictionary<string, object>)friendsScore[i];
			if(dictionary["facebookId"].ToString().Equals(FB.UserId))
			{
				for(int j=1; j<=MapPanel.STAGE_NUM; j++)
				{
					dictionary["level" + j] = StageManager.StageScore(j).ToString();
				}
				bContain = true;
			}
		}
		if(!bContain)
		{
			dictionary = new Dictionary<string, object>();
			dictionary["facebookId"] = FB.UserId;
			for(int i=1; i<=MapPanel.STAGE_NUM; i++)
			{
				dictionary["level" + i] = StageManager.StageScore(i).ToString();
			}
			friendsScore.Add(dictionary);
		}
	}
}
