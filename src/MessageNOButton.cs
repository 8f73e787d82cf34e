/*
 * Dismisses the shared message window with a click sound when clicked.
 */
using UnityEngine;

public class MessageNOButton : MonoBehaviour {
	
		
	void OnClick(){
		Debug.Log("MessageOKButton  enter");
		MusicManager.GetInstance().PlayButtonClickSound();
		MessageWindow.GetInstance().Hide();
	}
}
