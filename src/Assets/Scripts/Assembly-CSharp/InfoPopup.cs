using System;
using UnityEngine;

public class InfoPopup : Popup
{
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

	public static void AddArrowData(XMLNode node, Vector2 pos, Vector2 offset)
	{
		TUTORIAL_ARROW_POS tutorial_ARROW_POS = TUTORIAL_ARROW_POS.ARROW_POS_TOP_LEFT;
		if (offset.x == 0f)
		{
			if (offset.y > 0f)
			{
				tutorial_ARROW_POS = TUTORIAL_ARROW_POS.ARROW_POS_BTM_MIDDLE;
			}
			else
			{
				tutorial_ARROW_POS = TUTORIAL_ARROW_POS.ARROW_POS_TOP_MIDDLE;
			}
		}
		else if (offset.y == 0f)
		{
			if (offset.x > 0f)
			{
				tutorial_ARROW_POS = TUTORIAL_ARROW_POS.ARROW_POS_LEFT_MIDDLE;
			}
			else
			{
				tutorial_ARROW_POS = TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_MIDDLE;
			}
		}
		else if (offset.x < 0f)
		{
			if (offset.y > 0f)
			{
				tutorial_ARROW_POS = TUTORIAL_ARROW_POS.ARROW_POS_BTM_RIGHT;
			}
			else
			{
				tutorial_ARROW_POS = TUTORIAL_ARROW_POS.ARROW_POS_TOP_RIGHT;
			}
		}
		else if (offset.x > 0f)
		{
			if (offset.y > 0f)
			{
				tutorial_ARROW_POS = TUTORIAL_ARROW_POS.ARROW_POS_BTM_LEFT;
			}
			else
			{
				tutorial_ARROW_POS = TUTORIAL_ARROW_POS.ARROW_POS_TOP_LEFT;
			}
		}
		node.SetTextValue("isTutorial", true.ToString());
		XMLNode xmlnode = node.GetNode("tutorialData.0");
		if (xmlnode == null)
		{
			node.SetTextValue("tutorialData", string.Empty);
			xmlnode = node.GetNode("tutorialData.0");
		}
		xmlnode.SetValue("panelPosition", "@x", pos.x.ToString());
		xmlnode.SetValue("panelPosition", "@y", pos.y.ToString());
		xmlnode.SetTextValue("panelArrowPosition", tutorial_ARROW_POS.ToString());
		xmlnode.SetTextValue("isShowingHighlight", false.ToString());
	}

	public override void TriggerCloseClick()
	{
		if (_btn.gameObject.activeSelf)
		{
			OKClick();
		}
	}

	protected override void SetupInternal(XMLNode node)
	{
		string value = node.GetValue("type._text");
		Color color = neutralTitleColor;
		if (value == INCIDENT_PANEL_TYPES.INFO_FIRE.ToString().ToLower())
		{
			string value2 = node.GetValue("fireBuilding._text");
			string value3 = node.GetValue("id._text");
			string suppressTag = null;
			if (value3 == "FIRE_FIRST")
			{
				suppressTag = "Building - 3.2 House District 1";
			}
			Building buildingToBurnOfType = MonoSingleton<BuildingConfig>.instance.GetBuildingToBurnOfType(value2, suppressTag);
			if (buildingToBurnOfType == null)
			{
				base.Destroy();
				return;
			}
			InfoPopup.AddArrowData(node, buildingToBurnOfType.transform.localPosition, buildingToBurnOfType.menuOffsetPosition);
			buildingToBurnOfType.StartFire(false);
		}
		base.SetupInternal(node);
		if (value == INCIDENT_PANEL_TYPES.INFO_NEGATIVE.ToString().ToLower() || value == INCIDENT_PANEL_TYPES.INFO_FIRE.ToString().ToLower())
		{
			color = negativeTitleColor;
		}
		else if (value == INCIDENT_PANEL_TYPES.INFO_POSITIVE.ToString().ToLower())
		{
			color = positiveTitleColor;
		}
		_title.color = color;
		string value4 = node.GetValue("button.(@id==OK)._text");
		SetButtonLabel(_btn, value4);
		if (value4 == string.Empty)
		{
			_btnHeight = 0;
			_btn.gameObject.SetActive(false);
		}
		else
		{
			_btnHeight = 72;
		}
		string text = _node.GetValue("costIncome._text");
		if (text != null && text.Length > 0)
		{
			text = text.Replace(" ", string.Empty);
			_cost = int.Parse(text);
		}
		string text2 = node.GetValue("consequencePlayer._text");
		if (text2 != null && text2.Length > 0)
		{
			text2 = text2.Replace(Popup.PRICE_TAG, MoneyManager.MoneyToString(_cost));
			_consequence.text = text2;
			_consequence.maxChars = text2.Length;
			Bounds estimatedMeshBoundsForString = _consequence.GetEstimatedMeshBoundsForString(text2);
			_consequenceHeight = Mathf.CeilToInt(estimatedMeshBoundsForString.size.y);
			Color color2 = positiveTitleColor;
			string value5 = node.GetValue("consequencePlayer.@mood");
			if (value5 == "-")
			{
				color2 = negativeTitleColor;
			}
			_consequence.color = color2;
			_consequence.gameObject.SetActive(true);
			_consequenceShadow.text = text2;
			_consequenceShadow.maxChars = text2.Length;
			_consequenceShadow.gameObject.SetActive(true);
		}
		else
		{
			_consequence.gameObject.SetActive(false);
			_consequenceShadow.gameObject.SetActive(false);
		}
		float panelHeight = SetBgPanelHeight();
		SetItemsPositions(panelHeight);
		text2 = node.GetValue("isTutorial._text");
		bool flag = false;
		if (text2 != null)
		{
			flag = bool.Parse(text2);
		}
		if (!flag)
		{
			return;
		}
		XMLNode node2 = node.GetNode("tutorialData.0");
		Vector2 zero = Vector2.zero;
		zero.x = float.Parse(node2.GetValue("panelPosition.@x"));
		zero.y = float.Parse(node2.GetValue("panelPosition.@y"));
		text2 = node2.GetValue("panelArrowPosition._text");
		TUTORIAL_ARROW_POS tutorial_ARROW_POS = (TUTORIAL_ARROW_POS)Enum.Parse(typeof(TUTORIAL_ARROW_POS), text2.ToUpper());
		ActivateArrowAndPosition(tutorial_ARROW_POS, zero);
		if (value4 == string.Empty)
		{
			return;
		}
		Vector3 localPosition = transform.localPosition;
		localPosition.x *= -1f;
		localPosition.y *= -1f;
	}

	protected void SetButtonLabel(Transform btn, string label)
	{
		tk2dTextMesh component = btn.FindChild("Text").GetComponent<tk2dTextMesh>();
		tk2dTextMesh component2 = btn.FindChild("Shadow").GetComponent<tk2dTextMesh>();
		component.text = (component2.text = label);
	}

	protected override void OpenComplete()
	{
		base.OpenComplete();
		if (_btn.gameObject.activeSelf)
		{
			_clicker.gameObject.SetActive(true);
		}
	}

	private void ActivateArrowAndPosition(TUTORIAL_ARROW_POS posType, Vector2 dataPos)
	{
		if (!_hasStarted)
		{
			Start();
		}
		_bgShadow.gameObject.SetActive(true);
		_arrow.gameObject.SetActive(true);
		_arrowShadow.gameObject.SetActive(true);
		float y = _bgPanel.localScale.z;
		int num = 8;
		Vector3 localPosition = transform.localPosition;
		localPosition.x = dataPos.x;
		localPosition.y = dataPos.y;
		Vector3 one = Vector3.one;
		Vector3 localPosition2 = _arrow.localPosition;
		Vector3 eulerAngles = _arrow.eulerAngles;
		localPosition2.x = 0f;
		localPosition2.y = 0f;
		if (posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_LEFT || posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_MIDDLE || posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_RIGHT)
		{
			localPosition2.y = y * 0.5f + 36.5f - (float)num;
			localPosition.y -= y * 0.5f + 73f;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_LEFT || posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_MIDDLE || posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_RIGHT)
		{
			localPosition2.y = -(y * 0.5f) - 36.5f + (float)num;
			localPosition.y += y * 0.5f + 73f;
			one.y = -1f;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_TOP || posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_TOP)
		{
			localPosition2.y = y * 0.5f - 30f;
			localPosition.y -= y * 0.5f;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_BTM || posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_BTM)
		{
			localPosition2.y = -(y * 0.5f) + 30f;
			localPosition.y += y * 0.5f;
			one.x = -1f;
		}
		if (posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_LEFT || posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_LEFT)
		{
			localPosition.x += 313f;
			localPosition2.x = -305f;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_TOP_RIGHT || posType == TUTORIAL_ARROW_POS.ARROW_POS_BTM_RIGHT)
		{
			localPosition.x -= 313f;
			one.x = -1f;
			localPosition2.x = 305f;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_TOP || posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_MIDDLE || posType == TUTORIAL_ARROW_POS.ARROW_POS_LEFT_BTM)
		{
			one.y = -1f;
			eulerAngles.z = 90f;
			localPosition2.x = -364f;
			localPosition.x += 444f;
		}
		else if (posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_TOP || posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_MIDDLE || posType == TUTORIAL_ARROW_POS.ARROW_POS_RIGHT_BTM)
		{
			eulerAngles.z = 90f;
			localPosition2.x = 364f;
			localPosition.x -= 444f;
		}
		_arrow.localScale = one;
		_arrow.localPosition = localPosition2;
		_arrow.eulerAngles = eulerAngles;
		one *= _arrowShadowScale;
		_arrowShadow.localScale = one;
		_arrowShadow.eulerAngles = eulerAngles;
		localPosition2.z += 1f;
		_arrowShadow.localPosition = localPosition2;
		transform.localPosition = localPosition;
	}

	private float SetBgPanelHeight()
	{
		float num = 0f;
		if (_imageHeight > 0)
		{
			num += (float)(_imageHeight + 8 + 50);
		}
		else
		{
			num += 60f;
		}
		num += (float)(_titleHeight + 40);
		num += (float)(_bodyHeight + 60);
		if (_consequenceHeight > 0)
		{
			num += (float)(_consequenceHeight + 30);
		}
		if (_btnHeight > 0)
		{
			num += (float)(_btnHeight + 60);
		}
		Vector3 localScale = _bgPanel.localScale;
		localScale.z = num;
		_bgPanel.localScale = localScale;
		localScale = _bgShadow.localScale;
		localScale.z = num + 10f;
		_bgShadow.localScale = localScale;
		return num;
	}

	private void SetItemsPositions(float panelHeight)
	{
		float num = panelHeight * 0.5f;
		float num2 = num;
		if (_imageHeight > 0)
		{
			num2 -= 8f + (float)_imageHeight * 0.5f;
			Vector3 localPosition = _image.transform.localPosition;
			localPosition.y = num2;
			_image.transform.localPosition = localPosition;
			num2 -= 50f + (float)_imageHeight * 0.5f;
		}
		else
		{
			num2 -= 60f;
		}
		Vector3 localPosition2 = _title.transform.localPosition;
		localPosition2.y = num2;
		_title.transform.localPosition = localPosition2;
		localPosition2 = _titleShadow.transform.localPosition;
		localPosition2.y = num2 - 1f;
		_titleShadow.transform.localPosition = localPosition2;
		num2 -= (float)_titleHeight;
		num2 -= 40f;
		localPosition2 = _body.transform.localPosition;
		localPosition2.y = num2;
		_body.transform.localPosition = localPosition2;
		num2 -= (float)_bodyHeight;
		if (_consequenceHeight > 0)
		{
			num2 -= 30f;
			localPosition2 = _consequence.transform.localPosition;
			localPosition2.y = num2;
			_consequence.transform.localPosition = localPosition2;
			localPosition2 = _consequenceShadow.transform.localPosition;
			localPosition2.y = num2 - 1f;
			_consequenceShadow.transform.localPosition = localPosition2;
			num2 -= (float)_consequenceHeight;
		}
		if (_btnHeight > 0)
		{
			num2 -= 60f;
			num2 -= 36f;
			localPosition2 = _btn.transform.localPosition;
			localPosition2.y = num2;
			_btn.transform.localPosition = localPosition2;
			num2 -= 36f;
		}
	}

	private void OKClick()
	{
		if (_cost > 0)
		{
			MonoSingleton<MoneyManager>.instance.Earn(_cost);
		}
		else if (_cost < 0)
		{
			MonoSingleton<MoneyManager>.instance.Spend(_cost);
		}
		MonoSingleton<PeopleManager>.instance.AddSpecialOpinion(_node.GetNode("opinion.0"), 90);
		IncidentManipulationManager.Manipulate(_node.GetValue("id._text"), -1);
		base.CheckForTrigger(_node, "triggerID", "triggerDelay");
		base.Close(Popup.CLOSE_DELAY, true, true);
	}

	public new const int ARROW_HEIGHT = 73;

	private const int SHADOW_SIZE = 10;

	private const int BODY_CONSEQUENCE_BUFFER = 30;

	private const int BODY_BUTTON_BUFFER = 60;

	protected tk2dTextMesh _consequence;

	protected tk2dTextMesh _consequenceShadow;

	private Transform _btn;

	private Transform _bgShadow;

	private Transform _arrow;

	private Transform _arrowShadow;

	private float _arrowShadowScale = 1f;

	public Color neutralTitleColor;

	public Color negativeTitleColor;

	public Color positiveTitleColor;

	private int _consequenceHeight;

	private int _cost;

	private int _btnHeight;
}
