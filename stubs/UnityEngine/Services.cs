// Plain stand-in for the Unity engine's static services: time, random numbers, screen, input, logging,
// PlayerPrefs (a JSON file under persistentDataPath), Application, and the orthographic Camera.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>A fixed step, so that runs repeat.</summary>
		public static float deltaTime { get { return 1f / 60f; } }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		internal static void Reset() { time = 0; frameCount = 0; }
		internal static void Advance() { frameCount++; time = frameCount * deltaTime; }
	}

	public sealed class Random
	{
		static System.Random rng = new System.Random(0);
		static int _seed;

		public static int seed { get { return _seed; } set { _seed = value; rng = new System.Random(value); } }

		/// <summary>The upper bound is excluded.</summary>
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

		/// <summary>
		/// The result always stays below max, since NextDouble is below 1. Unity's float Range can
		/// return max itself.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}

	public sealed class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 960;
		/// <summary>
		/// The fullscreen argument is ignored and only the two sizes are stored. Unity also applies
		/// the fullscreen mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public enum TouchPhase { Began, Moved, Ended }

	public enum KeyCode { Escape = 27 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Touches and keys of the current frame, fed by the host before the frame runs.</summary>
	public sealed class Input
	{
		static readonly List<Touch> touches = new List<Touch>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static void SetTouch(Vector2 position, TouchPhase phase)
		{
			touches.Clear();
			touches.Add(new Touch { position = position, phase = phase });
		}

		public static void SetKey(KeyCode key, bool pressed) { (pressed ? down : up).Add(key); }

		internal static void Clear() { touches.Clear(); down.Clear(); up.Clear(); }
	}

	public sealed class Debug
	{
		/// <summary>
		/// Messages are written, to standard error, only when GAME_LOG is 1. Unity logs them every
		/// time.
		/// </summary>
		static readonly bool on = Environment.GetEnvironmentVariable("GAME_LOG") == "1";
		public static void Log(object message) { if (on) Console.Error.WriteLine(message); }
		public static void LogError(object message) { if (on) Console.Error.WriteLine("ERROR " + message); }
	}

	/// <summary>Keyed ints and strings, written to PlayerPrefs.json under persistentDataPath on Save and read back at the next start.</summary>
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> prefs = new Dictionary<string, object>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Load()
		{
			prefs = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
					prefs[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString();
		}

		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs)); }

		public static int GetInt(string key, int defaultValue = 0) { object v; return prefs.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return prefs.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value; }
	}

	public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, French, German, Japanese, Spanish, Unknown }

	public sealed class Application
	{
		public static int targetFrameRate { get; set; }

		/// <summary>The directory in the GAME_DATA_DIR setting (default ./gamedata).</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "gamedata");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
				switch (lang)
				{
					case "zh": return SystemLanguage.Chinese;
					case "en": return SystemLanguage.English;
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "ja": return SystemLanguage.Japanese;
					case "es": return SystemLanguage.Spanish;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		/// <summary>
		/// Nothing is opened: the URL only goes to Engine.Say. Unity hands it to the system.
		/// </summary>
		public static void OpenURL(string url) { Engine.Say("[open url] " + url); }

		/// <summary>
		/// The process keeps running: only Engine.QuitRequested is set. In a built Unity player,
		/// Quit ends the player.
		/// </summary>
		public static void Quit() { Engine.QuitRequested = true; Engine.Say("[quit]"); }

		/// <summary>No renderer stands behind this: it only says what it would save.</summary>
		public static void CaptureScreenshot(string filename) { Engine.Say("[screenshot] " + filename); }
	}

	public class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
	}

	/// <summary>An orthographic camera looking down +z, centred on its transform.</summary>
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 1;

		float Unit { get { return orthographicSize / (Screen.height / 2f); } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x - Screen.width / 2f) * Unit, c.y + (position.y - Screen.height / 2f) * Unit, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3((position.x - c.x) / Unit + Screen.width / 2f, (position.y - c.y) / Unit + Screen.height / 2f, position.z - c.z);
		}
	}
}
