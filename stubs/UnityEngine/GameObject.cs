// Stand-in for UnityEngine.GameObject (Unity engine): components, activity, messages; lenient Find and GetComponent in place of scenes and prefabs.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool complete;   // described whole by the host's scene: Find and GetComponent make nothing on it
		internal bool isPrefab;   // root of a Resources prefab: outside any scene, never active
		internal bool keepOnLoad; // DontDestroyOnLoad
		Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			_transform = new Transform();
			_transform.go = this;
			components.Add(_transform);
			Engine.Register(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get {
				if (!activeSelfValue || destroyed) return false;
				Transform p = _transform.parent;
				return p == null ? !isPrefab : p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value) {
			if (value == activeSelfValue) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.m_Type0 != null && FindComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			Engine.Deserialize(c);
			components.Add(c);
			if (activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		internal Component FindComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		// Stands in for the scene's or prefab's component: where none is there and the type is concrete, one is added,
		// but for an object that the host's scene describes whole (Engine.Complete).
		public Component GetComponent(Type type) {
			Component c = FindComponent(type);
			if (c != null || destroyed || complete) return c;
			if (type == typeof(Collider)) type = typeof(BoxCollider);
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
			return AddComponent(type);
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		// Self, then active children depth first; where none, one is added to self (as GetComponent does).
		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			List<T> list = new List<T>();
			Collect(this, list, true);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, List<T> list, bool self) {
			if (!self && !g.activeSelfValue) return;
			foreach (Component c in g.components)
				if (c is T) list.Add((T)(object)c);
			foreach (Transform t in g.transform.children.ToArray()) Collect(t.gameObject, list, false);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour && !c.destroyed && Engine.Send(c, methodName, value, true)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + Engine.PathOf(this) + ")");
		}

		// By name or "/Root/Child" path among the active objects; a missing one is made (as a root).
		public static GameObject Find(string name) {
			string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
			GameObject found = null;
			foreach (GameObject g in Engine.Objects())
				if (g.name == parts[0] && g.activeInHierarchy && (!name.StartsWith("/") || g.transform.parent == null)) { found = g; break; }
			if (found == null) found = new GameObject(parts[0]);
			return parts.Length > 1 ? found.transform.Find(parts[1]).gameObject : found;
		}
	}
}
