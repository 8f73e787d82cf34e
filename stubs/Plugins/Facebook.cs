// Plain stand-in for the Facebook Unity SDK (the FB / FBResult era, 4.x-5.x): a sign-in service whose
// account is read from the JSON file named by the setting FACEBOOK_ACCOUNT:
//   {"id":"1","first_name":"Ann","friends":[{"id":"2","first_name":"Bob"}],
//    "apprequests":[{"id":"r1","from":{"id":"2","name":"Bob"},"message":"...","data":"...","application":{"id":"..."}}]}
// Without the setting (or with a file that cannot be read) Login fails with an error. Every callback runs
// on the main thread on a later frame, as the SDK's do. There is no session between launches: FB.Init
// starts logged out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod { GET, POST, DELETE }
}

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public FBResult(string text, string error = null) { Text = text; Error = error; }

	/// <summary>The raw response: Graph JSON for FB.API, the dialog URL for FB.AppRequest.</summary>
	public string Text { get; private set; }
	/// <summary>Null on success.</summary>
	public string Error { get; private set; }
	/// <summary>Only set by picture requests, which the stand-in does not answer.</summary>
	public Texture2D Texture { get; private set; }
}

public sealed class FB
{
	static JsonObject account;      // the account read at the first login of this launch
	static bool loggedIn;
	static int requestCount;

	public static bool IsLoggedIn { get { return loggedIn; } }
	public static string UserId { get { return loggedIn ? Str(account["id"]) : string.Empty; } }
	public static string AccessToken { get { return loggedIn ? "standin-token-" + UserId : string.Empty; } }

	/// <summary>
	/// Both onHideUnity and authResponse are ignored here, so no hide callback ever fires, while
	/// the SDK calls onHideUnity when its own dialogs cover the game.
	/// </summary>
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		account = null;
		loggedIn = false;
		Engine.Later(1, () => { if (onInitComplete != null) onInitComplete(); });
	}

	/// <summary>
	/// The scope is ignored and no login dialog appears, while the SDK asks the user to grant the
	/// listed permissions.
	/// </summary>
	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		string error = null;
		if (account == null)
		{
			string path = Environment.GetEnvironmentVariable("FACEBOOK_ACCOUNT");
			if (string.IsNullOrEmpty(path))
				error = "Facebook login failed: no account (FACEBOOK_ACCOUNT is not set)";
			else
			{
				try { account = JsonNode.Parse(File.ReadAllText(path)) as JsonObject; }
				catch (Exception e) { error = "Facebook login failed: " + e.Message; }
				if (error == null && (account == null || account["id"] == null))
				{
					account = null;
					error = "Facebook login failed: the account file has no id";
				}
			}
		}
		if (error == null) loggedIn = true;
		string text = error == null ? Auth() : string.Empty;
		Answer(callback, text, error);
	}

	public static void Logout() { loggedIn = false; }

	public static void GetAuthResponse(FacebookDelegate callback = null)
	{
		Answer(callback, Auth(), null);
	}

	/// <summary>
	/// Here formData is ignored and only three Graph paths get an answer, while the SDK sends
	/// formData with the request to the Graph API.
	/// </summary>
	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		if (!loggedIn) { Answer(callback, string.Empty, "An active access token must be used to query information about the current user."); return; }
		string path = query;
		string args = string.Empty;
		int q = query.IndexOf('?');
		if (q >= 0) { path = query.Substring(0, q); args = query.Substring(q + 1); }
		path = path.TrimEnd('/');

		if (method == Facebook.HttpMethod.GET && path == "/me")
			Answer(callback, Me(args), null);
		else if (method == Facebook.HttpMethod.GET && path == "/me/apprequests")
		{
			JsonObject reply = new JsonObject();
			reply["data"] = Requests().DeepClone();
			Answer(callback, reply.ToJsonString(), null);
		}
		else if (method == Facebook.HttpMethod.DELETE && path.LastIndexOf('/') == 0 && path.Length > 1)
		{
			string id = path.Substring(1);
			JsonArray requests = Requests();
			for (int i = 0; i < requests.Count; i++)
				if (Str(requests[i]?["id"]) == id)
				{
					requests.RemoveAt(i);
					Answer(callback, "{\"success\":true}", null);
					return;
				}
			Answer(callback, string.Empty, "Unsupported delete request: no object with id " + id);
		}
		else
			Answer(callback, string.Empty, "The stand-in does not answer " + method + " " + query);
	}

	/// <summary>
	/// No dialog is shown and, once logged in, every request succeeds; excludeIds and maxRecipients
	/// are ignored, while the SDK passes them to its request dialog.
	/// </summary>
	public static void AppRequest(string message, string[] to = null, string filters = "", string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		if (!loggedIn) { Answer(callback, string.Empty, "An active access token must be used to send app requests."); return; }
		requestCount++;
		StringBuilder text = new StringBuilder("fbconnect://success?request=" + (100000 + requestCount));
		if (to != null)
			for (int i = 0; i < to.Length; i++) text.Append("&to[" + i + "]=" + to[i]);
		string recipients = to != null && to.Length > 0 ? string.Join(",", to) : (string.IsNullOrEmpty(filters) ? "friends" : filters);
		Engine.Say("[facebook] app request \"" + title + "\" to " + recipients + ": " + message + " (data " + data + ")");
		Answer(callback, text.ToString(), null);
	}

	// The Graph answer to /me?fields=id,first_name,friends.limit(N).fields(first_name,id).
	static string Me(string args)
	{
		int limit = int.MaxValue;
		int at = args.IndexOf("friends.limit(");
		if (at >= 0)
		{
			int start = at + "friends.limit(".Length;
			int end = args.IndexOf(')', start);
			int n;
			if (end > start && int.TryParse(args.Substring(start, end - start), out n)) limit = n;
		}
		JsonObject me = new JsonObject();
		me["id"] = UserId;
		me["first_name"] = Str(account["first_name"]);
		JsonArray rows = new JsonArray();
		JsonArray friends = account["friends"] as JsonArray;
		if (friends != null)
			foreach (JsonNode f in friends)
			{
				if (rows.Count >= limit) break;
				JsonObject row = new JsonObject();
				row["first_name"] = Str(f?["first_name"]);
				row["id"] = Str(f?["id"]);
				rows.Add(row);
			}
		JsonObject list = new JsonObject();
		list["data"] = rows;
		me["friends"] = list;
		return me.ToJsonString();
	}

	static JsonArray Requests()
	{
		JsonArray requests = account["apprequests"] as JsonArray;
		if (requests == null) { requests = new JsonArray(); account["apprequests"] = requests; }
		return requests;
	}

	static string Auth()
	{
		JsonObject auth = new JsonObject();
		auth["is_logged_in"] = loggedIn;
		auth["user_id"] = UserId;
		auth["access_token"] = AccessToken;
		return auth.ToJsonString();
	}

	static void Answer(FacebookDelegate callback, string text, string error)
	{
		FBResult result = new FBResult(text, error);
		Engine.Later(1, () => { if (callback != null) callback(result); });
	}

	static string Str(JsonNode node)
	{
		if (node == null) return string.Empty;
		if (node is JsonValue v && v.GetValueKind() == JsonValueKind.String) return v.GetValue<string>();
		return node.ToJsonString();
	}
}
