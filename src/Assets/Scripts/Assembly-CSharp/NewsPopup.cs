/*
 * Shows a news popup. Start caches the children, sets z to -2500 and tucks the close button 60
 * units in on both axes. Open pauses the game unless in tutorial mode, then scales the popup up
 * while spinning it and slides the close button home during the last 0.4 s. OpenComplete zeroes
 * the rotation and turns on the clicker. SetupInternal fills the title, lead and body with the
 * player name and cost, and CloseClick applies the popup's effects.
 */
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
		_moveBtnClosePos.x -= 60f;
		_moveBtnClosePos.y -= 60f;
		_btnClose.localPosition = _moveBtnClosePos;
		_clicker.gameObject.SetActive(false);
		// A node assigned before Start is applied here, once the text meshes exist.
		if (_node != null)
		{
			SetupInternal(_node);
		}
	}

	public override void Open(float delay = 0f)
	{
		// Safe to repeat, since Start returns once _hasStarted is set.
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
		// Example: with animSpeedOpen 1.5 and delay 0, the button moves from 1.1 s to 1.5 s,
		// finishing with the scale-up.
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
		// -1080 degrees is three full turns, done in 0.9 s when animSpeedOpen is 1.5.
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
			// Takes the incident off the active list only when asked to. CloseComplete then
			// receives isRemoving once the popup has scaled to zero.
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
		// Forces z rotation to exactly 0 after the spin.
		Vector3 localEulerAngles = transform.localEulerAngles;
		localEulerAngles.z = 0f;
		transform.localEulerAngles = localEulerAngles;
		_clicker.gameObject.SetActive(true);
	}

	protected override void SetupInternal(XMLNode node)
	{
		SetupImage(node);
		// The cost is read from _node, not from the node argument.
		string costIncome = _node.GetValue("costIncome._text");
		if (costIncome != null && costIncome.Length > 0)
		{
			costIncome = costIncome.Replace(" ", string.Empty);
			_cost = int.Parse(costIncome);
		}
		string text = node.GetValue("title._text");
		if (text == null)
		{
			text = string.Empty;
		}
		text = text.Replace("#NAME#", MonoSingleton<SettingsManager>.instance.chosenName).ToUpper();
		text = text.Replace(Popup.PRICE_TAG, MoneyManager.MoneyToString(_cost));
		_title.text = text;
		_title.maxChars = text.Length;
		if (text.Length > 0)
		{
			Vector3 titlePos = _title.transform.localPosition;
			Bounds bounds = _title.GetEstimatedMeshBoundsForString(text);
			float titleHeight = Mathf.CeilToInt(bounds.size.y);
			// The title y depends on its estimated height. Under 110 it moves down 50, 210 or more
			// moves it up 50, and in between it stays (e.g. 150).
			if (titleHeight < 110f)
			{
				titlePos.y -= 50f;
			}
			else if (titleHeight >= 210f)
			{
				titlePos.y += 50f;
			}
			_title.transform.localPosition = titlePos;
		}
		text = node.GetValue("bodyLead._text");
		if (text == null)
		{
			text = string.Empty;
		}
		text = text.Replace("#NAME#", MonoSingleton<SettingsManager>.instance.chosenName);
		text = text.Replace(Popup.PRICE_TAG, MoneyManager.MoneyToString(_cost));
		_bodyLead.text = text;
		_bodyLead.maxChars = text.Length;
		float bodyLeadHeight = 0f;
		if (text.Length > 0)
		{
			Bounds bounds = _bodyLead.GetEstimatedMeshBoundsForString(text);
			bodyLeadHeight = Mathf.CeilToInt(bounds.size.y);
		}
		text = node.GetValue("body._text");
		if (text == null)
		{
			text = string.Empty;
		}
		text = text.Replace("#NAME#", MonoSingleton<SettingsManager>.instance.chosenName);
		text = text.Replace(Popup.PRICE_TAG, MoneyManager.MoneyToString(_cost));
		_body.text = text;
		_body.maxChars = text.Length;
		Vector3 bodyPos = _body.transform.localPosition;
		// With an empty lead, the body takes the lead's y. Otherwise it sits below the lead by the
		// lead's height plus 50 (lead at y 200 with height 80 gives body y 70).
		if (bodyLeadHeight == 0f)
		{
			bodyPos.y = _bodyLead.transform.localPosition.y;
		}
		else
		{
			bodyPos.y = _bodyLead.transform.localPosition.y - bodyLeadHeight - 50f;
		}
		_body.transform.localPosition = bodyPos;
	}

	/// <summary>
	/// Raises the holder by personality type: kid 350, youth 100, pensioner 80 (130 if female),
	/// posh man -30, other female 30. A PLAYER is treated as kid or youth according to
	/// AnnePersonality.GetPersonalityType.
	/// </summary>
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
			Vector3 localPosition = holder.transform.localPosition;
			localPosition.y += 100f;
			holder.transform.localPosition = localPosition;
		}
		else if (p.type == PERSONALITY_TYPE.PENSIONEER)
		{
			Vector3 localPosition = holder.transform.localPosition;
			localPosition.y += 80f;
			if (p.gender == GENDER.FEMALE)
			{
				localPosition.y += 50f;
			}
			holder.transform.localPosition = localPosition;
		}
		else if (p.type == PERSONALITY_TYPE.POSH_MAN)
		{
			Vector3 localPosition = holder.transform.localPosition;
			localPosition.y -= 30f;
			holder.transform.localPosition = localPosition;
		}
		else if (p.gender == GENDER.FEMALE)
		{
			Vector3 localPosition = holder.transform.localPosition;
			localPosition.y += 30f;
			holder.transform.localPosition = localPosition;
		}
	}

	protected override void CloseClick()
	{
		// Same money rule as InfoPopup.OKClick; a zero cost changes nothing.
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

	/// <summary>
	/// The close button's starting position, 60 units left and down from its resting spot.
	/// </summary>
	private Vector3 _moveBtnClosePos;
}
