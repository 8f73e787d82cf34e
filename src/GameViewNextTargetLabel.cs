/*
 * Caches its UILabel at start; nothing updates it per frame.
 */
using UnityEngine;

public class GameViewNextTargetLabel : MonoBehaviour {
	UILabel _label = null;
	
	void Start () {
		_label = transform.GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
	}
}
