/*
 * Builds and lays out an information popup from an XML incident node. SetupInternal reads the
 * type, button label, cost and consequence text. SetBgPanelHeight then sizes the background from
 * the stored heights, and SetItemsPositions stacks the elements from the top edge using the same
 * buffers, so the two methods must stay in step. For fire incidents it picks a building to burn
 * and writes tutorial arrow data into the node before the base setup runs. A node flagged as
 * tutorial then has the panel moved beside a point with an arrow aimed at it. OK applies the
 * popup's effects and closes it.
 */
using System;
using UnityEngine;

public class InfoPopup : Popup
{
	/// <summary>
	/// Caches the child transforms and hides the shadow and arrow pieces until a tutorial placement
	/// needs them. The arrow shadow's starting x scale is kept so later mirrored scales can be
	/// multiplied by it. Nothing is redone once _hasStarted is set.
	/// </summary>
	protected override void Start()
	{
		if (_hasStarted)
		{
			return;
		}
		_bgShadow = transform.FindChild("Background/Panel Shadow");
		_consequence = transform.FindChild("Text Consequence").GetComponent<tk2dTextMesh>();
		_consequenceShadow = transform.FindChild("Text Consequence Shadow").GetComponent<tk2dTextMesh>();
		_btn = transform.FindChild("Button Standard");
		_arrow = transform.FindChild("Background/Arrow");
		_arrowShadow = transform.FindChild("Background/Arrow Shadow");
		_bgShadow.gameObject.SetActive(false);
		_arrow.gameObject.SetActive(false);
		_arrowShadow.gameObject.SetActive(false);
		_arrowShadowScale = _arrowShadow.localScale.x;
		base.Start();
	}

	/// <summary>
	/// Picks the arrow direction from the signs of the offset and stores it, with the panel
	/// position, under tutorialData in the node. For example, (0, 5) gives ARROW_POS_BTM_MIDDLE,
	/// (-3, -2) gives ARROW_POS_TOP_RIGHT and (0, 0) gives ARROW_POS_TOP_MIDDLE.
	/// </summary>
	public static void AddArrowData(XMLNode node, Vector2 pos, Vector2 offset)
	{
		TUTORIAL_ARROW_POS posType = TUTORIAL_ARROW_POS.ARROW_POS_TOP_LEFT;
		if (offset.x == 0f)
		{
			if (offset.y > 0f)
			{
				posType = TUTORIAL_ARROW_POS.ARROW_POS_BTM_MIDDLE;
			}
			else
			{
				posType = TUTORIAL_ARROW_POS.ARROW_POS_TOP_MIDDLE;
			}
		}
		else if (offset.y == 0f)
		{
			if (offset.x > 0f)
			{
				posType = TUTORIAL_ARROW_POS.ARROW_POS_LEFT_MIDDLE;
			}
			else
			{
				posType = TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_MIDDLE;
			}
		}
		else if (offset.x < 0f)
		{
			if (offset.y > 0f)
			{
				posType = TUTORIAL_ARROW_POS.ARROW_POS_BTM_RIGHT;
			}
			else
			{
				posType = TUTORIAL_ARROW_POS.ARROW_POS_TOP_RIGHT;
			}
		}
		else if (offset.x > 0f)
		{
			if (offset.y > 0f)
			{
				posType = TUTORIAL_ARROW_POS.ARROW_POS_BTM_LEFT;
			}
			else
			{
				posType = TUTORIAL_ARROW_POS.ARROW_POS_TOP_LEFT;
			}
		}
		// Written with bool.ToString so that bool.Parse in SetupInternal can read it back.
		node.SetTextValue("isTutorial", true.ToString());
		XMLNode tutorialData = node.GetNode("tutorialData.0");
		// Creates an empty tutorialData child when none exists, so the second lookup finds a node
		// to write into.
		if (tutorialData == null)
		{
			node.SetTextValue("tutorialData", string.Empty);
			tutorialData = node.GetNode("tutorialData.0");
		}
		tutorialData.SetValue("panelPosition", "@x", pos.x.ToString());
		tutorialData.SetValue("panelPosition", "@y", pos.y.ToString());
		tutorialData.SetTextValue("panelArrowPosition", posType.ToString());
		tutorialData.SetTextValue("isShowingHighlight", false.ToString());
	}

	/// <summary>
	/// Only acts while the OK button is visible, so a popup with an empty button label cannot be
	/// closed this way.
	/// </summary>
	public override void TriggerCloseClick()
	{
		if (_btn.gameObject.activeSelf)
		{
			OKClick();
		}
	}

	protected override void SetupInternal(XMLNode node)
	{
		string type = node.GetValue("type._text");
		Color color = neutralTitleColor;
		if (type == INCIDENT_PANEL_TYPES.INFO_FIRE.ToString().ToLower())
		{
			string fireBuilding = node.GetValue("fireBuilding._text");
			string id = node.GetValue("id._text");
			// The building lookup gets an extra tag only for the FIRE_FIRST incident; every other
			// fire passes null.
			string suppressTag = null;
			if (id == "FIRE_FIRST")
			{
				suppressTag = "Building - 3.2 House District 1";
			}
			Building building = MonoSingleton<BuildingConfig>.instance.GetBuildingToBurnOfType(fireBuilding, suppressTag);
			// With no building to burn, the popup destroys itself and skips the rest of the setup.
			if (building == null)
			{
				base.Destroy();
				return;
			}
			// The arrow data has to be in the node before the tutorial block further down reads it
			// back from the same node.
			InfoPopup.AddArrowData(node, building.transform.localPosition, building.menuOffsetPosition);
			building.StartFire(false);
		}
		base.SetupInternal(node);
		if (type == INCIDENT_PANEL_TYPES.INFO_NEGATIVE.ToString().ToLower() || type == INCIDENT_PANEL_TYPES.INFO_FIRE.ToString().ToLower())
		{
			color = negativeTitleColor;
		}
		else if (type == INCIDENT_PANEL_TYPES.INFO_POSITIVE.ToString().ToLower())
		{
			color = positiveTitleColor;
		}
		_title.color = color;
		// Only the button element whose id attribute is OK supplies the label. An empty label
		// hides the button and zeroes _btnHeight, so both layout methods leave out the button
		// space.
		string buttonLabel = node.GetValue("button.(@id==OK)._text");
		SetButtonLabel(_btn, buttonLabel);
		if (buttonLabel == string.Empty)
		{
			_btnHeight = 0;
			_btn.gameObject.SetActive(false);
		}
		else
		{
			_btnHeight = BTN_HEIGHT;
		}
		// Spaces are stripped before int.Parse, so "1 000" becomes 1000. With no costIncome, _cost
		// stays 0.
		string costIncome = _node.GetValue("costIncome._text");
		if (costIncome != null && costIncome.Length > 0)
		{
			costIncome = costIncome.Replace(" ", string.Empty);
			_cost = int.Parse(costIncome);
		}
		string text = node.GetValue("consequencePlayer._text");
		if (text != null && text.Length > 0)
		{
			// Puts the formatted cost in place of the price tag.
			text = text.Replace(Popup.PRICE_TAG, MoneyManager.MoneyToString(_cost));
			_consequence.text = text;
			// maxChars is raised to the text length so the mesh can hold the whole string.
			_consequence.maxChars = text.Length;
			Bounds bounds = _consequence.GetEstimatedMeshBoundsForString(text);
			// The estimated mesh height is rounded up. It feeds both the panel height and the item
			// positions.
			_consequenceHeight = Mathf.CeilToInt(bounds.size.y);
			Color consequenceColor = positiveTitleColor;
			string mood = node.GetValue("consequencePlayer.@mood");
			// Only the mood attribute "-" selects the negative colour; any other value keeps the
			// positive one.
			if (mood == "-")
			{
				consequenceColor = negativeTitleColor;
			}
			_consequence.color = consequenceColor;
			_consequence.gameObject.SetActive(true);
			_consequenceShadow.text = text;
			_consequenceShadow.maxChars = text.Length;
			_consequenceShadow.gameObject.SetActive(true);
		}
		else
		{
			_consequence.gameObject.SetActive(false);
			_consequenceShadow.gameObject.SetActive(false);
		}
		// The height must be known first, because positions are measured down from half of it.
		float panelHeight = SetBgPanelHeight();
		SetItemsPositions(panelHeight);
		text = node.GetValue("isTutorial._text");
		bool isTutorial = false;
		if (text != null)
		{
			isTutorial = bool.Parse(text);
		}
		if (!isTutorial)
		{
			return;
		}
		XMLNode tutorialData = node.GetNode("tutorialData.0");
		Vector2 panelPos = Vector2.zero;
		panelPos.x = float.Parse(tutorialData.GetValue("panelPosition.@x"));
		panelPos.y = float.Parse(tutorialData.GetValue("panelPosition.@y"));
		text = tutorialData.GetValue("panelArrowPosition._text");
		// The stored text is upper-cased and must match a TUTORIAL_ARROW_POS name, or Enum.Parse
		// throws.
		TUTORIAL_ARROW_POS posType = (TUTORIAL_ARROW_POS)Enum.Parse(typeof(TUTORIAL_ARROW_POS), text.ToUpper());
		ActivateArrowAndPosition(posType, panelPos);
		if (buttonLabel == string.Empty)
		{
			return;
		}
		Vector3 localPosition = transform.localPosition;
		localPosition.x *= -1f;
		localPosition.y *= -1f;
	}

	/// <summary>
	/// Sets the same label on the button text and on its shadow.
	/// </summary>
	protected void SetButtonLabel(Transform btn, string label)
	{
		tk2dTextMesh text = btn.FindChild("Text").GetComponent<tk2dTextMesh>();
		tk2dTextMesh textShadow = btn.FindChild("Shadow").GetComponent<tk2dTextMesh>();
		text.text = textShadow.text = label;
	}

	protected override void OpenComplete()
	{
		base.OpenComplete();
		// The clicker is switched on only when there is a visible button to answer.
		if (_btn.gameObject.activeSelf)
		{
			_clicker.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Moves the panel so it sits beside dataPos, with the arrow on the facing edge. The panel's z
	/// scale holds the height set by SetBgPanelHeight. Example: with bgHeight 300 and a TOP_*
	/// position, the arrow y is 150 + 36.5 - 8 = 178.5 and the panel y is dataPos.y - (150 + 73) =
	/// dataPos.y - 223.
	/// </summary>
	private void ActivateArrowAndPosition(TUTORIAL_ARROW_POS posType, Vector2 dataPos)
	{
		if (!_hasStarted)
		{
			// Makes sure the transforms this method uses have been cached.
			Start();
		}
		_bgShadow.gameObject.SetActive(true);
		_arrow.gameObject.SetActive(true);
		_arrowShadow.gameObject.SetActive(true);
		float bgHeight = _bgPanel.localScale.z;
		int buffer = 8;
		Vector3 panelPos = transform.localPosition;
		panelPos.x = dataPos.x;
		panelPos.y = dataPos.y;
		Vector3 arrowScale = Vector3.one;
		Vector3 arrowPos = _arrow.localPosition;
		Vector3 arrowRot = _arrow.eulerAngles;
		arrowPos.x = 0f;
		arrowPos.y = 0f;
		// The TOP group puts the panel below the point. The BTM group mirrors this above the point
		// and flips the arrow vertically.
		if (posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_LEFT || posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_MIDDLE || posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_RIGHT)
		{
			arrowPos.y = bgHeight * 0.5f + 36.5f - buffer;
			panelPos.y -= bgHeight * 0.5f + ARROW_HEIGHT;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_LEFT || posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_MIDDLE || posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_RIGHT)
		{
			arrowPos.y = -(bgHeight * 0.5f) - 36.5f + buffer;
			panelPos.y += bgHeight * 0.5f + ARROW_HEIGHT;
			arrowScale.y = -1f;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_TOP || posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_TOP)
		{
			arrowPos.y = bgHeight * 0.5f - 30f;
			panelPos.y -= bgHeight * 0.5f;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_BTM || posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_BTM)
		{
			arrowPos.y = -(bgHeight * 0.5f) + 30f;
			panelPos.y += bgHeight * 0.5f;
			arrowScale.x = -1f;
		}
		// Corner positions move the panel 313 units sideways and put the arrow at ±305. Side
		// positions rotate the arrow 90 degrees and use ±444 and ±364. The TOP and BTM middle
		// positions keep x unchanged with the arrow centred.
		if (posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_LEFT || posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_LEFT)
		{
			panelPos.x += 313f;
			arrowPos.x = -305f;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_RIGHT || posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_RIGHT)
		{
			panelPos.x -= 313f;
			arrowScale.x = -1f;
			arrowPos.x = 305f;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_TOP || posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_MIDDLE || posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_BTM)
		{
			arrowScale.y = -1f;
			arrowRot.z = 90f;
			arrowPos.x = -364f;
			panelPos.x += 444f;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_TOP || posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_MIDDLE || posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_BTM)
		{
			arrowRot.z = 90f;
			arrowPos.x = 364f;
			panelPos.x -= 444f;
		}
		_arrow.localScale = arrowScale;
		_arrow.localPosition = arrowPos;
		_arrow.eulerAngles = arrowRot;
		// The shadow gets the same mirroring and rotation, scaled by the factor saved in Start,
		// and is set 1 unit apart from the arrow in z.
		arrowScale *= _arrowShadowScale;
		_arrowShadow.localScale = arrowScale;
		_arrowShadow.eulerAngles = arrowRot;
		arrowPos.z += 1f;
		_arrowShadow.localPosition = arrowPos;
		transform.localPosition = panelPos;
	}

	/// <summary>
	/// Adds up the stacked heights and writes the total into the z scale of the panel, and of the
	/// shadow plus SHADOW_SIZE. With no image, consequence or button, the total is
	/// BG_TOP_BTM_BUFFER + _titleHeight + TITLE_BODY_BUFFER + _bodyHeight + 60. BODY_BUTTON_BUFFER
	/// is always added here.
	/// </summary>
	private float SetBgPanelHeight()
	{
		float height = 0f;
		if (_imageHeight > 0)
		{
			height += _imageHeight + BG_IMAGE_BUFFER + IMAGE_TITLE_BUFFER;
		}
		else
		{
			height += BG_TOP_BTM_BUFFER;
		}
		height += _titleHeight + TITLE_BODY_BUFFER;
		height += _bodyHeight + BODY_BUTTON_BUFFER;
		if (_consequenceHeight > 0)
		{
			height += _consequenceHeight + BODY_CONSEQUENCE_BUFFER;
		}
		if (_btnHeight > 0)
		{
			height += _btnHeight + BUTTON_BUTTOM_BUFFER;
		}
		Vector3 localScale = _bgPanel.localScale;
		localScale.z = height;
		_bgPanel.localScale = localScale;
		localScale = _bgShadow.localScale;
		localScale.z = height + SHADOW_SIZE;
		_bgShadow.localScale = localScale;
		return height;
	}

	/// <summary>
	/// Walks down from the top edge at half the panel height, with the panel centred on 0, and sets
	/// each element's y in turn. Text shadows go 1 unit below their text.
	/// </summary>
	private void SetItemsPositions(float panelHeight)
	{
		float top = panelHeight * 0.5f;
		float y = top;
		if (_imageHeight > 0)
		{
			y -= BG_IMAGE_BUFFER + _imageHeight * 0.5f;
			Vector3 localPosition = _image.transform.localPosition;
			localPosition.y = y;
			_image.transform.localPosition = localPosition;
			y -= IMAGE_TITLE_BUFFER + _imageHeight * 0.5f;
		}
		else
		{
			y -= BG_TOP_BTM_BUFFER;
		}
		Vector3 pos = _title.transform.localPosition;
		pos.y = y;
		_title.transform.localPosition = pos;
		pos = _titleShadow.transform.localPosition;
		pos.y = y - 1f;
		_titleShadow.transform.localPosition = pos;
		y -= _titleHeight;
		y -= TITLE_BODY_BUFFER;
		pos = _body.transform.localPosition;
		pos.y = y;
		_body.transform.localPosition = pos;
		y -= _bodyHeight;
		if (_consequenceHeight > 0)
		{
			y -= BODY_CONSEQUENCE_BUFFER;
			pos = _consequence.transform.localPosition;
			pos.y = y;
			_consequence.transform.localPosition = pos;
			pos = _consequenceShadow.transform.localPosition;
			pos.y = y - 1f;
			_consequenceShadow.transform.localPosition = pos;
			y -= _consequenceHeight;
		}
		if (_btnHeight > 0)
		{
			// The two 36-unit steps place the button by its centre inside a 72-unit block.
			y -= BODY_BUTTON_BUFFER;
			y -= 36f;
			pos = _btn.transform.localPosition;
			pos.y = y;
			_btn.transform.localPosition = pos;
			y -= 36f;
		}
	}

	private void OKClick()
	{
		// A positive cost is earned and a negative one is passed to Spend. A zero cost leaves
		// money untouched.
		if (_cost > 0)
		{
			MonoSingleton<MoneyManager>.instance.Earn(_cost);
		}
		else if (_cost < 0)
		{
			MonoSingleton<MoneyManager>.instance.Spend(_cost);
		}
		// Runs the same sequence as NewsPopup.CloseClick: opinion, manipulation and follow-up
		// trigger. Then it closes with CLOSE_DELAY.
		MonoSingleton<PeopleManager>.instance.AddSpecialOpinion(_node.GetNode("opinion.0"), 90);
		IncidentManipulationManager.Manipulate(_node.GetValue("id._text"), -1);
		base.CheckForTrigger(_node, "triggerID", "triggerDelay");
		base.Close(Popup.CLOSE_DELAY, true, true);
	}

	public const int ARROW_HEIGHT = 73;

	private const int SHADOW_SIZE = 10;

	private const int BODY_CONSEQUENCE_BUFFER = 30;

	private const int BODY_BUTTON_BUFFER = 60;

	protected tk2dTextMesh _consequence;

	protected tk2dTextMesh _consequenceShadow;

	private Transform _btn;

	private Transform _bgShadow;

	private Transform _arrow;

	private Transform _arrowShadow;

	/// <summary>
	/// The arrow shadow's x scale captured in Start; stays 1 until then.
	/// </summary>
	private float _arrowShadowScale = 1f;

	public Color neutralTitleColor;

	public Color negativeTitleColor;

	public Color positiveTitleColor;

	private int _consequenceHeight;

	/// <summary>
	/// Signed amount parsed from costIncome; 0 when the node has none.
	/// </summary>
	private int _cost;

	/// <summary>
	/// Either BTN_HEIGHT or 0; 0 removes the button from the layout.
	/// </summary>
	private int _btnHeight;
}
