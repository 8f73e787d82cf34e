/*
 * Grants 140 corns, records ReviewRewarded in saved preferences, closes the review window and then
 * opens the review URL.
 */
using UnityEngine;

public class ReviewWindowOKButton : MonoBehaviour {

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnClick()
    {
        MusicManager.GetInstance().PlayButtonClickSound();
        UserManager.GetInstance().AddCorns( 140 );
        UserRewardManager.GetInstance().ReviewRewarded = true;

        MessageWindow.GetInstance().CloseReviewWindow();

        Application.OpenURL("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=YOUR_APP_ID");
    }
}
