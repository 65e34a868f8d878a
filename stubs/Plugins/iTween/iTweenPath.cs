// Stand-in for iTweenPath (iTween's path component): a named list of nodes placed in the scene, fetched by name for iTween's "path".
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour {
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	static List<iTweenPath> paths = new List<iTweenPath>();

	void OnEnable() { paths.Add(this); }
	void OnDisable() { paths.Remove(this); }

	public static Vector3[] GetPath(string requestedName) {
		foreach (iTweenPath p in paths)
			if (string.Equals(p.pathName, requestedName, StringComparison.OrdinalIgnoreCase)) return p.nodes.ToArray();
		Debug.Log("No path with that name exists! Are you sure you wrote it correctly?");
		return null;
	}
}
