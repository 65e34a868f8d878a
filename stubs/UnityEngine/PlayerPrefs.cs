// Stand-in for UnityEngine.PlayerPrefs (Unity engine): values kept in PlayerPrefs.json in Application.persistentDataPath, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		static Dictionary<string, string> _values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Values {
			get {
				if (_values == null)
					_values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				return _values;
			}
		}

		internal static void Clear() { _values = null; }

		public static void Save() {
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		static void Set(string key, string value) {
			Values[key] = value;
			// Writes the file each time; Unity writes on Save or quit.
			Save();
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void SetString(string key, string value) { Set(key, value); }

		public static string GetString(string key, string defaultValue = "") {
			string v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}
	}
}
