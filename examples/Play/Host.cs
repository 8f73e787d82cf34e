// The start's engine part: runs the frame loop over the scene that Scene builds and turns typed
// commands into clicks, drags and keys, as Unity and NGUI's UICamera would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Play
{
	public class Host
	{
		/// <summary>Frames with nothing moving before a command counts as settled, and the cap.</summary>
		public const int QuietFrames = 120, MaxFrames = 6000;

		public Scene Scene { get; private set; }
		public TextWriter Out = Console.Out;

		public Host() { Start(); }

		/// <summary>A new launch: the game's static state and the engine are reset, PlayerPrefs and records are read again.</summary>
		public void Start()
		{
			ResetStatics(typeof(GameEngine).Assembly);
			ResetStatics(typeof(FB).Assembly);
			Engine.Reset();
			if (ParseHost.Url != null) Engine.MapHost("api.parse.com", ParseHost.Url);
			Scene = new Scene();
			Scene.Build();
			Engine.Frame();
			string launch = Environment.GetEnvironmentVariable("FB_LAUNCH_URL");
			// The native side tells the app the link it was opened from.
			if (!string.IsNullOrEmpty(launch)) GameObject.Find("FacebookURLReceiver").SendMessage("OnReceiveFacebookURL", launch);
			Settle();
		}

		static readonly Dictionary<Assembly, Dictionary<FieldInfo, object>> initial = new Dictionary<Assembly, Dictionary<FieldInfo, object>>();

		// A new process: every static field of the game and the libraries goes back to the value its class starts with.
		static void ResetStatics(Assembly game)
		{
			Dictionary<FieldInfo, object> start;
			if (!initial.TryGetValue(game, out start))
			{
				initial[game] = start = new Dictionary<FieldInfo, object>();
				foreach (Type t in game.GetTypes())
				{
					if (t.IsGenericTypeDefinition) continue;
					System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly) start[f] = f.GetValue(null);
				}
			}
			foreach (KeyValuePair<FieldInfo, object> f in start) f.Key.SetValue(null, f.Value);
		}

		public bool Quit { get { return Engine.QuitRequested; } }

		public void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

		/// <summary>Runs frames until nothing has moved for a while, no tween runs and no answer is awaited.</summary>
		public int Settle()
		{
			int quiet = 0, n = 0;
			string last = Snapshot();
			while (quiet < QuietFrames && n < MaxFrames)
			{
				if (Engine.Outstanding > 0) System.Threading.Thread.Sleep(2);
				Engine.Frame();
				n++;
				string now = Snapshot();
				bool busy = Engine.HasPendingWork || now != last || iTween.Running > 0;
				quiet = busy ? 0 : quiet + 1;
				last = now;
			}
			return n;
		}

		// Positions and scales of everything on screen but the drifting effects, which never stop.
		static string Snapshot()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy || Drifts(go.transform)) continue;
				Transform t = go.transform;
				sb.Append(t.localPosition).Append(t.localScale).Append(t.localRotation.w.ToString("F3")).Append(';');
			}
			return sb.ToString();
		}

		static bool Drifts(Transform t)
		{
			for (; t != null; t = t.parent)
				if (t.GetComponent(typeof(CFX_Demo_RandomDirectionTranslate)) != null) return true;
			return false;
		}

		/// <summary>An object by a "/"-separated path from a root or from any object of that name, or by its name alone (the first live one).</summary>
		public GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy) continue;
				if (parts.Length == 1 ? go.name == path : go.transform.parent == null && go.name == parts[0])
				{
					if (parts.Length == 1) return go;
					Transform t = go.transform.FindChild(string.Join("/", parts.Skip(1)));
					if (t != null) return t.gameObject;
				}
			}
			// Not from a root: the path may start anywhere.
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy || go.name != parts[0]) continue;
				Transform t = parts.Length == 1 ? go.transform : go.transform.FindChild(string.Join("/", parts.Skip(1)));
				if (t != null) return t.gameObject;
			}
			return null;
		}

		/// <summary>Press, release and click, as NGUI sends them to the object under the finger.</summary>
		public void Click(string path)
		{
			GameObject go = Find(path);
			if (go == null) { Out.WriteLine("no object " + path); return; }
			go.SendMessage("OnPress", true);
			Engine.Frame();
			go.SendMessage("OnPress", false);
			go.SendMessage("OnClick");
			Settle();
		}

		public void Key()
		{
			Input.SetKey(KeyCode.Escape, true);
			Engine.Frame();
			Input.SetKey(KeyCode.Escape, false);
			Engine.Frame();
			Settle();
		}

		/// <summary>The screen point of board cell (row, column); row 0 is the bottom.</summary>
		public Vector2 CellPoint(int row, int col)
		{
			GameEngine ge = GameEngine.GetInstance();
			return ge._camera.WorldToScreenPoint(ge.GetCubeWorldPosition(row, col));
		}

		public GameObject CubeAt(int row, int col)
		{
			foreach (GameObject go in Engine.Objects)
			{
				GameCube c = go.GetComponent(typeof(GameCube)) as GameCube;
				if (c != null && c.GetCOX() == row && c.GetCOY() == col) return go;
			}
			return null;
		}

		/// <summary>A touch drag over board cells: it begins on the first cube, moves one cell a frame, then ends.</summary>
		public void Drag(IList<int[]> cells)
		{
			GameObject first = CubeAt(cells[0][0], cells[0][1]);
			if (first == null) { Out.WriteLine("no fruit at " + cells[0][0] + "," + cells[0][1]); return; }
			Vector2 p = CellPoint(cells[0][0], cells[0][1]);
			Input.SetTouch(p, TouchPhase.Began);
			first.SendMessage("OnPress", true);
			Engine.Frame();
			foreach (int[] cell in cells.Skip(1))
			{
				p = CellPoint(cell[0], cell[1]);
				Input.SetTouch(p, TouchPhase.Moved);
				Engine.Frame();
			}
			Input.SetTouch(p, TouchPhase.Ended);
			if (first) first.SendMessage("OnPress", false);
			Engine.Frame();
			Settle();
		}

		/// <summary>Runs one command line; returns false on quit.</summary>
		public bool Run(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) return true;
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (words[0])
			{
				case "frames": Frames(int.Parse(words[1])); break;
				case "click": Click(line.Substring(6).Trim()); break;
				case "key": Key(); break;
				case "drag":
					Drag(words.Skip(1).Select(w => w.Split(',').Select(int.Parse).ToArray()).ToList());
					break;
				case "show": Out.Write(Show()); break;
				case "quit": return false;
				default: Out.WriteLine("unknown command: " + line); break;
			}
			return !Quit;
		}

		/// <summary>The current view, open windows, visible labels and sprites, lives, coins and the board.</summary>
		public string Show()
		{
			StringBuilder sb = new StringBuilder();
			UIManager ui = UIManager.GetInstance();
			int view = ui == null ? 0 : ui.CurrentView();
			sb.AppendLine("view: " + view + " " + Scene.ViewName(view));
			List<string> windows = new List<string>();
			for (int i = 0; i < Scene.Windows.transform.childCount; i++) windows.Add(Scene.Windows.transform.GetChild(i).name);
			sb.AppendLine("windows: " + (windows.Count == 0 ? "none" : string.Join(", ", windows)));
			LifeManager life = LifeManager.GetInstance();
			if (life != null) sb.AppendLine("lives: " + life.CurrentLives + "/" + life.MaxLives);
			sb.AppendLine("coins: " + UserManager.GetInstance().Corns + "  stage: " + UserManager.GetInstance().Stage);
			if (view == 1) sb.Append(Map());
			foreach (Transform root in Scene.Shown(view))
				Visible(root, root.name, sb);
			if (view == 2) sb.Append(Board());
			return sb.ToString();
		}

		// Stage buttons by their sprite, runs of equal ones together, the clouds left and the stage the player's marker stands at.
		static string Map()
		{
			Vector3 marker = GameObject.Find("Player-Obj").transform.localPosition;
			string at = "none";
			StringBuilder sb = new StringBuilder("map:");
			string run = null;
			int from = 1;
			for (int i = 1; i <= MapPanel.STAGE_NUM + 1; i++)
			{
				Transform bg = i > MapPanel.STAGE_NUM ? null : GameObject.Find("Stage" + i).transform.FindChild("stageBg");
				string sprite = bg == null ? null : ((UISprite)bg.GetComponent(typeof(UISprite))).spriteName;
				Vector3 stage = bg == null ? Vector3.zero : bg.parent.localPosition;
				if (bg != null && Math.Abs(stage.x - FacebookPlayer.X_OFFSET_AMT - marker.x) < 1 && Math.Abs(stage.y - marker.y) < 1) at = i.ToString();
				if (sprite == run) continue;
				if (run != null) sb.Append(' ').Append(from == i - 1 ? from.ToString() : from + "-" + (i - 1)).Append(':').Append(run);
				run = sprite;
				from = i;
			}
			int clouds = 0;
			for (int i = 1; i <= 20; i++)
				if (((UISprite)GameObject.Find("map-Musk").transform.FindChild("muskCloud" + i).GetComponent(typeof(UISprite))).alpha > 0) clouds++;
			return sb.Append("  clouds: " + clouds + "  marker: " + at).AppendLine().ToString();
		}

		static void Visible(Transform t, string path, StringBuilder sb)
		{
			// The map is summed up by Map; effects, blank button art and parts moved far off screen say nothing.
			if (!t.gameObject.activeInHierarchy || t.name == "Map" || t.GetComponent(typeof(CFX_Demo_RandomDir)) != null || t.localPosition.x >= 10000) return;
			UILabel label = t.GetComponent(typeof(UILabel)) as UILabel;
			if (label != null && label.alpha > 0 && !string.IsNullOrEmpty(label.text))
				sb.AppendLine("  " + path + ": \"" + label.text.Replace("\n", "\\n") + "\"");
			UISprite sprite = t.GetComponent(typeof(UISprite)) as UISprite;
			if (sprite != null && sprite.alpha > 0 && !string.IsNullOrEmpty(sprite.spriteName) && sprite.spriteName != "button" && sprite.spriteName != "windowBg" && !(t.GetComponent(typeof(GameCube)) || (t.parent != null && t.parent.GetComponent(typeof(GameCube)))))
				sb.AppendLine("  " + path + ": [" + sprite.spriteName + "]");
			for (int i = 0; i < t.childCount; i++) { Transform c = t.GetChild(i); if (c != null) Visible(c, path + "/" + c.name, sb); }
		}

		/// <summary>The board, top row first: the fruit type per cell, "." for empty, "#" for a cell without fruit.</summary>
		public string Board()
		{
			GameEngine ge = GameEngine.GetInstance();
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("board:");
			for (int r = ge.row - 1; r >= 0; r--)
			{
				sb.Append("  " + r + " |");
				for (int c = 0; c < ge.colum; c++)
				{
					GameObject cube = CubeAt(r, c);
					GameCube gc = cube == null ? null : cube.GetComponent(typeof(GameCube)) as GameCube;
					sb.Append(' ').Append(gc == null ? (StageManager.GetInstance().BackgroundBlockWall(r, c) ? "#" : ".") : gc.GetCubeType().ToString());
				}
				sb.AppendLine();
			}
			return sb.ToString();
		}
	}
}
