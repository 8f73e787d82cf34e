// Plain stand-in for the Unity engine's media and web classes: textures, materials, audio (a device:
// it keeps what was played and prints nothing), WWW/WWWForm over HttpClient, coroutine yields, and
// Social (Game Center, a sign-in service: a local player that signs in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		byte[] png;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>Takes a PNG and resizes to its own size; other data is refused.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = ReadInt(data, 16);
			height = ReadInt(data, 20);
			png = data;
			return true;
		}

		static int ReadInt(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		/// <summary>The loaded PNG, or a blank one of this size.</summary>
		public byte[] EncodeToPNG()
		{
			if (png != null) return png;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = 0; y < height; y++) z.Write(new byte[1 + width * 4], 0, 1 + width * 4);
			MemoryStream o = new MemoryStream();
			o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk(o, "IHDR", Concat(Int(width), Int(height), new byte[] { 8, 6, 0, 0, 0 }));
			Chunk(o, "IDAT", raw.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		static byte[] Int(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		static byte[] Concat(params byte[][] parts)
		{
			MemoryStream m = new MemoryStream();
			foreach (byte[] p in parts) m.Write(p, 0, p.Length);
			return m.ToArray();
		}

		static void Chunk(Stream o, string type, byte[] data)
		{
			byte[] head = Concat(Encoding.ASCII.GetBytes(type), data);
			o.Write(Int(data.Length), 0, 4);
			o.Write(head, 0, head.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			o.Write(Int((int)~crc), 0, 4);
		}
	}

	public sealed class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { }
		public Texture mainTexture { get; set; }
	}

	public sealed class AudioClip : Object { }

	/// <summary>A device: keeps its volume, clip and what was played, and prints nothing.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		public readonly List<AudioClip> played = new List<AudioClip>();

		public void Play() { isPlaying = true; played.Add(clip); }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { played.Add(clip); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		internal float until;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal object waiting;
		internal bool done;
		internal int frame;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
	}

	/// <summary>Real HTTP through HttpClient; the GAME_HOSTS setting may send a named host to this machine.</summary>
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		byte[] data;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			Engine.RunAsync(() =>
			{
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Engine.MapUrl(url));
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (DictionaryEntry h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString()) && req.Content != null)
							req.Content.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString());
				try
				{
					using (HttpResponseMessage res = client.Send(req))
					{
						byte[] body = res.Content.ReadAsByteArrayAsync().Result;
						return res.IsSuccessStatusCode ? Tuple.Create(body, (string)null) : Tuple.Create(body, (int)res.StatusCode + " " + res.ReasonPhrase);
					}
				}
				catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException) { return null; }
			}, r =>
			{
				if (r == null) error = "Could not connect to " + url;
				else { data = r.Item1; error = r.Item2; }
				isDone = true;
			});
		}

		public bool isDone { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get { return data ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		/// <summary>Never null, as in Unity: a blank 8x8 picture when nothing was downloaded or the data is not a picture.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				return error == null && t.LoadImage(data) ? t : new Texture2D(8, 8);
			}
		}
	}

	public sealed class WWWForm
	{
		readonly List<string> fields = new List<string>();
		public void AddField(string fieldName, string value) { fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value)); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
		public Hashtable headers { get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	/// <summary>Game Center is a sign-in service: a local player that signs in; the screens only say what they would show.
	/// Reported scores are kept, the best per leaderboard, until the next launch.</summary>
	public static class Social
	{
		static readonly SortedDictionary<string, long> scores = new SortedDictionary<string, long>();

		internal static void Reset() { scores.Clear(); }

		sealed class LocalUser : SocialPlatforms.ILocalUser
		{
			public bool authenticated { get; private set; }
			public void Authenticate(Action<bool> callback)
			{
				Engine.Later(1, () => { authenticated = true; callback(true); });
			}
		}

		public static SocialPlatforms.ILocalUser localUser { get; } = new LocalUser();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Engine.Say("[game center] achievement " + achievementID + " " + progress + "%");
			callback(true);
		}

		/// <summary>Keeps the better of the score and the one held, and answers on a later frame.</summary>
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			long held;
			if (!scores.TryGetValue(board, out held) || score > held) scores[board] = score;
			Engine.Later(1, () => callback(true));
		}

		public static void ShowAchievementsUI() { Engine.Say("[game center] achievements shown"); }

		public static void ShowLeaderboardUI()
		{
			List<string> held = new List<string>();
			foreach (KeyValuePair<string, long> s in scores) held.Add(s.Key + " " + s.Value);
			Engine.Say("[game center] leaderboard shown" + (held.Count == 0 ? "" : ": " + string.Join(", ", held)));
		}
	}

	namespace SocialPlatforms
	{
		public interface ILocalUser
		{
			bool authenticated { get; }
			void Authenticate(Action<bool> callback);
		}
	}
}
