using UnityEngine;

/// <summary>
/// Caches its label. The _prefix flag is not read here.
/// </summary>
public class MyNickName : MonoBehaviour {
	UILabel _label;
	public bool _prefix;
	// Use this for initialization
	void Start () {
		_label = (GetComponent(typeof(UILabel)) as UILabel);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
