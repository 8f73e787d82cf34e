using UnityEngine;

public class StageFailCloseButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Closing the failed stage costs one life, returns to view 1 and then may show an interstitial
    /// ad.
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
			// No ad is shown for users who have AdDisabled set.
			AdBannerManager.GetInstance().ShowInterstitialAD();
        }
    }
}
