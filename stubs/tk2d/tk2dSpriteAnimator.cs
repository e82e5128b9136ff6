// Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimator, tk2dSpriteAnimationClip): a clip plays on the engine's clock for its length, then raises AnimationCompleted (or repeats when looped).
using System;
using UnityEngine;

public class tk2dSpriteAnimationClip {
	public enum WrapMode { Loop, Once }
	public string name = "default";
	public float fps = 30f;
	// Stand-in's own: the number of frames (length = frameCount / fps; 30 frames at 30 fps make 1 s).
	public int frameCount = 30;
	public WrapMode wrapMode = WrapMode.Once;
}

public class tk2dSpriteAnimator : MonoBehaviour {
	public bool playAutomatically;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	tk2dSpriteAnimationClip defaultClip, currentClip;
	float clipTime;
	bool playing;

	// Without a clip set by the host, a blank one of the default length.
	public tk2dSpriteAnimationClip DefaultClip {
		get { if (defaultClip == null) defaultClip = new tk2dSpriteAnimationClip(); return defaultClip; }
	}
	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }
	public bool Playing { get { return playing; } }
	public tk2dBaseSprite Sprite { get { return GetComponent<tk2dBaseSprite>(); } }

	public bool IsPlaying(tk2dSpriteAnimationClip clip) { return playing && clip != null && clip == currentClip; }

	public void Play() { PlayFromFrame(0); }

	public void PlayFromFrame(int frame) {
		currentClip = currentClip ?? DefaultClip;
		clipTime = frame / currentClip.fps;
		playing = true;
	}

	void Start() { if (playAutomatically) Play(); }

	void Update() {
		if (!playing) return;
		clipTime += Time.deltaTime;
		float length = currentClip.frameCount / currentClip.fps;
		if (clipTime < length) return;
		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop) { clipTime = length > 0 ? clipTime % length : 0; return; }
		playing = false;
		if (AnimationCompleted != null) AnimationCompleted(this, currentClip);
	}
}
