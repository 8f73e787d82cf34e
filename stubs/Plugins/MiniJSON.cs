// Plain stand-in for MiniJSON: Json.Deserialize and Json.Serialize with MiniJSON's shapes, written over
// System.Text.Json. Objects are Dictionary<string, object>, arrays List<object>, integers long, other
// numbers double, then string, bool and null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>The value of the JSON text in MiniJSON's shapes; null when the text is null or not valid JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return Read(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = Read(p.Value);
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					string raw = e.GetRawText();
					long l;
					if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l)) return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		/// <summary>JSON text for dictionaries, lists, strings, bools, numbers and null; anything else is written as its ToString() string.</summary>
		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(obj, sb);
			return sb.ToString();
		}

		static void Write(object value, StringBuilder sb)
		{
			if (value == null) sb.Append("null");
			else if (value is string s) WriteString(s, sb);
			else if (value is bool b) sb.Append(b ? "true" : "false");
			else if (value is IList list)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in list)
				{
					if (!first) sb.Append(',');
					Write(item, sb);
					first = false;
				}
				sb.Append(']');
			}
			else if (value is IDictionary dict)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry e in dict)
				{
					if (!first) sb.Append(',');
					WriteString(e.Key.ToString(), sb);
					sb.Append(':');
					Write(e.Value, sb);
					first = false;
				}
				sb.Append('}');
			}
			else if (value is char c) WriteString(c.ToString(), sb);
			else if (value is float f) sb.Append(f.ToString("R", CultureInfo.InvariantCulture));
			else if (value is double || value is decimal) sb.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
			else if (value is int || value is uint || value is long || value is ulong || value is short || value is ushort || value is sbyte || value is byte)
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			else WriteString(value.ToString(), sb);
		}

		// As MiniJSON: the usual escapes, printable ASCII as it is, every other character as \uXXXX.
		static void WriteString(string s, StringBuilder sb)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c >= 32 && c <= 126) sb.Append(c);
						else sb.Append("\\u").Append(((int)c).ToString("x4"));
						break;
				}
			}
			sb.Append('"');
		}
	}
}
