using UnityEngine;

/// <summary>
/// Switches the UI to view 5 when clicked.
/// </summary>
public class ShopViewButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick(){
		UIManager.GetInstance().ShowView((int)UIManager.VIEWIDS.WINDOW_SHOP);
	}
}
