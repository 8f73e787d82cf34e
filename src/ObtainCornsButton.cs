using UnityEngine;

/// <summary>
/// Starts the coin product lookup through IAPConnection.
/// </summary>
public class ObtainCornsButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick () {
		IAPConnection.GetInstance().ReadProductInfo();
	}

}
