using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows short texts (praise, bonus scores) that rise from a point and disappear. The manager
/// moves every shown text itself in Update and destroys it when its time is over.
/// </summary>
public class FloatingTextManager : MonoBehaviour {
	// How far a text rises, in its parent's units, and for how many seconds.
	private const float RISE_DISTANCE = 60.0f;
	private const float RISE_TIME = 1.0f;

	private class FloatingText {
		public GameObject obj;
		public Vector3 startPosition;
		public float wait;
		public float time;
	}

	private static FloatingTextManager _instance;

	// Must carry a UILabel.
	public GameObject textPrefab;

	private List<FloatingText> _texts = new List<FloatingText>();

	void Start () {
		_instance = this;
	}

	static public FloatingTextManager GetInstance(){
		return _instance;
	}

	void Update () {
		for (int i = _texts.Count - 1; i >= 0; i--) {
			FloatingText ft = _texts[i];
			// The text may have gone with its parent.
			if (ft.obj == null) {
				_texts.RemoveAt(i);
				continue;
			}
			if (ft.wait > 0) {
				ft.wait -= Time.deltaTime;
				continue;
			}
			ft.time += Time.deltaTime;
			ft.obj.transform.localPosition = ft.startPosition + new Vector3(0, RISE_DISTANCE * Mathf.Clamp01(ft.time / RISE_TIME), 0);
			if (ft.time >= RISE_TIME) {
				Destroy(ft.obj);
				_texts.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Places the text at (x, y) in parent's local space. scale multiplies the prefab's scale, and
	/// duration is how many seconds the text holds still before it rises.
	/// </summary>
	public void DisplayTextAt(Transform parent, float x, float y, string text, float scale = 1, float duration = 0){
		GameObject obj = Instantiate(textPrefab) as GameObject;

		obj.transform.parent = parent;
		obj.transform.localScale = textPrefab.transform.localScale * scale;
		// A little in front of the parent's own widgets.
		obj.transform.localPosition = new Vector3(x, y, -5);

		UILabel label = obj.GetComponent(typeof(UILabel)) as UILabel;
		label.text = text;

		FloatingText ft = new FloatingText();
		ft.obj = obj;
		ft.startPosition = obj.transform.localPosition;
		ft.wait = duration;
		ft.time = 0;
		_texts.Add(ft);
	}
}
