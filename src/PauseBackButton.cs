/*
 * Leaves a paused game: plays the click, spends one life, tears down the game, closes the pause
 * window and shows view 1.
 */
using UnityEngine;

public class PauseBackButton : MonoBehaviour {

    void OnClick()
    {
        MusicManager.GetInstance().PlayButtonClickSound();
        LifeManager.GetInstance().UseLife();

        GameEngine.GetInstance().GameDestroy();
        MessageWindow.GetInstance().ClosePauseWindow();
        UIManager.GetInstance().ShowView( 1 );
    }
}
