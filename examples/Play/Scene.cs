// The start's scene: builds, in code, the objects the game's scene would hold (names, components,
// public fields and prefabs that the scripts look up). Art is blank: sprites only carry names.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Play
{
	public partial class Scene
	{
		public GameObject UIRoot, Camera, Windows, Managers, Facebook;
		public readonly Dictionary<int, GameObject> Views = new Dictionary<int, GameObject>();
		static readonly Dictionary<int, string> names = new Dictionary<int, string>
		{
			{ 1, "Home" }, { 2, "Game" }, { 3, "Settings" }, { 5, "Shop" }, { 7, "ChapterComplete" }, { 8, "StagePassed" },
			{ 9, "GlobalScores" }, { 10, "MoreApps" }, { 12, "StageDescription" }
		};

		public string ViewName(int id) { string n; return names.TryGetValue(id, out n) ? n : ""; }

		/// <summary>The roots on screen with view id: the view itself and the layers that are never hidden.</summary>
		public IEnumerable<Transform> Shown(int view)
		{
			GameObject v;
			if (Views.TryGetValue(view, out v)) yield return v.transform;
			if (FacebookLeaderboardPannel.GetInstance() != null && Facebook.transform.localPosition.y > -600) yield return Facebook.transform;
			yield return Windows.transform;
		}

		public void Build()
		{
			UIRoot = Obj("UI Root", null, typeof(UIRoot), typeof(MyUIRoot));
			((UIRoot)UIRoot.GetComponent(typeof(UIRoot))).manualHeight = 960;
			UIRoot.transform.localScale = Vector3.one * (2f / 960);
			Camera = Obj("Camera", UIRoot.transform, typeof(Camera));
			BuildManagers();
			BuildGameEngine();
			foreach (KeyValuePair<int, string> v in names) Views[v.Key] = Obj(v.Value, UIRoot.transform);
			BuildHome(Views[1].transform);
			BuildGame(Views[2].transform);
			BuildMenus();
			BuildFacebook();
			Windows = Obj("MessageWindow", UIRoot.transform, typeof(MessageWindow));
			BuildWindows((MessageWindow)Windows.GetComponent(typeof(MessageWindow)));
			UIManager ui = Get<UIManager>(Managers.transform.FindChild("UIManager").gameObject);
			ui.views = new GameObject[13];
			foreach (KeyValuePair<int, GameObject> v in Views) ui.views[v.Key] = v.Value;
		}

		// ---------- helpers

		public static GameObject Obj(string name, Transform parent, params Type[] components)
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.SetParentLocal(parent);
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		public static T Add<T>(string name, Transform parent) where T : Component
		{
			return (T)Obj(name, parent, typeof(T)).GetComponent(typeof(T));
		}

		public static UILabel Label(string name, Transform parent, string text = "")
		{
			UILabel l = Add<UILabel>(name, parent);
			l.text = text;
			return l;
		}

		public static UISprite Sprite(string name, Transform parent, string sprite = "")
		{
			UISprite s = Add<UISprite>(name, parent);
			s.spriteName = sprite;
			return s;
		}

		public static UIFilledSprite Filled(string name, Transform parent, string sprite = "")
		{
			UIFilledSprite s = Add<UIFilledSprite>(name, parent);
			s.spriteName = sprite;
			return s;
		}

		/// <summary>A button: its script, a "Background" sprite that UIButtonSplash tints while pressed, and a label.</summary>
		public static GameObject Button(string name, Transform parent, Type script, string text = null)
		{
			GameObject go = Obj(name, parent);
			Sprite("Background", go.transform, "button");
			if (text != null) Label("Label", go.transform, text);
			go.AddComponent(typeof(UIButtonSplash));
			if (script != null) go.AddComponent(script);
			return go;
		}

		public static GameObject Prefab(GameObject go)
		{
			Engine.MakePrefab(go);
			return go;
		}

		public static GameObject Prefab(string name, params Type[] components)
		{
			return Prefab(Obj(name, null, components));
		}

		static T Get<T>(GameObject go) where T : Component { return (T)go.GetComponent(typeof(T)); }
	}

	static class TransformExtensions
	{
		/// <summary>Places a new object under its parent with its local values as built, as a scene file does.</summary>
		public static void SetParentLocal(this Transform t, Transform parent)
		{
			Vector3 p = t.localPosition, s = t.localScale;
			Quaternion r = t.localRotation;
			t.parent = parent;
			t.localPosition = p; t.localScale = s; t.localRotation = r;
		}
	}
}
