using UnityEngine;

// One instance per manager class: the scene's component, or a new GameObject carrying it.
// Init runs once per instance, on first access or in Awake, whichever comes first.
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T _instance;
	private bool _isInitialised = false;

	public static T instance {
		get {
			if (_instance == null) {
				_instance = (T)FindObjectOfType(typeof(T));
				if (_instance == null) {
					_instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
				}
				_instance.InitOnce();
			}
			return _instance;
		}
	}

	protected void Awake() {
		if (_instance == null)	_instance = (T)this;
		if (_instance == this)	InitOnce();
	}

	private void InitOnce() {
		if (_isInitialised) return;
		_isInitialised = true;
		Init();
	}

	public virtual void Init() {
	}
}
