// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): data files from Engine.ResourcesPath, blank prefabs and placeholders for the rest.
using System;
using System.IO;

namespace UnityEngine {
	public class TextAsset : Object {
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
		public override string ToString() { return text; }
	}

	public static class Resources {
		// A data file (any extension) gives a TextAsset; "Materials/..." a Material; "Audio/..." an AudioClip;
		// anything else a blank prefab named after its last part, the same object for the same path, whose root
		// carries the class registered in Engine.PrefabRoots.
		public static Object Load(string path) {
			string file = DataFile(path);
			if (file != null) {
				TextAsset asset = new TextAsset(File.ReadAllText(file));
				asset.name = Path.GetFileName(path);
				return asset;
			}
			if (path.StartsWith("Materials/")) return Asset(path, typeof(Material));
			if (path.StartsWith("Audio/")) return Asset(path, typeof(AudioClip));
			return Asset(path, typeof(GameObject));
		}

		static Object Asset(string path, Type type) {
			Object asset;
			if (Engine.prefabs.TryGetValue(path, out asset)) return asset;
			if (type == typeof(GameObject)) {
				GameObject prefab = new GameObject(Path.GetFileName(path));
				prefab.isPrefab = true;
				Type root;
				if (Engine.PrefabRoots.TryGetValue(path, out root)) prefab.AddComponent(root);
				asset = prefab;
			} else {
				asset = (Object)Activator.CreateInstance(type, true);
				asset.name = Path.GetFileName(path);
			}
			Engine.prefabs[path] = asset;
			return asset;
		}

		static string DataFile(string path) {
			string dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path));
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
				if (!file.EndsWith(".meta")) return file;
			return null;
		}
	}
}
