using UnityEngine;

// Sets the text mesh on this object to the GUI text at pathID.valueID, in the chosen language.
public class GUITextFromXML : MonoBehaviour
{
	public string pathID;
	public string valueID = "_text";

	private tk2dTextMesh _mesh;
	private string _value;

	private bool _hasStarted;

	public string value
	{
		get
		{
			Start();
			return _value;
		}
	}

	public void Start()
	{
		if(_hasStarted)
			return;

		_hasStarted = true;

		_mesh = GetComponent<tk2dTextMesh>();
		_value = GuiTextManager.instance.GetValue(pathID + "." + valueID);

		SetText(_value);
	}

	// The text followed by a value, e.g. a building's level
	public void SetPostfixValue(string postfix)
	{
		Start();
		SetText(_value + " " + postfix);
	}

	private void SetText(string text)
	{
		_mesh.text = text;
		_mesh.maxChars = text.Length;
	}
}
