using UnityEngine;

/// <summary>
/// NGUI sends OnClick to this ad row; it opens the store page of the app set by SetAppID.
/// </summary>
public class AdsAppClick : MonoBehaviour {

	private string _appId = string.Empty;

	/// <summary>
	/// The project holds no store ids for the listed apps, so the app's index stands in as its id.
	/// </summary>
	public void SetAppID(int appIndex){
		_appId = appIndex.ToString();
	}

	void OnClick()
	{
		// A row whose app was never set opens nothing.
		if( _appId.Equals( string.Empty ) ) return;

		Application.OpenURL( "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id=" + _appId );
	}
}
