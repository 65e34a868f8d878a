using System;
using UnityEngine;

public class NewsPopup : Popup
{
	protected override void Start()
	{
		if (_hasStarted)
		{
			return;
		}
		_hasStarted = true;
		animSpeedOpen = 1.5f;
		_btnClose = transform.Find("Close Button");
		_image = transform.Find("Image").GetComponent<tk2dSprite>();
		_title = transform.Find("Text Title").GetComponent<tk2dTextMesh>();
		_body = transform.Find("Text Body").GetComponent<tk2dTextMesh>();
		_bodyLead = transform.Find("Text Body Lead").GetComponent<tk2dTextMesh>();
		_clicker = transform.Find("Clicker");
		Vector3 position = transform.position;
		position.z = -2500f;
		transform.position = position;
		_orgBtnClosePos = _btnClose.localPosition;
		_moveBtnClosePos = _btnClose.localPosition;
		_moveBtnClosePos.x = _moveBtnClosePos.x - 60f;
		_moveBtnClosePos.y = _moveBtnClosePos.y - 60f;
		_btnClose.localPosition = _moveBtnClosePos;
		_clicker.gameObject.SetActive(false);
		if (_node != null)
		{
			SetupInternal(_node);
		}
	}

	public override void Open(float delay = 0f)
	{
		Start();
		if (!isTutorialMode)
		{
			MonoSingleton<GameManager>.instance.Pause(false, false);
		}
		DisableButtons();
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash(new object[]
		{
			"scale",
			Vector3.one,
			"time",
			animSpeedOpen,
			"delay",
			delay,
			"easetype",
			iTween.EaseType.easeOutExpo,
			"oncomplete",
			"OpenComplete"
		}));
		iTween.Stop(_btnClose.gameObject);
		iTween.MoveTo(_btnClose.gameObject, iTween.Hash(new object[]
		{
			"position",
			_orgBtnClosePos,
			"time",
			0.4f,
			"delay",
			delay + animSpeedOpen - 0.4f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutExpo
		}));
		iTween.RotateTo(gameObject, iTween.Hash(new object[]
		{
			"z",
			-1080,
			"time",
			animSpeedOpen * 0.6f,
			"delay",
			delay,
			"easetype",
			iTween.EaseType.easeOutExpo
		}));
	}

	public override void Close(float delay = 0f, bool isRemovingIncident = true, bool isRemoving = true)
	{
		DisableButtons();
		if (isRemovingIncident)
		{
			MonoSingleton<IncidentManager>.instance.RemoveIncindentFromActive(_node.GetValue("id._text"));
		}
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash(new object[]
		{
			"scale",
			Vector3.zero,
			"time",
			animSpeedClose,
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
		EnableButtons();
		iTween.Stop(gameObject);
		Vector3 localEulerAngles = transform.localEulerAngles;
		localEulerAngles.z = 0f;
		transform.localEulerAngles = localEulerAngles;
		_clicker.gameObject.SetActive(true);
	}

	protected override void SetupInternal(XMLNode node)
	{
		SetupImage(node);
		string text = _node.GetValue("costIncome._text");
		if (text != null && text.Length > 0)
		{
			text = text.Replace(" ", string.Empty);
			_cost = int.Parse(text);
		}
		string text2 = node.GetValue("title._text");
		if (text2 == null)
		{
			text2 = string.Empty;
		}
		text2 = text2.Replace("#NAME#", MonoSingleton<SettingsManager>.instance.chosenName).ToUpper();
		text2 = text2.Replace(Popup.PRICE_TAG, MoneyManager.MoneyToString(_cost));
		_title.text = text2;
		_title.maxChars = text2.Length;
		if (text2.Length > 0)
		{
			Vector3 localPosition = _title.transform.localPosition;
			Bounds estimatedMeshBoundsForString = _title.GetEstimatedMeshBoundsForString(text2);
			float num = (float)Mathf.CeilToInt(estimatedMeshBoundsForString.size.y);
			if (num < 110f)
			{
				localPosition.y -= 50f;
			}
			else if (num >= 210f)
			{
				localPosition.y += 50f;
			}
			_title.transform.localPosition = localPosition;
		}
		text2 = node.GetValue("bodyLead._text");
		if (text2 == null)
		{
			text2 = string.Empty;
		}
		text2 = text2.Replace("#NAME#", MonoSingleton<SettingsManager>.instance.chosenName);
		text2 = text2.Replace(Popup.PRICE_TAG, MoneyManager.MoneyToString(_cost));
		_bodyLead.text = text2;
		_bodyLead.maxChars = text2.Length;
		float num2 = 0f;
		if (text2.Length > 0)
		{
			Bounds estimatedMeshBoundsForString = _bodyLead.GetEstimatedMeshBoundsForString(text2);
			num2 = (float)Mathf.CeilToInt(estimatedMeshBoundsForString.size.y);
		}
		text2 = node.GetValue("body._text");
		if (text2 == null)
		{
			text2 = string.Empty;
		}
		text2 = text2.Replace("#NAME#", MonoSingleton<SettingsManager>.instance.chosenName);
		text2 = text2.Replace(Popup.PRICE_TAG, MoneyManager.MoneyToString(_cost));
		_body.text = text2;
		_body.maxChars = text2.Length;
		Vector3 localPosition2 = _body.transform.localPosition;
		if (num2 == 0f)
		{
			localPosition2.y = _bodyLead.transform.localPosition.y;
		}
		else
		{
			localPosition2.y = _bodyLead.transform.localPosition.y - num2 - 50f;
		}
		_body.transform.localPosition = localPosition2;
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
		if (_cost > 0)
		{
			MonoSingleton<MoneyManager>.instance.Earn(_cost);
		}
		else if (_cost < 0)
		{
			MonoSingleton<MoneyManager>.instance.Spend(_cost);
		}
		_clicker.gameObject.SetActive(false);
		MonoSingleton<PeopleManager>.instance.AddSpecialOpinion(_node.GetNode("opinion.0"), 90);
		IncidentManipulationManager.Manipulate(_node.GetValue("id._text"), -1);
		base.CheckForTrigger(_node, "triggerID", "triggerDelay");
		base.CloseClick();
	}

	private Transform _btnClose;

	private tk2dTextMesh _bodyLead;

	private int _cost;

	private Vector3 _orgBtnClosePos;

	private Vector3 _moveBtnClosePos;
}
