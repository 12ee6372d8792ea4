using System;
using UnityEngine;

namespace Qualaro.Unity.Utils {
	/// <summary>Settings of a QUALARO_Action tween; ease defaults to NGUI's linear curve.</summary>
	public class QUALARO_ActionParameter {
		public float duration = 1f;
		public float delay;
		public Vector3 from;
		public Vector3 to;
		public AnimationCurve ease = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
		public Action<GameObject> callback;
	}
}
