// Stand-in for FBUtil, the helper of the Facebook SDK samples: reads the profile and the friends list out of
// the Graph answer to /me?fields=id,first_name,friends...(first_name,id).
using System.Collections.Generic;
using System.Text.Json;

public static class FBUtil
{
	/// <summary>The profile's top-level string fields ("id", "first_name", ...); empty for text that is not a JSON object.</summary>
	public static Dictionary<string, string> DeserializeJSONProfile(string response)
	{
		Dictionary<string, string> profile = new Dictionary<string, string>();
		JsonElement root;
		if (!TryParse(response, out root)) return profile;
		foreach (JsonProperty p in root.EnumerateObject())
			if (p.Value.ValueKind == JsonValueKind.String) profile[p.Name] = p.Value.GetString();
			else if (p.Value.ValueKind == JsonValueKind.Number) profile[p.Name] = p.Value.GetRawText();
		return profile;
	}

	/// <summary>friends.data as a list of Dictionary&lt;string,object&gt; rows ("id", "first_name"); empty when there is none.</summary>
	public static List<object> DeserializeJSONFriends(string response)
	{
		List<object> friends = new List<object>();
		JsonElement root, list, data;
		if (!TryParse(response, out root)) return friends;
		if (!root.TryGetProperty("friends", out list) || list.ValueKind != JsonValueKind.Object) return friends;
		if (!list.TryGetProperty("data", out data) || data.ValueKind != JsonValueKind.Array) return friends;
		foreach (JsonElement f in data.EnumerateArray())
		{
			if (f.ValueKind != JsonValueKind.Object) continue;
			Dictionary<string, object> row = new Dictionary<string, object>();
			foreach (JsonProperty p in f.EnumerateObject())
				row[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : (object)p.Value.GetRawText();
			friends.Add(row);
		}
		return friends;
	}

	static bool TryParse(string text, out JsonElement root)
	{
		root = default(JsonElement);
		if (string.IsNullOrEmpty(text)) return false;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(text)) root = doc.RootElement.Clone();
		}
		catch (JsonException) { return false; }
		return root.ValueKind == JsonValueKind.Object;
	}
}
