/*
 * Lazily created singleton that owns four non-positional audio sources built at runtime (music,
 * ambient, one-shot effects, voice) plus looping effect sources registered from outside. Volumes
 * are stored in PlayerPrefs: the static properties save and push to the live sources, while the
 * instance properties only touch the sources, so temporary changes such as dialog ducking are not
 * saved. Music and ambient each carry a low-pass filter driven by one reusable tween. Awake
 * creates every source and the loop list, so it must run before any playback or volume call.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {

	AudioSource musicSrc;
	AudioSource ambientSrc;
	AudioSource effectSrc;
	AudioSource voSrc;
	/// <summary>
	/// Sources added through AddLoopSource; effectVolume changes reach each of them.
	/// </summary>
	List<AudioSource> effectLoopSrcs;

	AudioLowPassFilter musicLowPassFilter;
	AudioLowPassFilter ambientLowPassFilter;

	static SoundManager instance;
	/// <summary>
	/// Set in OnDestroy so Instance stops creating a new container while the game shuts down.
	/// </summary>
	static bool applicationIsQuitting = false;
	static bool _voEnabled;

	/// <summary>
	/// On first access during play this creates a persistent container; AddComponent runs Awake
	/// immediately, so the sources exist before the getter returns.
	/// </summary>
	public static SoundManager Instance {
		get {
			if (instance == null && Application.isPlaying && !applicationIsQuitting) {
				GameObject go = new GameObject("SoundManagerContainer");
				DontDestroyOnLoad(go);
				go.AddComponent<SoundManager>();
				instance = go.GetComponent<SoundManager>();
			}

			return instance;
		}
	}

	public static bool VOEnabled {
		get {
			return _voEnabled;
		}
		set {
			_voEnabled = value;
			PlayerPrefs.SetInt("VOEnabled", value ? 1 : 0);
		}
	}

	/// <summary>
	/// Reads PlayerPrefs with a default of 1, not the source, so a faded or ducked source does not
	/// change the stored value.
	/// </summary>
	public static float MusicVolume {
		get {
			return PlayerPrefs.GetFloat ("MusicVolume", 1f);
		}
		set {
			Instance.musicVolume = value;
			PlayerPrefs.SetFloat ("MusicVolume", value);
		}
	}

	public static float EffectVolume {
		get {
			return PlayerPrefs.GetFloat ("EffectVolume", 1f);
		}
		set {
			Instance.effectVolume = value;
			PlayerPrefs.SetFloat ("EffectVolume", value);
		}
	}

	public float musicVolume {
		get {
			return musicSrc.volume;
		}
		set {
			musicSrc.volume = value;
		}
	}

	/// <summary>
	/// One value drives effects, voice, ambient and each loop source; the getter reports only the
	/// effects source.
	/// </summary>
	public float effectVolume {
		get {
			return effectSrc.volume;
		}
		set {
			effectSrc.volume = value;
			voSrc.volume = value;
			ambientSrc.volume = value;
			foreach (AudioSource loopSrc in effectLoopSrcs) {
				loopSrc.volume = value;
			}
		}
	}


	public SoundLibrarySpec Lib { get; private set; }

	public void Awake() {
		GameObject go = new GameObject ("Music Source");
		go.transform.SetParent (transform, false);
		musicSrc = go.AddComponent<AudioSource> ();
		musicSrc.spatialBlend = 0; //so it is not 3D positioned

		go = new GameObject ("Ambient Source");
		go.transform.SetParent (transform, false);
		ambientSrc = go.AddComponent<AudioSource> ();
		ambientSrc.spatialBlend = 0; //so it is not 3D positioned

		go = new GameObject ("Effects Source");
		go.transform.SetParent (transform, false);
		effectSrc = go.AddComponent<AudioSource> ();
		effectSrc.spatialBlend = 0; //so it is not 3D positioned

		go = new GameObject ("VO Source");
		go.transform.SetParent (transform, false);
		voSrc = go.AddComponent<AudioSource> ();
		voSrc.spatialBlend = 0; //so it is not 3D positioned

		this.musicLowPassFilter = musicSrc.gameObject.AddComponent<AudioLowPassFilter> ();
		this.ambientLowPassFilter = ambientSrc.gameObject.AddComponent<AudioLowPassFilter> ();

		effectLoopSrcs = new List<AudioSource> ();

		//set volumes
		musicVolume = SoundManager.MusicVolume;
		effectVolume = SoundManager.EffectVolume;
		// Assigning through the static setter writes the value back to PlayerPrefs; a missing key
		// counts as enabled.
		VOEnabled = PlayerPrefs.GetInt ("VOEnabled", 1) == 1;

		//load audio library
		Lib = Resources.Load<SoundLibrarySpec> ("SoundLibrary");
	}

	public void Start() {
		LowPassUpdate (0.0f);
		// Kept alive and paused so LowPassOn and LowPassOff can play it forward or backward over
		// 0.05 s.
		lowPassTween = DOTween.To ((t) => {LowPassUpdate(t);}, 0.0f, 1.0f, 0.05f).SetEase(Ease.Linear).SetAutoKill (false);
		lowPassTween.Pause ();
	}

	public void OnDestroy() {
		applicationIsQuitting = true;
	}

	/// <summary>
	/// The cutoff falls linearly from 22000 Hz at t = 0 to 1400 Hz at t = 1; t = 0.5 gives 11700
	/// Hz.
	/// </summary>
	void LowPassUpdate(float t) {
		musicLowPassFilter.cutoffFrequency = 22000.0f - 20600.0f * t;
		ambientLowPassFilter.cutoffFrequency = 22000.0f - 20600.0f * t;
	}

	public void PlayClick() {
		PlayEffectOnce (Lib.click);
	}

	public void PlayVOOnce(AudioClip snd, float volumePercent = 1) {
		if (!VOEnabled) {
			return;
		}

		voSrc.PlayOneShot (snd, volumePercent);
	}

	public void PlayEffectOnce(AudioClip[] snds, float volumePercent = 1) {
		if (snds == null || snds.Length == 0) {
			return;
		}
		// Random.Range with ints excludes the upper bound, so any index from 0 to Length - 1 can
		// be picked.
		PlayEffectOnce(snds [Random.Range (0, snds.Length)], volumePercent);
	}

	public void PlayEffectOnce(AudioClip snd, float volumePercent = 1) {
		if (snd == null) {
			return;
		}

		effectSrc.PlayOneShot (snd, volumePercent);
	}

	public void PlayMusicOnce(AudioClip snd) {
		musicSrc.Stop ();
		musicSrc.loop = false;
		musicSrc.clip = snd;
		musicSrc.Play ();
	}

	public void PlayMusicLoop(AudioClip music, AudioClip ambient) {
		if (music != null) {
			// A new clip starts silent and fades to the saved music volume over 0.5 s; the same
			// clip keeps its current volume.
			if (musicSrc.clip != music) {
				musicSrc.loop = true;
				musicSrc.clip = music;
				musicSrc.volume = 0;
				musicSrc.DOFade (SoundManager.MusicVolume, 0.5f);
			}
			musicSrc.Play ();
		} else {
			musicSrc.Stop ();
		}

		if (ambient != null) {
			// Unlike music, ambient restarts silent with a fresh fade even when the clip is
			// unchanged.
			ambientSrc.loop = true;
			ambientSrc.clip = ambient;
			ambientSrc.volume = 0;
			ambientSrc.DOFade (SoundManager.EffectVolume, 0.5f);
			ambientSrc.Play ();
		} else {
			ambientSrc.Stop ();
		}
	}

	public void StopVO() {
		voSrc.Stop ();
	}

	public void StopEffects() {
		effectSrc.Stop ();
	}

	public void StopMusic() {
		if (musicSrc != null) {
			musicSrc.Stop ();
		}

		if (ambientSrc != null) {
			ambientSrc.Stop ();
		}
	}

	public void AddLoopSource(AudioSource loopSrc) {
		loopSrc.spatialBlend = 0;

		effectLoopSrcs.Add (loopSrc);
		loopSrc.volume = effectVolume;
	}

	public void RemoveLoopSource(AudioSource loopSrc) {
		effectLoopSrcs.Remove (loopSrc);
	}

	public void DialogStart() {
		// Uses the instance setter, so the stored preference is untouched; with MusicVolume 0.8
		// music drops to 0.2.
		musicVolume = MusicVolume * 0.25f;
		ambientSrc.volume = EffectVolume * 0.25f;
	}

	public void DialogComplete() {
		musicVolume = MusicVolume;
		ambientSrc.volume = EffectVolume;
	}

	float _storedMusicVolume;
	float _storedAmbVolume;
	public void FadeMusicOut() {
		_storedMusicVolume = musicSrc.volume;
		_storedAmbVolume = ambientSrc.volume;
		musicSrc.DOFade (0, 0.5f);
		ambientSrc.DOFade (0, 0.5f);
	}

	public void FadeMusicIn() {
		// A zero stored value, from no earlier FadeMusicOut or a silent source, leaves that source
		// as it is; both values reset afterwards so a second call does nothing.
		if (_storedMusicVolume > 0) {
			musicSrc.DOFade (_storedMusicVolume, 0.5f);
		}
		if (_storedAmbVolume > 0) {
			ambientSrc.DOFade (_storedAmbVolume, 0.5f);
		}
		_storedMusicVolume = 0;
		_storedAmbVolume = 0;
	}

	Tween lowPassTween;
	public void LowPassOn() {
		// A zone load's DOTween.KillAll also kills this kept tween, so it is made again when gone.
		if (!lowPassTween.IsActive ()) {
			Start ();
		}
		lowPassTween.PlayForward ();
	}

	public void LowPassOff() {
		lowPassTween.PlayBackwards ();
	}
}
