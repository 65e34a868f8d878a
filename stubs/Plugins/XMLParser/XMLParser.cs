// Stand-in for the XMLParser plugin (XMLParser, XMLNode, XMLNodeList), on System.Xml: a node is a Hashtable of "@attribute" and
// "_text" to strings and of each child element name to an XMLNodeList, walked by paths such as "data.0.incident", "title._text",
// "@id", "button.(@id==OK).label._text", "general.time.month.(@id == 3)._text" or "button(@id==OK)".
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

public class XMLParser {
	// The top-level elements become the lists of the returned node.
	public XMLNode Parse(string content) {
		return Read(XElement.Parse("<root>" + Regex.Replace(content, @"<\?xml.*?\?>", "") + "</root>"));
	}

	// The node's children and text as XML, which Parse(string) reads back into a node like this one.
	public string Parse(XMLNode rootNode) {
		return string.Concat(new XElement("root", Content(rootNode)).Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting)));
	}

	static XMLNode Read(XElement element) {
		XMLNode node = new XMLNode();
		foreach (XAttribute a in element.Attributes()) node["@" + a.Name.LocalName] = a.Value;
		foreach (XElement child in element.Elements()) {
			XMLNodeList list = node[child.Name.LocalName] as XMLNodeList;
			if (list == null) node[child.Name.LocalName] = list = new XMLNodeList();
			list.Add(Read(child));
		}
		node["_text"] = string.Concat(element.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
		return node;
	}

	static IEnumerable<object> Content(XMLNode node) {
		foreach (DictionaryEntry e in node) {
			string key = (string)e.Key;
			XMLNodeList list = e.Value as XMLNodeList;
			if (list != null) foreach (XMLNode child in list) yield return new XElement(key, Content(child));
			else if (key[0] == '@') yield return new XAttribute(key.Substring(1), e.Value);
			else yield return e.Value;
		}
	}
}

public class XMLNodeList : ArrayList {
}

public class XMLNode : Hashtable {
	static Regex Dot = new Regex(@"\.(?![^(]*\))");
	static Regex Selector = new Regex(@"^(\w*)\s*\(\s*@(\w+)\s*==\s*(.*?)\s*\)$");

	public XMLNodeList GetNodeList(string path) { return GetObject(path) as XMLNodeList; }
	public XMLNode GetNode(string path) { return GetObject(path) as XMLNode; }
	public string GetValue(string path) { return GetObject(path) as string; }

	// Sets key ("@attribute" or "_text") on this node (path "") or on the first node of the child list path, made when missing.
	public void SetValue(string path, string key, string value) {
		XMLNode node = path.Length == 0 ? this : GetNode(path + ".0");
		if (node == null) this[path] = new XMLNodeList { (node = new XMLNode()) };
		node[key] = value;
	}

	public void SetTextValue(string path, string value) { SetValue(path, "_text", value); }

	// A name after a list looks into its first node, a number picks a node, "(@attr==value)" the first node with that attribute.
	// A missing step gives null; a value met before the end of the path is the result ("@isCorrect._text").
	object GetObject(string path) {
		object current = this;
		foreach (string step in Dot.Split(path)) {
			if (current is string) return current;
			Match m = Selector.Match(step);
			XMLNodeList list = current as XMLNodeList;
			int index;
			if (m.Success) {
				if (m.Groups[1].Length > 0) list = Child(current, m.Groups[1].Value) as XMLNodeList;
				current = list == null ? null : list.Cast<XMLNode>().FirstOrDefault(n => (n["@" + m.Groups[2].Value] as string) == m.Groups[3].Value);
			} else if (list != null && int.TryParse(step, out index)) {
				current = index < list.Count ? list[index] : null;
			} else {
				current = Child(current, step);
			}
			if (current == null) return null;
		}
		return current;
	}

	static object Child(object current, string name) {
		XMLNodeList list = current as XMLNodeList;
		XMLNode node = list == null ? current as XMLNode : list.Count > 0 ? (XMLNode)list[0] : null;
		return node == null ? null : node[name];
	}
}
