/*
 * Base behaviour for modal popups filled from an XML node: it finds its child image, title, body,
 * panel and clicker objects, writes the node's text into them, and scales itself in and out with
 * iTween. Setup stores the node and forces Start if it has not run yet. Start looks up the
 * children and then applies any stored node through SetupInternal, so content can be given before
 * Unity calls Start. Open pauses the game, turns off child colliders and scales up, and
 * OpenComplete turns the colliders back on. Close scales down, and CloseComplete asks the GUI
 * manager to drop the popup, resumes play if it was the last one, raises onCloseComplete and
 * destroys the object.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityExtensions;

public class Popup : MonoBehaviour
{
	public const string PRICE_TAG = "#PRICE#";
	/// <summary>
	/// Top padding used instead of the image block when a popup has no image.
	/// </summary>
	public const int BG_TOP_BTM_BUFFER = 60;
	public const float OPEN_DELAY = 0.5f;
	public const float CLOSE_DELAY = 0.2f;

	/// <summary>
	/// Layout spacings in panel units; several later constants are only second names for earlier
	/// ones.
	/// </summary>
	protected const int BG_IMAGE_BUFFER = 8;
	protected const int IMAGE_TITLE_BUFFER = 50;
	protected const int TITLE_HEIGHT_PER_LINE = 50;
	protected const int TITLE_BODY_BUFFER = 40;
	protected const int BODY_HEIGHT_PER_LINE = 40;
	protected const int BTN_HEIGHT = 72;
	protected const int IMAGE_BUFFER_BOTTOM = BG_IMAGE_BUFFER;
	protected const int DEFAULT_TOP_HEIGHT = BG_TOP_BTM_BUFFER;
	protected const int BODY_TITLE_BUFFER = TITLE_BODY_BUFFER;
	protected const int BUTTON_HEIGHT = BTN_HEIGHT;
	protected const int BUTTON_BUTTOM_BUFFER = 60;
	 
	/// <summary>
	/// Optional container for the content; a subclass sets it before base Start runs so that child
	/// lookups happen under it instead of under this transform.
	/// </summary>
	protected Transform _elements = null;
	protected tk2dSprite _image = null;
	protected tk2dTextMesh _title = null;
	protected tk2dTextMesh _titleShadow = null;
	protected tk2dTextMesh _body = null;
	protected Transform _bgPanel = null;
	protected Character _char = null;
	protected Transform _clicker = null;
	 
	/// <summary>
	/// Guards Start so that the early call from Setup and Unity's own later call do the lookups
	/// only once.
	/// </summary>
	protected bool _hasStarted = false;
	protected int _imageHeight = 0;
	protected int _titleHeight = 0;
	protected int _bodyHeight = 0;

	protected float animSpeedOpen = 0.6f;
	protected float animSpeedClose = 0.4f;

	protected XMLNode _node = null;

	/// <summary>
	/// Makes a repeated Close a no-op until Open clears it again.
	/// </summary>
	protected bool _isClosed = false;

	/// <summary>
	/// Keeps the panel's starting x and z scale; the z scale is the axis that subclasses such as
	/// QuitPopup use for panel height.
	/// </summary>
	protected Vector2 _bgOrgScale = Vector2.zero;
	
	private bool _isTutorialMode = false;
	
	/// <summary>
	/// Raised only when CloseComplete runs with isRemoving true, just before the object is
	/// destroyed.
	/// </summary>
	public event Action onCloseComplete;

	/////////////////////////////////////////////////////
	// Getter / Setters
	/////////////////////////////////////////////////////
	public bool isTutorialMode
	{
		get { return _isTutorialMode; }
		set { _isTutorialMode = value; }
	}

	/////////////////////////////////////////////////////
	// public / protected methods
	/////////////////////////////////////////////////////
	protected virtual void Awake()
	{
		// start small
		transform.localScale = Vector3.zero;
	}

	protected virtual void Start()
	{
		// break out if already been called
		if (_hasStarted) return;
		_hasStarted = true;

		if (_elements != null)
		{
			// grab components
			_image = _elements.Find("Image").GetComponent<tk2dSprite>();
			_title = _elements.Find("Text Title").GetComponent<tk2dTextMesh>();
			_titleShadow = _elements.Find("Text Title Shadow").GetComponent<tk2dTextMesh>();
			_body = _elements.Find("Text Body").GetComponent<tk2dTextMesh>();
			_bgPanel = _elements.Find("Background/Panel");
			_clicker = _elements.Find("Clicker");
		}
		else
		{
			// grab components
			_image = transform.Find("Image").GetComponent<tk2dSprite>();
			_title = transform.Find("Text Title").GetComponent<tk2dTextMesh>();
			_titleShadow = transform.Find("Text Title Shadow").GetComponent<tk2dTextMesh>();
			_body = transform.Find("Text Body").GetComponent<tk2dTextMesh>();
			_bgPanel = transform.Find("Background/Panel");
			_clicker = transform.Find("Clicker");
		}

		// move our z
		Vector3 pos = transform.position;
		// Moves the popup to a fixed world depth; QuitPopup then overrides this value after
		// calling base Start.
		pos.z = -2500f;
		transform.position = pos;
		
		_bgOrgScale.x = _bgPanel.localScale.x;
		_bgOrgScale.y = _bgPanel.localScale.z;
		
		if (_clicker) _clicker.gameObject.SetActive(false);

		// if already had setup called, we can now add that in
		if (_node != null)
		{
			// The node is applied only after the children are found, because SetupInternal writes
			// into _title, _body and _image.
			SetupInternal(_node);
		}
	}

	/// <summary>
	/// If Start has not run, this calls it at once, which finds the children and applies the node;
	/// Unity's later call to Start then returns early.
	/// </summary>
	public void Setup(XMLNode node)
	{
		_node = node;

		// if has already started, we assume we can now setup
		if (!_hasStarted) Start();
	}

	public virtual void Open(float delay = OPEN_DELAY)
	{
		// Tutorial popups leave the game running.
		if (!_isTutorialMode) 
		{
			MonoSingleton<GameManager>.instance.Pause(false, false);			
		}

		DisableButtons();
		_isClosed = false;

		// Stops any running scale tween so that an open during a close does not fight it; iTween
		// calls OpenComplete on this object by name once scaling ends.
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", animSpeedOpen,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutExpo,
			"oncomplete", "OpenComplete"
		));
	}

	/// <summary>
	/// isRemovingIncident drops the node's incident id from the active list, and isRemoving is
	/// passed to CloseComplete, which only tears the popup down when it is true.
	/// </summary>
	public virtual void Close(float delay = CLOSE_DELAY, bool isRemovingIncident = true, bool isRemoving = true)
	{
		// break out if clicked already
		if (_isClosed) return;

		_isClosed = true;
		
		DisableButtons();
		
		if (_clicker) _clicker.gameObject.SetActive(false);
		
		// Needs _node to be set, since the incident id is read from it.
		if (isRemovingIncident) MonoSingleton<IncidentManager>.instance.RemoveIncindentFromActive(_node.GetValue("id._text"));
		
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"time", animSpeedClose,
			"delay", delay,
			"easetype", iTween.EaseType.easeInQuad,
			"oncomplete", "CloseComplete",
			"oncompleteparams", isRemoving
		));
	}
	
	public virtual void TriggerCloseClick()
	{
		CloseClick();
	}

	public virtual void Destroy()
	{
		// dispose of the game object
		DestroyImmediate(this.gameObject);
	}

	/////////////////////////////////////////////////////
	// references
	/////////////////////////////////////////////////////
	protected virtual void SetupInternal(XMLNode node)
	{
		// setup the image
		SetupImage(node);


		// setup title
		string title = node.GetValue("title._text");
		_title.text = title;
		// maxChars is set to the string length so that the mesh can hold the whole title.
		_title.maxChars = title.Length;
		Bounds bounds = _title.GetEstimatedMeshBoundsForString(title);
		// The height is rounded up to whole units and kept for subclasses to use in their layout.
		_titleHeight = Mathf.CeilToInt(bounds.size.y);

		// setup title shadow
		_titleShadow.text = title;
		_titleShadow.maxChars = title.Length;

		// setup body
		string body = node.GetValue("body._text");
		_body.text = body;
		_body.maxChars = body.Length;
		bounds = _body.GetEstimatedMeshBoundsForString(body);
		_bodyHeight = Mathf.CeilToInt(bounds.size.y);
	}
	
	protected void SetupImage(XMLNode node)
	{
		string imgLabel = node.GetValue("image._text");
		// Both null and empty labels count as no image.
		if (imgLabel != null && imgLabel.Length > 0)
		{
			_image.SetSprite(imgLabel);
			_image.gameObject.SetActive(true);
			
			// Untrimmed bounds give the sprite's full height, used later for layout.
			_imageHeight = (int)(_image.GetUntrimmedBounds().size.y);
			
			// Any character is attached under the image, so it only appears when an image is
			// shown.
			AddCharacter(node.GetValue("imagePerson._text"), node.GetValue("imagePersonHappiness._text"));
		}
		else 
		{
			_image.gameObject.SetActive(false);
			_imageHeight = 0;
			
			// Removes children of the image, such as a character added for an earlier node.
			foreach (Transform child in _image.transform)
			{
				Destroy(child.gameObject);	
			}
		}	
	}
	
	protected virtual void OpenComplete()
	{
		EnableButtons();	
	}

	protected virtual void CloseComplete(bool isRemoving)
	{
		// will update as needed
		if (!isRemoving) return;

		// remove self from manager and unpause if need too
		bool isLastPopup = MonoSingleton<GuiManager>.instance.KillPopup(this);
		// Play resumes only when the manager reports that no other popup is left, and never in
		// tutorial mode.
		if(!_isTutorialMode && isLastPopup) MonoSingleton<GameManager>.instance.Play();

		// call close for a popup more popup
		if (onCloseComplete != null) onCloseComplete();
		
		Destroy();
	}

	/// <summary>
	/// Height comes from counting newline-separated lines: "a\nb\nc" with lineHeight 40 gives 3 ×
	/// 40 = 120, and an empty string still counts as one line.
	/// </summary>
	protected int SetupText(tk2dTextMesh mesh, string text, int lineHeight)
	{
		var lines = text.Split("\n"[0]);

		mesh.text = text;

		return lines.Length * lineHeight;
	}

	protected virtual void EnableButtons()
	{
		// Only direct children of this transform are visited, not deeper descendants.
		foreach(Transform child in transform)
		{
			if(child.GetComponent<Collider>() != null)
			{
				child.GetComponent<Collider>().enabled = true;
			}
		}
	}
	protected virtual void DisableButtons()
	{
		foreach(Transform child in transform)
		{
			if(child.GetComponent<Collider>() != null)
			{
				child.GetComponent<Collider>().enabled = false;
			}
		}
	}


	protected virtual void CheckForTrigger(XMLNode node, string tagNameID="triggerID", string tagNameDelay="triggerDelay")
	{
		// check for a trigger to new incident
		string triggerID = node.GetValue(tagNameID + "._text");
		// The trigger delay is passed on as raw text.
		if (triggerID != null && triggerID.Length > 0)
		{
			string triggerDelay = node.GetValue(tagNameDelay + "._text");
			MonoSingleton<IncidentManager>.instance.TriggerIncident(triggerID, triggerDelay);
		}
	}	

	// can be overidded by sub classes if needed to adjust character
	protected virtual void PlaceCharacter(Personality p, Transform holder)
	{
		// Raises the holder by 100 for kid personalities, and for the player when the player's
		// personality type is kid.
		if(p.type == PERSONALITY_TYPE.KID ||
			(p.type == PERSONALITY_TYPE.PLAYER && AnnePersonality.GetPersonalityType() == PERSONALITY_TYPE.KID))
		{
			Vector3 pos = holder.transform.localPosition;
			pos.y += 100;
			holder.transform.localPosition = pos;
		}
	}
	
	/////////////////////////////////////////////////////
	// private methods
	/////////////////////////////////////////////////////
	private void AddCharacter(string personalityID, string happiness)
	{
		// A null id means the node names no person; a non-null id that fails to resolve logs a
		// warning.
		if (personalityID == null) return;

		var personality = MonoSingleton<PeopleManager>.instance.GetPersonalityByID(personalityID);

		// check for valid personality
		if (personality == null)
		{
			D.Warn("Trying to character, but no personality could be found with the given ID: '" + personalityID + "'");
			return;
		}

		// get the character transform from our image
		Transform charTransform = _image.transform.Find("Character");

		// add a character
		var personalityPath = personality.characterPath;
		if(personality.type == PERSONALITY_TYPE.PLAYER)
		{
			personalityPath = AnnePersonality.GetCharacterPath();
		}
		
		// Keeps the part between "Resources/" and ".prefab" for Resources.Load, so
		// "Assets/Resources/Chars/Kid.prefab" becomes "Chars/Kid"; index 1 requires "Resources/"
		// to appear in the path.
		string path = personalityPath.Split(new string[] {"Resources/"}, System.StringSplitOptions.None) [1];
		path = path.Split(new string[] {".prefab"}, System.StringSplitOptions.None) [0];

		var prefab = (GameObject)Instantiate(Resources.Load(path));
		prefab.transform.parent = charTransform;
		_char = prefab.GetComponent<Character>();
		_char.transform.localPosition = Vector3.zero;
		_char.transform.localScale = Vector3.one;
		
		// check if is random character
		if(_char is RandomGenericCharacter)
		{
			RandomGenericCharacter gen = (RandomGenericCharacter)_char;
			// An empty hair sprite name makes the generic character set itself up without the
			// stored data.
			if(personality.characterData.hairSpriteName == string.Empty)
			{
				gen.Setup(false);
			}else{
				gen.Setup(personality.characterData);
			}
		}
		_char.Setup();

		_char.SetHappiness(happiness);
		_char.gameObject.SetActive(true);
		// Placement runs last so that overrides see the character already in place under the
		// holder.
		PlaceCharacter(personality, charTransform);
	}

	protected virtual void CloseClick()
	{
		Close();
	}
}
