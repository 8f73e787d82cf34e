/*
 * Shows the current combo count from ComboManager, rewritten every frame.
 */
using UnityEngine;

public class GameViewComboLabel : MonoBehaviour {
	UILabel _label = null;
	
	void Start () {
		_label = GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
		_label.text = "Combo " + ComboManager.GetInstance().GetCombo();
	}
}
