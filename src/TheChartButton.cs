using UnityEngine;

/// <summary>
/// Opens view 5, the same view as ShopViewButton.
/// </summary>
public class TheChartButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick(){
		UIManager.GetInstance().ShowView(5);
	}
}
