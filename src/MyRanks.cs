using UnityEngine;

/// <summary>
/// Caches the UILabel on this object.
/// </summary>
public class MyRanks : MonoBehaviour {
	UILabel _label;
	// Use this for initialization
	void Start () {
		_label = (GetComponent(typeof(UILabel)) as UILabel);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
