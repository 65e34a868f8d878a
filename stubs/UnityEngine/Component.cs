// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity engine): a part of a GameObject, and one that can be enabled.
using System;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component {
		[SerializeField] bool _enabled = true;

		// OnEnable/OnDisable follow the change on an awake, active object.
		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) return;
				bool was = Engine.IsLive(this);
				_enabled = value;
				if (was != Engine.IsLive(this)) Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
