/*
 * Plays the click sound. With no lives left it opens the life purchase; otherwise it goes to the
 * player's saved stage and shows view 2.
 */
using UnityEngine;

public class PlayGameButton : MonoBehaviour {
	void OnClick(){
		MusicManager.GetInstance().PlayButtonClickSound();

		if(LifeManager.GetInstance().CurrentLives <= 0){
			MessageWindow.GetInstance().PurchaseLife();
		}else{
			StageManager.GetInstance().GotoStage(UserManager.GetInstance().Stage);
			UIManager.GetInstance().ShowView(2);
		}
	}
}
