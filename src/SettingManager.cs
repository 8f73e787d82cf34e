using UnityEngine;

/// <summary>
/// The music, sound effect and magic effect switches, kept in PlayerPrefs. All are on until the
/// player turns them off.
/// </summary>
public class SettingManager {
	private const string BGM_ENABLE = "SettingBGMEnable";
	private const string SE_ENABLE = "SettingSEEnable";
	private const string MAGIC_EFFECT_ENABLE = "SettingMagicEffectEnable";

	private static SettingManager _instance;

	private SettingManager()
	{

	}

	public static SettingManager GetInstance() {
		if (_instance == null) {
			_instance = new SettingManager();
		}
		return _instance;
	}

	public bool IsBGMEnable() {
		return PlayerPrefs.GetInt(BGM_ENABLE, 1) > 0;
	}

	public bool IsSEEnable() {
		return PlayerPrefs.GetInt(SE_ENABLE, 1) > 0;
	}

	public bool IsMagicEffectEnable() {
		return PlayerPrefs.GetInt(MAGIC_EFFECT_ENABLE, 1) > 0;
	}

	/// <summary>
	/// Also starts or stops the background music, since OptionsPanel only calls this setter. On,
	/// it plays at the normal volume, which the mute button may have left at 0.
	/// </summary>
	public void SetBGMEnable(bool enable) {
		Save(BGM_ENABLE, enable);

		if (MusicManager.GetInstance() != null) {
			if (enable) {
				MusicManager.SetBGMVolume(36.0f);
				MusicManager.GetInstance().PlayBGM();
			}else{
				MusicManager.GetInstance().StopBGM();
			}
		}
	}

	/// <summary>
	/// MusicManager checks this flag before every effect. On, the effects play at the normal
	/// volume, which the sound button may have left at 0.
	/// </summary>
	public void SetSEEnable(bool enable) {
		Save(SE_ENABLE, enable);
		if (enable) {
			MusicManager.SetSoundVolume(36.0f);
		}
	}

	public void SetMagicEffectEnable(bool enable) {
		Save(MAGIC_EFFECT_ENABLE, enable);
	}

	private void Save(string key, bool enable) {
		PlayerPrefs.SetInt(key, enable ? 1 : 0);
		PlayerPrefs.Save();
	}
}
