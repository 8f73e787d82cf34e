using UnityEngine;

/// <summary>
/// NGUI sends OnClick to this object; it opens the store page for the set app id.
/// </summary>
public class MoreAppItemClick : MonoBehaviour {

    public string appId;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {
         // An empty id opens nothing, so placeholder items in the list can stay unclickable.
         if( appId.Equals( string.Empty ) ) return;

        Application.OpenURL( "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id=" + appId );
    }
}
