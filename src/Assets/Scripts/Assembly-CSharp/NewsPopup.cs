using System;
using UnityEngine;

public class NewsPopup : Popup
{
	protected override void Start()
	{
		if (this._hasStarted)
		{
			return;
		}
		this._hasStarted = true;
		this.animSpeedOpen = 1.5f;
		this._btnClose = base.transform.Find("Close Button");
		this._image = base.transform.Find("Image").GetComponent<tk2dSprite>();
		this._title = base.transform.Find("Text Title").GetComponent<tk2dTextMesh>();
		this._body = base.transform.Find("Text Body").GetComponent<tk2dTextMesh>();
		this._bodyLead = base.transform.Find("Text Body Lead").GetComponent<tk2dTextMesh>();
		this._clicker = base.transform.Find("Clicker");
		Vector3 position = base.transform.position;
		position.z = -2500f;
		base.transform.position = position;
		this._orgBtnClosePos = this._btnClose.localPosition;
		this._moveBtnClosePos = this._btnClose.localPosition;
		this._moveBtnClosePos.x = this._moveBtnClosePos.x - 60f;
		this._moveBtnClosePos.y = this._moveBtnClosePos.y - 60f;
		this._btnClose.localPosition = this._moveBtnClosePos;
		this._clicker.gameObject.SetActive(false);
		if (this._node != null)
		{
			this.SetupInternal(this._node);
		}
	}

	public override void Open(float delay = 0f)
	{
		this.Start();
		if (!this.isTutorialMode)
		{
			MonoSingleton<GameManager>.instance.Pause(false, false);
		}
		this.DisableButtons();
		iTween.Stop(base.gameObject);
		iTween.ScaleTo(base.gameObject, iTween.Hash(new object[]
		{
			"scale",
			Vector3.one,
			"time",
			this.animSpeedOpen,
			"delay",
			delay,
			"easetype",
			iTween.EaseType.easeOutExpo,
			"oncomplete",
			"OpenComplete"
		}));
		iTween.Stop(this._btnClose.gameObject);
		iTween.MoveTo(this._btnClose.gameObject, iTween.Hash(new object[]
		{
			"position",
			this._orgBtnClosePos,
			"time",
			0.4f,
			"delay",
			delay + this.animSpeedOpen - 0.4f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutExpo
		}));
		iTween.RotateTo(base.gameObject, iTween.Hash(new object[]
		{
			"z",
			-1080,
			"time",
			this.animSpeedOpen * 0.6f,
			"delay",
			delay,
			"easetype",
			iTween.EaseType.easeOutExpo
		}));
	}

	public override void Close(float delay = 0f, bool isRemovingIncident = true, bool isRemoving = true)
	{
		this.DisableButtons();
		if (isRemovingIncident)
		{
			MonoSingleton<IncidentManager>.instance.RemoveIncindentFromActive(this._node.GetValue("id._text"));
		}
		iTween.Stop(base.gameObject);
		iTween.ScaleTo(base.gameObject, iTween.Hash(new object[]
		{
			"scale",
			Vector3.zero,
			"time",
			this.animSpeedClose,
			"delay",
			delay,
			"easetype",
			iTween.EaseType.easeInQuad,
			"oncomplete",
			"CloseComplete",
			"oncompleteparams",
			isRemoving
		}));
	}

	protected override void OpenComplete()
	{
		this.EnableButtons();
		iTween.Stop(base.gameObject);
		Vector3 localEulerAngles = base.transform.localEulerAngles;
		localEulerAngles.z = 0f;
		base.transform.localEulerAngles = localEulerAngles;
		this._clicker.gameObject.SetActive(true);
	}

	protected override void SetupInternal(XMLNode node)
	{
		this.SetupImage(node);
		string text = this._node.GetValue("costIncome._text");
		if (text != null && text.Length > 0)
		{
			text = text.Replace(" ", string.Empty);
			this._cost = int.Parse(text);
		}
		string text2 = node.GetValue("title._text");
		if (text2 == null)
		{
			text2 = string.Empty;
		}
		text2 = text2.Replace("#NAME#", MonoSingleton<SettingsManager>.instance.chosenName).ToUpper();
		text2 = text2.Replace(Popup.PRICE_TAG, MoneyManager.MoneyToString(this._cost));
		this._title.text = text2;
		this._title.maxChars = text2.Length;
		if (text2.Length > 0)
		{
			Vector3 localPosition = this._title.transform.localPosition;
			Bounds estimatedMeshBoundsForString = this._title.GetEstimatedMeshBoundsForString(text2);
			float num = (float)Mathf.CeilToInt(estimatedMeshBoundsForString.size.y);
			if (num < 110f)
			{
				localPosition.y -= 50f;
			}
			else if (num >= 210f)
			{
				localPosition.y += 50f;
			}
			this._title.transform.localPosition = localPosition;
		}
		text2 = node.GetValue("bodyLead._text");
		if (text2 == null)
		{
			text2 = string.Empty;
		}
		text2 = text2.Replace("#NAME#", MonoSingleton<SettingsManager>.instance.chosenName);
		text2 = text2.Replace(Popup.PRICE_TAG, MoneyManager.MoneyToString(this._cost));
		this._bodyLead.text = text2;
		this._bodyLead.maxChars = text2.Length;
		float num2 = 0f;
		if (text2.Length > 0)
		{
			Bounds estimatedMeshBoundsForString = this._bodyLead.GetEstimatedMeshBoundsForString(text2);
			num2 = (float)Mathf.CeilToInt(estimatedMeshBoundsForString.size.y);
		}
		text2 = node.GetValue("body._text");
		if (text2 == null)
		{
			text2 = string.Empty;
		}
		text2 = text2.Replace("#NAME#", MonoSingleton<SettingsManager>.instance.chosenName);
		text2 = text2.Replace(Popup.PRICE_TAG, MoneyManager.MoneyToString(this._cost));
		this._body.text = text2;
		this._body.maxChars = text2.Length;
		Vector3 localPosition2 = this._body.transform.localPosition;
		if (num2 == 0f)
		{
			localPosition2.y = this._bodyLead.transform.localPosition.y;
		}
		else
		{
			localPosition2.y = this._bodyLead.transform.localPosition.y - num2 - 50f;
		}
		this._body.transform.localPosition = localPosition2;
	}

	protected override void PlaceCharacter(Personality p, Transform holder)
	{
		if (p.type == PERSONALITY_TYPE.KID || (p.type == PERSONALITY_TYPE.PLAYER && AnnePersonality.GetPersonalityType() == PERSONALITY_TYPE.KID))
		{
			Vector3 localPosition = holder.transform.localPosition;
			localPosition.y += 350f;
			holder.transform.localPosition = localPosition;
		}
		else if (p.type == PERSONALITY_TYPE.YOUTH || (p.type == PERSONALITY_TYPE.PLAYER && AnnePersonality.GetPersonalityType() == PERSONALITY_TYPE.YOUTH))
		{
			Vector3 localPosition2 = holder.transform.localPosition;
			localPosition2.y += 100f;
			holder.transform.localPosition = localPosition2;
		}
		else if (p.type == PERSONALITY_TYPE.PENSIONEER)
		{
			Vector3 localPosition3 = holder.transform.localPosition;
			localPosition3.y += 80f;
			if (p.gender == GENDER.FEMALE)
			{
				localPosition3.y += 50f;
			}
			holder.transform.localPosition = localPosition3;
		}
		else if (p.type == PERSONALITY_TYPE.POSH_MAN)
		{
			Vector3 localPosition4 = holder.transform.localPosition;
			localPosition4.y -= 30f;
			holder.transform.localPosition = localPosition4;
		}
		else if (p.gender == GENDER.FEMALE)
		{
			Vector3 localPosition5 = holder.transform.localPosition;
			localPosition5.y += 30f;
			holder.transform.localPosition = localPosition5;
		}
	}

	protected override void CloseClick()
	{
		if (this._cost > 0)
		{
			MonoSingleton<MoneyManager>.instance.Earn(this._cost);
		}
		else if (this._cost < 0)
		{
			MonoSingleton<MoneyManager>.instance.Spend(this._cost);
		}
		this._clicker.gameObject.SetActive(false);
		MonoSingleton<PeopleManager>.instance.AddSpecialOpinion(this._node.GetNode("opinion.0"), 90);
		IncidentManipulationManager.Manipulate(this._node.GetValue("id._text"), -1);
		base.CheckForTrigger(this._node, "triggerID", "triggerDelay");
		base.CloseClick();
	}

	private Transform _btnClose;

	private tk2dTextMesh _bodyLead;

	private int _cost;

	private Vector3 _orgBtnClosePos;

	private Vector3 _moveBtnClosePos;
}
