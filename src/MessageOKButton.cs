/*
 * Confirms the message window: hides it, then acts on its Type by opening the settings or shop
 * view, buying gold, opening a store review page or quitting the application.
 */
using UnityEngine;
using System;

public class MessageOKButton : MonoBehaviour {
	
		
	void OnClick(){
		Debug.Log("MessageOKButton  enter");
		MessageWindow.GetInstance().Hide();
		
		// Type is read after Hide; a type that matches no case only closes the window.
		switch(MessageWindow.GetInstance().Type){
		case (int)MessageWindow.WINDOWTYPE.FREELIFE:
			UIManager.GetInstance().ShowView((int)UIManager.VIEWIDS.WINDOW_SETTING);
			break;
		case (int)MessageWindow.WINDOWTYPE.PURCHASELINE:
			UIManager.GetInstance().ShowView((int)UIManager.VIEWIDS.WINDOW_SHOP);
			break;
		case (int)MessageWindow.WINDOWTYPE.PURCHASEGOLD:
			MessageWindow.GetInstance().PurchaseGoldCorns();
			break;
		case (int)MessageWindow.WINDOWTYPE.RATE:
			Application.OpenURL("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=APP_STORE_ID");
			break;
		case (int)MessageWindow.WINDOWTYPE.LOGOUT:
			Application.Quit();
			break;
		}
		
		
		
	}
}
