using System;
using UnityEngine;

public class InfoPopup : Popup
{
	protected override void Start()
	{
		if (this._hasStarted)
		{
			return;
		}
		this._bgShadow = base.transform.FindChild("Background/Panel Shadow");
		this._consequence = base.transform.FindChild("Text Consequence").GetComponent<tk2dTextMesh>();
		this._consequenceShadow = base.transform.FindChild("Text Consequence Shadow").GetComponent<tk2dTextMesh>();
		this._btn = base.transform.FindChild("Button Standard");
		this._arrow = base.transform.FindChild("Background/Arrow");
		this._arrowShadow = base.transform.FindChild("Background/Arrow Shadow");
		this._bgShadow.gameObject.SetActive(false);
		this._arrow.gameObject.SetActive(false);
		this._arrowShadow.gameObject.SetActive(false);
		this._arrowShadowScale = this._arrowShadow.localScale.x;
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
		if (this._btn.gameObject.activeSelf)
		{
			this.OKClick();
		}
	}

	protected override void SetupInternal(XMLNode node)
	{
		string value = node.GetValue("type._text");
		Color color = this.neutralTitleColor;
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
			color = this.negativeTitleColor;
		}
		else if (value == INCIDENT_PANEL_TYPES.INFO_POSITIVE.ToString().ToLower())
		{
			color = this.positiveTitleColor;
		}
		this._title.color = color;
		string value4 = node.GetValue("button.(@id==OK)._text");
		this.SetButtonLabel(this._btn, value4);
		if (value4 == string.Empty)
		{
			this._btnHeight = 0;
			this._btn.gameObject.SetActive(false);
		}
		else
		{
			this._btnHeight = 72;
		}
		string text = this._node.GetValue("costIncome._text");
		if (text != null && text.Length > 0)
		{
			text = text.Replace(" ", string.Empty);
			this._cost = int.Parse(text);
		}
		string text2 = node.GetValue("consequencePlayer._text");
		if (text2 != null && text2.Length > 0)
		{
			text2 = text2.Replace(Popup.PRICE_TAG, MoneyManager.MoneyToString(this._cost));
			this._consequence.text = text2;
			this._consequence.maxChars = text2.Length;
			Bounds estimatedMeshBoundsForString = this._consequence.GetEstimatedMeshBoundsForString(text2);
			this._consequenceHeight = Mathf.CeilToInt(estimatedMeshBoundsForString.size.y);
			Color color2 = this.positiveTitleColor;
			string value5 = node.GetValue("consequencePlayer.@mood");
			if (value5 == "-")
			{
				color2 = this.negativeTitleColor;
			}
			this._consequence.color = color2;
			this._consequence.gameObject.SetActive(true);
			this._consequenceShadow.text = text2;
			this._consequenceShadow.maxChars = text2.Length;
			this._consequenceShadow.gameObject.SetActive(true);
		}
		else
		{
			this._consequence.gameObject.SetActive(false);
			this._consequenceShadow.gameObject.SetActive(false);
		}
		float panelHeight = this.SetBgPanelHeight();
		this.SetItemsPositions(panelHeight);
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
		this.ActivateArrowAndPosition(tutorial_ARROW_POS, zero);
		if (value4 == string.Empty)
		{
			return;
		}
		Vector3 localPosition = base.transform.localPosition;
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
		if (this._btn.gameObject.activeSelf)
		{
			this._clicker.gameObject.SetActive(true);
		}
	}

	private void ActivateArrowAndPosition(TUTORIAL_ARROW_POS posType, Vector2 dataPos)
	{
		if (!this._hasStarted)
		{
			this.Start();
		}
		this._bgShadow.gameObject.SetActive(true);
		this._arrow.gameObject.SetActive(true);
		this._arrowShadow.gameObject.SetActive(true);
		float y = this._bgPanel.localScale.z;
		int num = 8;
		Vector3 localPosition = base.transform.localPosition;
		localPosition.x = dataPos.x;
		localPosition.y = dataPos.y;
		Vector3 one = Vector3.one;
		Vector3 localPosition2 = this._arrow.localPosition;
		Vector3 eulerAngles = this._arrow.eulerAngles;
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
		this._arrow.localScale = one;
		this._arrow.localPosition = localPosition2;
		this._arrow.eulerAngles = eulerAngles;
		one *= this._arrowShadowScale;
		this._arrowShadow.localScale = one;
		this._arrowShadow.eulerAngles = eulerAngles;
		localPosition2.z += 1f;
		this._arrowShadow.localPosition = localPosition2;
		base.transform.localPosition = localPosition;
	}

	private float SetBgPanelHeight()
	{
		float num = 0f;
		if (this._imageHeight > 0)
		{
			num += (float)(this._imageHeight + 8 + 50);
		}
		else
		{
			num += 60f;
		}
		num += (float)(this._titleHeight + 40);
		num += (float)(this._bodyHeight + 60);
		if (this._consequenceHeight > 0)
		{
			num += (float)(this._consequenceHeight + 30);
		}
		if (this._btnHeight > 0)
		{
			num += (float)(this._btnHeight + 60);
		}
		Vector3 localScale = this._bgPanel.localScale;
		localScale.z = num;
		this._bgPanel.localScale = localScale;
		localScale = this._bgShadow.localScale;
		localScale.z = num + 10f;
		this._bgShadow.localScale = localScale;
		return num;
	}

	private void SetItemsPositions(float panelHeight)
	{
		float num = panelHeight * 0.5f;
		float num2 = num;
		if (this._imageHeight > 0)
		{
			num2 -= 8f + (float)this._imageHeight * 0.5f;
			Vector3 localPosition = this._image.transform.localPosition;
			localPosition.y = num2;
			this._image.transform.localPosition = localPosition;
			num2 -= 50f + (float)this._imageHeight * 0.5f;
		}
		else
		{
			num2 -= 60f;
		}
		Vector3 localPosition2 = this._title.transform.localPosition;
		localPosition2.y = num2;
		this._title.transform.localPosition = localPosition2;
		localPosition2 = this._titleShadow.transform.localPosition;
		localPosition2.y = num2 - 1f;
		this._titleShadow.transform.localPosition = localPosition2;
		num2 -= (float)this._titleHeight;
		num2 -= 40f;
		localPosition2 = this._body.transform.localPosition;
		localPosition2.y = num2;
		this._body.transform.localPosition = localPosition2;
		num2 -= (float)this._bodyHeight;
		if (this._consequenceHeight > 0)
		{
			num2 -= 30f;
			localPosition2 = this._consequence.transform.localPosition;
			localPosition2.y = num2;
			this._consequence.transform.localPosition = localPosition2;
			localPosition2 = this._consequenceShadow.transform.localPosition;
			localPosition2.y = num2 - 1f;
			this._consequenceShadow.transform.localPosition = localPosition2;
			num2 -= (float)this._consequenceHeight;
		}
		if (this._btnHeight > 0)
		{
			num2 -= 60f;
			num2 -= 36f;
			localPosition2 = this._btn.transform.localPosition;
			localPosition2.y = num2;
			this._btn.transform.localPosition = localPosition2;
			num2 -= 36f;
		}
	}

	private void OKClick()
	{
		if (this._cost > 0)
		{
			MonoSingleton<MoneyManager>.instance.Earn(this._cost);
		}
		else if (this._cost < 0)
		{
			MonoSingleton<MoneyManager>.instance.Spend(this._cost);
		}
		MonoSingleton<PeopleManager>.instance.AddSpecialOpinion(this._node.GetNode("opinion.0"), 90);
		IncidentManipulationManager.Manipulate(this._node.GetValue("id._text"), -1);
		base.CheckForTrigger(this._node, "triggerID", "triggerDelay");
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
