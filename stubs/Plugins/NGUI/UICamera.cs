// Stand-in for NGUI's UICamera: delivers the host's clicks (a second one on the same object within 0.35 s also as a double click) and drags
// to a GameObject, and each event to the generic event handler as well, as NGUI does; keeps the current camera, the last hit, the hovered
// and the selected object.
using UnityEngine;

public class UICamera : MonoBehaviour {
	public static Camera currentCamera;
	public static RaycastHit lastHit;
	public static GameObject genericEventHandler;
	static GameObject hovered, selected, clicked;
	static float clickTime;

	// The selection change tells the old object OnSelect(false) and the new one OnSelect(true).
	public static GameObject selectedObject {
		get { return selected; }
		set {
			if (selected == value) return;
			Notify(selected, "OnSelect", false);
			selected = value;
			Notify(selected, "OnSelect", true);
		}
	}

	public static bool IsHighlighted(GameObject go) { return hovered == go; }

	// Stand-in only: a mouse click on go (a ray hits no inactive object and no disabled collider).
	public static void Click(GameObject go) {
		Collider collider = go.GetComponent<Collider>();
		if (!go.activeInHierarchy || !collider.enabled) {
			Debug.Log("UICamera: " + Engine.PathOf(go) + " can't be clicked (inactive or collider disabled)");
			return;
		}
		currentCamera = Camera.main;
		lastHit = new RaycastHit { point = go.transform.position, collider = collider };
		if (hovered != go) Notify(hovered, "OnHover", false);
		hovered = go;
		Notify(go, "OnHover", true);
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		if (clicked == go && Time.realtimeSinceStartup < clickTime + 0.35f) Notify(go, "OnDoubleClick", null);
		clicked = go;
		clickTime = Time.realtimeSinceStartup;
		selectedObject = go;
	}

	// Stand-in only: a mouse drag that starts on go and moves by delta (pixels), reported in steps of 10 as NGUI's OnDrag.
	public static void Drag(GameObject go, Vector2 delta) {
		if (!go.activeInHierarchy || !go.GetComponent<Collider>().enabled) {
			Debug.Log("UICamera: " + Engine.PathOf(go) + " can't be dragged (inactive or collider disabled)");
			return;
		}
		Vector3 p = go.transform.position - Camera.main.transform.position;
		// Unity's Input.mousePosition is read-only, and only this stub lets it be set.
		Input.mousePosition = new Vector3(p.x + Screen.width / 2f, p.y + Screen.height / 2f, 0);
		Notify(go, "OnPress", true);
		int steps = Mathf.CeilToInt(Mathf.Max(Mathf.Abs(delta.x), Mathf.Abs(delta.y)) / 10f);
		Vector2 step = new Vector2(delta.x / steps, delta.y / steps);
		for (int i = 0; i < steps; i++) {
			Input.mousePosition += step;
			Notify(go, "OnDrag", step);
		}
		Notify(go, "OnPress", false);
	}

	static void Notify(GameObject go, string message, object arg) {
		if (go == null || !go.activeInHierarchy) return;
		go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		if (genericEventHandler != null && genericEventHandler != go) genericEventHandler.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}
}
