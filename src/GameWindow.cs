/*
 * Registers itself as the shared instance in Start. DisplaySystemMenuPanel does nothing with its
 * flag.
 */
using UnityEngine;

public class GameWindow : MonoBehaviour {
	static GameWindow _instance = null;

	void Start () {
		_instance = this;
	}
	
	public static GameWindow GetInstance()
	{
		return _instance;
	}
	
	public void DisplaySystemMenuPanel(bool flag)
	{
	}
}
