/*
 * Drives an advisor icon whose face and background colour follow a happiness value in [-1, 1],
 * plus a speech-bubble panel ("Info") that opens with opinion or incident text. Start caches the
 * child objects and leaves both the advisor and its panel at zero scale. The public methods call
 * Start themselves if it has not yet run. SetAdvisorHappiness maps the value to a face state and
 * colour, and for forced or unhappy values fills the panel through SetPopupData and Open. Close
 * clears the incident state and tweens the panel away, and CloseComplete re-runs
 * SetAdvisorHappiness with the stored value so that a pending money message can then appear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AdvisorPopup : MonoBehaviour
{
	/// <summary>
	/// The three incident accessors return null whenever the panel is closed. _currentFaceState is
	/// kept by Close, so it still exists but is hidden here.
	/// </summary>
	public XMLNode incindentNode { 
		get {
			if (_isOpen)
				return _incidentNode;
			return null;
		} 
	}
	public string currentIncidentBody {
		get {
			if (_isOpen)
				return _currentIncidentBody;
			return null;
		}
	}
	public string currentIncidentFaceState {
		get {
			if (_isOpen)
				return _currentFaceState;
			return null;
		}
	}
	/// <summary>
	/// This holds the last value passed to SetAdvisorHappiness, or -1 when the budget advisor's
	/// population is at or below _minPopulation.
	/// </summary>
	public float happinessPerc { get { return _happinessPerc; } }
	/// <summary>
	/// The value stays -1 for non-budget advisors; for the budget advisor, Start reads it from the
	/// "population_low" opinion node.
	/// </summary>
	public int minPopulation { get { return _minPopulation; } }

	private const int BG_TOP_BTM_BUFFER = 30;
	private const int TITLE_BODY_BUFFER = 20;
	/// <summary>
	/// Width of each face band on the 0..100 happiness scale. With a value of 35, band 1 (20..39)
	/// is chosen.
	/// </summary>
	private const int FACE_FRACTION_PERC = 20;

	private Transform _icon;

	private Transform _info;
	private Transform _btnClose;
	private tk2dSprite _btnCloseCross;

	private tk2dTextMesh _title;
	private tk2dTextMesh _titleShadow;
	private tk2dTextMesh _body;

	private tk2dSprite _bgIconInner;
	private tk2dSprite _bgIconHighlight;
	private Transform _bgBox;
	private Transform _bgShadow;
	private tk2dSprite _bgArrow;

	private tk2dSprite _disabled;
	private tk2dSprite _face;
	
	public ADVISOR_TYPE type;
	public tk2dSpriteCollectionData faceCollection;
	public Material bgGreen;
	public Material bgYellow;
	public Material bgRed;

	private bool _hasStarted;
	private bool _isOpen;
	private bool _isShowing;

	private float animSpeedOpen = 0.8f;
	private float animSpeedClose = 0.4f;

	private XMLNode _incidentNode;
	
	/// <summary>
	/// Starts at -1 so that the first money update of any year always passes the once-per-year
	/// check.
	/// </summary>
	private int _currentBudgetYear = -1;

	private UIButtoniTweenSpriteHighlight _highlighter;
	private Color _orgBgBoxColour;
	private Color _orgBgShadowColour;

	private float _happinessPerc;
	private bool _isBubbleEnabled;
	private int _minPopulation = -1;
	private string _currentFaceState;
	private string _currentIncidentBody;

	private float _titleHeight;
	private float _bodyHeight;
	private bool _isMoneyActive;

	/// <summary>
	/// Compared with TimeManager.currentPercent to space highlight animations at least 1/12 apart.
	/// </summary>
	private float _prevHighlightTime = -1;

	/// <summary>
	/// Names of every sprite in faceCollection that shares the current face sprite's "Faces-"
	/// prefix, filled once in Start.
	/// </summary>
	protected List<string> _faceSpriteNames = new List<string>();
	
	void Start()
	{
		// Public methods call Start before Unity may have done so, and this guard stops a second
		// call from repeating the lookups.
		if (_hasStarted)
			return;
		_hasStarted = true;

		_icon = transform.Find("Icon");

		_info = transform.Find("Info");
		// The panel starts hidden at zero scale; Open scales it up and Close shrinks it back.
		_info.transform.localScale = Vector3.zero;
		_info.gameObject.SetActive(false);

		_btnClose = _info.Find("Button Close Grey");
		_btnCloseCross = _btnClose.Find("Cross").GetComponent<tk2dSprite>();
		_btnClose.GetComponent<Collider>().enabled = false;

		Transform bg = _info.Find("Background");
		_bgBox = bg.Find("Box");
		_bgShadow = bg.Find("Shadow");
		_bgArrow = bg.Find("Arrow").GetComponent<tk2dSprite>();
		_orgBgBoxColour = _bgBox.GetComponent<Renderer>().material.color;
		_orgBgShadowColour = _bgShadow.GetComponent<Renderer>().material.color;
		
		_title = _info.Find("Text Title").GetComponent<tk2dTextMesh>();
		_titleShadow = _info.Find("Text Title Shadow").GetComponent<tk2dTextMesh>();
		_body = _info.Find("Text Body").GetComponent<tk2dTextMesh>();
		
		_disabled = _icon.Find("Disabled").GetComponent<tk2dSprite>();
		_disabled.gameObject.SetActive(false);
		_face = _icon.Find("Character Face").GetComponent<tk2dSprite>();
		_bgIconInner = _icon.Find("Bg Inner").GetComponent<tk2dSprite>();
		_bgIconHighlight = _icon.Find("Highlight").GetComponent<tk2dSprite>();
		
		_highlighter = _icon.GetComponent<UIButtoniTweenSpriteHighlight>();

		// This must run before SetHappinessState, which searches _faceSpriteNames.
		FetchSpriteNames();
		
		SetHappinessState("Happy");

		// The advisor starts inactive at zero scale until Show is called. While inactive,
		// SetAdvisorHappiness stores the value but changes nothing.
		gameObject.SetActive(false);
		transform.localScale = Vector3.zero;

		if (type == ADVISOR_TYPE.BUDGET) {
			XMLNode node = GuiTextManager.instance.GetBudgetSpecialOpinion("population", "population_low");
			// int.Parse throws if the node's @value is missing or not an integer.
			_minPopulation = int.Parse(node.GetValue("@value"));
		}
	}

	public void Show(float delay = 0)
	{
		// The budget advisor stays hidden while currentYearIndex is 0.
		if (type == ADVISOR_TYPE.BUDGET && TimeManager.instance.currentYearIndex < 1)
			return;
		if (_isShowing)
			return;
		_isShowing = true;

		SetEnabled(true);
		
		gameObject.SetActive(true);
		iTween.ScaleTo(gameObject, iTween.Hash(
				"scale", Vector3.one, 
				"time", 0.8f, 
				"delay", delay, 
				"easetype", iTween.EaseType.easeOutElastic));
	}
	
	/// <summary>
	/// Hide only scales the object to zero and leaves it active, so happiness updates keep running
	/// while it is hidden.
	/// </summary>
	public void Hide(float delay = 0)
	{
		if (!_isShowing)
			return;
		_isShowing = false;
		
		iTween.ScaleTo(gameObject, iTween.Hash(
				"scale", Vector3.zero, 
				"time", 0.4f, 
				"delay", delay, 
				"easetype", iTween.EaseType.easeOutQuad));
	}
	
	public void SetBudgetAdvisorHappiness(float perc, bool isMoney)
	{
		// Only money values below -0.75 register, and each registers as a forced update. Once one
		// does, _isMoneyActive blocks the non-money updates below until Close clears it.
		if (isMoney) {
			if (perc < -0.75f) {
				// Ensure the money values only update once per built year to stop money advisor getting very grumpy!
				if (_currentBudgetYear == TimeManager.instance.currentYearIndex)
					return;
				_currentBudgetYear = TimeManager.instance.currentYearIndex;
				_isMoneyActive = true;
				SetAdvisorHappiness(perc, true);
			}
		} else {
			if (!_isMoneyActive) {
				SetAdvisorHappiness(perc);
			}
		}
	}

	public void SetAdvisorHappiness(float perc, bool isForced = false)
	{
		if (!_hasStarted)
			Start();

		// The raw value is stored before the population override, and it is stored even when the
		// checks below return early. CloseComplete replays it later.
		_happinessPerc = perc;
		
		if (type == ADVISOR_TYPE.BUDGET && GameManager.instance.population <= _minPopulation) {
			perc = _happinessPerc = -1.0f;
		}

		// While an incident node is shown, happiness changes never alter the face or panel.
		if (_incidentNode != null)
			return;

		if (!gameObject.activeSelf)
			return;
		
		int adjustedHappinessPerc = Mathf.RoundToInt(perc * 100.0f); // [-100, 100]
		// Maps [-100, 100] onto [0, 100]. Example: perc -0.3 gives -30, then (100 - 30) / 2 = 35.
		adjustedHappinessPerc = (100 + adjustedHappinessPerc) / 2; // [0, 100]
		if (adjustedHappinessPerc < 0)
			adjustedHappinessPerc = 0;
		else if (adjustedHappinessPerc > 100)
			adjustedHappinessPerc = 100;
		
		string faceState = "Neutral";
		List<string> facialExpressions = Character.FACIAL_EXPRESSIONS;
		int amount = facialExpressions.Count;
		// Each expression covers FACE_FRACTION_PERC points, and the last one takes everything from
		// its band start upward. With an empty list the state stays "Neutral".
		for (int i = 0; i < amount; ++i) {
			int from = FACE_FRACTION_PERC * i;
			int to = FACE_FRACTION_PERC * (i + 1);
			if (i < amount - 1) {
				if (adjustedHappinessPerc >= from && adjustedHappinessPerc < to) {
					faceState = facialExpressions[i];
					break;
				}
			} else {
				faceState = facialExpressions[i];
				break;
			}
		}
		
		if (isForced || _currentFaceState != faceState) {
			// Ignore non-forced updates while the money advisor is active
			if (!isForced && _isMoneyActive) {
				return;
			}

			// Close resets _isMoneyActive, so it is saved here and restored. That lets
			// CloseComplete replay this update as forced.
			bool tempMoneyActive = _isMoneyActive;

			// close panel on state change as the infomation may have changed
			if (_isOpen) {
				// The face is not updated on this pass. CloseComplete calls back in once the panel
				// has finished closing.
				Close();
				_isMoneyActive = tempMoneyActive;
				return;
			}
			
			// Add a cooldown to the highlight animations
			if (!_isMoneyActive && TimeManager.instance.currentPercent > _prevHighlightTime + (1.0f/12.0f)) {
				// Stopping coroutines cancels a Highlight that is still in its 0.5 s wait.
				// Stopping the icon's tweens keeps a new pulse from stacking on a running one.
				StopAllCoroutines();
				iTween.Stop(_icon.gameObject);
				StartCoroutine(Highlight());
				_prevHighlightTime = TimeManager.instance.currentPercent;
			}
			
			_currentFaceState = faceState;
			SetHappinessState(faceState, true);
			
			// Unlike the first mapping, this keeps the signed [-100, 100] range, which is passed
			// to the opinion lookups.
			adjustedHappinessPerc = Mathf.RoundToInt(perc * 100.0f); // [-100, 100]
			if (adjustedHappinessPerc < -100)
				adjustedHappinessPerc = -100;
			else if (adjustedHappinessPerc > 100)
				adjustedHappinessPerc = 100;
			
			// The budget population advisor speaks at much milder unhappiness. Example: perc -0.2
			// gives -20, which is below -10, so its panel opens, while other advisors wait for
			// values below -80.
			int upset = -80;
			if (type == ADVISOR_TYPE.BUDGET && !_isMoneyActive) {
				upset = -10;
			}

			if (isForced || adjustedHappinessPerc < upset) {
				// Show popup for unhappy state only
				XMLNode randomResult = null;
				if (type == ADVISOR_TYPE.BUDGET) {
					// The low-population opinion takes priority over both the money and the
					// population opinions.
					if (GameManager.instance.population <= _minPopulation) {
						randomResult = GuiTextManager.instance.GetBudgetSpecialOpinion("population", "population_low");
					} else {
						if (_isMoneyActive) {
							randomResult = GuiTextManager.instance.GetBudgetOpinionNode(adjustedHappinessPerc, "money");
						} else {
							randomResult = GuiTextManager.instance.GetBudgetOpinionNode(adjustedHappinessPerc, "population");
						}
					}
				} else if (type == ADVISOR_TYPE.POPULARITY) {
					randomResult = GuiTextManager.instance.GetLineupOpinionNode(adjustedHappinessPerc);
				}
				
				string titleStr = GuiTextManager.instance.GetRandomNodeEntry(randomResult, "title");
				string bodyStr = GuiTextManager.instance.GetRandomNodeEntry(randomResult, "body");
				
				SetPopupData(titleStr, bodyStr);
				
				// Rescales [-1, 1] to the [0, 1] range that UpdateColour expects.
				perc = (perc + 1.0f) / 2.0f;
				UpdateColour(perc);
			}
			
		} else {
			// Always update the colour [0... 1]
			UpdateColour((_happinessPerc + 1.0f) / 2.0f);
		}
	}

	/// <summary>
	/// Setting _incidentNode makes SetAdvisorHappiness return early until Close clears it again.
	/// </summary>
	public void SetPopupData(XMLNode node)
	{
		if (!_hasStarted)
			Start();

		if (GameManager.instance.isTutorialMode)
			return;

		_incidentNode = node;
		
		// This must come before the title colour below, because it sets _bgIconInner's colour,
		// which the title copies.
		SetHappinessState(node.GetValue("happiness._text"));
		
		_title.text = node.GetValue("title._text");
		_titleShadow.text = _title.text;
		// Each maxChars is set to the text length so the text mesh can hold every character of the
		// string.
		_titleShadow.maxChars = _title.maxChars = _title.text.Length;

		Color col = _title.color;
		col.r = _bgIconInner.color.r;
		col.g = _bgIconInner.color.g;
		col.b = _bgIconInner.color.b;
		_title.color = col;
		
		Bounds bounds = _title.GetEstimatedMeshBoundsForString(_title.text);
		// Heights are rounded up to whole units before they feed the panel size and layout.
		_titleHeight = Mathf.CeilToInt(bounds.size.y);
		
		string str = node.GetValue("body._text");
		_body.text = str;
		_body.maxChars = str.Length;
		bounds = _body.GetEstimatedMeshBoundsForString(str);
		_bodyHeight = Mathf.CeilToInt(bounds.size.y);
		
		float panelHeight = SetBgPanelHeight();
		SetItemsPositions(panelHeight);
		
		Open();
	}

	public void SetPopupData(string titleStr, string bodyStr)
	{
		if (!_hasStarted)
			Start();

		if (GameManager.instance.isTutorialMode)
			return;

		// The stored body is the text before #NAME# is replaced.
		_currentIncidentBody = bodyStr;
		
		_title.text = titleStr;
		_titleShadow.text = titleStr;
		// The title colour below copies the icon colour that SetHappinessState last set.
		_titleShadow.maxChars = _title.maxChars = titleStr.Length;
		
		Color col = _title.color;
		col.r = _bgIconInner.color.r;
		col.g = _bgIconInner.color.g;
		col.b = _bgIconInner.color.b;
		_title.color = col;

		Bounds bounds = _title.GetEstimatedMeshBoundsForString(titleStr);
		_titleHeight = Mathf.CeilToInt(bounds.size.y);

		bodyStr = bodyStr.Replace("#NAME#", SettingsManager.instance.chosenName);
		_body.text = bodyStr;
		_body.maxChars = bodyStr.Length;
		bounds = _body.GetEstimatedMeshBoundsForString(bodyStr);
		_bodyHeight = Mathf.CeilToInt(bounds.size.y);
		
		float panelHeight = SetBgPanelHeight();
		SetItemsPositions(panelHeight);
		
		Open();
	}

	// State Management
	public void SetEnabled(bool isEnabled) 
	{
		if (!_hasStarted)
			Start();
		
		_disabled.gameObject.SetActive(!isEnabled);
		if (isEnabled) {
			_bgBox.GetComponent<Renderer>().material.color = _orgBgBoxColour;
			_bgShadow.GetComponent<Renderer>().material.color = _orgBgShadowColour;
			Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			_bgArrow.color = col;
			_btnCloseCross.color = col;
			
			col = _title.color;
			col.a = 1.0f;
			_title.color = col;
			col = _titleShadow.color;
			col.a = 1.0f;
			_titleShadow.color = col;
			col = _body.color;
			col.a = 1.0f;
			_body.color = col;
		} else {
			// Dims by a factor of 0.427 only while the bubble is not enabled. Background colours
			// are multiplied, and text keeps its colour but takes that alpha. Enabling restores
			// the colours captured in Start.
			if (!_isBubbleEnabled) {
				float fraction = 0.427f;

				Color col = _bgBox.GetComponent<Renderer>().material.color;
				col *= fraction;
				col.a = 1.0f;
				_bgBox.GetComponent<Renderer>().material.color = col;
				col = _bgShadow.GetComponent<Renderer>().material.color;
				col *= fraction;
				col.a = 1.0f;
				_bgShadow.GetComponent<Renderer>().material.color = col;
				col = _bgArrow.color;
				col *= fraction;
				col.a = 1.0f;
				_bgArrow.color = col;
				
				col = _btnCloseCross.color;
				col *= fraction;
				col.a = 1.0f;
				_btnCloseCross.color = col;
				
				col = _title.color;
				col.a = fraction;
				_title.color = col;
				col = _titleShadow.color;
				col.a = fraction;
				_titleShadow.color = col;
				col = _body.color;
				col.a = fraction;
				_body.color = col;
			}
		}
	}
	
	public void EnableBubble() 
	{
		_isBubbleEnabled = true;
	}
	
	public void DisableBubble() 
	{
		_isBubbleEnabled = false;
	}
	
	public void CloseBubble(float delay = 0) 
	{
		Close(delay);
	}

	// Main functions
	private void Open(float delay = 0) 
	{
		_isOpen = true;
		_info.gameObject.SetActive(true);
		// Stopping a running close tween stops its CloseComplete from firing and hiding the panel
		// again.
		iTween.Stop(_info.gameObject);
		iTween.ScaleTo(_info.gameObject, iTween.Hash(
				"name", "Opening",
				"scale", Vector3.one, 
				"time", animSpeedOpen, 
				"delay", delay, 
				"easetype", iTween.EaseType.easeOutExpo,
				"oncomplete", "OpenComplete", "oncompletetarget", this.gameObject));
	}
	
	private void Close(float delay = 0) 
	{
		// Close is a no-op when the panel is already closed, so repeated clicks or state changes
		// are harmless.
		if (!_isOpen)
			return;
		_isOpen = false;

		_isMoneyActive = false;
		_incidentNode = null;
		_currentIncidentBody = null;

		// The close button stays unclickable until OpenComplete re-enables it.
		_btnClose.GetComponent<Collider>().enabled = false;
		iTween.Stop(_info.gameObject);
		iTween.ScaleTo(_info.gameObject, iTween.Hash(
				"name", "closing",
				"scale", Vector3.zero, 
				"time", animSpeedClose, 
				"delay", delay, 
				"easetype", iTween.EaseType.easeInQuad,
				"oncomplete", "CloseComplete", "oncompletetarget", this.gameObject));
	}

	
	// Events
	private void OpenComplete()
	{
		_btnClose.GetComponent<Collider>().enabled = true;
	}

	private void CloseComplete()
	{
		// a money update that closed the panel (_isMoneyActive kept) shows its popup now
		SetAdvisorHappiness(_happinessPerc, _isMoneyActive);
		
		// The replay above may have reopened the panel, so it is deactivated only if it is still
		// closed.
		if (!_isOpen) {
			_info.gameObject.SetActive(false);
		}
	}
	
	
	// UI Alterations
	private float SetBgPanelHeight()
	{
		// Example: title 24 and body 60 give 30 + 24 + 20 + 60 + 30 = 164. The box's z scale
		// serves as its height.
		float panelHeight = BG_TOP_BTM_BUFFER;
		panelHeight += _titleHeight + TITLE_BODY_BUFFER;
		panelHeight += _bodyHeight + BG_TOP_BTM_BUFFER;
		Vector3 s = _bgBox.localScale;
		s.z = panelHeight;
		_bgBox.localScale = s;

		return panelHeight;
	}
	
	private void SetItemsPositions(float panelHeight)
	{
		// The panel is centred on y = 0, so its top edge is at half its height. With a height of
		// 164, the title sits at 82 - 30 = 52 and the body at 52 - 24 - 20 = 8.
		float startY = panelHeight * 0.5f;
		Vector3 p;

		// Title
		float yPos = startY;
		yPos -= BG_TOP_BTM_BUFFER;
		p = _title.transform.localPosition;
		p.y = yPos;
		_title.transform.localPosition = p;
		p = _titleShadow.transform.localPosition;
		p.y = yPos - 1;
		_titleShadow.transform.localPosition = p;
		p = _bgShadow.transform.localPosition;
		// Places the background shadow so that its top edge meets the bottom edge of the panel.
		p.y = -startY - _bgShadow.localScale.z * 0.5f;
		_bgShadow.transform.localPosition = p;
		
		// Body
		yPos -= _titleHeight;
		yPos -= TITLE_BODY_BUFFER;
		p = _body.transform.localPosition;
		p.y = yPos;
		_body.transform.localPosition = p;
		yPos -= _bodyHeight;
		
		// Button
		p = _btnClose.transform.localPosition;
		Transform btnBg = _btnClose.Find("Background");
		// The close button is aligned so that its background's top edge meets the panel's top
		// edge.
		p.y = startY - btnBg.localScale.z * 0.5f;
		_btnClose.transform.localPosition = p;
	}

	
	// Estimation
	private void FetchSpriteNames()
	{
		tk2dSpriteDefinition[] spriteDefinitions = faceCollection.inst.spriteDefinitions;
		string[] splitStr = new string[] { "Faces-" };
		// Example: a current sprite named "A Faces-Happy" gives the search text "A Faces-", which
		// collects every face of the same set.
		string[] faceStrArr = _face.CurrentSprite.name.Split(splitStr, System.StringSplitOptions.None);
		string searchStr = faceStrArr[0] + "Faces-";
		int len = spriteDefinitions.Length;
		for (int i = 0; i < len; ++i) {
			tk2dSpriteDefinition def = spriteDefinitions[i];
			string defName = def.name;
			if (defName.Contains(searchStr)) {
				_faceSpriteNames.Add(defName);
			}
		}
	}

	private void SetHappinessState(string faceState, bool isUpdatingFromPerc = false)
	{
		int len = _faceSpriteNames.Count;
		for (int i = 0; i < len; ++i) {
			string str = _faceSpriteNames[i];
			// Matching is by substring, and the first name in collection order wins.
			if (str.Contains(faceState)) {
				_face.SetSprite(str);
				break;
			}
		}
		
		if (isUpdatingFromPerc) {
			UpdateColour((_happinessPerc + 1.0f)/2.0f);
		} else {
			// Without a percentage, the colour comes from the face state itself, as with incident
			// nodes.
			float val = Character.CalculateHappinessFromFaceState(faceState);
			UpdateColour(val);
		}
	}
	
	private void UpdateColour(float perc)
	{
		Color col = bgRed.color;
		Color next = bgYellow.color;
		// Below 0.5 the colour blends red to yellow, otherwise yellow to green. Example: 0.25 is
		// halfway between red and yellow, and 0.75 is halfway between yellow and green.
		float colPerc = perc / 0.5f;
		
		if (perc >= 0.5f) {
			col = bgYellow.color;
			next = bgGreen.color;
			colPerc = (perc - 0.5f) / 0.5f;
		}
		
		Color newCol = Color.Lerp(col, next, colPerc);
		Color inCol = _bgIconInner.color;
		inCol.r = newCol.r;
		inCol.g = newCol.g;
		inCol.b = newCol.b;
		_bgIconInner.color = inCol;
		
		inCol = _bgIconHighlight.color;
		// The highlight is the same hue at 75% brightness with its alpha kept, and it becomes the
		// highlighter's resting colour.
		inCol.r = newCol.r * 0.75f;
		inCol.g = newCol.g * 0.75f;
		inCol.b = newCol.b * 0.75f;
		_bgIconHighlight.color = inCol;
		
		_highlighter.UpdateBaseColour(_bgIconHighlight.color);
	}

	// Buttons
	private IEnumerator Highlight ()
	{
		// The pulse starts 0.5 s late, so a StopAllCoroutines from a newer update can still cancel
		// it.
		yield return new WaitForSeconds(0.5f);
		MonoSingleton<SoundEffectsController>.instance.Play("Effects/Advisor_change");
		
		float scale = 1.2f;
		iTween.Stop(_icon.gameObject);
		iTween.ScaleTo(_icon.gameObject, iTween.Hash(
				"name", "Highlighting",
				"scale", new Vector3(scale, scale, scale), 
				"time", animSpeedOpen, 
				"delay", 0,
				"easetype", iTween.EaseType.easeOutElastic,
				"oncomplete", "HighlightComplete", "oncompletetarget", this.gameObject));
	}
	
	private void HighlightComplete()
	{
		iTween.Stop(_icon.gameObject);
		// Returns the icon from 1.2 to its normal scale after a 0.2 s pause.
		iTween.ScaleTo(_icon.gameObject, iTween.Hash(
				"name", "Highlighting",
				"scale", new Vector3(1.0f, 1.0f, 1.0f), 
				"time", animSpeedClose, 
				"delay", 0.2f,
				"easetype", iTween.EaseType.easeOutQuad));
	}
	
	private void IconClick() 
	{
		if (type == ADVISOR_TYPE.BUDGET) {
			// Opens the page for this advisor's type, and also closes the bubble if it is open.
			MonoSingleton<GuiManager>.instance.OpenBudgetPage(TimeManager.instance.currentPeriod, true);
		} else if (type == ADVISOR_TYPE.POPULARITY) {
			MonoSingleton<GuiManager>.instance.OpenLineupPage();
		}
		if (_isOpen)
			Close();
	}
	
	private void CloseClick()
	{
		if (_isOpen)
			Close();
	}
}
