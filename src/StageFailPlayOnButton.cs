/*
 * With at least 70 corns it closes the fail window, adds 4 moves, refreshes the banner and deducts
 * 70; with 69 or fewer it opens the gold purchase window instead.
 */
using UnityEngine;

public class StageFailPlayOnButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {
        if( UserManager.GetInstance().Corns < 70 )
        {
            MessageWindow.GetInstance().PurchaseGoldCorns();
            return;
        }
        
        MusicManager.GetInstance().PlayButtonClickSound();
        MessageWindow.GetInstance().StageFailedClose();
        StageManager.GetInstance().StageMoves += 4;
        GameTopBannerView.GetInstance().UpdateMoves();
        UserManager.GetInstance().UseCorns( 70 );

    }
}
