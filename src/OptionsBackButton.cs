using UnityEngine;

/// <summary>
/// Closes the settings window.
/// </summary>
public class OptionsBackButton : MonoBehaviour {

    void OnClick()
    {
        MessageWindow.GetInstance().CloseSettingWindow();
    }
}
