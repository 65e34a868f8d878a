// Stand-in for 2D Toolkit's tk2dTextMesh: the text and its colour, with a plain size estimate; nothing is drawn (the host's
// `screen` prints the texts).
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour {
	const float CharWidth = 15, LineHeight = 40; // a plain guess at the fonts' size in world units

	public string text = "";
	public Color color = Color.white;
	public int maxChars = 16;

	public void ForceBuild() { }

	// Width from the longest line, height from the number of lines.
	public Bounds GetEstimatedMeshBoundsForString(string str) {
		string[] lines = str.Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
		return new Bounds(Vector3.zero, new Vector3(longest * CharWidth, lines.Length * LineHeight, 0));
	}
}
