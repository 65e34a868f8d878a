using UnityEngine;

/// <summary>
/// Popup window used in the tutorial.
/// </summary>
public class TutorialPopup : Popup
{
	public const int		ARROW_HEIGHT = 73;
	
	////////////////////////////////////////
	/*
	 * VARIABLES
	 */				
	private const int		SHADOW_SIZE = 10;
	private const int		BODY_BUTTON_BUFFER = 60;
	
	// Main holders
	private Transform		_charHolder;
	private Transform		_popupHolder;
	
	// Buttons
	private Transform		_btn;
	
	// Other elements
	private Transform		_bgShadow;
	private Transform		_arrow;
	private Transform		_arrowShadow;
	private float			_arrowShadowScale = 1;
	
	// Sizes
	private int				_btnHeight;
	
	// Data for opening new incidents
	private XMLNode 		_newNode;
	private float			_charOrgX; // needed for new incindent opening
		
	
	
	
	
	////////////////////////////////////////
	/*
	 * INITIALISATION
	 */	
	public TutorialPopup() : base()
	{
		
	}
	
	protected override void Awake()
	{
		
	}
		
	protected override void Start()
	{
		// ActivateArrowAndPosition can call Start directly before Unity does, so this guard keeps
		// the setup to one run.
		if (_hasStarted == true) return;
		else _hasStarted = true;
		
		// Set references
		_charHolder		= transform.FindChild("Character Holder");
		_popupHolder	= transform.FindChild("Popup Holder");
		
		// The bubble starts at zero scale; OpenBubble later scales it up to one.
		_popupHolder.localScale = Vector3.zero;
		
		// Clicker
		_clicker = transform.FindChild("Clicker");
		_clicker.gameObject.SetActive(false);
				
		// Text
		_body = _popupHolder.FindChild("Text Body").GetComponent<tk2dTextMesh>();
		
		// Bg panel
		_bgPanel = _popupHolder.FindChild("Background/Panel");
		
		// Shadow
		_bgShadow = _popupHolder.FindChild("Background/Panel Shadow");
		
		// Button
		_btn = _popupHolder.FindChild("Button Standard");
		
		// Arrow
		_arrow = _popupHolder.FindChild("Background/Arrow");
		_arrowShadow = _popupHolder.FindChild("Background/Arrow Shadow");
		
		_bgShadow.gameObject.SetActive(false);
		_arrow.gameObject.SetActive(false);
		_arrowShadow.gameObject.SetActive(false);
		
		// Cached before any flip, because each arrow setup multiplies its ±1 scales by this value.
		_arrowShadowScale = _arrowShadow.localScale.x;
		
		// Move this object forward on the z axis
		Vector3 pos =  transform.position;
		pos.z = -2500;
		transform.position = pos;
		
		// Get original sizes for bg
		_bgOrgScale.x = _bgPanel.localScale.x;
		// The panel's height is kept in its z scale (SetBgPanelHeight writes z), so the y of the
		// original size comes from z.
		_bgOrgScale.y = _bgPanel.localScale.z;
		
		// Check if only need to do the internal setup
		if (_node != null) SetupInternal(_node);
	}
	
		
	
	
	
	
	////////////////////////////////////////
	/*
	 * CONTROLS
	 */
	///<summary>
	/// Open(float delay = 0)
	/// 
	/// Open this popup.
	/// </summary>
	public override void Open(float delay = 0)
	{		
		// Move charcter off screen
		Vector3 charPos = _charHolder.localPosition;
		// The character always starts off screen, at ±1600 on the side it already sits on.
		float mag = _charHolder.localPosition.x;
		if (mag < 0) charPos.x = -1600;
		else charPos.x = 1600;
		_charHolder.localPosition = charPos;	
		
		// The slide time scales with distance, capped at 0.8 s. For example, _charOrgX 0 gives
		// 1600 / 1700 ≈ 0.94, so 0.75 s; _charOrgX 200 gives 1800 / 1700, clamped to 1, so 0.8 s.
		float travel = Mathf.Abs(_charOrgX) + Mathf.Abs(charPos.x);
		float ratio = travel / 1700.0f;
		if (ratio > 1.0f) ratio = 1.0f;
		float duration = 0.8f * ratio;
				
		iTween.MoveTo(_charHolder.gameObject, iTween.Hash("x", _charOrgX, "time", duration, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "MoveCharacterComplete", "oncompletetarget", gameObject));
		
		// The bubble starts growing at 80% of the slide, so it appears while the character is
		// still settling.
		OpenBubble(duration * 0.8f);
	}
	
	///<summary>
	/// Close(float delay = 0)
	/// 
	/// Close this popup.
	/// </summary>
	public override void Close(float delay = 0, bool isRemovingIncident = true, bool isRemoving = true)
	{
		// Input is cut before any animation starts, so a second click can't close or trigger
		// again.
		_clicker.gameObject.SetActive(false);
		_btn.GetComponent<Collider>().enabled = false;
		
		DisableButtons();
		
		// Needs _node to be set. Its id is taken off the active incidents unless the caller opts
		// out.
		if (isRemovingIncident == true) IncidentManager.instance.RemoveIncindentFromActive(_node.GetValue("id._text"));
		
		float pos = _charHolder.localPosition.x;
		float moveToPos = 0;
		if (pos < 0) moveToPos = -1600;
		else moveToPos = 1600;
		
		float travel = Mathf.Abs(_charHolder.localPosition.x) + Mathf.Abs(moveToPos);
		float ratio = travel / 1700.0f;
		if (ratio > 1.0f) ratio = 1.0f;
		float duration = 0.8f * ratio;
		
		iTween.MoveTo(_charHolder.gameObject, iTween.Hash("x", moveToPos, "time", duration, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "CloseComplete", "oncompletetarget", gameObject, "oncompleteparams", isRemoving));
		
		// isRedrawing is false, so CloseBubbleComplete does not run and no new content is set up
		// on close.
		CloseBubble(delay + CLOSE_DELAY, false);
	}
	
	// Close speciality
	///<summary>
	/// CheckForContinue(XMLNode newNode)
	/// 
	/// Used to check if we need to contine this popup with somemore content or not.
	/// </summary>
	/// 
	/// <param name="XMLNode">newNode</param>
	/// The node to check if we should continue with or not.
	/// 
	/// <returns>
	///		If the continue is succesful will return true
	/// </returns>
	public bool CheckForContinue(XMLNode newNode)
	{
		// A follow-up node only continues this popup when it names the same person. A null node,
		// or a different person, returns false and lets the caller open or close normally.
		if (newNode != null && newNode.GetValue("person._text") == _node.GetValue("person._text"))
		{
			_newNode = newNode;
			
			// Manipulate if node is playable
			IncidentManipulationManager.CheckIncidentPlayable(_newNode);
			
			// MoveCharacter runs before the bubble closes. CloseBubble with redrawing then chains
			// into CloseBubbleComplete, which sets up _newNode and reopens the bubble.
			MoveCharacter(_newNode);			
			CloseBubble(CLOSE_DELAY, true);
			return true;
		}
		return false;
	}
	
	public override void TriggerCloseClick()
	{
		OKClick();
	}
	
		
	
	
	
	
	////////////////////////////////////////
	/*
	 * SETUP
	 */
	protected override void SetupInternal(XMLNode node)
	{
		isTutorialMode = true;
		
		_node = node;
		
		// Body -------------------------------------------------------
		string str = node.GetValue("body._text");
		
		// Parse other strings
		str = str.Replace("#NAME#", SettingsManager.instance.chosenName);
		
		_body.text = str;
		// maxChars is raised to the string length so the text mesh has room for the whole replaced
		// string.
		_body.maxChars = str.Length;
		
		// Get textmesh sizes
		Bounds b;
		b = _body.GetEstimatedMeshBoundsForString(str);
		// Rounded up so the layout never gives the body less room than its estimated mesh height.
		_bodyHeight = Mathf.CeilToInt(b.size.y);
		
		// Button -----------------------------------------------------
		string btnLabel = node.GetValue("button.(@id==OK)._text");
				
		SetButtonLabel(_btn, btnLabel);
		
		// Check if we should hide the button
		if (btnLabel == string.Empty)
		{
			_btnHeight = 0;
			_btn.gameObject.SetActive(false);
		}
		else
		{
			_btnHeight = BTN_HEIGHT;
			_btn.gameObject.SetActive(true);
		}
						
		// Background - need to be last as depends on other things
		float bgHeight = SetBgPanelHeight();
		
		// Set Heights of body items -------------------------------------
		SetItemsPositions(bgHeight);
		
		// Setup panel position
		Vector2 panelPos = Vector2.zero;
		// float.Parse throws if either attribute is missing or not a number.
		panelPos.x = float.Parse(node.GetValue("panelPosition.@x"));
		panelPos.y = float.Parse(node.GetValue("panelPosition.@y"));
		
		// Setup panel arrow position and rotation
		str = node.GetValue("panelArrowPosition._text");
		// The arrow position text is matched to the enum name after upper-casing. An unknown name
		// makes Enum.Parse throw.
		TUTORIAL_ARROW_POS posType = (TUTORIAL_ARROW_POS)System.Enum.Parse(typeof(TUTORIAL_ARROW_POS), str.ToUpper());
		ActivateArrowAndPosition(posType, panelPos);
		
		// Charcter ---------------------------------------------------
		SetupCharacter(node);
	}
	
	protected void SetButtonLabel(Transform btn, string label)
	{
		tk2dTextMesh text = btn.FindChild("Text").GetComponent<tk2dTextMesh>();
		tk2dTextMesh textShadow = btn.FindChild("Shadow").GetComponent<tk2dTextMesh>();
		
		text.text = textShadow.text = label;
	}
	
	
	
	
	
	private void ActivateArrowAndPosition(TUTORIAL_ARROW_POS posType, Vector2 dataPos)
	{
		if (_hasStarted == false) Start();
	
		_bgShadow.gameObject.SetActive(true);
		_arrow.gameObject.SetActive(true);
		_arrowShadow.gameObject.SetActive(true);
		
		// Need sizes
		float bgHeight = _bgPanel.localScale.z;
		
		// The arrow overlaps the panel edge by this many units.
		int buffer = 8;
		
		// Output holders
		Vector3 panelPos = _popupHolder.transform.localPosition;
		panelPos.x = dataPos.x;
		panelPos.y = dataPos.y;
		
		Vector3 arrowScale = Vector3.one;
		Vector3 arrowPos = _arrow.localPosition;
		Vector3 arrowRot = _arrow.eulerAngles;
		arrowPos.x = 0;
		arrowPos.y = 0;
		
		// Check for all Y modifications first (horizontal mods)
		if (posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_LEFT ||
			posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_MIDDLE ||
			posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_RIGHT)
		{
			// For example, with bgHeight 200 the arrow sits at 100 + 36.5 − 8 = 128.5 above the
			// panel centre. The panel is moved 173 down from dataPos, which leaves the arrow
			// between the panel and the data point.
			arrowPos.y = bgHeight * 0.5f + (ARROW_HEIGHT * 0.5f) - buffer;
			panelPos.y -= (bgHeight * 0.5f) + ARROW_HEIGHT;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_LEFT ||
				posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_MIDDLE ||
				posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_RIGHT)
		{
			arrowPos.y = -(bgHeight * 0.5f) - (ARROW_HEIGHT * 0.5f) + buffer;
			panelPos.y += (bgHeight * 0.5f) + ARROW_HEIGHT;
			
			// Flipped vertically so the arrow points downward from the bottom edge.
			arrowScale.y = -1;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_TOP ||
				posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_TOP)
		{
			// Side arrows sit 30 units in from the panel's top edge.
			arrowPos.y = bgHeight * 0.5f - 30;
			panelPos.y -= bgHeight * 0.5f;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_BTM ||
				posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_BTM)
		{
			arrowPos.y = -(bgHeight * 0.5f) + 30;
			panelPos.y += bgHeight * 0.5f;
			
			arrowScale.x = -1;
		}
		
		// Check for horizontal mods
		if (posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_LEFT ||
			posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_LEFT)
		{
			// The panel moves 313 right and the arrow sits 305 left of the panel centre, so the
			// arrow ends 8 units right of dataPos.x.
			panelPos.x += 313;
			arrowPos.x = -305;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_RIGHT ||
				posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_RIGHT)
		{			
			panelPos.x -= 313;
			
			arrowScale.x = -1;
			arrowPos.x = 305;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_TOP ||
				posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_MIDDLE ||
				posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_BTM)
		{
			arrowScale.y = -1;
			arrowRot.z = 90;			
			// Side arrows are turned 90°. With the panel 444 away and the arrow 364 back, the
			// arrow centre ends 80 units from dataPos.x.
			arrowPos.x = -(364);
			panelPos.x += 444;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_TOP ||
				posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_MIDDLE ||
				posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_BTM)
		{
			arrowRot.z = 90;			
			arrowPos.x = 364;
			panelPos.x -= 444;
		}
		
		_arrow.localScale = arrowScale;
		_arrow.localPosition = arrowPos;
		// Rotation is read and written through eulerAngles (world space), so both sides agree.
		_arrow.eulerAngles = arrowRot;
		
		// Setup shadow arrow
		arrowScale *= _arrowShadowScale;
		_arrowShadow.localScale = arrowScale;
		_arrowShadow.eulerAngles = arrowRot;
		// Placed one unit further back on z so it draws behind the arrow.
		arrowPos.z += 1;
		_arrowShadow.localPosition = arrowPos;
		
		_popupHolder.transform.localPosition = panelPos;
	}
	
	
	
	
	
	private void SetupCharacter(XMLNode node)
	{
		// Check to see if there is already a charcter
		if (_char != null)
		{
			_char.SetHappiness( node.GetValue("personHappiness._text") );
			return;
		}
		
		string id = node.GetValue("person._text");
		if (id == null) return;
		
		// Get personality
		Personality pers = PeopleManager.instance.GetPersonalityByID(id);
		if (pers == null)
		{
			D.Warn("Trying to character, but no personality could be found with the given ID: '" + id + "'");
			return;		
		}
		
		string path			= pers.characterPath;
		
		// Special case - Anne
		if (pers.type == PERSONALITY_TYPE.ANNE) path = AnnePersonality.GetCharacterPath();
		
		// The prefab path must contain "Resources/" and ".prefab". For example,
		// "Assets/Resources/Chars/X.prefab" becomes "Chars/X", the form Resources.Load takes.
		// Without "Resources/", arr[1] throws.
		string[] arr		= path.Split (new string[] { "Resources/" }, System.StringSplitOptions.None);
		string nPath		= arr[1];
		arr					= nPath.Split (new string[] { ".prefab" }, System.StringSplitOptions.None);
		nPath				= arr[0];
		
		GameObject charGO	= (GameObject)Instantiate(Resources.Load(nPath));
		charGO.transform.parent = _charHolder;
		_char				= charGO.GetComponent<Character>();
		_char.transform.localPosition = Vector3.zero;
		Vector3 s			= Vector3.one;
		_char.transform.localScale = s;
		
		// Special case - random characters
		if (_char is RandomGenericCharacter)
		{
			// Setup
			RandomGenericCharacter rand = (RandomGenericCharacter)_char;
			
			// If no characterData for hair is given, means this is a play mode character
			// so just randomise fully
			if (pers.characterData.hairSpriteName == string.Empty) rand.Setup(false);
			else rand.Setup(pers.characterData);
		}

		// Generic setup runs after any hair choice.
		_char.Setup();
		_char.SetHappiness( node.GetValue("personHappiness._text") );
		
		// Set position based on side
		Vector3 charPos = _charHolder.localPosition;
		charPos.x = float.Parse(node.GetValue("personPosition.@x"));
		charPos.y = float.Parse(node.GetValue("personPosition.@y"));
		_charHolder.localPosition = charPos;
		// _charOrgX is the on-screen x that Open slides to and Close slides away from.
		_charOrgX = charPos.x;
		
		// Characters on the right half are mirrored horizontally.
		if (charPos.x > 0)
		{
			s = Vector3.one;
			s.x = -1;
			_charHolder.localScale = s;
		}
		
		_char.gameObject.SetActive(true);
	}
	
	private void MoveCharacter(XMLNode node)
	{
		Vector2 charPos = Vector2.zero;
		charPos.x = float.Parse(node.GetValue("personPosition.@x"));
		charPos.y = float.Parse(node.GetValue("personPosition.@y"));
		// Updated even when no move follows, so later slides still use the new spot.
		_charOrgX = charPos.x;
		
		// only move if different
		if (_charHolder.localPosition.x != charPos.x || _charHolder.localPosition.y != charPos.y)
		{
			// Move into the screen - base time duration on distance to travel
			iTween.Stop(_charHolder.gameObject);
			
			float travel = Mathf.Abs(_charHolder.localPosition.x) + Mathf.Abs(charPos.x);
			float ratio = travel / 1700.0f;
			if (ratio > 1.0f) ratio = 1.0f;
			float duration = 0.8f * ratio;
			
			iTween.MoveTo(_charHolder.gameObject, iTween.Hash("x", charPos.x, "y", charPos.y, "time", duration, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "MoveCharacterComplete", "oncompletetarget", gameObject));
		}
	}
	
	private void MoveCharacterComplete()
	{
		// Clear the scale (prevent any bounce at end
		Vector3 s = Vector3.one;
		// Applies the same mirroring rule as SetupCharacter and resets any scale left over from
		// the tween.
		if (_charHolder.localPosition.x > 0)
		{
			s.x = -1;
		}
		_charHolder.localScale = s;
	}
	
	
	
	
	
	/// <summary>
	/// Height is stacked top to bottom. For example, a body of 100 with no button gives 60 + 100 +
	/// 60 = 220, and the shadow gets 230. A button adds BTN_HEIGHT + 60.
	/// </summary>
	private float SetBgPanelHeight()
	{
		float totalHeight = 0;
	
		// Top Buffer
		totalHeight += BODY_BUTTON_BUFFER;
		
		// Body
		totalHeight += _bodyHeight + BODY_BUTTON_BUFFER;
		
		// Button
		if (_btnHeight > 0)
		{
			totalHeight += _btnHeight + BODY_BUTTON_BUFFER;
		}
		
		// Set central panels	
		Vector3 panelScale = _bgPanel.localScale;
		panelScale.z = totalHeight;
		_bgPanel.localScale = panelScale;
		
		// Set shadow
		panelScale = _bgShadow.localScale;
		panelScale.z = totalHeight + SHADOW_SIZE;
		_bgShadow.localScale = panelScale;
		
		return totalHeight;
	}
	
	
	
	
	
	private void SetItemsPositions(float panelHeight)
	{
		// Layout walks down from the panel's top edge. With height 220, the body gets y 110 − 60 =
		// 50.
		float posY = panelHeight * 0.5f;
		Vector3 p;
		
		// Buffer
		posY -= BODY_BUTTON_BUFFER;
		
		// Body
		p = _body.transform.localPosition;
		p.y = posY;
		_body.transform.localPosition = p;
		posY -= _bodyHeight;
						
		// Button
		if (_btnHeight > 0)
		{			
			posY -= BODY_BUTTON_BUFFER;
			// The button's y is its centre, so half its height is taken before placing it and half
			// after.
			posY -= _btnHeight * 0.5f;
			
			p = _btn.transform.localPosition;
			p.y = posY;
			_btn.transform.localPosition = p;
			posY -= (_btnHeight * 0.5f);
		}
	}
	
	
	
	
	
	///<summary>
	/// CloseBubble(float delay = 0, bool isRedrawing = true)
	/// 
	/// Closes the bubble popup
	/// 
	/// <param name="float">delay</param>
	/// Delay before closing.
	/// 
	/// <param name="bool">isRedrawing</param>
	/// If should redraw again.
	/// </summary>
	private void CloseBubble(float delay = 0, bool isRedrawing = true)
	{
		_clicker.gameObject.SetActive(false);
		_btn.GetComponent<Collider>().enabled = false;
		
		// Stops any running scale tween so a close overrides an open still in progress.
		iTween.Stop(_popupHolder.gameObject);
		
		if (isRedrawing)
		{
			iTween.ScaleTo(_popupHolder.gameObject, iTween.Hash("scale", Vector3.zero, "time", animSpeedClose, "delay", delay, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "CloseBubbleComplete", "oncompletetarget", gameObject));
		}
		else
		{
			iTween.ScaleTo(_popupHolder.gameObject, iTween.Hash("scale", Vector3.zero, "time", animSpeedClose, "delay", delay, "easetype", iTween.EaseType.easeInQuad));
		}
	}
	
	///<summary>
	/// OpenBubble(float delay = 0)
	/// 
	/// Opens the bubble popup
	/// 
	/// <param name="float">delay</param>
	/// Delay before displaying.
	/// </summary>
	private void OpenBubble(float delay = 0)
	{
		iTween.Stop(_popupHolder.gameObject);
		iTween.ScaleTo(_popupHolder.gameObject, iTween.Hash("scale", Vector3.one, "time", animSpeedOpen, "delay", delay, "easetype", iTween.EaseType.easeOutExpo, "oncomplete", "OpenBubbleComplete", "oncompletetarget", gameObject));
	}
	
	private void CloseBubbleComplete()
	{		
		// Only the collider comes back here; the clicker returns in OpenBubbleComplete once the
		// bubble is fully open.
		_btn.GetComponent<Collider>().enabled = true;
		// _newNode was set by CheckForContinue before this close started.
		SetupInternal(_newNode);
		OpenBubble();
	}
	
	private void OpenBubbleComplete()
	{
		// With no button, no click input is enabled after opening.
		if (_btnHeight == 0) return;
		_btn.GetComponent<Collider>().enabled = true;
		_clicker.gameObject.SetActive(true);
	}
	
	private void OKClick()
	{
		// Incident manipulations
		_clicker.gameObject.SetActive(false);
		// Disabled before the trigger runs so repeated clicks can't fire it twice.
		_btn.GetComponent<Collider>().enabled = false;
		IncidentManipulationManager.Manipulate(_node.GetValue("id._text"), -1);
		
		CheckForTrigger(_node, "triggerID", "triggerDelay");
	}
	
	protected override void CheckForTrigger (XMLNode node, string tagNameID = "triggerID", string tagNameDelay = "triggerDelay")
	{
		string id = node.GetValue(tagNameID + "._text");
		if (id != null && id.Length > 0)
		{
			// Check if need to do one fo the extra checks first
			XMLNode tutNode = IncidentManager.instance.GetIncidentNode(id);	
			
			// Check if we need to continue this popup, not open a new one
			if (CheckForContinue(tutNode) == true)
			{
				// Don't open or close anything other than the popup already opened
				return;
			}
			
			IncidentManager.instance.TriggerIncident(id, node.GetValue(tagNameDelay + "._text"));
		}
		
		// Also reached when the node has no trigger id.
		Close(CLOSE_DELAY);
	}
}
