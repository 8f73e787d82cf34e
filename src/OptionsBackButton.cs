using UnityEngine;

/// <summary>
/// NGUI calls OnClick here, but the handler does nothing.
/// </summary>
public class OptionsBackButton : MonoBehaviour {

    void OnClick()
    {
    }
}
