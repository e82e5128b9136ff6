/*
 * Lazily created singleton that slows or freezes Time.timeScale. Init must run first: it builds
 * one reusable tween easing the scale from 1 to 0.05 over 0.1 s of unscaled time, which TimeSlow
 * plays forward and TimeResume plays back. TimeStop freezes time for a span of real seconds
 * through a single coroutine.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class TimeManager : MonoBehaviour {
	private static TimeManager instance;
	Tweener timeSlow;
	Coroutine timeStop;
	float timeStopEnd;


	public static TimeManager Instance {
		get {
			if (instance == null && Application.isPlaying) {
				GameObject go = new GameObject ("TimeManagerContainer");
				DontDestroyOnLoad (go);
				go.AddComponent<TimeManager> ();

				instance = go.GetComponent<TimeManager> ();
			}

			return instance;
		}
	}

	public void Init() {
        var timeScaleSetter = new DG.Tweening.Core.DOSetter<float>(delegate (float ts)
        {
            Time.timeScale = ts;
        });
        timeSlow = DOTween.To (timeScaleSetter, 1.0f, 0.05f, 0.1f).SetEase(Ease.Linear);
		timeSlow.SetUpdate (true);
		timeSlow.Pause ();
		timeSlow.SetAutoKill (false);
	}

	public void TimeSlow() {
		timeSlow.PlayForward ();
	}

	public void TimeResume() {
		timeSlow.PlayBackwards ();
	}

	/// <summary>
	/// A call while a freeze runs resets the end to now plus t instead of adding to it, so it can
	/// also shorten the freeze.
	/// </summary>
	public void TimeStop(float t) {
		if (timeStop == null) {
			timeStop = StartCoroutine (TimeStopRoutine(t));
		} else {
			timeStopEnd = Time.realtimeSinceStartup + t;
		}
	}

	IEnumerator TimeStopRoutine(float t) {
        bool resumeTween = false;
        // The slow tween runs on unscaled time, so it is paused to keep it from overwriting the
        // zero scale, then resumed afterwards.
        if (timeSlow.IsPlaying()) {
            timeSlow.Pause();
            resumeTween = true;
        }

        // The scale in effect before the freeze is captured here and restored when it ends.
        float ts = Time.timeScale;

        timeStopEnd = Time.realtimeSinceStartup + t;
        yield return 0;

        Time.timeScale = 0f;
        while (Time.realtimeSinceStartup < timeStopEnd) {
            yield return 0;
        }

        if (resumeTween) {
            timeSlow.Play();
        }
        Time.timeScale = ts;

        timeStop = null;
    }
}
