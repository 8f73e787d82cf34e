/*
 * Restarts from pause: closes the window, tears down the game, shows view 12 and only then spends
 * one life.
 */
using UnityEngine;

public class PauseRestartButton : MonoBehaviour {

    void OnClick()
    {
        MessageWindow.GetInstance().ClosePauseWindow();
        MusicManager.GetInstance().PlayButtonClickSound();

        GameEngine.GetInstance().GameDestroy();
        UIManager.GetInstance().ShowView( 12 );	
		
        LifeManager.GetInstance().UseLife();//游戏reset，1命
    }
}
