using UnityEngine;

public class StageFailHomeButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Does the same as the close button: costs one life, goes to view 1 and may show an ad.
    /// </summary>
    void OnClick()
    {
        MusicManager.GetInstance().PlayButtonClickSound();
        GameEngine.GetInstance().GameDestroy();
        MessageWindow.GetInstance().StageFailedClose();
        UIManager.GetInstance().ShowView( 1 );
        LifeManager.GetInstance().UseLife();
		
        //game over,show ad
        if( !UserManager.GetInstance().AdDisabled)
        {
			Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@  Start  call ChartBoost init");
			// The ad is shown only after the view change.
			AdBannerManager.GetInstance().ShowInterstitialAD();
        }
    }
}
