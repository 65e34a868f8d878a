// Stand-in for iTween (Bob Berkebile's tweening plugin): each tween is an iTween component on the tweened object that runs over
// the engine's frames (delay, time, ping-pong loop; linear in place of the ease shapes), sets the end value exactly at the end and
// sends onstart/onupdate/oncomplete with their params to their targets or to the tweened object.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeInExpo, easeOutExpo, easeInOutExpo, easeOutElastic }
	public enum LoopType { none, pingPong }

	string type;
	Hashtable args;
	float delay, time, elapsed;
	bool isRunning, isDone, isLocal;
	float[] from, to;
	Vector3[] path;

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		for (int i = 0; i < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, "color"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }

	// Puts the object at the given position now and tweens it back to where it was.
	public static void MoveFrom(GameObject target, Hashtable args) {
		bool local = Equals(args["islocal"], true);
		Vector3 was = local ? target.transform.localPosition : target.transform.position;
		if (local) target.transform.localPosition = Override(was, args); else target.transform.position = Override(was, args);
		args["position"] = was;
		MoveTo(target, args);
	}

	public static void Stop(GameObject target) {
		foreach (iTween tween in target.GetComponents<iTween>()) tween.Dispose();
	}

	static void Launch(GameObject target, Hashtable args, string type) {
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.args = args;
		tween.delay = Number(args, "delay", 0);
		tween.time = Number(args, "time", 1);
		tween.isLocal = Equals(args["islocal"], true);
	}

	static float Number(Hashtable args, string key, float value) { return args.Contains(key) ? Convert.ToSingle(args[key]) : value; }

	static Vector3 Override(Vector3 v, Hashtable args) {
		return new Vector3(Number(args, "x", v.x), Number(args, "y", v.y), Number(args, "z", v.z));
	}

	static float[] Numbers(object value) {
		if (value is Color) { Color c = (Color)value; return new float[] { c.r, c.g, c.b, c.a }; }
		if (value is Vector3) { Vector3 v = (Vector3)value; return new float[] { v.x, v.y, v.z, 0 }; }
		return new float[] { Convert.ToSingle(value), 0, 0, 0 };
	}

	void Update() {
		if (isDone || args == null) return; // a copy made by Instantiate has no tween of its own
		delay -= Time.deltaTime;
		if (delay > 0) return;
		if (!isRunning) Begin();
		elapsed += Time.deltaTime;
		float percent = time > 0 ? Mathf.Min(1, elapsed / time) : 1;
		Apply(percent);
		if (isDone || percent < 1) return;
		if (Equals(args["looptype"], LoopType.pingPong)) {
			float[] swap = from; from = to; to = swap;
			elapsed = 0;
			return;
		}
		Dispose();
		Send("oncomplete", args["oncompleteparams"]);
	}

	// Start values are taken when the delay is over; a newer tween of the same kind replaces a running one.
	void Begin() {
		isRunning = true;
		foreach (iTween other in GetComponents<iTween>())
			if (other != this && other.isRunning && other.type == type && type != "value") other.Dispose();
		Transform t = transform;
		if (type == "color") {
			from = Numbers(GetComponent<Renderer>().material.color);
			to = Numbers(args["color"]);
		} else if (type == "value") {
			from = Numbers(args["from"]);
			to = Numbers(args["to"]);
		} else {
			Vector3 now = type == "scale" ? t.localScale : type == "rotate" ? (isLocal ? t.localEulerAngles : t.eulerAngles) : (isLocal ? t.localPosition : t.position);
			string key = type == "scale" ? "scale" : "position";
			from = Numbers(now);
			to = Numbers(args.Contains(key) ? args[key] : Override(now, args));
			path = args["path"] as Vector3[]; // the callers' "movetopath" is false: the path starts at its first node
		}
		Send("onstart", args["onstartparams"]);
	}

	void Apply(float percent) {
		float[] n = new float[4];
		for (int i = 0; i < 4; i++) n[i] = from[i] + (to[i] - from[i]) * percent;
		Vector3 v = new Vector3(n[0], n[1], n[2]);
		object param = args["onupdateparams"];
		if (type == "move" && path != null) {
			float f = percent * (path.Length - 1);
			int i = Mathf.Min((int)f, path.Length - 2);
			v = path[i] + (path[i + 1] - path[i]) * (f - i);
		}
		if (type == "move") { if (isLocal) transform.localPosition = v; else transform.position = v; }
		else if (type == "scale") transform.localScale = v;
		else if (type == "rotate") { if (isLocal) transform.localEulerAngles = v; else transform.eulerAngles = v; }
		else if (type == "color") GetComponent<Renderer>().material.color = new Color(n[0], n[1], n[2], n[3]);
		else param = args["from"] is Color ? (object)new Color(n[0], n[1], n[2], n[3]) : n[0];
		Send("onupdate", param);
	}

	void Send(string callback, object param) {
		string method = args[callback] as string;
		GameObject target = args.Contains(callback + "target") ? (GameObject)args[callback + "target"] : gameObject;
		if (method != null && target != null) target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
	}

	void Dispose() {
		isDone = true;
		Destroy(this);
	}
}
