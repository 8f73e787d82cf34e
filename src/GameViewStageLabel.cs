/*
 * Each frame shows UserManager's stage, with a line break after Stage when towLineFlag is set.
 */
using UnityEngine;

public class GameViewStageLabel : MonoBehaviour {
	
	public bool towLineFlag	=	false;
	
	UILabel _label = null;
	
	void Start () {
		_label = GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
		if(towLineFlag){
			_label.text = "Stage\n"+UserManager.GetInstance().Stage;
		}else{
			_label.text = "Stage "+UserManager.GetInstance().Stage;
		}
	}
}
