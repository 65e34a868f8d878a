// Stand-in for SimpleJSON (the Unity wiki JSON library): objects, arrays and string values; indexing a missing key or index gives a
// placeholder that makes the path on its first write. Values are kept as strings; parsing is done by System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON {
	public class JSONNode {
		public virtual JSONNode this[string key] { get { return null; } set { } }
		public virtual JSONNode this[int index] { get { return null; } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string key, JSONNode item) { }
		public virtual JSONNode Remove(int index) { return null; }

		public int AsInt {
			get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		public float AsFloat {
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		public bool AsBool {
			get { bool v; return bool.TryParse(Value, out v) ? v : Value.Length > 0; }
			set { Value = value ? "true" : "false"; }
		}

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		// A missing key reads as null.
		public static implicit operator string(JSONNode d) { return d == null || d is JSONLazyCreator ? null : d.Value; }
	}

	public class JSONClass : JSONNode {
		Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key] {
			// A missing key gives a new JSONLazyCreator, which compares unequal to null in this
			// stub, unlike SimpleJSON, whose == makes a lazy creator equal null; here only the
			// conversion to string reads it as null.
			get { return m_Dict.ContainsKey(key) ? m_Dict[key] : new JSONLazyCreator(this, key); }
			set { m_Dict[key] = value; }
		}
		public override int Count { get { return m_Dict.Count; } }
		public override void Add(string key, JSONNode item) { m_Dict[key] = item; }
		public override string ToString() {
			return "{" + string.Join(",", m_Dict.Select(p => JsonSerializer.Serialize(p.Key) + ":" + p.Value.ToString())) + "}";
		}
	}

	public class JSONArray : JSONNode {
		List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int index] {
			get { return index >= 0 && index < m_List.Count ? m_List[index] : new JSONLazyCreator(this, null); }
			set { if (index >= 0 && index < m_List.Count) m_List[index] = value; else m_List.Add(value); }
		}
		public override int Count { get { return m_List.Count; } }
		public override void Add(string key, JSONNode item) { m_List.Add(item); }
		public override JSONNode Remove(int index) {
			if (index < 0 || index >= m_List.Count) return null;
			JSONNode item = m_List[index];
			m_List.RemoveAt(index);
			return item;
		}
		public override string ToString() { return "[" + string.Join(",", m_List) + "]"; }
	}

	public class JSONData : JSONNode {
		string m_Data;

		public JSONData(string data) { m_Data = data; }
		public override string Value { get { return m_Data; } set { m_Data = value; } }
		public override string ToString() { return JsonSerializer.Serialize(m_Data); }
	}

	// Stands for a key (or, with key null, an index) not yet in its parent; a write puts the path into the parent.
	class JSONLazyCreator : JSONNode {
		JSONNode m_Node;
		string m_Key;

		public JSONLazyCreator(JSONNode node, string key) { m_Node = node; m_Key = key; }

		public override JSONNode this[string key] { get { return new JSONLazyCreator(this, key); } set { Add(key, value); } }
		public override JSONNode this[int index] { get { return new JSONLazyCreator(this, null); } set { Add(null, value); } }
		public override string Value { set { m_Node.Add(m_Key, new JSONData(value)); } }
		public override void Add(string key, JSONNode item) {
			JSONNode node = key == null ? (JSONNode)new JSONArray() : new JSONClass();
			node.Add(key, item);
			m_Node.Add(m_Key, node);
		}
	}

	public static class JSON {
		public static JSONNode Parse(string aJSON) { return Read(JsonDocument.Parse(aJSON).RootElement); }

		static JSONNode Read(JsonElement e) {
			JSONNode node;
			if (e.ValueKind == JsonValueKind.Object) {
				node = new JSONClass();
				foreach (JsonProperty p in e.EnumerateObject()) node.Add(p.Name, Read(p.Value));
			} else if (e.ValueKind == JsonValueKind.Array) {
				node = new JSONArray();
				foreach (JsonElement item in e.EnumerateArray()) node.Add(null, Read(item));
			} else node = new JSONData(e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText());
			return node;
		}
	}
}
