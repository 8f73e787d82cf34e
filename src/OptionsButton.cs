using UnityEngine;

/// <summary>
/// Opens the settings window.
/// </summary>
public class OptionsButton : MonoBehaviour {
	void OnClick(){
		MessageWindow.GetInstance().ShowSettingWindow();
	}
}
