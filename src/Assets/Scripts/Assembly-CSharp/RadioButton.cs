/*
 * Implements mutually exclusive option buttons. Every instance registers in a static dictionary
 * keyed by collectionID, and selecting one deselects the others with the same ID. A press disables
 * the collider and tweens the label and selection sprite, and that tween's completion calls
 * SetSelected(true), which clears the rest of the group and settles the animation. Hover and press
 * are ignored while the collider is disabled, as it is for the selected button.
 */
using System.Collections.Generic;
using UnityEngine;

public class RadioButton : MonoBehaviour
{
	protected tk2dTextMesh _label;
	protected tk2dSprite _selectedSprite;
	protected tk2dSprite _selectedBg;
	
	public Color labelHoverColour;
	public Color labelPressedColour;
	public float selectedHoverAlpha;
	public float selectedPressedAlpha;
	
	private bool _hasStarted;
	private bool _isSelected;
	private Color _labelStartColour;
	public string collectionID = "default";
	/// <summary>
	/// Shared by every instance; removing a button leaves its group's list in place, even when it
	/// becomes empty.
	/// </summary>
	protected static Dictionary<string, List<RadioButton>> _collection = new Dictionary<string, List<RadioButton>>();
	
	public bool isSelected
	{
		get { return _isSelected; }
	}
	
	/// <summary>
	/// Can run early from SetData, OnPress or OnHover; the _hasStarted guard keeps a button from
	/// registering twice.
	/// </summary>
	virtual protected void Start()
	{
		if (_hasStarted) {
			return;
		}
		
		_label = transform.FindChild("Text Label").GetComponent<tk2dTextMesh>();
		_selectedSprite = transform.FindChild("Selected").GetComponent<tk2dSprite>();
		_selectedBg = transform.FindChild("Background").GetComponent<tk2dSprite>();
		
		_labelStartColour = _label.color;
		// The selection sprite starts hidden and fully transparent so the first tween fades it in
		// from 0.
		_selectedSprite.gameObject.SetActive(false);
		
		Color colour = _selectedSprite.color;
		colour.a = 0;
		_selectedSprite.color = colour;
		
		addButton(collectionID, this);
		
		_hasStarted = true;
	}
	
	public void SetData(string label, bool isSelected = false)
	{
		if (!_hasStarted) {
			Start();
		}
		
		_label.text = label;
		// maxChars is set to the text length so the whole label fits, e.g. 3 for "Yes".
		_label.maxChars = label.Length;
		// Applies the state at once, without tweens and without touching other buttons in the
		// group.
		_isSelected = isSelected;
		GetComponent<Collider>().enabled = !isSelected;
		_selectedSprite.gameObject.SetActive(isSelected);
		
		Color colour = _selectedSprite.color;
		colour.a = isSelected ? 1 : 0;
		_selectedSprite.color = colour;
	}
	
	public void SetSelected(bool isSelected)
	{
		// A call with the current state returns here, which also ends the recursion through the
		// static SetSelected.
		if (isSelected == _isSelected) {
			return;
		}
		
		// Runs before _isSelected changes: deselected peers return at once, and a selected peer
		// deselects, its own pass over the group stopping at buttons whose state already matches
		// false.
		SetSelected(collectionID, this);
		_isSelected = isSelected;
		
		// Disable hover colliders
		GetComponent<Collider>().enabled = !isSelected;
		
		// Animate Label
		iTween.Stop(_label.gameObject);
		// On either change the label returns to its start colour from the pressed or hover colour.
		iTween.ValueTo(_label.gameObject, iTween.Hash("from", _label.color, "to", _labelStartColour, "time", 0.15f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "LabelColourUpdate", "onupdatetarget", gameObject));
		
		// Animate Selected Sprite
		float alpha = isSelected ? 1 : 0;
		_selectedSprite.gameObject.SetActive(true);
		iTween.Stop(_selectedSprite.gameObject);
		// Tweens alpha to 1 or 0; SelectedAlpaComplete deactivates the sprite once it reaches 0.
		iTween.ValueTo(_selectedSprite.gameObject, iTween.Hash("from", _selectedSprite.color.a, "to", alpha, "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "SelectedAlphaUpdate", "onupdatetarget", gameObject, "oncomplete", "SelectedAlpaComplete", "oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Flashes the selection sprite: 0.3 s up to full alpha, then HighlightAlpaComplete waits 0.2 s
	/// and fades it out over 0.3 s.
	/// </summary>
	public void Highlight()
	{
		// Animate Selected Sprite
		_selectedSprite.gameObject.SetActive(true);
		iTween.Stop(_selectedSprite.gameObject);
		iTween.ValueTo(_selectedSprite.gameObject, iTween.Hash("from", _selectedSprite.color.a, "to", 1, "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "SelectedAlphaUpdate", "onupdatetarget", gameObject, "oncomplete", "HighlightAlpaComplete", "oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Stops this button's tweens, unregisters it and destroys its GameObject; OnDestroy then calls
	/// removeButton again, which finds nothing to remove.
	/// </summary>
	virtual public void Destroy()
	{
		if (_label) {
			iTween.Stop(_label.gameObject);
		}
		if (_selectedSprite) {
			iTween.Stop(_selectedSprite.gameObject);
		}
		removeButton(collectionID, this);
		GameObject.Destroy(gameObject);
	}
	
	// Destroyed with its scene or parent, without Destroy above
	private void OnDestroy()
	{
		removeButton(collectionID, this);
	}
	
	/// <summary>
	/// Creates the group's list on first use and appends the button; nothing checks whether it is
	/// already listed.
	/// </summary>
	protected static void addButton(string id, RadioButton btn)
	{
		List<RadioButton> btns;
		
		if (!_collection.ContainsKey(id)) {
			btns = new List<RadioButton>();
			_collection.Add(id, btns);
		}
		else {
			btns = _collection[id];
		}
		
		btns.Add(btn);
		_collection[id] = btns;
	}
	
	/// <summary>
	/// Unknown IDs are ignored, and List.Remove leaves the list unchanged when the button isn't in
	/// it.
	/// </summary>
	protected static void removeButton(string id, RadioButton btn)
	{
		if (!_collection.ContainsKey(id)) {
			return;
		}
		
		List<RadioButton> btns = _collection[id];
		btns.Remove(btn);
		_collection[id] = btns;
	}
	
	protected static void SetSelected(string id, RadioButton selectedBtn)
	{
		if (_collection.ContainsKey(id)) {
			List<RadioButton> btns = _collection[id];
			int count = btns.Count;
			for (int i = 0; i < count; i++) {
				RadioButton btn = btns[i];
				
				if (btn != selectedBtn) {
					btn.SetSelected(false);
				}
			}
		}
	}
	
	private void SelectedAlphaUpdate(float value)
	{
		_selectedSprite.SetSpriteAlpha(value);
	}
	
	private void SelectedAlpaComplete()
	{
		// Hides the sprite only when it ended fully transparent, so a fade-in stays visible.
		if (_selectedSprite.color.a == 0) {
			_selectedSprite.gameObject.SetActive(false);
		}
	}
	
	private void LabelColourUpdate(Color value)
	{
		_label.SetTextMeshColour(value);
	}
	
	private void PressedComplete()
	{
		// Reached when the 0.15 s press tween finishes.
		SetSelected(true);
	}
	
	private void HighlightAlpaComplete()
	{
		// Animate Selected Sprite
		_selectedSprite.gameObject.SetActive(true);
		iTween.Stop(_selectedSprite.gameObject);
		iTween.ValueTo(_selectedSprite.gameObject, iTween.Hash("from", _selectedSprite.color.a, "to", 0, "time", 0.3f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "SelectedAlphaUpdate", "onupdatetarget", gameObject, "oncomplete", "SelectedAlpaComplete", "oncompletetarget", gameObject));
	}
	
	public void OnPress(bool isPressed)
	{
		// A disabled collider, set on press and while selected, blocks further press and hover
		// handling; a release does nothing here.
		if (enabled && GetComponent<Collider>().enabled) {
			// Start
			if (!_hasStarted) {
				Start();
			}
			
			if (isPressed) {
				// Disable further input
				GetComponent<Collider>().enabled = false;
				
				// Animate Label
				iTween.Stop(_label.gameObject);
				iTween.ValueTo(_label.gameObject, iTween.Hash("from", _label.color, "to", labelPressedColour, "time", 0.15f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "LabelColourUpdate", "onupdatetarget", gameObject));
				
				// Animate Selected Sprite
				_selectedSprite.gameObject.SetActive(true);
				iTween.Stop(_selectedSprite.gameObject);
				iTween.ValueTo(_selectedSprite.gameObject, iTween.Hash("from", _selectedSprite.color.a, "to", selectedPressedAlpha, "time", 0.15f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "SelectedAlphaUpdate", "onupdatetarget", gameObject, "oncomplete", "PressedComplete", "oncompletetarget", gameObject));
			}
		}
	}

	public void OnHover(bool isOver)
	{
		if (enabled && GetComponent<Collider>().enabled) {
			// Start
			if (!_hasStarted) {
				Start();
			}
			
			Color colour = labelHoverColour;
			float alpha = selectedHoverAlpha;
			
			// When the pointer leaves, the start colour comes back and the sprite fades to 0,
			// after which it is deactivated.
			if (!isOver) {
				colour = _labelStartColour;
				alpha = 0;
			}
			
			// Animate Label
			iTween.Stop(_label.gameObject);
			iTween.ValueTo(_label.gameObject, iTween.Hash("from", _label.color, "to", colour, "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "LabelColourUpdate", "onupdatetarget", gameObject));
			
			// Animate Selected Sprite
			_selectedSprite.gameObject.SetActive(true);
			iTween.Stop(_selectedSprite.gameObject);
			iTween.ValueTo(_selectedSprite.gameObject, iTween.Hash("from", _selectedSprite.color.a, "to", alpha, "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "SelectedAlphaUpdate", "onupdatetarget", gameObject, "oncomplete", "SelectedAlpaComplete", "oncompletetarget", gameObject));
		}
	}
}
