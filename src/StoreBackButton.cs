using UnityEngine;

public class StoreBackButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Goes back to view 1 and plays no click sound.
    /// </summary>
    void OnClick()
    {
        UIManager.GetInstance().ShowView( 1 );
    }
}
