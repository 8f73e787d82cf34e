using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the background music and the sound effects. The clips are given by the scene; the
/// AudioSources (one for the music and a few effect channels) are added in Start.
/// </summary>
public class MusicManager : MonoBehaviour {
	// Callers pass channels 0 to 3.
	private const int CHANNEL_NUM = 4;
	// MuteButtonClick turns sound back on at 36, so 36 is the normal level. Volumes use a 0-100
	// scale; the AudioSources get volume/100.
	private const float DEFAULT_VOLUME = 36.0f;

	private static MusicManager _instance;

	public AudioClip bgm;
	public AudioClip buttonClick;
	// Indexed by sound id: PlaySE(12) plays soundEffects[12].
	public AudioClip[] soundEffects;

	private AudioSource _bgmSource;
	private AudioSource[] _channels;
	// The frame each sound id was last started on, for the gap check in PlaySE.
	private Dictionary<int, int> _lastPlayedFrame = new Dictionary<int, int>();

	void Start () {
		_instance = this;

		_bgmSource = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		_bgmSource.clip = bgm;
		_bgmSource.loop = true;
		_bgmSource.volume = DEFAULT_VOLUME / 100f;

		_channels = new AudioSource[CHANNEL_NUM];
		for (int i = 0; i < CHANNEL_NUM; i++) {
			_channels[i] = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
			_channels[i].volume = DEFAULT_VOLUME / 100f;
		}

		if (SettingManager.GetInstance().IsBGMEnable()) {
			PlayBGM();
		}
	}

	static public MusicManager GetInstance(){
		return _instance;
	}

	public void PlayBGM(){
		if (_bgmSource.clip != null && !_bgmSource.isPlaying) {
			_bgmSource.Play();
		}
	}

	public void StopBGM(){
		_bgmSource.Stop();
	}

	/// <summary>
	/// Plays effect id on the given channel. Once started, the same id is not started again until
	/// gapFrames frames have passed, since some callers ask for a sound every frame.
	/// </summary>
	public void PlaySE(int id, int gapFrames = 0, int channel = 0){
		if (!SettingManager.GetInstance().IsSEEnable()) return;
		if (soundEffects == null || id < 0 || id >= soundEffects.Length) return;

		int lastFrame;
		if (gapFrames > 0 && _lastPlayedFrame.TryGetValue(id, out lastFrame)
			&& Time.frameCount - lastFrame < gapFrames) {
			return;
		}
		_lastPlayedFrame[id] = Time.frameCount;

		PlayOnChannel(soundEffects[id], channel);
	}

	public void PlayButtonClickSound(){
		if (!SettingManager.GetInstance().IsSEEnable()) return;

		PlayOnChannel(buttonClick, 0);
	}

	/// <summary>
	/// A channel plays one sound at a time: a new sound on it replaces the one playing.
	/// </summary>
	private void PlayOnChannel(AudioClip clip, int channel){
		if (clip == null) return;
		if (channel < 0 || channel >= CHANNEL_NUM) channel = 0;

		_channels[channel].clip = clip;
		_channels[channel].Play();
	}

	/// <summary>
	/// Volume on a 0-100 scale (callers pass 0 to mute and 36 to restore).
	/// </summary>
	public static void SetBGMVolume(float volume){
		if (_instance != null) {
			_instance._bgmSource.volume = volume / 100f;
		}
	}

	public static void SetSoundVolume(float volume){
		if (_instance != null) {
			for (int i = 0; i < CHANNEL_NUM; i++) {
				_instance._channels[i].volume = volume / 100f;
			}
		}
	}
}
