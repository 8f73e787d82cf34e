using UnityEngine;

/// <summary>
/// The stage description view's boost panel. TotalPrice is the coins that starting the stage
/// costs (NewGameButton charges it); the scene sets it.
/// </summary>
public class BoostPanel : MonoBehaviour {
	private static BoostPanel _instance;

	public int TotalPrice;

	void Start () {
		_instance = this;
	}

	static public BoostPanel GetInstance(){
		return _instance;
	}
}
