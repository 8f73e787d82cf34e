// Plain stand-in for the game's Parse REST server (api.parse.com): an HttpListener on
// http://127.0.0.1:<free port>/ keeping class objects in memory. It answers the REST calls the game makes
// (ParseConnection.cs, HighScoreGlobal.cs):
//   POST /1/classes/<Class>        JSON object body -> 201 {"objectId","createdAt"}
//   PUT  /1/classes/<Class>/<id>   JSON object body -> 200 {"updatedAt"} (404 for an unknown id)
//   GET  /1/classes/<Class>/<id>   -> the object
//   GET  /1/classes/<Class>?where=...&order=...&limit=...&keys=...&count=1 -> {"results":[...]} (+ "count")
//     where: JSON; a field equals a value, or {"$in":[...]} / {"$gte":v}; order: fields, "-field" descending,
//     comma separated; limit: default 100; keys: the fields to return (objectId, createdAt, updatedAt always);
//     count=1 adds the number of matching rows before the limit. The query may arrive unencoded.
// Every request must carry the X-Parse-Application-Id header (401 otherwise), as Parse's.
// The seed file (the host passes the one named by its PARSE_DATA setting) holds rows per class:
//   {"GameScore":[{"objectId":"a1","facebookId":"2","level1":50,...},{"NickName":"Bob","Score":900}],...}
// Rows without objectId / createdAt / updatedAt get them. Nothing is written back to the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class ParseServer
{
	readonly Dictionary<string, List<JsonObject>> classes = new Dictionary<string, List<JsonObject>>();
	readonly HttpListener listener = new HttpListener();
	int nextId;

	public int Port { get; private set; }
	/// <summary>http://127.0.0.1:port (no trailing slash), the value to map api.parse.com to.</summary>
	public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

	ParseServer() { }

	/// <summary>Starts a server on a free loopback port, seeded from the JSON file if one is given.</summary>
	public static ParseServer Start(string seedFile = null)
	{
		ParseServer server = new ParseServer();
		if (!string.IsNullOrEmpty(seedFile)) server.Seed(File.ReadAllText(seedFile));
		for (int attempt = 0; ; attempt++)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			try
			{
				server.listener.Prefixes.Clear();
				server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				server.listener.Start();
				server.Port = port;
				break;
			}
			catch (HttpListenerException)
			{
				if (attempt >= 10) throw;
			}
		}
		Thread loop = new Thread(server.Serve) { IsBackground = true, Name = "ParseServer" };
		loop.Start();
		return server;
	}

	public void Stop()
	{
		try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
	}

	void Seed(string json)
	{
		JsonObject root = JsonNode.Parse(json) as JsonObject;
		if (root == null) throw new InvalidDataException("The Parse seed file must hold a JSON object of classes.");
		foreach (KeyValuePair<string, JsonNode> cls in root)
		{
			JsonArray rows = cls.Value as JsonArray;
			if (rows == null) throw new InvalidDataException("The Parse seed class " + cls.Key + " must be an array of rows.");
			foreach (JsonNode row in rows)
			{
				JsonObject obj = row as JsonObject;
				if (obj == null) throw new InvalidDataException("A Parse seed row of " + cls.Key + " is not an object.");
				obj = (JsonObject)obj.DeepClone();
				string now = Now();
				if (obj["objectId"] == null) obj["objectId"] = NewId();
				if (obj["createdAt"] == null) obj["createdAt"] = now;
				if (obj["updatedAt"] == null) obj["updatedAt"] = obj["createdAt"].DeepClone();
				Rows(cls.Key).Add(obj);
			}
		}
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }   // stopped
			ThreadPool.QueueUserWorkItem(_ => Handle(context));
		}
	}

	void Handle(HttpListenerContext context)
	{
		int status;
		JsonNode reply;
		try
		{
			lock (classes) reply = Answer(context.Request, out status);
		}
		catch (Exception e)
		{
			status = 500;
			reply = Error(1, "internal error: " + e.Message);
		}
		try
		{
			byte[] body = Encoding.UTF8.GetBytes(reply.ToJsonString());
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json; charset=utf-8";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
		catch (Exception) { }   // the client went away
	}

	JsonNode Answer(HttpListenerRequest request, out int status)
	{
		string raw = request.RawUrl ?? "/";
		int q = raw.IndexOf('?');
		string path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q));
		string query = q < 0 ? string.Empty : raw.Substring(q + 1);
		string[] parts = path.Trim('/').Split('/');

		// Any non-empty application id passes here, and no other key is asked for, whereas Parse
		// checks the id against a real application and also requires a key such as
		// X-Parse-REST-API-Key.
		if (string.IsNullOrEmpty(request.Headers["X-Parse-Application-Id"]))
		{
			status = 401;
			return new JsonObject { ["error"] = "unauthorized" };
		}
		if (parts.Length < 3 || parts.Length > 4 || parts[0] != "1" || parts[1] != "classes" || parts[2].Length == 0)
		{
			status = 404;
			return Error(119, "the stand-in answers only /1/classes/<Class>[/<objectId>]");
		}
		string cls = parts[2];
		string id = parts.Length == 4 ? parts[3] : null;
		string method = request.HttpMethod.ToUpperInvariant();

		if (method == "POST" && id == null)
		{
			JsonObject body = ReadBody(request);
			if (body == null) { status = 400; return Error(107, "invalid JSON"); }
			string now = Now();
			body.Remove("objectId"); body.Remove("createdAt"); body.Remove("updatedAt");
			body["objectId"] = NewId();
			body["createdAt"] = now;
			body["updatedAt"] = now;
			Rows(cls).Add(body);
			status = 201;
			return new JsonObject { ["objectId"] = body["objectId"].DeepClone(), ["createdAt"] = now };
		}
		if (method == "PUT" && id != null)
		{
			JsonObject row = Find(cls, id);
			if (row == null) { status = 404; return Error(101, "object not found for update"); }
			JsonObject body = ReadBody(request);
			if (body == null) { status = 400; return Error(107, "invalid JSON"); }
			// Values are stored exactly as sent, so an operation object such as
			// {"__op":"Increment"} is kept as a plain object, where Parse would apply it to the
			// field.
			foreach (KeyValuePair<string, JsonNode> field in body.ToList())
				if (field.Key != "objectId" && field.Key != "createdAt" && field.Key != "updatedAt")
					row[field.Key] = field.Value == null ? null : field.Value.DeepClone();
			string now = Now();
			row["updatedAt"] = now;
			status = 200;
			return new JsonObject { ["updatedAt"] = now };
		}
		if (method == "GET" && id != null)
		{
			JsonObject row = Find(cls, id);
			if (row == null) { status = 404; return Error(101, "object not found for get"); }
			status = 200;
			return row.DeepClone();
		}
		if (method == "GET")
			return Query(cls, ParseQuery(query), out status);
		// DELETE falls through to 405 here, while Parse answers DELETE on /1/classes/<Class>/<id>
		// by removing the object.
		status = 405;
		return Error(1, "the stand-in does not answer " + method + " " + path);
	}

	JsonNode Query(string cls, Dictionary<string, string> args, out int status)
	{
		status = 400;
		JsonObject where = null;
		string text;
		if (args.TryGetValue("where", out text) && text.Length > 0)
		{
			try { where = JsonNode.Parse(text) as JsonObject; } catch (JsonException) { }
			if (where == null) return Error(107, "invalid JSON in where");
		}
		int limit = 100;
		if (args.TryGetValue("limit", out text) && (!int.TryParse(text, out limit) || limit < 0))
			return Error(102, "invalid limit");

		List<JsonObject> matches = new List<JsonObject>();
		foreach (JsonObject row in Rows(cls))
		{
			bool ok;
			string error = Matches(row, where, out ok);
			if (error != null) return Error(102, error);
			if (ok) matches.Add(row);
		}

		if (args.TryGetValue("order", out text) && text.Length > 0)
		{
			string[] fields = text.Split(',', StringSplitOptions.RemoveEmptyEntries);
			matches.Sort((a, b) =>
			{
				foreach (string f in fields)
				{
					bool desc = f.StartsWith("-");
					string name = desc ? f.Substring(1) : f;
					int c = Compare(a[name], b[name]);
					if (c != 0) return desc ? -c : c;
				}
				return 0;
			});
		}

		HashSet<string> keys = null;
		if (args.TryGetValue("keys", out text) && text.Length > 0)
			keys = new HashSet<string>(text.Split(',', StringSplitOptions.RemoveEmptyEntries)) { "objectId", "createdAt", "updatedAt" };

		JsonArray results = new JsonArray();
		foreach (JsonObject row in matches.Take(Math.Min(limit, 1000)))
		{
			JsonObject copy = new JsonObject();
			foreach (KeyValuePair<string, JsonNode> field in row)
				if (keys == null || keys.Contains(field.Key))
					copy[field.Key] = field.Value == null ? null : field.Value.DeepClone();
			results.Add(copy);
		}
		JsonObject reply = new JsonObject { ["results"] = results };
		if (args.TryGetValue("count", out text) && text == "1") reply["count"] = matches.Count;
		status = 200;
		return reply;
	}

	// Equality, $in and $gte, as the game's queries use them; other operators are refused.
	static string Matches(JsonObject row, JsonObject where, out bool ok)
	{
		ok = true;
		if (where == null) return null;
		foreach (KeyValuePair<string, JsonNode> cond in where)
		{
			JsonNode value = row[cond.Key];
			JsonObject ops = cond.Value as JsonObject;
			if (ops != null && ops.Any(o => o.Key.StartsWith("$")))
			{
				foreach (KeyValuePair<string, JsonNode> op in ops)
				{
					if (op.Key == "$in")
					{
						JsonArray list = op.Value as JsonArray;
						if (list == null) return "$in needs an array";
						if (value == null || !list.Any(v => JsonNode.DeepEquals(v, value))) ok = false;
					}
					else if (op.Key == "$gte")
					{
						if (value == null || Kind(value) != Kind(op.Value) || Compare(value, op.Value) < 0) ok = false;
					}
					else
						return "the stand-in does not know the operator " + op.Key;
				}
			}
			else if (!JsonNode.DeepEquals(value, cond.Value))
				ok = false;
		}
		return null;
	}

	static JsonValueKind Kind(JsonNode node) { return node == null ? JsonValueKind.Null : node.GetValueKind(); }

	// Missing values first, then numbers, strings, others; numbers by value, strings ordinally.
	static int Compare(JsonNode a, JsonNode b)
	{
		int ra = Rank(a), rb = Rank(b);
		if (ra != rb) return ra.CompareTo(rb);
		if (ra == 1) return a.GetValue<double>().CompareTo(b.GetValue<double>());
		if (ra == 2) return string.CompareOrdinal(a.GetValue<string>(), b.GetValue<string>());
		return 0;
	}

	static int Rank(JsonNode node)
	{
		switch (Kind(node))
		{
			case JsonValueKind.Null: return 0;
			case JsonValueKind.Number: return 1;
			case JsonValueKind.String: return 2;
			default: return 3;
		}
	}

	// Splits the query on '&' before unescaping, so it works both percent-encoded and raw.
	static Dictionary<string, string> ParseQuery(string query)
	{
		Dictionary<string, string> args = new Dictionary<string, string>();
		foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
			args[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value);
		}
		return args;
	}

	static JsonObject ReadBody(HttpListenerRequest request)
	{
		string text;
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
		try { return JsonNode.Parse(text) as JsonObject; }
		catch (JsonException) { return null; }
	}

	List<JsonObject> Rows(string cls)
	{
		List<JsonObject> rows;
		if (!classes.TryGetValue(cls, out rows)) { rows = new List<JsonObject>(); classes[cls] = rows; }
		return rows;
	}

	JsonObject Find(string cls, string id)
	{
		return Rows(cls).FirstOrDefault(r => r["objectId"] != null && r["objectId"].ToString() == id);
	}

	string NewId()
	{
		string id;
		// Ids run obj0000001, obj0000002 and so on, skipping any already held, unlike Parse's
		// random ten-character ids.
		do id = "obj" + (++nextId).ToString("D7");
		while (classes.Values.Any(rows => rows.Any(r => r["objectId"] != null && r["objectId"].ToString() == id)));
		return id;
	}

	static string Now() { return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", System.Globalization.CultureInfo.InvariantCulture); }

	static JsonObject Error(int code, string message) { return new JsonObject { ["code"] = code, ["error"] = message }; }
}
