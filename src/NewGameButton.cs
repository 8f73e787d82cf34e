using UnityEngine;

/// <summary>
/// Starts a new game only if the coin balance covers the BoostPanel total.
/// </summary>
public class NewGameButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick(){
		// A balance equal to the total is enough to start.
		if(UserManager.GetInstance().Corns < BoostPanel.GetInstance().TotalPrice){
			MessageWindow.GetInstance().ShowWarning("Not enough coins. Click \"+\" to get more.");
		}else{
			// The flag is set before switching to view 2, and coins are charged after it.
			UIManager.GetInstance().NewGameFlag = true;
			UIManager.GetInstance().ShowView(2);
			UserManager.GetInstance().UseCorns(BoostPanel.GetInstance().TotalPrice);
		}
	}
}
