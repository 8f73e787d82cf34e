/*
 * Keeps the player's best score, rank and profile, a cached copy of the top global scores and a
 * local top-twenty table, all mirrored into PlayerPrefs so they survive restarts. Start loads or
 * seeds that state, registers the single instance, then fires asynchronous REST requests for the
 * player's rank and the global top list. Their callbacks parse the JSON with MiniJSON, overwrite
 * the cached arrays and save them. A new best score or profile change goes through
 * UpdateScoreAndInfo, which creates the remote GameScore record on first use and updates it
 * afterwards. Each reply to that triggers a fresh rank and leaderboard fetch, and the read
 * accessors take 1-based ranks.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

/// <summary>
/// Meant to sit on one scene object; GetInstance returns the last instance whose Start ran, and
/// returns null until then.
/// </summary>
public class HighScoreGlobal : MonoBehaviour {

	/// <summary>
	/// Both values are sent as request headers on every remote call below, so every request depends
	/// on them matching the server application.
	/// </summary>
	private const  string PARSE_APP_ID = "YOUR_PARSE_APP_ID";
	private const  string REST_API_KEY = "YOUR_PARSE_REST_API_KEY";

	private const  string RECORD_PREFIX 					= "HighScore";
	// constant values.
	private const  string HIGH_SCORE_IS_DEFAULT 			= "HighScoreIsDefault";
	/// <summary>
	/// Stored flag that is greater than zero once a leaderboard reply has been parsed and cached,
	/// letting Init restore the table without a network call.
	/// </summary>
	private const  string HIGH_SCORE_IS_LEADERBOARD_EXIST 	= "HighScoreIsLeaderBoardExist";
	private const  string HIGH_SCORE_USER_NICKNAME 			= "HighScoreNickName";
	/// <summary>
	/// Per-slot PlayerPrefs key prefixes with the slot index appended, so slot 3's score is stored
	/// under HIGH_SCORE_USER_SCORE + 3, that is "HighScoreScore3".
	/// </summary>
	private const  string HIGH_SCORE_USER_SCORE 			= "HighScoreScore";
	private const  string HIGH_SCORE_USER_COUNTRY 			= "HighScoreCountry";
	// my values.
	private const  string MY_HIGH_SCORE 					= "HighScoreMyHighScore";
	/// <summary>
	/// Cached rank, left at -1 until a rank reply arrives.
	/// </summary>
	private const  string MY_RANKS          				= "HighScoreMyRanks";
	private const  string MY_NICKNAME 						= "HighScoreMyNickName";
	/// <summary>
	/// Server objectId of this player's GameScore record; it is empty until the first create
	/// succeeds, and its emptiness decides between POST and PUT.
	/// </summary>
	private const  string MY_ID 							= "HighScoreMyID";
	private const  string MY_COUNTRY 						= "HighScoreMyCountry";


	/// <summary>
	/// Set in Start after Init, so callers reaching it through GetInstance never see unallocated
	/// arrays.
	/// </summary>
	private static HighScoreGlobal _instance;

	// Global leaderboard
	private int   isDefault; 
	/// <summary>
	/// Mirrors HIGH_SCORE_IS_LEADERBOARD_EXIST and is read through LeaderBoardExist.
	/// </summary>
	private int   isLeaderBoardExist; 
	/// <summary>
	/// Fixes both the array sizes and the limit sent in the leaderboard query, so the server never
	/// returns more rows than the arrays hold.
	/// </summary>
	private const int RECORD_NUM = 20; 
	/// <summary>
	/// Parallel arrays indexed by rank minus one; slot i of each array belongs to the same player.
	/// </summary>
	private string[] nickNames; 
	private int[]    scores; 
	private string[] countries; 

	// Local high scores
	private const string LOCAL_SCORE_RECORD_PREFIX          = "LocalHighScore";
	/// <summary>
	/// Key prefixes for the local table, with the slot index appended the same way as for the
	/// global keys.
	/// </summary>
	private const string LOCAL_SCORE_NAME           = "LocalHighScoreName";
	private const string LOCAL_SCORE_VALUE          = "LocalHighScoreScore";
	private const int    LOCAL_SCORE_RECORD_NUM 	= 20; 
	/// <summary>
	/// Local table kept sorted by descending score, with index 0 the best; unused slots hold "N/A"
	/// and 0.
	/// </summary>
	private string[] localNames; 
	private int[]    localScores; 
	// User
	private int    myHighScore; 
	/// <summary>
	/// 1-based global rank, or -1 when unknown.
	/// </summary>
	private int    myRanks; 
	private string myNickName; 
	private string myID; 
	private string myCountry; 

	/// <summary>
	/// Init must run first, because it allocates the arrays and loads myHighScore, which GetRanks
	/// puts into its query.
	/// </summary>
	void Start () {

		Init(); 
		_instance = this;
		// Don't wait for GetRanks/GetLeaderBoard to complete.
		GetRanks(); 	
		// Both requests only start here and their results arrive later through the handlers, so
		// the fields hold cached or default values until then.
		GetLeaderBoard();
	}

	/// <summary>
	/// Returns null before any Start has run.
	/// </summary>
	public static HighScoreGlobal GetInstance() { return _instance; } 

	/// <summary>
	/// Seeds first-run values in memory and in PlayerPrefs; it writes into localNames and
	/// localScores, so Init must allocate those arrays before calling it.
	/// </summary>
	private void InitDefault( )
	{
		myHighScore = 0;
		myRanks     = -1;
		myNickName = "Anonymous"; 
		myCountry = "N/A";
		myID = string.Empty;

		PlayerPrefs.SetInt(MY_HIGH_SCORE, myHighScore ); 	
		PlayerPrefs.SetInt(MY_RANKS, myRanks ); 	
		PlayerPrefs.SetString(MY_NICKNAME, myNickName ); 	
		PlayerPrefs.SetString(MY_COUNTRY, myCountry ); 	
		PlayerPrefs.SetString(MY_ID, myID ); 	

		// Fills every local slot so the table is full-length from the start and SubmitLocalScore
		// can compare against the last slot.
		for( int i = 0; i < LOCAL_SCORE_RECORD_NUM; i ++ )
		{
			localNames[i] = "N/A"; 
			PlayerPrefs.SetString( LOCAL_SCORE_NAME + i, localNames[i] ); 
			localScores[i] =  0; 
			PlayerPrefs.SetInt( LOCAL_SCORE_VALUE + i, localScores[i] );
		}

		// Clearing the flag makes the next Init take the load branch instead of resetting again.
		isDefault = 0; // no more default
		PlayerPrefs.SetInt(HIGH_SCORE_IS_DEFAULT, isDefault ); 
		// Writes the values to disk now rather than relying on a later save.
		PlayerPrefs.Save(); 
	}

	/// <summary>
	/// Allocates all arrays, then either seeds defaults or reloads saved values, and finally
	/// reloads a cached leaderboard if one was ever received.
	/// </summary>
	private void Init()  
	{
		nickNames = new string[RECORD_NUM]; 
		scores    = new int[RECORD_NUM]; 
		countries = new string[RECORD_NUM]; 
		localNames = new string[LOCAL_SCORE_RECORD_NUM]; 
		localScores = new int[LOCAL_SCORE_RECORD_NUM]; 

		// A missing key yields 1, so a fresh install always goes through InitDefault.
		isDefault = PlayerPrefs.GetInt(HIGH_SCORE_IS_DEFAULT,1); 
		if( isDefault > 0 )
		{
			InitDefault(); 
		}else
		{
			// These fallbacks repeat the values of InitDefault, so a partly missing store still
			// gives the same defaults.
			myHighScore = PlayerPrefs.GetInt(MY_HIGH_SCORE ,0); 	
			myRanks 	= PlayerPrefs.GetInt(MY_RANKS ,-1); 	
			myNickName 	= PlayerPrefs.GetString(MY_NICKNAME ,"Anonymous"); 
			myCountry 	= PlayerPrefs.GetString(MY_COUNTRY ,"N/A"); 
			myID 	    = PlayerPrefs.GetString(MY_ID ,string.Empty); 

			for( int i = 0; i < LOCAL_SCORE_RECORD_NUM; i ++ )
			{
				localNames[i] = PlayerPrefs.GetString( LOCAL_SCORE_NAME + i , "N/A"); 
				localScores[i] = PlayerPrefs.GetInt( LOCAL_SCORE_VALUE + i, 0 );
			}
		}

		// Without a cached board the global arrays keep null names and zero scores until the first
		// reply.
		isLeaderBoardExist = PlayerPrefs.GetInt(HIGH_SCORE_IS_LEADERBOARD_EXIST,0); 
		if( isLeaderBoardExist > 0 )
		{
			for (int i = 0; i < RECORD_NUM; i++)
			{
				// Keys without a stored value yield an empty string or 0.
				nickNames[i] 	= PlayerPrefs.GetString(HIGH_SCORE_USER_NICKNAME + i); 
				scores[i] 		= PlayerPrefs.GetInt(HIGH_SCORE_USER_SCORE + i); 
				countries[i] 	= PlayerPrefs.GetString(HIGH_SCORE_USER_COUNTRY + i); 
			
				Debug.Log("["+countries[i]+"] - " + nickNames[i] + " Score is: " + scores[i]);
			}
		}
	}

	/// <summary>
	/// Parses the top-score reply, copies up to RECORD_NUM rows into the arrays and PlayerPrefs,
	/// then asks the two panels to rebuild.
	/// </summary>
	private void GetLeaderBoardHandler(HTTP.Response response)
	{
		Debug.Log("GetLeaderBoardHandler   response.=" + response.Text); 

		Dictionary<string, object> dict = Json.Deserialize( response.Text ) as Dictionary<string, object>;
		// A reply that is not a JSON object, or that lacks "results" (such as an error body),
		// leaves the cached board and the flag untouched.
		if( dict == null || !dict.ContainsKey("results") )
			return; 

		Debug.Log("GetLeaderBoardHandler   results.=" + dict["results"] ); 

		// The board is marked as existing as soon as a valid reply arrives, even when it holds no
		// rows.
		isLeaderBoardExist = 1; 
		PlayerPrefs.SetInt(HIGH_SCORE_IS_LEADERBOARD_EXIST,isLeaderBoardExist); 

		// Each result entry is a JSON object holding the keys requested in GetLeaderBoard.
		var items = dict["results"] as List<object>;

		// Caps the copy at the shorter of the reply and the arrays: with 7 rows only slots 0 to 6
		// are overwritten, and slots 7 to 19 keep what they held before.
		int historyCount = RECORD_NUM; 
		if( items.Count < historyCount )
		{
			historyCount = items.Count; 
		}

		for( int i = 0; i < historyCount; i++)
		{
			Dictionary<string,object> tmp = items[i] as Dictionary<string,object>;

			// Country is optional in a row and falls back to "N/A", which HighScoreCountry maps to
			// "Unknown Country"; NickName and Score are read without a check.
			if( !tmp.ContainsKey("Country") )
			{
				countries[i] = "N/A"; 
			}else
			{
				countries[i] = tmp["Country"].ToString(); 
			}
			PlayerPrefs.SetString(HIGH_SCORE_USER_COUNTRY + i, 	countries[i]); 

			// Score goes through its string form so that whatever numeric type MiniJSON produced
			// converts to int.
			scores[i]    = System.Convert.ToInt32(tmp["Score"].ToString() );
			PlayerPrefs.SetInt(HIGH_SCORE_USER_SCORE + i, 		scores[i]); 

			nickNames[i] = tmp["NickName"].ToString(); 
			PlayerPrefs.SetString(HIGH_SCORE_USER_NICKNAME + i, nickNames[i]); 
		}
		// A single save after the loop writes all slots together.
		PlayerPrefs.Save(); 	

		// High score UI is built after the leaderboard has been loaded.
		GlobalLeaderBoardPanel.GetInstance().ConstructLeaderBoard();
		// Both panels read the freshly filled arrays through the accessors below, so they are
		// rebuilt only after the copy is done.
		GameOverLeaderPanel.GetInstance().ConstructLeaderBoard();
	}

	/// <summary>
	/// Requests the top RECORD_NUM records sorted by descending Score, returning only NickName,
	/// Score and Country and only non-negative scores. The reply goes to GetLeaderBoardHandler. An
	/// exception while building or sending is caught and ignored, so the caller continues with the
	/// cached board.
	/// </summary>
	public void GetLeaderBoard()
	{
		try 
		{
			Dictionary<string,object> reqDict = new Dictionary<string,object>();
			// The GET carries an empty JSON object as its body; the query itself is entirely in
			// the URL.
			byte[] bytes  = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(Json.Serialize(reqDict));
			Debug.Log("GetLeaderBoard   enter. json=" + Json.Serialize(reqDict)); 

			// order=-Score sorts descending, so row 0 is rank 1, matching the rank-1 index used by
			// the accessors.
			HTTP.Request request = new HTTP.Request("GET", "https://api.parse.com/1/classes/GameScore?limit="+RECORD_NUM+"&order=-Score&keys=NickName,Score,Country&where={\"Score\":{\"$gte\":0}}", bytes);
			request.AddHeader("X-Parse-Application-Id", PARSE_APP_ID );
			request.AddHeader("X-Parse-REST-API-Key", REST_API_KEY );
			request.Send(GetLeaderBoardHandler);

		}catch( System.Exception )
		{
		}
	}

	/// <summary>
	/// Turns the count of records that beat the player into a rank.
	/// </summary>
	private void GetRanksHandler(HTTP.Response response)
	{
		Debug.Log("GetRanksHandler   response.=" + response.Text); 

		Dictionary<string, object> dict = Json.Deserialize( response.Text ) as Dictionary<string, object>;
		// A reply without "count" leaves myRanks unchanged.
		if( dict == null || !dict.ContainsKey("count") )
			return; 

		Debug.Log("!!!!!!!! GetRanksHandler count=" + dict["count"] ); 
		// With 4 records scoring above myHighScore, the count is 4 and the rank is 5. Players tied
		// with this score are not counted, so ties share a rank.
		myRanks = System.Convert.ToInt32(dict["count"].ToString() ) + 1;

		PlayerPrefs.SetInt(MY_RANKS, myRanks ); 	
		PlayerPrefs.Save(); 	
	}

	/// <summary>
	/// Sends a count-only query (limit=0, count=1) for records whose Score is at least myHighScore
	/// + 1, that is strictly higher than the player's best. It uses the value held at call time, so
	/// it must follow any change to myHighScore.
	/// </summary>
	public void GetRanks()
	{
		try 
		{
			Dictionary<string,object> reqDict = new Dictionary<string,object>();
			byte[] bytes = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(Json.Serialize(reqDict));
			Debug.Log("GetRanks   enter. json=" + Json.Serialize(reqDict)); 

			HTTP.Request request = new HTTP.Request("GET", "https://api.parse.com/1/classes/GameScore?limit=0&count=1&where={\"Score\":{\"$gte\":" + (myHighScore+1)  +"}}", bytes);
			request.AddHeader("X-Parse-Application-Id", PARSE_APP_ID );
			request.AddHeader("X-Parse-REST-API-Key", REST_API_KEY );
			request.Send(GetRanksHandler);

		}catch( System.Exception )
		{
		}
	}


	//User 
	private void UpdateScoreAndInfoHandler(HTTP.Response response)
	{
		// Runs after the PUT that updates the existing record, and refreshes rank and leaderboard
		// whatever the reply says.
		Debug.Log("!!!!!!!! UpdateHighScoreExHandler enter"); 
		Debug.Log("!!!!!!!! UpdateHighScoreExHandler response=" + response.message); 

		GetRanks(); 	
		GetLeaderBoard();
	}

	/// <summary>
	/// Runs after the POST that creates the player's record, and stores the returned objectId so
	/// later updates use PUT.
	/// </summary>
	private void NewScoreAndInfoHandler(HTTP.Response response)
	{
		Debug.Log("!!!!!!!! NewScoreAndInfoHandler enter"); 
		Debug.Log("!!!!!!!! NewScoreAndInfoHandler Text=" + response.Text); 
		Dictionary<string,object> dict = Json.Deserialize( response.Text ) as Dictionary<string,object>;
		// Without an objectId, myID stays empty, no refresh follows, and the next
		// UpdateScoreAndInfo posts a new record again.
		if( dict == null || !dict.ContainsKey("objectId") )
			return;
		Debug.Log("!!!!!!!! NewScoreAndInfoHandler id="  + dict["objectId"]); 
		SetID(dict["objectId"].ToString()); 

		// Rank and board are fetched only after the record exists, so they include the new score.
		GetRanks();
		GetLeaderBoard();
	}

	/// <summary>
	/// Builds the request body from the current fields, for example
	/// {"NickName":"Anonymous","Score":120,"Country":"N/A"}, with the score as a JSON number.
	/// </summary>
	private string ScoreAndInfoJson()
	{
		Dictionary<string,object> body = new Dictionary<string,object>();
		body.Add("NickName", myNickName);
		body.Add("Score", myHighScore);
		body.Add("Country", myCountry);
		return Json.Serialize(body);
	}

	/// <summary>
	/// Pushes name, best score and country to the server. It creates the record when no id is known
	/// and otherwise writes these fields to the stored record. It is called after every local
	/// change to those values.
	/// </summary>
	private void UpdateScoreAndInfo()
	{
		// An empty myID means no create has succeeded yet.
		if( myID.Equals(string.Empty) )
		{
			try 
			{
				byte[] bytes  = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(ScoreAndInfoJson()); 
				Debug.Log("UpdateScoreAndInfo   first time send score."); 

				HTTP.Request request = new HTTP.Request("POST", "https://api.parse.com/1/classes/GameScore", bytes);
				request.AddHeader("X-Parse-Application-Id", PARSE_APP_ID );
				request.AddHeader("X-Parse-REST-API-Key", REST_API_KEY );
				// Content-Type is set on these two requests because their bodies carry the JSON
				// payload, unlike the GET queries.
				request.AddHeader("Content-Type", "application/json" );
				request.Send(NewScoreAndInfoHandler);

			}catch( System.Exception )
			{
			}
		}else
		{
			try 
			{
				byte[] bytes  = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(ScoreAndInfoJson()); 
				Debug.Log("UpdateScoreAndInfo   NOT first time send score.  id=" + myID); 
				Debug.Log("UpdateScoreAndInfo   NOT first time send score.  myNickName=" + myNickName); 
				Debug.Log("UpdateScoreAndInfo   NOT first time send score.  myHighScore=" + myHighScore); 
				Debug.Log("UpdateScoreAndInfo   NOT first time send score.  myCountry=" + myCountry); 
				// The record id is appended to the class path to address that single record.
				HTTP.Request request = new HTTP.Request("PUT", "https://api.parse.com/1/classes/GameScore/"+myID, bytes);
				request.AddHeader("X-Parse-Application-Id", PARSE_APP_ID );
				request.AddHeader("X-Parse-REST-API-Key", REST_API_KEY );
				request.AddHeader("Content-Type", "application/json" );
				request.Send(UpdateScoreAndInfoHandler);

			}catch( System.Exception )
			{
			}
		}
	}

	/// <summary>
	/// Saves the new name locally before pushing it, so the name persists even if the request
	/// fails.
	/// </summary>
	public void UpdateNickName( string nn )
	{
		myNickName = nn; 
		PlayerPrefs.SetString(MY_NICKNAME, myNickName ); 	
		PlayerPrefs.Save(); 	

		UpdateScoreAndInfo(); 	
	}

	/// <summary>
	/// Follows the same order as UpdateNickName: store, save, then push.
	/// </summary>
	public void UpdateCountry( string c )
	{
		myCountry = c; 
		PlayerPrefs.SetString(MY_COUNTRY, myCountry ); 	
		PlayerPrefs.Save(); 	

		UpdateScoreAndInfo(); 	
	}

	/// <summary>
	/// Saves immediately so the id survives a restart and later pushes update this record instead
	/// of creating another.
	/// </summary>
	public void SetID( string id )
	{
		myID = id;
		PlayerPrefs.SetString(MY_ID, myID ); 	
		PlayerPrefs.Save(); 	
	}


	/// <summary>
	/// Returns true only when s beats the stored best, and then saves the new best and pushes it to
	/// the server. With a best of 120, s = 120 returns false, while s = 150 stores 150 and returns
	/// true.
	/// </summary>
	public bool UpdateHighScore( int s )
	{
		Debug.Log("!!!!!!!! UpdateHighScore enter"); 

		if( s <= myHighScore )
		{
			// The current best is reported even on the no-change path, so this call runs on every
			// submission.
			GameCenterConnection.GetInstance().ReportScore( "grp.TotemMasterHighScore", myHighScore );
			return false; 
		}

		myHighScore = s; 
		GameCenterConnection.GetInstance().ReportScore( "grp.TotemMasterHighScore", myHighScore );
		PlayerPrefs.SetInt(MY_HIGH_SCORE, myHighScore ); 	
		PlayerPrefs.Save(); 	

		// The remote push is asynchronous, so MyRanks changes only when the follow-up rank reply
		// arrives.
		UpdateScoreAndInfo(); 	
		return true; 
	}


	IEnumerator UpdateHighScoreEx() 
	{
		WWWForm form = new WWWForm();
		Hashtable headers = form.headers; 
		headers["Method"] = "POST";
		headers["X-Parse-Application-Id"] = PARSE_APP_ID;
		headers["X-Parse-REST-API-Key"] = REST_API_KEY;
		headers["Content-Type"] = "application/json";

		form.AddField("NickName", "Test1" );
		form.AddField("Score", "100" );

		WWW wwwData = new WWW("https://api.parse.com/1/classes/GameScore", form.data, headers);
		yield return wwwData;

		if( wwwData.error!= null )
		{
			Debug.Log("!!!!!!!! www error:" + wwwData.error); 
		}else
		{
			Debug.Log("!!!!!!!! www finish:" + wwwData.text); 
		}
	}

	/// <summary>
	/// Read-only views of the cached fields; reading them never triggers a network request.
	/// </summary>
	public string NickName { get { return myNickName ;} } 
	public int    MyHighScore { get { return myHighScore ; } } 
	public int    MyRanks { get { return myRanks ; } } 

	/// <summary>
	/// True once any valid leaderboard reply has been received, on this run or an earlier one.
	/// </summary>
	public bool LeaderBoardExist { get { return isLeaderBoardExist > 0 ;} } 

	/// <summary>
	/// These sizes let callers loop over ranks 1 to N for the 1-based accessors.
	/// </summary>
	public int LocalLeaderBoardSize { get { return LOCAL_SCORE_RECORD_NUM ;} } 
	public int LeaderBoardSize 		{ get { return RECORD_NUM ;} } 

	/// <summary>
	/// rank is 1-based and must lie between 1 and LeaderBoardSize, with rank 1 reading index 0.
	/// </summary>
	public string HighScoreNickName( int rank )
	{
		return nickNames[rank-1]; 
	}

	/// <summary>
	/// Maps the two-letter code stored for that rank to a display name by testing codes in
	/// alphabetical order. It uses the same 1-based range as HighScoreNickName.
	/// </summary>
	public string HighScoreCountry( int rank )
	{
		if( countries[rank-1].Equals( "AC" ) ) return "Ascension Island"; 
		if( countries[rank-1].Equals( "AD" )) return "Andorra"; 
		if( countries[rank-1].Equals( "AE" )) return "United Arab Emirates"; 
		if( countries[rank-1].Equals( "AF" )) return "Afghanistan"; 
		if( countries[rank-1].Equals( "AG" )) return "Antigua and Barbuda"; 
		if( countries[rank-1].Equals( "AI" )) return "Anguilla"; 
		if( countries[rank-1].Equals( "AL" )) return "Albania"; 
		if( countries[rank-1].Equals( "AM" )) return "Armenia"; 
		if( countries[rank-1].Equals( "AN" )) return "Netherlands Antilles"; 
		if( countries[rank-1].Equals( "AO" )) return "Angola"; 
		if( countries[rank-1].Equals( "AQ" )) return "Antarctica"; 
		if( countries[rank-1].Equals( "AR" )) return "Argentina"; 
		if( countries[rank-1].Equals( "AS" )) return "American Samoa"; 
		if( countries[rank-1].Equals( "AT" )) return "Austria"; 
		if( countries[rank-1].Equals( "AU" )) return "Australia"; 
		if( countries[rank-1].Equals( "AW" )) return "Aruba"; 
		if( countries[rank-1].Equals( "AX" )) return "Aland Islands"; 
		if( countries[rank-1].Equals( "AZ" )) return "Azerbaijan"; 
		if( countries[rank-1].Equals( "BA" )) return "Bosnia and Herzegovina"; 
		if( countries[rank-1].Equals( "BB" )) return "Barbados"; 
		if( countries[rank-1].Equals( "BD" )) return "Bangladesh"; 
		if( countries[rank-1].Equals( "BE" )) return "Belgium"; 
		if( countries[rank-1].Equals( "BF" )) return "Burkina Faso"; 
		if( countries[rank-1].Equals( "BG" )) return "Bulgaria"; 
		if( countries[rank-1].Equals( "BH" )) return "Bahrain"; 
		if( countries[rank-1].Equals( "BI" )) return "Burundi"; 
		if( countries[rank-1].Equals( "BJ" )) return "Benin"; 
		if( countries[rank-1].Equals( "BM" )) return "Bermuda"; 
		if( countries[rank-1].Equals( "BN" )) return "Brunei Darussalam"; 
		if( countries[rank-1].Equals( "BO" )) return "Bolivia"; 
		if( countries[rank-1].Equals( "BR" )) return "Brazil"; 
		if( countries[rank-1].Equals( "BS" )) return "Bahamas"; 
		if( countries[rank-1].Equals( "BT" )) return "Bhutan"; 
		if( countries[rank-1].Equals( "BV" )) return "Bouvet Island"; 
		if( countries[rank-1].Equals( "BW" )) return "Botswana"; 
		if( countries[rank-1].Equals( "BY" )) return "Belarus"; 
		if( countries[rank-1].Equals( "BZ" )) return "Belize"; 
		if( countries[rank-1].Equals( "CA" )) return "Canada"; 
		if( countries[rank-1].Equals( "CC" )) return "Cocos (Keeling) Islands"; 
		if( countries[rank-1].Equals( "CD" )) return "Congo, Democratic Republic of the"; 
		if( countries[rank-1].Equals( "CF" )) return "Central African Republic"; 
		if( countries[rank-1].Equals( "CG" )) return "Congo, Republic of the"; 
		if( countries[rank-1].Equals( "CH" )) return "Switzerland"; 
		if( countries[rank-1].Equals( "CK" )) return "Cook Islands"; 
		if( countries[rank-1].Equals( "CL" )) return "Chile"; 
		if( countries[rank-1].Equals( "CM" )) return "Cameroon"; 
		if( countries[rank-1].Equals( "CN" )) return "China"; 
		if( countries[rank-1].Equals( "CO" )) return "Colombia"; 
		if( countries[rank-1].Equals( "CR" )) return "Costa Rica"; 
		if( countries[rank-1].Equals( "CU" )) return "Cuba"; 
		if( countries[rank-1].Equals( "CV" )) return "Cape Verde"; 
		if( countries[rank-1].Equals( "CX" )) return "Christmas Island"; 
		if( countries[rank-1].Equals( "CY" )) return "Cyprus"; 
		if( countries[rank-1].Equals( "CZ" )) return "Czech Republic"; 
		if( countries[rank-1].Equals( "DE" )) return "Germany"; 
		if( countries[rank-1].Equals( "DJ" )) return "Djibouti"; 
		if( countries[rank-1].Equals( "DK" )) return "Denmark"; 
		if( countries[rank-1].Equals( "DM" )) return "Dominica"; 
		if( countries[rank-1].Equals( "DO" )) return "Dominican Republic"; 
		if( countries[rank-1].Equals( "DZ" )) return "Algeria"; 
		if( countries[rank-1].Equals( "EC" )) return "Ecuador"; 
		if( countries[rank-1].Equals( "EE" )) return "Estonia"; 
		if( countries[rank-1].Equals( "EG" )) return "Egypt"; 
		if( countries[rank-1].Equals( "EH" )) return "Western Sahara"; 
		if( countries[rank-1].Equals( "ER" )) return "Eritrea"; 
		if( countries[rank-1].Equals( "ES" )) return "Spain"; 
		if( countries[rank-1].Equals( "ET" )) return "Ethiopia"; 
		if( countries[rank-1].Equals( "FI" )) return "Finland"; 
		if( countries[rank-1].Equals( "FJ" )) return "Fiji"; 
		if( countries[rank-1].Equals( "FK" )) return "Falkland Islands (Malvinas)"; 
		if( countries[rank-1].Equals( "FM" )) return "Federated States of Micronesia"; 
		if( countries[rank-1].Equals( "FO" )) return "Faroe Islands"; 
		if( countries[rank-1].Equals( "FR" )) return "France"; 
		if( countries[rank-1].Equals( "GA" )) return "Gabon"; 
		if( countries[rank-1].Equals( "GB" )) return "United Kingdom"; 
		if( countries[rank-1].Equals( "GD" )) return "Grenada"; 
		if( countries[rank-1].Equals( "GE" )) return "Georgia"; 
		if( countries[rank-1].Equals( "GF" )) return "French Guiana"; 
		if( countries[rank-1].Equals( "GG" )) return "Guernsey"; 
		if( countries[rank-1].Equals( "GH" )) return "Ghana"; 
		if( countries[rank-1].Equals( "GI" )) return "Gibraltar"; 
		if( countries[rank-1].Equals( "GL" )) return "Greenland"; 
		if( countries[rank-1].Equals( "GM" )) return "Gambia"; 
		if( countries[rank-1].Equals( "GN" )) return "Guinea"; 
		if( countries[rank-1].Equals( "GP" )) return "Guadeloupe"; 
		if( countries[rank-1].Equals( "GQ" )) return "Equatorial Guinea"; 
		if( countries[rank-1].Equals( "GR" )) return "Greece"; 
		if( countries[rank-1].Equals( "GS" )) return "South Georgia and the South Sandwich Islands"; 
		if( countries[rank-1].Equals( "GT" )) return "Guatemala"; 
		if( countries[rank-1].Equals( "GU" )) return "Guam"; 
		if( countries[rank-1].Equals( "GW" )) return "Guinea-Bissau"; 
		if( countries[rank-1].Equals( "GY" )) return "Guyana"; 
		if( countries[rank-1].Equals( "HK" )) return "Hong Kong"; 
		if( countries[rank-1].Equals( "HM" )) return "Heard Island and McDonald Islands"; 
		if( countries[rank-1].Equals( "HN" )) return "Honduras"; 
		if( countries[rank-1].Equals( "HR" )) return "Croatia"; 
		if( countries[rank-1].Equals( "HT" )) return "Haiti"; 
		if( countries[rank-1].Equals( "HU" )) return "Hungary"; 
		if( countries[rank-1].Equals( "ID" )) return "Indonesia"; 
		if( countries[rank-1].Equals( "IE" )) return "Ireland"; 
		if( countries[rank-1].Equals( "IL" )) return "Israel"; 
		if( countries[rank-1].Equals( "IM" )) return "Isle of Man"; 
		if( countries[rank-1].Equals( "IN" )) return "India"; 
		if( countries[rank-1].Equals( "IO" )) return "British Indian Ocean Territory"; 
		if( countries[rank-1].Equals( "IQ" )) return "Iraq"; 
		if( countries[rank-1].Equals( "IR" )) return "Iran"; 
		if( countries[rank-1].Equals( "IS" )) return "Iceland"; 
		if( countries[rank-1].Equals( "IT" )) return "Italy"; 
		if( countries[rank-1].Equals( "JE" )) return "Jersey"; 
		if( countries[rank-1].Equals( "JM" )) return "Jamaica"; 
		if( countries[rank-1].Equals( "JO" )) return "Jordan"; 
		if( countries[rank-1].Equals( "JP" )) return "Japan"; 
		if( countries[rank-1].Equals( "KE" )) return "Kenya"; 
		if( countries[rank-1].Equals( "KG" )) return "Kyrgyzstan"; 
		if( countries[rank-1].Equals( "KH" )) return "Cambodia"; 
		if( countries[rank-1].Equals( "KI" )) return "Kiribati"; 
		if( countries[rank-1].Equals( "KM" )) return "Comoros"; 
		if( countries[rank-1].Equals( "KN" )) return "Saint Kitts and Nevis"; 
		if( countries[rank-1].Equals( "KP" )) return "North Korea"; 
		if( countries[rank-1].Equals( "KR" )) return "South Korea"; 
		if( countries[rank-1].Equals( "KW" )) return "Kuwait"; 
		if( countries[rank-1].Equals( "KY" )) return "Cayman Islands"; 
		if( countries[rank-1].Equals( "KZ" )) return "Kazakhstan"; 
		if( countries[rank-1].Equals( "LA" )) return "Laos"; 
		if( countries[rank-1].Equals( "LB" )) return "Lebanon"; 
		if( countries[rank-1].Equals( "LC" )) return "Saint Lucia"; 
		if( countries[rank-1].Equals( "LI" )) return "Liechtenstein"; 
		if( countries[rank-1].Equals( "LK" )) return "Sri Lanka"; 
		if( countries[rank-1].Equals( "LR" )) return "Liberia"; 
		if( countries[rank-1].Equals( "LS" )) return "Lesotho"; 
		if( countries[rank-1].Equals( "LT" )) return "Lithuania"; 
		if( countries[rank-1].Equals( "LU" )) return "Luxembourg"; 
		if( countries[rank-1].Equals( "LV" )) return "Latvia"; 
		if( countries[rank-1].Equals( "LY" )) return "Libyan Arab Jamahiriya"; 
		if( countries[rank-1].Equals( "MA" )) return "Morocco"; 
		if( countries[rank-1].Equals( "MC" )) return "Monaco"; 
		if( countries[rank-1].Equals( "MD" )) return "Moldova"; 
		if( countries[rank-1].Equals( "ME" )) return "Montenegro"; 
		if( countries[rank-1].Equals( "MF" )) return "Saint Martin"; 
		if( countries[rank-1].Equals( "MG" )) return "Madagascar"; 
		if( countries[rank-1].Equals( "MH" )) return "Marshall Islands"; 
		if( countries[rank-1].Equals( "MK" )) return "Macedonia"; 
		if( countries[rank-1].Equals( "ML" )) return "Mali"; 
		if( countries[rank-1].Equals( "MM" )) return "Myanmar"; 
		if( countries[rank-1].Equals( "MN" )) return "Mongolia"; 
		if( countries[rank-1].Equals( "MO" )) return "Macao"; 
		if( countries[rank-1].Equals( "MP" )) return "Northern Mariana Islands"; 
		if( countries[rank-1].Equals( "MQ" )) return "Martinique"; 
		if( countries[rank-1].Equals( "MR" )) return "Mauritania"; 
		if( countries[rank-1].Equals( "MS" )) return "Montserrat"; 
		if( countries[rank-1].Equals( "MT" )) return "Malta"; 
		if( countries[rank-1].Equals( "MU" )) return "Mauritius"; 
		if( countries[rank-1].Equals( "MV" )) return "Maldives"; 
		if( countries[rank-1].Equals( "MW" )) return "Malawi"; 
		if( countries[rank-1].Equals( "MX" )) return "Mexico"; 
		if( countries[rank-1].Equals( "MY" )) return "Malaysia"; 
		if( countries[rank-1].Equals( "MZ" )) return "Mozambique"; 
		if( countries[rank-1].Equals( "NA" )) return "Namibia"; 
		if( countries[rank-1].Equals( "NC" )) return "New Caledonia"; 
		if( countries[rank-1].Equals( "NE" )) return "Niger"; 
		if( countries[rank-1].Equals( "NF" )) return "Norfolk Island"; 
		if( countries[rank-1].Equals( "NG" )) return "Nigeria"; 
		if( countries[rank-1].Equals( "NI" )) return "Nicaragua"; 
		if( countries[rank-1].Equals( "NL" )) return "Netherlands"; 
		if( countries[rank-1].Equals( "NO" )) return "Norway"; 
		if( countries[rank-1].Equals( "NP" )) return "Nepal"; 
		if( countries[rank-1].Equals( "NR" )) return "Nauru"; 
		if( countries[rank-1].Equals( "NU" )) return "Niue"; 
		if( countries[rank-1].Equals( "NZ" )) return "New Zealand"; 
		if( countries[rank-1].Equals( "OM" )) return "Oman"; 
		if( countries[rank-1].Equals( "PA" )) return "Panama"; 
		if( countries[rank-1].Equals( "PE" )) return "Peru"; 
		if( countries[rank-1].Equals( "PF" )) return "French Polynesia"; 
		if( countries[rank-1].Equals( "PG" )) return "Papua New Guinea"; 
		if( countries[rank-1].Equals( "PH" )) return "Philippines"; 
		if( countries[rank-1].Equals( "PK" )) return "Pakistan"; 
		if( countries[rank-1].Equals( "PL" )) return "Poland"; 
		if( countries[rank-1].Equals( "PM" )) return "Saint Pierre and Miquelon"; 
		if( countries[rank-1].Equals( "PN" )) return "Pitcairn Islands"; 
		if( countries[rank-1].Equals( "PR" )) return "Puerto Rico"; 
		if( countries[rank-1].Equals( "PS" )) return "Palestinian Territory"; 
		if( countries[rank-1].Equals( "PT" )) return "Portugal"; 
		if( countries[rank-1].Equals( "PW" )) return "Palau"; 
		if( countries[rank-1].Equals( "PY" )) return "Paraguay"; 
		if( countries[rank-1].Equals( "QA" )) return "Qatar"; 
		if( countries[rank-1].Equals( "RE" )) return "Reunion"; 
		if( countries[rank-1].Equals( "RO" )) return "Romania"; 
		if( countries[rank-1].Equals( "RS" )) return "Serbia"; 
		if( countries[rank-1].Equals( "RU" )) return "Russian Federation"; 
		if( countries[rank-1].Equals( "RW" )) return "Rwanda"; 
		if( countries[rank-1].Equals( "SA" )) return "Saudi Arabia"; 
		if( countries[rank-1].Equals( "SB" )) return "Solomon Islands"; 
		if( countries[rank-1].Equals( "SC" )) return "Seychelles"; 
		if( countries[rank-1].Equals( "SD" )) return "Sudan"; 
		if( countries[rank-1].Equals( "SE" )) return "Sweden"; 
		if( countries[rank-1].Equals( "SG" )) return "Singapore"; 
		if( countries[rank-1].Equals( "SH" )) return "Saint Helena"; 
		if( countries[rank-1].Equals( "SI" )) return "Slovenia"; 
		if( countries[rank-1].Equals( "SJ" )) return "Svalbard and Jan Mayen"; 
		if( countries[rank-1].Equals( "SK" )) return "Slovakia"; 
		if( countries[rank-1].Equals( "SL" )) return "Sierra Leone"; 
		if( countries[rank-1].Equals( "SM" )) return "San Marino"; 
		if( countries[rank-1].Equals( "SN" )) return "Senegal"; 
		if( countries[rank-1].Equals( "SO" )) return "Somalia"; 
		if( countries[rank-1].Equals( "SR" )) return "Suriname"; 
		if( countries[rank-1].Equals( "SV" )) return "El Salvador"; 
		if( countries[rank-1].Equals( "SY" )) return "Syrian Arab Republic"; 
		if( countries[rank-1].Equals( "SZ" )) return "Swaziland"; 
		if( countries[rank-1].Equals( "TC" )) return "Turks and Caicos Islands"; 
		if( countries[rank-1].Equals( "TD" )) return "Chad"; 
		if( countries[rank-1].Equals( "TF" )) return "French Southern and Antarctic Lands"; 
		if( countries[rank-1].Equals( "TG" )) return "Togo"; 
		if( countries[rank-1].Equals( "TH" )) return "Thailand"; 
		if( countries[rank-1].Equals( "TJ" )) return "Tajikistan"; 
		if( countries[rank-1].Equals( "TK" )) return "Tokelau"; 
		if( countries[rank-1].Equals( "TL" )) return "Timor-Leste"; 
		if( countries[rank-1].Equals( "TM" )) return "Turkmenistan"; 
		if( countries[rank-1].Equals( "TN" )) return "Tunisia"; 
		if( countries[rank-1].Equals( "TO" )) return "Tonga"; 
		if( countries[rank-1].Equals( "TR" )) return "Turkey"; 
		if( countries[rank-1].Equals( "TT" )) return "Trinidad and Tobago"; 
		if( countries[rank-1].Equals( "TV" )) return "Tuvalu"; 
		if( countries[rank-1].Equals( "TW" )) return "Taiwan"; 
		if( countries[rank-1].Equals( "TZ" )) return "Tanzania"; 
		if( countries[rank-1].Equals( "UA" )) return "Ukraine"; 
		if( countries[rank-1].Equals( "UG" )) return "Uganda"; 
		if( countries[rank-1].Equals( "UM" )) return "United States Minor Outlying Islands"; 
		if( countries[rank-1].Equals( "US" )) return "United States"; 
		if( countries[rank-1].Equals( "UY" )) return "Uruguay"; 
		if( countries[rank-1].Equals( "UZ" )) return "Uzbekistan"; 
		if( countries[rank-1].Equals( "VA" )) return "Vatican"; 
		if( countries[rank-1].Equals( "VC" )) return "Saint Vincent and the Grenadines"; 
		if( countries[rank-1].Equals( "VE" )) return "Venezuela"; 
		if( countries[rank-1].Equals( "VG" )) return "Virgin Islands, British"; 
		if( countries[rank-1].Equals( "VI" )) return "Virgin Islands, U.S."; 
		if( countries[rank-1].Equals( "VN" )) return "Viet Nam"; 
		if( countries[rank-1].Equals( "VU" )) return "Vanuatu"; 
		if( countries[rank-1].Equals( "WF" )) return "Wallis and Futuna"; 
		if( countries[rank-1].Equals( "WS" )) return "Samoa"; 
		if( countries[rank-1].Equals( "YE" )) return "Yemen"; 
		if( countries[rank-1].Equals( "YT" )) return "Mayotte"; 
		if( countries[rank-1].Equals( "ZA" )) return "South Africa"; 
		if( countries[rank-1].Equals( "ZM" )) return "Zambia"; 
		if( countries[rank-1].Equals( "ZW" )) return "Zimbabwe"; 


		// Reached by any value not listed above, such as the "N/A" fallback or an empty string.
		return "Unknown Country" ; 
	}


	/// <summary>
	/// Uses the same 1-based indexing as HighScoreNickName; a slot never filled gives 0.
	/// </summary>
	public int HighScoreScore( int rank )
	{
		return scores[rank-1]; 
	}

	/// <summary>
	/// Inserts a score into the local table, which stays sorted in descending order and keeps only
	/// the top LOCAL_SCORE_RECORD_NUM entries; the last entry drops off when a new one enters.
	/// </summary>
	public void SubmitLocalScore(  int score, string name  )
	{
		Debug.Log("SubmitLocalScore  enter  score=" + score  );
		Debug.Log("SubmitLocalScore  enter  name=" + name  );

		// Scores not above the lowest kept entry are ignored, so a tie with the last slot does not
		// get in.
		if( score <= localScores[LOCAL_SCORE_RECORD_NUM - 1])
			return; 
	
		Debug.Log("SubmitLocalScore    1 " ); 

		// Walks upward from the last slot, moving each lower entry down one place until it finds a
		// slot whose upper neighbour is at least the new score. With a table of 50, 40, 30, 0 and
		// score 35, the zeros move down and 30 moves to index 3. Then 40 is not below 35, so 35
		// goes to index 2, giving 50, 40, 35, 30.
		for( int i = LOCAL_SCORE_RECORD_NUM - 1; i > 0; i-- )
		{
			// The strict comparison places a new score below existing equal scores.
			if( score > localScores[i-1] ) 
			{
				localScores[i]   = localScores[i-1]; 	
				localNames[i]    = localNames[i-1]; 	
				PlayerPrefs.SetString( LOCAL_SCORE_NAME  + i, localNames[i]); 
				PlayerPrefs.SetInt( LOCAL_SCORE_VALUE + i, localScores[i]); 
			}else
			{
				// Placing the score ends the insertion, so the save has to happen here before
				// returning.
				localScores[i] = score;  	
				localNames[i]  = name; 	
				PlayerPrefs.SetString( LOCAL_SCORE_NAME  + i, localNames[i]); 
				PlayerPrefs.SetInt( LOCAL_SCORE_VALUE + i, localScores[i]); 
				PlayerPrefs.Save() ; 
				return; 
			}
		}
		// Reached only when the score beats every entry, including the one at index 0.
		localScores[0] = score; 
		localNames[0]  = name; 

		PlayerPrefs.SetString( LOCAL_SCORE_NAME  + 0, localNames[0]); 
		PlayerPrefs.SetInt( LOCAL_SCORE_VALUE + 0, localScores[0]); 

		PlayerPrefs.Save() ; 
	}


		/// <summary>
		/// index is 1-based; anything outside 1 to LOCAL_SCORE_RECORD_NUM gives "N/A" instead of
		/// throwing.
		/// </summary>
		public string GetLocalScoreName( int index )
		{
			if( index <=0 || index > LOCAL_SCORE_RECORD_NUM ) 
				return "N/A"; 

			return localNames[index -1]; 
		}

		/// <summary>
		/// Uses the same range check as GetLocalScoreName and returns 0 when out of range.
		/// </summary>
		public int GetLocalScoreValue( int index )
		{
			if( index <=0 || index > LOCAL_SCORE_RECORD_NUM ) 
				return 0; 

			return localScores[index -1]; 
		}

		/// <summary>
		/// The lowest kept local score; SubmitLocalScore accepts only scores above it.
		/// </summary>
		public int GetLocalScoreLast(  )
		{
			return localScores[LOCAL_SCORE_RECORD_NUM - 1]; 
		}

}
