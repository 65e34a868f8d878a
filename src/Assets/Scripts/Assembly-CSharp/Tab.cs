/*
 * Shows a localised label, fetched by pathID plus "." plus valueID, and grows the "Size" child's z
 * scale to the text height plus padding. Init lets callers run this before Unity calls Start;
 * _hasStarted keeps it to one run.
 */
using UnityEngine;

public class Tab : MonoBehaviour
{
	private const int SIZE_BUFFER = 35;

	private tk2dTextMesh _mesh;
	private Transform _size;

	public string pathID;
	public string valueID = "_text";

	private bool _hasStarted;

	private void Start()
	{
		if(_hasStarted)
			return;

		_hasStarted = true;

		_mesh = transform.Find("Text").GetComponent<tk2dTextMesh>();
		_size = transform.Find("Size");

		SetText();
	}

	public void Init()
	{
		Start();
	}

	private void SetText()
	{
		_mesh.text = GuiTextManager.instance.GetValue(pathID + "." + valueID);
		_mesh.maxChars = _mesh.text.Length;

		ResizeBackground();
	}

	private void ResizeBackground()
	{
		// Resize background to size of mesh
		string text = string.Empty;
		// A null text is measured as empty.
		if(_mesh.text != null)
		{
			text = _mesh.text;
		}

		Bounds bounds = _mesh.GetEstimatedMeshBoundsForString(text);
		Vector3 size = _size.localScale;
		// Adds SIZE_BUFFER and another 35 to the rounded-up height, e.g. 42.3 → 43 + 70 = 113.
		size.z = Mathf.CeilToInt(bounds.size.y) + SIZE_BUFFER + 35;
		_size.localScale = size;
	}
}
