// Stand-in for UnityEngine's Renderer, Material, Collider, BoxCollider, Camera and ParticleSystem (Unity engine): state only, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		internal Material() { }
		public Material(Material source) {
			name = source.name;
			_colors = new Dictionary<string, Color>(source._colors);
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		// A colour never set reads white.
		public Color GetColor(string propertyName) {
			Color c;
			return _colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}
		public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }
	}

	// material gives this renderer its own copy of the shared material on first use, as in Unity.
	public class Renderer : Component {
		[SerializeField] Material _material;
		bool _ownMaterial;

		public Material sharedMaterial { get { return _material; } set { _material = value; _ownMaterial = false; } }
		public Material material {
			get {
				if (!_ownMaterial) {
					_material = _material == null ? new Material() : new Material(_material);
					_ownMaterial = true;
				}
				return _material;
			}
			set { sharedMaterial = value; }
		}
	}

	public abstract class Collider : Component {
		public bool enabled = true;
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	// An orthographic camera: one world unit per screen pixel around the camera's position.
	public class Camera : Behaviour {
		/// <summary>
		/// Found by the name "Main Camera", else any enabled camera; Unity goes by the MainCamera
		/// tag and gives null when no camera has it.
		/// </summary>
		public static Camera main {
			get {
				Camera first = null;
				foreach (GameObject g in Engine.Objects()) {
					if (!g.activeInHierarchy) continue;
					Camera c = (Camera)g.FindComponent(typeof(Camera));
					if (c == null || !c.enabled) continue;
					if (g.name == "Main Camera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 p = transform.position;
			return new Ray(new Vector3(p.x + position.x - Screen.width / 2f, p.y + position.y - Screen.height / 2f, p.z), new Vector3(0, 0, 1));
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) {
			Vector3 p = transform.position;
			return new Vector3(p.x + (position.x - 0.5f) * Screen.width, p.y + (position.y - 0.5f) * Screen.height, p.z + position.z);
		}
	}

	public class ParticleSystem : Component {
		public float duration = 5;
		public float startLifetime = 5;
		public void Play() { }
		public void Stop() { }
	}
}
