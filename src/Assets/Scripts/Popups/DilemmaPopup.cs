/*
 * Dilemma popup with a consequence line and "yes", "no" and optional "wait" buttons, built on the
 * base Popup. SetupInternal runs the base setup first, then fills the consequence text and the
 * button labels. It disables "yes" when the player cannot afford it, and it sizes and lays out the
 * panel from the inherited and local heights. Each click handler closes the popup, then applies
 * that button's money, opinion, manipulation code and trigger. "Wait" also reschedules the
 * incident.
 */
using UnityEngine;

public class DilemmaPopup : Popup 
{
	/// <summary>
	/// Buffers between layout rows; SetBgPanelHeight and SetItemsPositions must use the same values
	/// so that the items fit the panel.
	/// </summary>
	private const int BODY_CONSEQUENCE_BUFFER = 30;
	private const int BODY_BUTTON_BUFFER = 60;
	private const int BUTTONS_BUTTON_BUFFER = 22;
	
	protected tk2dTextMesh _consequence;
	protected tk2dTextMesh _consequenceShadow;
	private tk2dTextMesh _sum;
	
	private Transform _btnNo;
	private Transform _btnYes;
	private Transform _btnWait;

	public Color negativeTitleColor;
	public Color positiveTitleColor;
	
	/// <summary>
	/// Zero means no consequence line, and both layout methods then leave out its row and buffer.
	/// </summary>
	private int _consequenceHeight;

	private bool _isShowingWaitBtn = true;
	private bool _isYesEnabled = true;

    protected override void Start()
	{
		// The child lookups happen before base.Start runs.
		_consequence = transform.FindChild("Text Consequence").GetComponent<tk2dTextMesh>();
		_consequenceShadow = transform.FindChild("Text Consequence Shadow").GetComponent<tk2dTextMesh>();

		_btnNo = transform.FindChild("Button Standard Red");
		_btnYes = transform.FindChild("Button Standard");
		_btnWait = transform.FindChild("Button Standard Grey");

		base.Start();
	}

	protected override void SetupInternal(XMLNode node)
	{
		base.SetupInternal(node);

		// Check and setup the consequence
		string costStr = node.GetValue("costIncome._text");
		// Spaces are removed before parsing, so "-1 000" becomes -1000. A missing or empty value
		// counts as 0.
		int costIncome = (costStr != null && costStr.Length > 0) ? int.Parse(costStr.Replace(" ", string.Empty)) : 0;
		string consequenceStr = node.GetValue("consequencePlayer._text");
		if (consequenceStr != null && consequenceStr.Length > 0) {
			consequenceStr = consequenceStr.Replace(PRICE_TAG, MoneyManager.MoneyToString(costIncome));
			_consequence.text = consequenceStr;
			_consequence.maxChars = consequenceStr.Length;
			
			Bounds bounds = _consequence.GetEstimatedMeshBoundsForString(consequenceStr);
			_consequenceHeight = Mathf.CeilToInt(bounds.size.y);

			Color titleColor = positiveTitleColor;
			string mood = node.GetValue("consequencePlayer.@mood");
			// Only a mood of "-" uses the negative colour; any other value, or none, uses the
			// positive one.
			if (mood == "-") {
				titleColor = negativeTitleColor;
			}
			_consequence.color = titleColor;
			
			_consequence.gameObject.SetActive(true);
			_consequenceShadow.text = consequenceStr;
			_consequenceShadow.maxChars = consequenceStr.Length;
			_consequenceShadow.gameObject.SetActive(true);
		} else {
			_consequence.gameObject.SetActive(false);
			_consequenceShadow.gameObject.SetActive(false);
		}

		// Check and setup the buttons
		SetButtonLabel(_btnNo, node.GetValue("button.(@id==no).label._text"));
		SetButtonLabel(_btnYes, node.GetValue("button.(@id==yes).label._text"));
		
		string waitStr = node.GetValue("button.(@id==wait).label._text");
		// Without a wait label, the wait button is hidden and _isShowingWaitBtn drops its row from
		// the height and layout.
		if (waitStr != null && waitStr.Length > 0) {
			SetButtonLabel(_btnWait, waitStr);
			_btnWait.gameObject.SetActive(true);
			_isShowingWaitBtn = true;
		} else {
			_isShowingWaitBtn = false;
			_btnWait.gameObject.SetActive(false);
		}
		
		// "Yes" is disabled when paying would leave money below zero. Example: money 500 and cost
		// -800 give -300, so it is disabled.
		if (costIncome < 0 && (MonoSingleton<MoneyManager>.instance.money + costIncome) < 0.0f ) {
			_isYesEnabled = false;
			UpdateButtonEnabled(_btnYes, false);
		}

		float panelHeight = SetBgPanelHeight();
		SetItemsPositions(panelHeight);
	}

	private void SetButtonLabel(Transform btn, string label)
	{
		tk2dTextMesh text = btn.FindChild("Text").GetComponent<tk2dTextMesh>();
		tk2dTextMesh shadow = btn.FindChild("Shadow").GetComponent<tk2dTextMesh>();
		text.text = shadow.text = label;
	}

	private float SetBgPanelHeight()
	{
		float panelHeight = 0;

		if (_imageHeight > 0) {
			panelHeight += _imageHeight + BG_IMAGE_BUFFER + IMAGE_TITLE_BUFFER;
		}
		else {
			panelHeight += BG_TOP_BTM_BUFFER;
		}        

		panelHeight += _titleHeight + TITLE_BODY_BUFFER;
		panelHeight += _bodyHeight + BODY_BUTTON_BUFFER;

		if (_consequenceHeight > 0) {
			panelHeight += _consequenceHeight + BODY_CONSEQUENCE_BUFFER;
		}

		if (_isShowingWaitBtn) {
			// Adds the wait button's row, using the same 36 + 22 + 36 spacing that
			// SetItemsPositions uses for it. Example with no image, consequence or wait button,
			// title 24 and body 80: 30 + 24 + 20 + 80 + 60 + 132 = 346.
			panelHeight += 36 + BUTTONS_BUTTON_BUFFER + 36;
		}

		panelHeight += 132;

		Vector3 s = _bgPanel.localScale;
		s.z = panelHeight;
		_bgPanel.localScale = s;

		return panelHeight;
	}

	private void SetItemsPositions(float panelHeight)
	{
		float startY = panelHeight * 0.5f;
		Vector3 p;

		float yPos = startY;

		if (_imageHeight > 0) {
			// The image is centred BG_IMAGE_BUFFER below the top, and the title starts
			// IMAGE_TITLE_BUFFER below the image.
			yPos -= BG_IMAGE_BUFFER + _imageHeight * 0.5f;
			p = _image.transform.localPosition;
			p.y = yPos;
			_image.transform.localPosition = p;
			
			yPos -= IMAGE_TITLE_BUFFER + _imageHeight * 0.5f;
		}
		else {
			yPos -= BG_TOP_BTM_BUFFER;
		}   

		// Title
		p = _title.transform.localPosition;
		p.y = yPos;
		_title.transform.localPosition = p;
		p = _titleShadow.transform.localPosition;
		p.y = yPos - 1;
		_titleShadow.transform.localPosition = p;
		yPos -= _titleHeight;
		
		// Body
		yPos -= TITLE_BODY_BUFFER;
		p = _body.transform.localPosition;
		p.y = yPos;
		_body.transform.localPosition = p;
		yPos -= _bodyHeight;
		
		if (_consequenceHeight > 0) {
			yPos -= BODY_CONSEQUENCE_BUFFER;
			p = _consequence.transform.localPosition;
			p.y = yPos;
			_consequence.transform.localPosition = p;
			p = _consequenceShadow.transform.localPosition;
			p.y = yPos - 1;
			_consequenceShadow.transform.localPosition = p;
			yPos -= _consequenceHeight;
		}

		// Buttons
		yPos -= BODY_BUTTON_BUFFER;
		// "No" and "yes" share one row, and the wait button is placed below it.
		yPos -= 36;
		p = _btnNo.transform.localPosition;
		p.y = yPos;
		_btnNo.transform.localPosition = p;
		p = _btnYes.transform.localPosition;
		p.y = yPos;
		_btnYes.transform.localPosition = p;
		
		if (_isShowingWaitBtn) {
			yPos -= 36;
			yPos -= BUTTONS_BUTTON_BUFFER;
			yPos -= 36;
			p = _btnWait.transform.localPosition;
			p.y = yPos;
			_btnWait.transform.localPosition = p;
		}
	}
	
	private void UpdateButtonEnabled(Transform button, bool isEnabled)
	{
		Transform text = button.FindChild("Text");
		Transform circle = button.FindChild("Background");
		Transform circleBg = button.FindChild("Background Line");
		
		float alpha = 1.0f;
		if (isEnabled) {
			alpha = 1.0f;
			button.GetComponent<Collider>().enabled = true;
		} else {
			// The button is faded to 0.3 alpha and its collider is turned off, so it cannot be
			// clicked.
			alpha = 0.3f;
			button.GetComponent<Collider>().enabled = false;
		}
		
		Color col = circle.GetComponent<Renderer>().material.color;
		col.a = alpha;
		circle.GetComponent<Renderer>().material.color = col;
		col = circleBg.GetComponent<Renderer>().material.color;
		col.a = alpha;
		circleBg.GetComponent<Renderer>().material.color = col;
		text.GetComponent<tk2dTextMesh>().SetTextMeshAlpha(alpha);
	}
	
	// The popup's opening enables all its buttons: an unaffordable Yes stays disabled
	protected override void EnableButtons()
	{
		// The base call comes first so that the affordability state of "yes" overrides it.
		base.EnableButtons();
		_btnYes.GetComponent<Collider>().enabled = _isYesEnabled;
	}
	
	// Button actions
	private void YesClick()
	{
		Close(CLOSE_DELAY, true, true);
		
		string str = _node.GetValue("costIncome._text");
		if (str != null && str.Length > 0) {
			str = str.Replace(" ", string.Empty);
			// A positive value is earned, a negative value is passed to Spend, and zero changes
			// nothing.
			int costIncome = int.Parse(str);
			if (costIncome > 0) {
				MonoSingleton<MoneyManager>.instance.Earn(costIncome);
			}
			else if (costIncome < 0) {
				MonoSingleton<MoneyManager>.instance.Spend(costIncome);
			}
		}
		
		XMLNode btnNode = _node.GetNode("button.(@id==yes)");
		MonoSingleton<PeopleManager>.instance.AddSpecialOpinion(btnNode.GetNode("opinion.0"));
		// Each button reports its own code for the incident's id: 1 for "yes", 2 for "no" and 3
		// for "wait".
		IncidentManipulationManager.Manipulate(_node.GetValue("id._text"), 1);
		// Check for the incident trigger data
		CheckForTrigger(btnNode, "triggerID", "triggerDelay");
	}
	
	private void NoClick() 
	{
		Close(CLOSE_DELAY, true, true);
		
		XMLNode btnNode = _node.GetNode("button.(@id==no)");
		MonoSingleton<PeopleManager>.instance.AddSpecialOpinion(btnNode.GetNode("opinion.0"));
		IncidentManipulationManager.Manipulate(_node.GetValue("id._text"), 2);
		// Check for the incident trigger data
		CheckForTrigger(btnNode, "triggerID", "triggerDelay");
	}

	private void WaitClick()
	{
        // Unlike "yes" and "no", "wait" passes false as the second argument to Close.
        Close(CLOSE_DELAY, false, true);
		
		string str = _node.GetValue("waitTime._text");
		if (str != null && str.Length > 0) {
			str = str.Replace(" ", string.Empty);
			// The wait time is parsed with spaces removed, like the cost, and the incident with
			// this id is rescheduled by it.
			int waitTime = int.Parse(str);
			string id = _node.GetValue("id._text");
			MonoSingleton<IncidentManager>.instance.UpdateIncidentTimeFromID(id, waitTime);
			_node.SetTextValue("likelihood", "100"); // reset likelihood as the first time is checked before updating it to the wait time
		}
		
		XMLNode btnNode = _node.GetNode("button.(@id==wait)");
		MonoSingleton<PeopleManager>.instance.AddSpecialOpinion(btnNode.GetNode("opinion.0"));
		IncidentManipulationManager.Manipulate(_node.GetValue("id._text"), 3);
		// Check for the incident trigger data
		CheckForTrigger(btnNode, "triggerID", "triggerDelay");
	}
}
