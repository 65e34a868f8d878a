// Stand-in for the Unity player loop (Unity engine): objects, messages, frames, coroutines, invokes, scenes; the host's and tests' handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		/// <summary>
		/// Every frame moves time on by exactly this step, so Time.deltaTime never varies, whereas
		/// Unity's is the measured length of the last frame.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		public static Action<string> BuildScene;
		public static bool HasQuit;
		public static Dictionary<string, Type> PrefabRoots = new Dictionary<string, Type>();
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		static string _persistentDataPath;
		/// <summary>
		/// Unity works this path out from the platform and product settings and offers no setter.
		/// Here a set value comes first, then the PERSISTENT_DATA_PATH environment variable when it
		/// is not empty, then a folder under the user's home.
		/// </summary>
		public static string PersistentDataPath {
			get {
				if (_persistentDataPath != null) return _persistentDataPath;
				string env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (!string.IsNullOrEmpty(env)) return env;
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".kommunevalg");
			}
			set { _persistentDataPath = value; }
		}

		internal static float time;
		internal static int frameCount;
		internal static string loadedLevelName = "";
		internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

		static List<GameObject> objects = new List<GameObject>();
		static List<Object> toDestroy = new List<Object>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<InvokeCall> invokes = new List<InvokeCall>();
		static List<string> levels = new List<string>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingLevel;
		static bool inFrame, building;

		class InvokeCall { public MonoBehaviour target; public string method; public float due; }

		// Destroys every object (without messages) and puts time, keys, invokes, coroutines and PlayerPrefs back.
		public static void Reset() {
			foreach (GameObject g in objects) {
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear(); toDestroy.Clear(); coroutines.Clear(); invokes.Clear(); levels.Clear(); prefabs.Clear();
			time = 0; frameCount = 0;
			HasQuit = false; pendingLevel = null; loadedLevelName = "";
			Input.Clear();
			PlayerPrefs.Clear();
		}

		// One frame: Start for new behaviours, Update, due invokes and coroutines, LateUpdate, destroys and a level load; then time advances.
		public static void Frame() {
			inFrame = true;
			Input.NextFrame();
			List<MonoBehaviour> starting = Behaviours();
			starting.Reverse();	// children before their parents, as a scene's objects start in Unity
			foreach (MonoBehaviour mb in starting)
				if (IsLive(mb) && !mb.started) { mb.started = true; Send(mb, "Start"); }
			foreach (MonoBehaviour mb in Behaviours())
				if (IsLive(mb) && mb.started) Send(mb, "Update");
			RunInvokes();
			RunCoroutines();
			foreach (MonoBehaviour mb in Behaviours())
				if (IsLive(mb) && mb.started) Send(mb, "LateUpdate");
			while (toDestroy.Count > 0) {
				Object o = toDestroy[0];
				toDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			inFrame = false;
			if (pendingLevel != null) LoadPendingLevel();
			frameCount++;
			time += FrameTime;
		}

		// Frames for that much game time; stops early when the game quits.
		public static void Run(float seconds) {
			int frames = (int)Math.Ceiling(seconds / FrameTime - 0.001f);
			for (int i = 0; i < frames && !HasQuit; i++) Frame();
		}

		public static void PressKey(KeyCode k) { Input.Press(k); }

		// The scene describes these objects whole, children and components: no stand-in is made on them.
		public static void Complete(params GameObject[] list) {
			foreach (GameObject g in list) g.complete = true;
		}

		public static string PathOf(GameObject go) {
			string path = "";
			for (Transform t = go.transform; t != null; t = t.parent) path = "/" + t.name + path;
			return path;
		}

		public static GameObject FindPath(string path) {
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject g in objects.ToArray()) {
				if (g.transform.parent != null || g.isPrefab || g.name != parts[0]) continue;
				Transform t = FindBelow(g.transform, parts, 1);
				if (t != null) return t.gameObject;
			}
			return null;
		}
		static Transform FindBelow(Transform t, string[] parts, int i) {
			if (i == parts.Length) return t;
			foreach (Transform c in t.children) {
				if (c.name != parts[i]) continue;
				Transform found = FindBelow(c, parts, i + 1);
				if (found != null) return found;
			}
			return null;
		}

		// ---- objects

		internal static void Register(GameObject g) { objects.Add(g); }
		internal static GameObject[] Objects() { return objects.ToArray(); }

		static List<MonoBehaviour> Behaviours() {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
				foreach (Component c in g.components)
					if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		static List<GameObject> Tree(GameObject g, List<GameObject> list) {
			list.Add(g);
			foreach (Transform c in g.transform.children) Tree(c.gameObject, list);
			return list;
		}

		// Awake and enabled on an active object: the behaviour gets Update and OnDisable.
		internal static bool IsLive(Behaviour b) {
			MonoBehaviour mb = b as MonoBehaviour;
			return mb != null && mb.awoken && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		// Awake (then OnEnable) once its object is active; held back while a scene or a copy is being built.
		internal static void Awaken(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.awoken || mb.destroyed || building) return;
			mb.awoken = true;
			Send(mb, "Awake");
			if (IsLive(mb)) Send(mb, "OnEnable");
		}

		static void AwakenAll(IEnumerable<GameObject> list) {
			foreach (GameObject g in list)
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray()) Awaken(c);
		}

		internal static void ActiveChanged(GameObject g, bool active) {
			foreach (GameObject x in Tree(g, new List<GameObject>())) {
				foreach (Component c in x.components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed || x.activeInHierarchy != active) continue;
					if (!active) {
						StopCoroutines(mb);
						if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
					} else if (!mb.awoken) Awaken(mb);
					else if (mb.enabled) Send(mb, "OnEnable");
				}
			}
		}

		// Deep copy of the object's hierarchy; serialized fields copied, references inside the copied hierarchy remapped.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			bool wasBuilding = building;
			building = true;
			GameObject copy = CopyTree(src, null, map, made);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			building = wasBuilding;
			copy.name = src.name + "(Clone)";
			copy.transform.position = position ?? src.transform.position;
			copy.transform.rotation = rotation ?? src.transform.rotation;
			AwakenAll(made);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> made) {
			GameObject g = new GameObject(src.name);
			made.Add(g);
			g.activeSelfValue = src.activeSelfValue;
			g.complete = src.complete;
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.Attach(parent);
			g.transform.localPositionValue = src.transform.localPositionValue;
			g.transform.localScaleValue = src.transform.localScaleValue;
			g.transform.localEulerValue = src.transform.localEulerValue;
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.go = g;
				g.components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform t in src.transform.children) CopyTree(t.gameObject, g.transform, map, made);
			return g;
		}

		static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map) {
			for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false);
					if (serialized && !f.IsInitOnly && Serializable(f.FieldType)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
		}

		// As Unity's serializer leaves them: a serialized array, list, string or [Serializable] class is there, never null;
		// a material or sound the scene would name is a blank placeholder.
		internal static void Deserialize(Component c) {
			for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false);
					if (!serialized || f.IsInitOnly || f.GetValue(c) != null || !Serializable(f.FieldType)) continue;
					if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (f.FieldType == typeof(string)) f.SetValue(c, "");
					else if (f.FieldType == typeof(Material) || f.FieldType == typeof(AudioClip)) f.SetValue(c, Activator.CreateInstance(f.FieldType, true));
					else if (!typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
		}

		static bool Serializable(Type t) {
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.Namespace == "UnityEngine" && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
		}

		/// <summary>
		/// Only engine objects are remapped, and arrays and lists rebuilt. Any other value, a
		/// [Serializable] class included, goes to the copy as the same reference, so copy and
		/// original share it, whereas Unity's Instantiate gives the copy an instance of its own.
		/// </summary>
		static object CopyValue(object v, Dictionary<Object, Object> map) {
			Object o = v as Object;
			Object mapped;
			if (o != null) return map.TryGetValue(o, out mapped) ? mapped : v;
			if (v is Array) {
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
				return a;
			}
			if (v is IList && v.GetType().IsGenericType) {
				IList list = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) list.Add(CopyValue(e, map));
				return list;
			}
			return v;
		}

		internal static void Destroy(Object o) {
			if (!Object.IsNull(o) && !toDestroy.Contains(o)) toDestroy.Add(o);
		}

		// OnDisable and OnDestroy, then the object (with its children) is gone and equals null.
		internal static void DestroyNow(Object o) {
			// A Transform is skipped without a message, whereas Unity refuses to destroy one and
			// logs an error.
			if (Object.IsNull(o) || o is Transform) return;
			GameObject g = o as GameObject;
			if (g == null) {
				Component c = o as Component;
				if (c != null) {
					Unload(c, true);
					Unload(c, false);
					c.go.components.Remove(c);
				}
				o.destroyed = true;
				return;
			}
			List<GameObject> tree = Tree(g, new List<GameObject>());
			foreach (GameObject x in tree)
				foreach (Component c in x.components.ToArray()) Unload(c, true);
			foreach (GameObject x in tree)
				foreach (Component c in x.components.ToArray()) Unload(c, false);
			g.transform.Attach(null);
			foreach (GameObject x in tree) {
				x.destroyed = true;
				foreach (Component c in x.components) c.destroyed = true;
				objects.Remove(x);
			}
		}
		static void Unload(Component c, bool disable) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed) return;
			if (disable) {
				if (IsLive(mb)) Send(mb, "OnDisable");
				StopCoroutines(mb);
				CancelInvoke(mb, null);
			} else if (mb.awoken) Send(mb, "OnDestroy");
		}

		// ---- messages

		internal static MethodInfo FindMethod(Type type, string name, bool withArg) {
			string key = type.FullName + ":" + name + ":" + withArg;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (int pass = 0; pass < 2 && found == null; pass++)
				for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Component) && found == null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						int n = m.GetParameters().Length;
						if (m.Name == name && n <= 1 && (pass == 1 || n == (withArg ? 1 : 0))) { found = m; break; }
					}
			methods[key] = found;
			return found;
		}

		// Calls the named method if the component has one (public or private, in its class or a base class).
		// An exception is logged, as Unity does, and the frame goes on.
		internal static bool Send(Component c, string name, object arg = null, bool withArg = false) {
			MethodInfo m = FindMethod(c.GetType(), name, withArg);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			try {
				object[] args = null;
				if (ps.Length == 1) {
					Type pt = ps[0].ParameterType;
					if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
					else if (arg is IConvertible && pt.IsPrimitive && arg.GetType() != pt) arg = Convert.ChangeType(arg, pt);
					args = new object[] { arg };
				}
				object r = m.Invoke(c, args);
				if (r is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)r);
			} catch (Exception e) {
				Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
			}
			return true;
		}

		// ---- invokes

		internal static void AddInvoke(MonoBehaviour target, string method, float delay) {
			InvokeCall call = new InvokeCall();
			call.target = target;
			call.method = method;
			call.due = time + delay;
			invokes.Add(call);
		}

		internal static void CancelInvoke(MonoBehaviour target, string method) {
			invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
		}

		static void RunInvokes() {
			foreach (InvokeCall call in invokes.ToArray()) {
				if (call.due > time + 0.0001f || !invokes.Contains(call)) continue;
				invokes.Remove(call);
				if (!Object.IsNull(call.target)) Send(call.target, call.method);
			}
		}

		// ---- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.stack.Add(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner) {
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == (object)owner) {
					co.done = true;
					coroutines.Remove(co);
				}
		}

		// Runs the coroutine to its next yield; a yielded IEnumerator runs nested on top of it.
		static void Step(Coroutine co) {
			co.frame = frameCount;
			while (co.stack.Count > 0 && !co.done) {
				IEnumerator top = co.stack[co.stack.Count - 1];
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					co.stack.Clear();
					break;
				}
				if (!more) { co.stack.Remove(top); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Add((IEnumerator)y); continue; }
				co.waitFor = y is WaitForSeconds ? (object)(time + ((WaitForSeconds)y).seconds) : y;
				return;
			}
			co.done = true;
			coroutines.Remove(co);
		}

		static void RunCoroutines() {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done || co.frame == frameCount) continue;
				object w = co.waitFor;
				if (w is float && (float)w > time + 0.0001f) continue;
				if (w is Coroutine && !((Coroutine)w).done) continue;
				if (w is WWW && !((WWW)w).isDone) continue;
				Step(co);
			}
		}

		// ---- scenes

		internal static AsyncOperation LoadLevel(string name) {
			pendingLevel = name;
			if (!inFrame) LoadPendingLevel();
			return new AsyncOperation();
		}

		// Destroys the roots not kept by DontDestroyOnLoad, has the host build the scene, wakes it, sends OnLevelWasLoaded.
		static void LoadPendingLevel() {
			string name = pendingLevel;
			pendingLevel = null;
			foreach (GameObject g in objects.ToArray())
				if (g.transform.parent == null && !g.keepOnLoad && !g.isPrefab) DestroyNow(g);
			loadedLevelName = name;
			if (!levels.Contains(name)) levels.Add(name);
			HashSet<GameObject> before = new HashSet<GameObject>(objects);
			building = true;
			try {
				if (BuildScene != null) BuildScene(name);
			} finally {
				building = false;
			}
			AwakenAll(objects.FindAll(g => !before.Contains(g)));
			if (frameCount == 0) return;	// the first scene gets no OnLevelWasLoaded
			// The index sent is the scene's place in the order scenes were first loaded since
			// Reset, whereas Unity sends the scene's index in the build settings.
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.gameObject.activeInHierarchy && !mb.destroyed) Send(mb, "OnLevelWasLoaded", levels.IndexOf(name), true);
		}
	}
}
