using UnityEngine;

/// <summary>
/// A component that carries a LevelVO on a game object. The value has to be set from outside.
/// </summary>
public class LevelVOWrapper : MonoBehaviour {

	private LevelVO levelValue;
	
	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}
	
	public LevelVO LevelValue {
	
		get { return levelValue; }
		set { levelValue = value; }
	}

}
