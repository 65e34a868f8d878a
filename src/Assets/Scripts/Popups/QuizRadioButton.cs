/*
 * A quiz answer button that fades, tints and scales tk2d child sprites with iTween, grouped with
 * its sibling answers through a static dictionary keyed by collectionID. Start caches the child
 * nodes, hides everything and registers the button in its group. SetData then fills the label from
 * an XML node and sizes the background, popups and collider to the text. Show fades the button in
 * and enables its collider only when the fade ends, so OnPress and OnHover react only after that.
 * Selecting one button deselects every other button in the same group. iTween reports tween
 * progress back by method name to the private alpha and completion callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using UniExtensions;

/// <summary>
/// Button that let's the player select an answer in the quiz
/// </summary>
public class QuizRadioButton : MonoBehaviour {

	/// <summary>
	/// Margin added to the measured text height. For example, a text 23.2 units tall rounds up to
	/// 24, so the button becomes 34 tall.
	/// </summary>
	private const int BUFFER = 10;

	public string collectionID = "quiz";
	/// <summary>
	/// Shared by every instance. A button is added in Start and removed through the public Destroy
	/// method.
	/// </summary>
	private static Dictionary<string, List<QuizRadioButton>> _collection = new Dictionary<string, List<QuizRadioButton>>();

	// Private members ------------------------------------------ //
	private tk2dTextMesh _label;
	private Transform _bg;

	/* Character */
	private Transform _mayor;
	private tk2dSprite _mayorChar;
	private tk2dSprite _mayorBg;

	/* Opponent */
	private Transform _opponent;
	private tk2dSprite _opponentChar;
	private tk2dSprite _opponentBg;

	/* Colors */
	public Color backgroundHideColor;
	public Color backgroundNormalColor;
	public Color backgroundHoverColor;
	public Color backgroundCorrectColor;

	/* Other */
	private bool _hasStarted = false;
	/// <summary>
	/// Only SetSelected and Hide change this flag.
	/// </summary>
	private bool _isSelected = false;
	private bool _isCorrect = false;
	/// <summary>
	/// Set by SetData to the text height plus BUFFER; stays 0 until then.
	/// </summary>
	private int _buttonHeight;
	// --------------------------------------------------------- //

	public bool isSelected {
		get { return _isSelected; }
	}

	public int buttonHeight {
		get { return _buttonHeight; }
	}

	public bool isCorrect {
		get { return _isCorrect; }
		set { _isCorrect = value; }
	}

	/// <summary>
	/// SetData, Hide, OnPress and OnHover call Start directly, possibly before Unity does, so the
	/// flag makes any later call a no-op.
	/// </summary>
	protected virtual void Start() {
		if(_hasStarted) {
			return;
		}
		_hasStarted = true;

		// The collider stays off until ShowComplete, so the button cannot be pressed or hovered
		// while hidden or fading in.
		GetComponent<Collider>().enabled = false;

		// Get graphical nodes
		_label = transform.FindChild( "Text Label" ).GetComponent<tk2dTextMesh>();
		_bg = transform.FindChild( "Background" );
		_mayor = transform.FindChild( "Mayor" );
		_mayorChar = _mayor.FindChild( "Character" ).GetComponent<tk2dSprite>();
		_mayorBg = _mayor.FindChild( "Background" ).GetComponent<tk2dSprite>();
		_opponent = transform.FindChild( "Opponent" );
		_opponentChar = _opponent.FindChild( "Character" ).GetComponent<tk2dSprite>();
		_opponentBg = _opponent.FindChild( "Background" ).GetComponent<tk2dSprite>();

		// Reset stuff
		_bg.GetComponent<Renderer>().material.color = backgroundHideColor;
		_bg.gameObject.SetActive( false );
		Color a = _label.color;
		a.a = 0f;
		_label.color = a;
		_label.gameObject.SetActive( false );

		// Reset popups
		List<tk2dSprite> popupSprites = new List<tk2dSprite>(new tk2dSprite[] {
			_mayorChar,
			_mayorBg,
			_opponentChar,
			_opponentBg
		});
		// The two popup backgrounds take their light colours from SettingsManager, while the
		// character sprites keep their own colour; every sprite gets alpha 0.
		for(int i = 0, count = popupSprites.Count; i < count; i++) {
			tk2dSprite sprite = popupSprites[i];
			a = sprite.color;
			if(sprite == _mayorBg) {
				a = MonoSingleton<SettingsManager>.instance.playerLightColour;
			} else if(sprite == _opponentBg) {
				a = MonoSingleton<SettingsManager>.instance.opponentLightColour;
			}
			a.a = 0f;
			sprite.color = a;
			sprite.gameObject.SetActive( false );
		}
		// The popups start at zero scale so ScaleTo in SetSelected and ShowOpponentChoice can grow
		// them.
		_mayor.transform.localScale = Vector3.zero;
		_opponent.transform.localScale = Vector3.zero;
		if(MonoSingleton<SettingsManager>.instance.chosenGender == GENDER.FEMALE) {
			_mayorChar.SetSprite( "Popups-Quiz-Selected-Mayor-Female" );
		}

		// Add to collection
		addButton( collectionID, this );
	}

	/// <summary>
	/// Start must run first because the cached child references are used below.
	/// </summary>
	public void SetData( XMLNode node ) {
		if(!_hasStarted) {
			Start();
		}
		string buttonStr = node.GetValue( "_text" );
		_label.text = buttonStr;
		// Setting maxChars to the text length lets the whole string render.
		_label.maxChars = buttonStr.Length;
		// bool.Parse accepts only "true" or "false", ignoring case and surrounding whitespace. Any
		// other value, or a missing one, makes it throw.
		isCorrect = bool.Parse( node.GetValue( "@isCorrect._text" ) );

		// Scale height of button according to text label
		Bounds bounds = _label.GetEstimatedMeshBoundsForString( _label.text );
		int height = Mathf.CeilToInt( bounds.size.y );
		_buttonHeight = height + BUFFER;

		// Scale button
		Vector3 scale = _bg.localScale;
		// The background's height is carried on its local z scale.
		scale.z = height + BUFFER;
		_bg.localScale = scale;

		// Move buttons down
		float yPos = -1f - height * 0.5f;
		Vector3 pos = _bg.transform.localPosition;
		pos.y = yPos;
		_bg.transform.localPosition = pos;
		pos = _mayor.transform.localPosition;
		pos.y = yPos;
		_mayor.transform.localPosition = pos;
		pos = _opponent.transform.localPosition;
		pos.y = yPos;
		_opponent.transform.localPosition = pos;

		// Adjust collider size
		BoxCollider collider = (BoxCollider)GetComponent<Collider>();
		Vector3 size = collider.size;
		// The collider matches the background: buttonHeight tall and centred at yPos.
		size.y = _buttonHeight;
		collider.size = size;
		Vector3 center = collider.center;
		center.y = yPos;
		collider.center = center;
	}

	public virtual void SetSelected( bool isSelected ) {
		// The early return keeps repeated calls from restarting tweens. It also stops the group
		// loop from recursing, because it calls SetSelected(false) on buttons that are already
		// deselected.
		if(isSelected == _isSelected) {
			return;
		}
		// The other buttons in the group are deselected before this one changes its own state.
		SetSelected( collectionID, this );
		_isSelected = isSelected;
		// A selected button cannot be pressed or hovered again until it is deselected.
		GetComponent<Collider>().enabled = !isSelected;

		// Change color
		Color color = isSelected ? backgroundHoverColor : backgroundNormalColor;
		iTween.Stop( _bg.gameObject );
		iTween.ColorTo( _bg.gameObject, iTween.Hash(
			"color", color,
			"time", 0.3f,
			"easetype", iTween.EaseType.easeOutQuad
			) );

		// Mayor scale
		Vector3 scale = isSelected ? Vector3.one : Vector3.zero;
		iTween.EaseType ease = isSelected ? iTween.EaseType.easeOutElastic : iTween.EaseType.easeOutQuad;
		float t = isSelected ? 0.6f : 0.3f;
		float delay = isSelected ? 0.1f : 0f;
		iTween.ScaleTo( _mayor.gameObject, iTween.Hash(
			"scale", scale,
			"time", t,
			"delay", delay,
			"easetype", ease
			) );

		// Mayor char opacity
		float alpha = isSelected ? 1 : 0;
		// The sprite is activated in both directions so the fade is visible. SetSelectedComplete
		// deactivates it again if the fade ended at alpha 0.
		_mayorChar.gameObject.SetActive( true );
		iTween.Stop( _mayorChar.gameObject );
		iTween.ValueTo( _mayorChar.gameObject, iTween.Hash(
			"from", _mayorChar.color.a,
			"to", alpha,
			"time", 0.3f,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "MayorCharAlphaUpdate",
			"onupdatetarget", gameObject,
			"oncomplete", "SetSelectedComplete",
			"oncompletetarget", gameObject
			) );

		// Mayor bg opacity
		_mayorBg.gameObject.SetActive( true );
		iTween.Stop( _mayorBg.gameObject );
		iTween.ValueTo( _mayorBg.gameObject, iTween.Hash(
			"from", _mayorBg.color.a,
			"to", alpha,
			"time", 0.3f,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "MayorBgAlphaUpdate",
			"onupdatetarget", gameObject
			) );
	}

	/// <summary>
	/// Flashes the hover colour, then HighlightAlpaComplete returns the background to the normal
	/// colour.
	/// </summary>
	public virtual void Highlight() {
		iTween.Stop( _bg.gameObject );
		iTween.ColorTo( _bg.gameObject, iTween.Hash(
			"color", backgroundHoverColor,
			"time", 0.3f,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "HighlightAlpaComplete", 
			"oncompletetarget", gameObject
			) );
	}

	/// <summary>
	/// The label must already be cached, so Start or SetData has to run first. With the default
	/// speed 0 the fades finish at once.
	/// </summary>
	public void Show( float speed = 0, float delay = 0 ) {
		gameObject.SetActive( true );

		iTween.Stop( _label.gameObject );
		_label.gameObject.SetActive( true );
		iTween.ValueTo( _label.gameObject, iTween.Hash(
			"from", _label.color.a,
			"to", 1,
			"time", speed,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "LabelAlphaUpdate",
			"onupdatetarget", gameObject
			) );

		// ShowComplete runs when this tween ends and enables the collider, so clicks are ignored
		// during the fade-in.
		iTween.Stop( _bg.gameObject );
		_bg.gameObject.SetActive( true );
		iTween.ColorTo( _bg.gameObject, iTween.Hash(
			"color", backgroundNormalColor,
			"time", speed,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "ShowComplete",
			"oncompletetarget", gameObject
			) );
	}

	public void Hide( float speed = 0, float delay = 0 ) {
		// Start does nothing after the first call; here it ensures the node references exist.
		Start();
		// Text
		iTween.Stop( _label.gameObject );
		// When the label fade ends, HideComplete deactivates the whole button.
		iTween.ValueTo( _label.gameObject, iTween.Hash(
			"from", _label.color.a,
			"to", 0,
			"time", speed,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "LabelAlphaUpdate",
			"onupdatetarget", gameObject,
			"oncomplete", "HideComplete",
			"oncompletetarget", gameObject
			) );

		// Bg
		iTween.Stop( _bg.gameObject );
		iTween.ColorTo( _bg.gameObject, iTween.Hash(
			"color", backgroundHideColor,
			"time", speed,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad
			) );

		// Opponent
		HideOpponentChoice( speed, delay );

		// Mayor
		if(!_isSelected) {
			return;
		}
		_isSelected = false;
		iTween.ScaleTo( _mayor.gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"time", speed,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad
			) );

		// Mayor char opacity
		iTween.Stop( _mayorChar.gameObject );
		// The mayor fades always take 0.3, whatever speed is.
		iTween.ValueTo( _mayorChar.gameObject, iTween.Hash(
			"from", _mayorChar.color.a,
			"to", 0,
			"time", 0.3f,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "MayorCharAlphaUpdate",
			"onupdatetarget", gameObject
			) );

		// Mayor bg opacity
		iTween.Stop( _mayorBg.gameObject );
		iTween.ValueTo( _mayorBg.gameObject, iTween.Hash(
			"from", _mayorBg.color.a,
			"to", 0,
			"time", 0.3f,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "MayorBgAlphaUpdate",
			"onupdatetarget", gameObject
			) );
	}

	/// <summary>
	/// The collider is disabled on every button to lock the answers, but only the correct one is
	/// recoloured.
	/// </summary>
	public void HighlightCorrect( float speed = 0, float delay = 0 ) {
		GetComponent<Collider>().enabled = false;

		if(!_isCorrect) {
			return;
		}
		iTween.Stop( _bg.gameObject );
		iTween.ColorTo( _bg.gameObject, iTween.Hash(
			"color", backgroundCorrectColor,
			"time", speed,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad
			) );
	}

	public void ShowOpponentChoice( float speed = 0, float delay = 0 ) {
		// Opponent scale
		_opponent.gameObject.SetActive( true );
		// Scale follows speed, while the two fades below always take 0.3.
		iTween.ScaleTo( _opponent.gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", speed,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutElastic
			) );

		// Opponent char opacity
		_opponentChar.gameObject.SetActive( true );
		iTween.Stop( _opponentChar.gameObject );
		iTween.ValueTo( _opponentChar.gameObject, iTween.Hash(
			"from", _opponentChar.color.a,
			"to", 1,
			"time", 0.3f,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "OpponentCharAlphaUpdate",
			"onupdatetarget", gameObject
			) );

		// Opponent bg opacity
		_opponentBg.gameObject.SetActive( true );
		iTween.Stop( _opponentBg.gameObject );
		iTween.ValueTo( _opponentBg.gameObject, iTween.Hash(
			"from", _opponentBg.color.a,
			"to", 1,
			"time", 0.3f,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "OpponentBgAlphaUpdate",
			"onupdatetarget", gameObject
			) );
	}

	/// <summary>
	/// Hide calls this too, so the opponent popup always shrinks and fades with the button.
	/// </summary>
	public void HideOpponentChoice( float speed = 0, float delay = 0 ) {
		iTween.ScaleTo( _opponent.gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"time", speed,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad
			) );

		// Opponent char opacity
		iTween.Stop( _opponentChar.gameObject );
		iTween.ValueTo( _opponentChar.gameObject, iTween.Hash(
			"from", _opponentChar.color.a,
			"to", 0,
			"time", speed,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "OpponentCharAlphaUpdate",
			"onupdatetarget", gameObject
			) );

		// Opponent bg opacity
		iTween.Stop( _opponentBg.gameObject );
		iTween.ValueTo( _opponentBg.gameObject, iTween.Hash(
			"from", _opponentBg.color.a,
			"to", 0,
			"time", speed,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "OpponentBgAlphaUpdate",
			"onupdatetarget", gameObject
			) );
	}

	public virtual void Destroy() {
		// The button is removed from its group first, so a later selection in the group no longer
		// reaches it.
		removeButton( collectionID, this );
		Destroy( gameObject );
	}

	// Collection Methods --------------------------------------- //
	private static void addButton( string id, QuizRadioButton btn ) {
		List<QuizRadioButton> collection;
		if(!_collection.ContainsKey( id )) {
			collection = new List<QuizRadioButton>();
			_collection.Add( id, collection );
		} else {
			collection = _collection[id];
		}
		collection.Add( btn );
		_collection[id] = collection;
	}

	/// <summary>
	/// An unknown id is ignored, and an emptied list stays in the dictionary.
	/// </summary>
	private static void removeButton( string id, QuizRadioButton btn ) {
		if(!_collection.ContainsKey( id )) {
			return;
		}
		List<QuizRadioButton> collection = _collection[id];
		collection.Remove( btn );
		_collection[id] = collection;
	}

	private static void SetSelected( string id, QuizRadioButton selectedBtn ) {
		if(_collection.ContainsKey( id )) {
			List<QuizRadioButton> collection = _collection[id];
			// The count is cached, which holds because SetSelected(false) on the other buttons
			// does not change the list.
			for(int i = 0, count = collection.Count; i < count; i++) {
				QuizRadioButton btn = collection[i];
				if(btn != selectedBtn) {
					btn.SetSelected( false );
				}
			}
		}
	}
	// ---------------------------------------------------------- //

	// Private Methods ------------------------------------------ //
	private void HighlightAlpaComplete() {
		// The 0.2 delay holds the hover colour briefly before fading back to normal.
		iTween.Stop( _bg.gameObject );
		iTween.ColorTo( _bg.gameObject, iTween.Hash(
			"color", backgroundNormalColor,
			"time", 0.3f,
			"delay", 0.2f,
			"easetype", iTween.EaseType.easeOutQuad
			) );
	}

	/// <summary>
	/// iTween calls these by name with each interpolated value from ValueTo.
	/// </summary>
	private void LabelAlphaUpdate( float value ) {
		_label.SetTextMeshAlpha( value );
	}

	private void MayorCharAlphaUpdate( float value ) {
		_mayorChar.SetSpriteAlpha( value );
	}

	private void MayorBgAlphaUpdate( float value ) {
		_mayorBg.SetSpriteAlpha( value );
	}

	private void OpponentCharAlphaUpdate( float value ) {
		_opponentChar.SetSpriteAlpha( value );
	}

	private void OpponentBgAlphaUpdate( float value ) {
		_opponentBg.SetSpriteAlpha( value );
	}

	/// <summary>
	/// Deactivating the object ends Hide. Show reactivates it.
	/// </summary>
	private void HideComplete() {
		gameObject.SetActive( false );
	}

	private void ShowComplete() {
		GetComponent<Collider>().enabled = true;
	}

	private void PressedComplete() {
		SetSelected( true );
	}

	/// <summary>
	/// Alpha 0 means the tween was a deselection, so both mayor sprites are turned off. After a
	/// selection they stay visible.
	/// </summary>
	private void SetSelectedComplete() {
		if(_mayorChar.color.a == 0f) {
			_mayorChar.gameObject.SetActive( false );
			_mayorBg.gameObject.SetActive( false );
		}
	}

	// ---------------------------------------------------------- //

	// Interaction ---------------------------------------------- //
	private void OnPress( bool isPressed ) {
		// Acts only while the collider is on, which means after Show has finished and while the
		// button is not selected or locked.
		if(enabled && GetComponent<Collider>().enabled) {
			if(!_hasStarted) {
				Start();
			}
			if(isPressed) {
				// Acts on the press-down event only; releases are ignored.
				GetComponent<Collider>().enabled = false;
				SetSelected( true );
			}
		}
	}

	private void OnHover( bool isOver ) {
		if(enabled && GetComponent<Collider>().enabled) {
			if(!_hasStarted) {
				Start();
			}
			// Entering tints the background to the hover colour and leaving restores the normal
			// colour. A selected button keeps its colour because its collider is off.
			Color color = backgroundHoverColor;
			if(!isOver) {
				color = backgroundNormalColor;
			}
			iTween.Stop( _bg.gameObject );
			iTween.ColorTo( _bg.gameObject, iTween.Hash(
				"color", color,
				"time", 0.3f,
				"easetype", iTween.EaseType.easeOutQuad
				) );
		}
	}
	// ---------------------------------------------------------- //
}
