/*
 * Mirrors the stored magic effect, music and sound-effect settings in three child checkboxes and
 * writes checkbox changes back to SettingManager. Start finds the checkboxes by child name and
 * copies the current settings into them, and only then sets _started; until that point the
 * OnActivate handlers return without writing anything.
 */
using UnityEngine;

public class OptionsPanel : MonoBehaviour {

    private UICheckbox _magicEffectCheckBox;
    private UICheckbox _BGMCheckBox;
    private UICheckbox _SECheckBox;

    private bool _started;
    private bool _magicActive;
    private bool _bgmActive;
    private bool _seActive;

	// Use this for initialization
	void Start () 
    {
        _started = false;

        _magicActive = false;
        _bgmActive = false;
        _seActive = false;

        GameObject obj = transform.FindChild( "MagicEffectCheckbox" ).gameObject;
        _magicEffectCheckBox = obj.GetComponent( typeof( UICheckbox) ) as UICheckbox;

        obj = transform.FindChild( "BGMCheckbox" ).gameObject;
        _BGMCheckBox = obj.GetComponent( typeof( UICheckbox ) ) as UICheckbox;

        obj = transform.FindChild( "SECheckbox" ).gameObject;
        _SECheckBox = obj.GetComponent( typeof( UICheckbox ) ) as UICheckbox;

        _magicEffectCheckBox.isChecked = SettingManager.GetInstance().IsMagicEffectEnable();
        _BGMCheckBox.isChecked = SettingManager.GetInstance().IsBGMEnable();
        _SECheckBox.isChecked = SettingManager.GetInstance().IsSEEnable();

        _started = true;
        Debug.Log("OptionPanel start end");
	}
	
    public void OnActivateBGM()
    {
        // The guard stops a call that arrives while Start is still assigning isChecked from
        // writing that value back as if the user had changed it.
        if( !_started ) return;

        Debug.Log("OnActivateBGM");
        // Reads the checkbox state at call time instead of taking a parameter, so it stores
        // whatever the box shows at that moment.
        SettingManager.GetInstance().SetBGMEnable( _BGMCheckBox.isChecked );
    }

    public void OnActivateSE()
    {
        if( !_started ) return;

        Debug.Log("OnActivateSE");

        SettingManager.GetInstance().SetSEEnable( _SECheckBox.isChecked );
    }

    public void OnActivateMagic()
    {
        if( !_started ) return;

        Debug.Log("OnActivateMagic");
        SettingManager.GetInstance().SetMagicEffectEnable( _magicEffectCheckBox.isChecked );
    }
}
