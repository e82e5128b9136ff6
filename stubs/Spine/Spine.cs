// Stand-in for the Spine runtime (namespace Spine): skeleton data, skeleton and animation state; animations run for their duration, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Spine {
	public class Animation {
		public string name;
		public float duration;
		public string Name { get { return name; } }
		public float Duration { get { return duration; } }
		// Stand-in's own constructor: an animation is a name and a length.
		public Animation(string name, float duration) { this.name = name; this.duration = duration; }
	}

	public class SkeletonData {
		// The host may add animations (with their lengths); names played but not added are made on first use, 1 s long.
		public List<Animation> Animations = new List<Animation>();

		public Animation FindAnimation(string animationName) {
			foreach (var a in Animations) if (a.name == animationName) return a;
			return null;
		}

		internal Animation FindOrAdd(string animationName) {
			var a = FindAnimation(animationName);
			if (a != null) return a;
			a = new Animation(animationName, 1f);
			Animations.Add(a);
			return a;
		}
	}

	public class Skeleton {
		internal object owner;
		public SkeletonData Data { get; private set; }
		public bool FlipX { get; set; }
		// Stand-in's own read-back of what was set.
		public string SkinName { get; private set; }

		internal Skeleton(SkeletonData data, object owner) { Data = data; this.owner = owner; }
		public void SetSkin(string skinName) { SkinName = skinName; }
		public void SetColor(Color color) { }
		public void SetSlotsToSetupPose() { }
		public void SetToSetupPose() { }
	}

	public class TrackEntry {
		public Animation animation;
		public bool loop;
		internal TrackEntry next;
		internal float delay, nextComplete;
		public Animation Animation { get { return animation; } }
		public float TrackTime { get; set; }
		public bool Reverse { get; set; }
		public bool IsComplete { get { return TrackTime >= animation.duration; } }

		internal TrackEntry(Animation animation, bool loop) { this.animation = animation; this.loop = loop; nextComplete = animation.duration; }
	}

	// Plays entries per track on the time it is given: Start when an entry begins, Complete at its end (each loop when looped);
	// queued entries begin when the one before ends.
	public class AnimationState {
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public event TrackEntryDelegate Start, Complete;
		public float TimeScale { get; set; } = 1f;

		static readonly Animation Empty = new Animation("<empty>", 0f);
		internal object owner;
		readonly SkeletonData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		internal AnimationState(SkeletonData data, object owner) { this.data = data; this.owner = owner; }

		public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
			return SetAnimation(trackIndex, data.FindOrAdd(animationName), loop);
		}

		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop) {
			var e = new TrackEntry(animation, loop);
			SetCurrent(trackIndex, e);
			return e;
		}

		public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration) { return SetAnimation(trackIndex, Empty, false); }

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) {
			var e = new TrackEntry(data.FindOrAdd(animationName), loop);
			var last = GetCurrent(trackIndex);
			if (last == null) { SetCurrent(trackIndex, e); return e; }
			while (last.next != null) last = last.next;
			float d = last.animation.duration;
			if (delay <= 0) delay += d <= 0 ? last.TrackTime : last.loop ? d * (1 + (int)(last.TrackTime / d)) : Mathf.Max(d, last.TrackTime);
			e.delay = delay;
			last.next = e;
			return e;
		}

		public void ClearTracks() { tracks.Clear(); }

		public void Update(float delta) {
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++) {
				float d = delta;
				while (i < tracks.Count && tracks[i] != null) {
					var e = tracks[i];
					e.TrackTime += d;
					bool completed = false;
					while (e.TrackTime >= e.nextComplete) {
						completed = true;
						e.nextComplete = e.loop && e.animation.duration > 0 ? e.nextComplete + e.animation.duration : float.PositiveInfinity;
					}
					if (completed && Complete != null) Complete(e);
					if (i >= tracks.Count || tracks[i] != e) break;
					var next = e.next;
					if (next == null || e.TrackTime < next.delay) break;
					d = e.TrackTime - next.delay;
					SetCurrent(i, next);
					if (i >= tracks.Count || tracks[i] != next) break;
				}
			}
		}

		void SetCurrent(int trackIndex, TrackEntry e) {
			while (tracks.Count <= trackIndex) tracks.Add(null);
			tracks[trackIndex] = e;
			if (Start != null) Start(e);
		}
	}
}
