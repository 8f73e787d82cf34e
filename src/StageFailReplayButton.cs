/*
 * Replays a failed stage while a life remains: tears down the game, closes the fail window, shows
 * view 2, spends a life and, unless ads are disabled, shows an interstitial.
 */
using UnityEngine;

public class StageFailReplayButton : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {
        // The sound plays before the lives check, so it also sounds when zero lives send the
        // player to the life purchase window.
        MusicManager.GetInstance().PlayButtonClickSound();

        //生命值0，则不让replay
        if( LifeManager.GetInstance().CurrentLives <= 0 )
        {
            MessageWindow.GetInstance().PurchaseLife();
            return;
        }

        GameEngine.GetInstance().GameDestroy();
        MessageWindow.GetInstance().StageFailedClose();
        UIManager.GetInstance().ShowView( 2 );
        LifeManager.GetInstance().UseLife();
		
        //game over,show ad
        if( !UserManager.GetInstance().AdDisabled)
        {
			Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@  Start  call ChartBoost init");
			AdBannerManager.GetInstance().ShowInterstitialAD();
        }

    }
}
