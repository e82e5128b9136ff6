// Stand-in for Spine's runtime for Unity (Spine.Unity): SkeletonRenderer/SkeletonAnimation tick their animation state on the engine's clock; BoneFollower follows the root; nothing is drawn.
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonRenderer : MonoBehaviour {
		// Stand-in's own: the skeleton's data (animations and lengths), shared by clones; the host may fill it.
		public SkeletonData skeletonData;
		Skeleton _skeleton;

		// Made on first use (and anew for a clone, as the engine builds a fresh skeleton per object).
		public Skeleton skeleton {
			get {
				if (_skeleton == null || !ReferenceEquals(_skeleton.owner, this)) _skeleton = new Skeleton(Data, this);
				return _skeleton;
			}
		}

		internal SkeletonData Data { get { if (skeletonData == null) skeletonData = new SkeletonData(); return skeletonData; } }
	}

	public class SkeletonAnimation : SkeletonRenderer {
		public float timeScale = 1f;
		Spine.AnimationState _state;

		public Spine.AnimationState state {
			get {
				if (_state == null || !ReferenceEquals(_state.owner, this)) _state = new Spine.AnimationState(Data, this);
				return _state;
			}
		}

		public string AnimationName { get { var e = state.GetCurrent(0); return e == null ? null : e.Animation.Name; } }

		void Update() { Update(Time.deltaTime); }

		public void Update(float deltaTime) { state.Update(deltaTime * timeScale); }
	}

	public class BoneFollower : MonoBehaviour {
		public SkeletonRenderer skeletonRenderer;
		public string boneName;
		public bool followZPosition = true;

		// Bones are not modelled: every bone sits at the skeleton's origin.
		void LateUpdate() {
			if (skeletonRenderer == null) return;
			Vector3 p = skeletonRenderer.transform.position;
			if (!followZPosition) p.z = transform.position.z;
			transform.position = p;
		}
	}
}
