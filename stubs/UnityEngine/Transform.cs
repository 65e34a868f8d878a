// Stand-in for UnityEngine.Transform (Unity engine): the hierarchy, and position/scale through the parents (rotation only stored).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Keeps the parent tree, derives world values by walking up the parents, and reports activity
	/// changes after reparenting to Engine.
	/// </summary>
	public class Transform : Component, IEnumerable {
		internal Transform parentValue;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 localPositionValue;
		internal Vector3 localScaleValue = Vector3.one;
		internal Vector3 localEulerValue;

		// Setting the parent keeps the world position and scale, as in Unity.
		public Transform parent {
			get { return parentValue; }
			set {
				if (value == parentValue) return;
				Vector3 pos = position, scale = lossyScale, euler = eulerAngles;
				bool was = gameObject.activeInHierarchy;
				Attach(value);
				position = pos;
				eulerAngles = euler;
				Vector3 ps = parentValue == null ? Vector3.one : parentValue.lossyScale;
				localScaleValue = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				if (was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !was);
			}
		}
		internal void Attach(Transform p) {
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = p;
			if (p != null) p.children.Add(this);
		}

		public Transform root { get { return parentValue == null ? this : parentValue.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// Path "a/b/c" below this transform (inactive children too); a missing part is made as an empty child,
		// standing in for the scene's or prefab's object of that name.
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part && !c.destroyed) { next = c; break; }
				if (next == null) {
					if (t.gameObject.complete) return null;
					next = new GameObject(part).transform;
					next.Attach(t);
				}
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
		public Vector3 position {
			get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}
		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
		public Vector3 lossyScale { get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); } }
		public Vector3 localEulerAngles { get { return localEulerValue; } set { localEulerValue = value; } }
		public Vector3 eulerAngles {
			// Sums angles per axis, unlike Unity, which composes rotations.
			get { return parentValue == null ? localEulerValue : parentValue.eulerAngles + localEulerValue; }
			set { localEulerValue = parentValue == null ? value : value - parentValue.eulerAngles; }
		}
		public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }

		/// <summary>
		/// Ignores rotation, unlike Unity: a parent at (1,0,0) with scale 2 maps (1,0,0) to (3,0,0)
		/// at any angle.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 d = p - position, s = lossyScale;
			return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
	}
}
