/*
 * Drives a text-entry box where an NGUI UIInput handles typing and a tk2d text mesh draws the
 * visible text, which Update copies from the NGUI label every frame. Press and hover events tween
 * the background, frame and label colours. SetErrorLabel swaps the entered text for an error
 * message until the next press restores it. Start may run early from SetLabel, OnPress or OnHover,
 * so it guards itself with _hasStarted, and the other methods rely on the child references it
 * caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputField : MonoBehaviour
{
	private Transform _bg;
	private Transform _frame;
	private tk2dTextMesh _label;
	private UILabel _nguiLabel;
	private UIInput _nguiInput;
	private GUITextFromXML _xmlText;
	
	public Color bgHoverColour;
	public Color bgPressColour;
	public Color frameHoverColour;
	public Color framePressColour;
	
	public Color labelHoverColour;
	public Color labelPressColour;
	public Color labelErrorColour;
	public Color labelErrorHoverColour;
	public Color labelErrorPressColour;
	
	/// <summary>
	/// Read from the scene in Start so that hover-out and release can tween back to them.
	/// </summary>
	private Color _bgNormalColour;
	private Color _frameNormalColour;
	private Color _labelNormalColour;
	
	private bool _hasStarted;
	private bool _isHighlighted;
	private bool _isSelected;
	private bool _isError;
	private string _defaultLabel;
	/// <summary>
	/// The player's text, saved by the first SetErrorLabel call and restored on the next press.
	/// </summary>
	private string _postErrorLabel;
	
	public string label
	{
		get { return nguiInput.value; }
	}
	
	public string defaultLabel
	{
		get { return _defaultLabel; }
	}
	
	public UIInput nguiInput
	{
		get { return _nguiInput; }
	}
	
	private void Start()
	{
		if (_hasStarted) {
			return;
		}
		_hasStarted = true;
		
		// Children are looked up by name; a missing child leaves null here and the following
		// GetComponent or colour reads throw.
		_bg = transform.FindChild("Background");
		_frame = transform.FindChild("Frame");
		_label = transform.FindChild("Label").GetComponent<tk2dTextMesh>();
		_nguiLabel = transform.FindChild("NGUI Label").GetComponent<UILabel>();
		_nguiInput = GetComponent<UIInput>();
		
		_xmlText = _label.GetComponent<GUITextFromXML>();
		
		_bgNormalColour = _bg.GetComponent<Renderer>().material.color;
		_frameNormalColour = _frame.GetComponent<Renderer>().material.color;
		_labelNormalColour = _label.color;
		
		// Setup values
		if (_xmlText != null)
		{
			// The upper-cased XML text becomes both the placeholder and the starting value; Update
			// blanks the value while it still equals this text.
			_defaultLabel = _xmlText.value.ToUpper();
			_nguiInput.defaultText = _nguiInput.value = _defaultLabel;
		}
		
		// Setup NGUI limits
		_label.maxChars = 25;
		// With maxChars 25 the input accepts 24 characters, one fewer than the mesh can show.
		_nguiInput.characterLimit = _label.maxChars - 1;
	}
	
	void Update()
	{
		string textStr = _nguiLabel.text;
		string checkStr = textStr;
		
		// Text containing '|' loses its last character before the comparison, e.g. default "NAME"
		// and text "NAME|" give "NAME", which shows just "|" and clears the input value.
		if (checkStr.Contains("|"))
			checkStr = textStr.Remove(textStr.Length - 1, 1);
		
		if (checkStr == _defaultLabel)
		{
			textStr = "|";
			_nguiInput.value = string.Empty;
		}
		
		_label.text = textStr;
		
		// Enter key
		if (_isSelected && Event.current != null && Event.current.type == EventType.keyDown && Event.current.keyCode == KeyCode.Return)
		{
		}
	}
	
	public void SetLabel(string label)
	{
		Start();
		_nguiInput.value = label;
	}
	
	public void SetErrorLabel(string label)
	{
		// Set label (the player's text is kept from before the first error)
		_nguiInput.isSelected = false;
		// Only the first of several errors in a row saves the text, so later error messages aren't
		// saved as the player's text.
		if (!_isError) _postErrorLabel = _nguiInput.value;
		_isError = true;
		_nguiInput.value = label;
		
		// Animate
		iTween.Stop(_label.gameObject);
		// The label colour is tweened as a value and applied through ColourUpdate.
		iTween.ValueTo(_label.gameObject, iTween.Hash("from", _label.color, "to", labelErrorColour, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "ColourUpdate", "onupdatetarget", gameObject));
	}
	
	public void OnSelect(bool isSelected)
	{
		_isSelected = isSelected;
		Update();
	}
	
	public void OnPress(bool isPressed)
	{
		if (enabled) {
			if (!_hasStarted) {
				Start();
			}
			
			float time = 0.3f;
			
			// All three tweens are stopped first so an earlier hover or error tween doesn't keep
			// running against the new one.
			iTween.Stop(_frame.gameObject);
			iTween.Stop(_bg.gameObject);
			iTween.Stop(_label.gameObject);
			
			if (isPressed) {
				if (_isError) {
					// Reset Error
					_isError = false;
					_nguiInput.value = _postErrorLabel;
				}
				
				iTween.ColorTo(_bg.gameObject, iTween.Hash("color", bgPressColour, "time", time, "easetype", iTween.EaseType.easeOutQuad));
				iTween.ColorTo(_frame.gameObject, iTween.Hash("color", framePressColour, "time", time, "easetype", iTween.EaseType.easeOutQuad));
				iTween.ValueTo(_label.gameObject, iTween.Hash("from", _label.color, "to", labelPressColour, "time", time, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "ColourUpdate", "onupdatetarget", gameObject));
			} else {
				// Releasing returns to the hover or normal look, depending on whether the pointer
				// is still over the field.
				OnHover(_isHighlighted);
			}
		}
	}

	public void OnHover(bool isOver)
	{
		if (enabled) {
			if (!_hasStarted) {
				Start();
			}
			
			float time = 0.3f;
			
			iTween.Stop(_bg.gameObject);
			iTween.Stop(_frame.gameObject);
			iTween.Stop(_label.gameObject);
			
			if (isOver) {
				iTween.ColorTo(_bg.gameObject, iTween.Hash("color", bgHoverColour, "time", time, "easetype", iTween.EaseType.easeOutQuad));
				iTween.ColorTo(_frame.gameObject, iTween.Hash("color", frameHoverColour, "time", time, "easetype", iTween.EaseType.easeOutQuad));
				Color colour = labelHoverColour;
				
				// While an error is shown, hover uses the error variant of the label colour.
				if (_isError)
				{
					colour = labelErrorHoverColour;
				}
				
				iTween.ValueTo(_label.gameObject, iTween.Hash("from", _label.color, "to", colour, "time", time, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "ColourUpdate", "onupdatetarget", gameObject));
			} else {
				iTween.ColorTo(_bg.gameObject, iTween.Hash("color", _bgNormalColour, "time", time, "easetype", iTween.EaseType.easeOutQuad));
				iTween.ColorTo(_frame.gameObject, iTween.Hash("color", _frameNormalColour, "time", time, "easetype", iTween.EaseType.easeOutQuad));
				Color colour = _labelNormalColour;
				
				// Leaving the field during an error returns the label to the error colour rather
				// than the normal one.
				if (_isError)
				{
					colour = labelErrorColour;
				}
				
				iTween.ValueTo(_label.gameObject, iTween.Hash("from", _label.color, "to", colour, "time", time, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "ColourUpdate", "onupdatetarget", gameObject));
			}
			
			_isHighlighted = isOver;
		}
	}
	
	/// <summary>
	/// Receives each tweened colour from the label ValueTo calls named in their onupdate entries.
	/// </summary>
	private void ColourUpdate(Color colour)
	{
		_label.SetTextMeshColour(colour);
	}
}
