using UnityEngine;

/// <summary>
/// Opens the shop view, the same view as ShopViewButton.
/// </summary>
public class TheChartButton : MonoBehaviour {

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
