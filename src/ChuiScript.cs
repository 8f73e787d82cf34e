using UnityEngine;

/// <summary>
/// The hammer cursor. GameEngine parks it off screen when the hammer mode is switched off.
/// </summary>
public class ChuiScript : MonoBehaviour {
	private static ChuiScript _instance;

	void Start () {
		_instance = this;
	}

	static public ChuiScript GetInstance(){
		return _instance;
	}
}
