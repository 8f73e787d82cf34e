// Plain stand-in for iTween 2.0: MoveTo, ScaleTo and ColorTo as the game uses them. Each call adds an
// iTween component to the target, which moves the value over "time" seconds of game time, sets the
// exact end value, sends "onComplete" to "onCompleteTarget" (or the moved object) and removes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	// Tweens not yet finished, for Running.
	static readonly List<iTween> live = new List<iTween>();

	/// <summary>
	/// How many tweens are still to finish on active objects of the scene. The host waits while this
	/// is above 0.
	/// </summary>
	public static int Running
	{
		get
		{
			HashSet<GameObject> scene = new HashSet<GameObject>(Engine.Objects);
			live.RemoveAll(t => t == null || t.done || !scene.Contains(t.gameObject));
			int n = 0;
			foreach (iTween t in live) if (t.gameObject.activeInHierarchy && t.enabled) n++;
			return n;
		}
	}

	// The arguments with lower-case keys, for the conflict check.
	Hashtable args;
	string type;
	bool isLocal;
	float time = 1f;
	EaseType easeType = EaseType.easeOutExpo;
	string onComplete;
	GameObject onCompleteTarget;
	bool hasCompleteTarget;
	Vector3 fromV, toV;
	Color fromC, toC;
	UIWidget widget;
	float runningTime, percentage;
	bool isRunning, done;

	/// <summary>Pairs of key and value into a table, as iTween.Hash does.</summary>
	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length - 1; i += 2) table.Add(args[i], args[i + 1]);
		return table;
	}

	/// <summary>Moves to "position" (local when "islocal" is true, else world).</summary>
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", EaseType.easeOutExpo); }

	/// <summary>Scales to "scale" (always the local scale, as iTween does).</summary>
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", EaseType.easeOutExpo); }

	/// <summary>Changes the colour of the object's NGUI widget to "color"; linear by default, as iTween's ColorTo.</summary>
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, "color", EaseType.linear); }

	static void Launch(GameObject target, Hashtable given, string type, EaseType defaultEase)
	{
		// Keys are matched without regard to case, as iTween does.
		Hashtable args = new Hashtable();
		foreach (DictionaryEntry e in given) args[e.Key.ToString().ToLowerInvariant()] = e.Value;
		iTween t = target.AddComponent(typeof(iTween)) as iTween;
		t.args = args;
		t.type = type;
		t.easeType = args["easetype"] is EaseType ease ? ease : defaultEase;
		if (args.Contains("time")) t.time = Convert.ToSingle(args["time"]);
		if (args.Contains("islocal")) t.isLocal = (bool)args["islocal"];
		t.onComplete = args["oncomplete"] as string;
		t.hasCompleteTarget = args.Contains("oncompletetarget");
		t.onCompleteTarget = args["oncompletetarget"] as GameObject;
		live.Add(t);
	}

	// The start values are taken when the tween starts, the frame after the call.
	void Start()
	{
		if (done) return;
		// A copy made by Instantiate has no arguments; it is dropped.
		if (args == null)
		{
			Dispose();
			return;
		}
		if (ConflictCheck()) return;
		switch (type)
		{
			case "move":
				fromV = isLocal ? transform.localPosition : transform.position;
				toV = args["position"] is Vector3 p ? p : fromV;
				break;
			case "scale":
				fromV = transform.localScale;
				toV = args["scale"] is Vector3 s ? s : fromV;
				break;
			case "color":
				widget = GetComponent(typeof(UIWidget)) as UIWidget;
				fromC = widget != null ? widget.color : Color.white;
				toC = args["color"] is Color c ? c : fromC;
				break;
		}
		isRunning = true;
	}

	// A new tween of the same kind replaces one still running on the object, and is dropped if it is
	// the very same tween; returns true when this one was dropped.
	bool ConflictCheck()
	{
		foreach (iTween other in live.ToArray())
		{
			if (other == this || other == null || !other.isRunning || other.type != type) continue;
			if (other.gameObject != gameObject) continue;
			if (!SameArgs(other.args, args))
			{
				other.Dispose();
				return false;
			}
			Dispose();
			return true;
		}
		return false;
	}

	static bool SameArgs(Hashtable a, Hashtable b)
	{
		if (a == null || b == null || a.Count != b.Count) return false;
		foreach (DictionaryEntry e in b)
			if (!a.Contains(e.Key) || !Equals(a[e.Key], e.Value)) return false;
		return true;
	}

	void Update()
	{
		if (!isRunning) return;
		if (percentage < 1f)
		{
			Apply(percentage);
			runningTime += Time.deltaTime;
			percentage = time > 0 ? runningTime / time : 1f;
		}
		else
		{
			isRunning = false;
			Apply(1f);
			Dispose();
			CallBack();
		}
	}

	void Apply(float t)
	{
		if (type == "color")
		{
			if (widget == null) return;
			Color c = t >= 1f ? toC : new Color(Ease(fromC.r, toC.r, t), Ease(fromC.g, toC.g, t), Ease(fromC.b, toC.b, t), Ease(fromC.a, toC.a, t));
			widget.color = c;
			return;
		}
		Vector3 v = t >= 1f ? toV : new Vector3(Ease(fromV.x, toV.x, t), Ease(fromV.y, toV.y, t), Ease(fromV.z, toV.z, t));
		if (type == "scale") transform.localScale = v;
		else if (isLocal) transform.localPosition = v;
		else transform.position = v;
	}

	// iTween's curves for the eases the game uses (the default easeOutExpo, and spring); the other
	// names move linearly.
	float Ease(float start, float end, float t)
	{
		switch (easeType)
		{
			case EaseType.easeOutExpo:
				return (end - start) * (float)(1 - Math.Pow(2, -10 * t)) + start;
			case EaseType.spring:
				t = Mathf.Clamp01(t);
				t = (float)((Math.Sin(t * Math.PI * (0.2f + 2.5f * t * t * t)) * Math.Pow(1f - t, 2.2f) + t) * (1f + (1.2f * (1f - t))));
				return start + (end - start) * t;
			default:
				return start + (end - start) * t;
		}
	}

	// Sent as iTween does with "don't require receiver"; a missing or destroyed target is skipped.
	void CallBack()
	{
		if (string.IsNullOrEmpty(onComplete)) return;
		GameObject target = hasCompleteTarget ? onCompleteTarget : gameObject;
		if (target == null) return;
		target.SendMessage(onComplete);
	}

	void Dispose()
	{
		isRunning = false;
		done = true;
		live.Remove(this);
		Destroy(this);
	}

	void OnDestroy()
	{
		live.Remove(this);
	}
}
