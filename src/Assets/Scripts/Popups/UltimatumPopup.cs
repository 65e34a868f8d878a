/*
 * Lays out and handles an ultimatum popup with up to five radio-button options and an OK button.
 * SetupInternal builds on the base setup, binds option nodes to "Option N" children in order,
 * removes unused children, then sizes the background and stacks the elements down from its top,
 * using the same spacing in both passes. OKClick applies the first selected option and closes, or
 * highlights every option when none is selected.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Popup window used for Ultimutams.
/// </summary>
public class UltimatumPopup : Popup
{	
	////////////////////////////////////////
	/*
	 * VARIABLES
	 */
	private const int						BODY_RB_BUFFER = 40;
	private const int						RB_BUTTON_BUFFER = 40;
	/// <summary>
	/// Negative, so adding it shrinks the panel by 15 when the last option's label takes two or
	/// more lines.
	/// </summary>
	private const int						RB_LAST_TWO_LINE_REDUCE_BUFFER = -15;
	private const int						RB_ONE_TWO_LINE_BUFFER = 10;
	private const int						RB_BUTTON_BETWEEN_BUFFER = 10;
	
	/// <summary>
	/// Option nodes beyond this count are ignored, and only the children Option 1 to Option 5 are
	/// looked up.
	/// </summary>
	private const int						MAX_OPTIONS = 5;
	
	// UI elements
	private Transform						_btn;
	
	// Consequence colours
	public Color							negativeTitleColor;
	public Color							positiveTitleColor;
	
	private List<UltimatumRadioButton>		_activeOptions;
	
	
	
	
	
	////////////////////////////////////////
	/*
	 * CONSTRUCTOR
	 */	
	public UltimatumPopup() : base()
	{
		
	}
	
	protected override void Start()
	{		
		// button
		_btn = transform.FindChild("Button Standard");
		// The button's own sound is off because OKClick plays either a click or a deny sound
		// itself.
		UIButtonMessageSound msg = _btn.GetComponent<UIButtonMessageSound>();
		msg.isPlayingSound = false;
		
		// Call base start
		base.Start();
	}
	
	
	
	
	
	////////////////////////////////////////
	/*
	 * INTERNAL FUNCTIONALITY
	 */
	public override void Destroy()
	{
		// Walks the fixed Option 1 to Option 5 children, skipping any that are not found.
		Transform t = transform.FindChild("Options");
		for (int i = 0; i < MAX_OPTIONS; i++)
		{
			Transform tg = t.FindChild("Option " + (i + 1));
			if (tg)
			{
				UltimatumRadioButton button = tg.GetComponent<UltimatumRadioButton>();
				button.Destroy();
			}
		}
		
		base.Destroy();
	}
	
	
	
	
	
	////////////////////////////////////////
	/*
	 * SETUP
	 */
	protected override void SetupInternal(XMLNode node)
	{
		// Runs first because the sizing and layout below read the base fields _imageHeight,
		// _titleHeight and _bodyHeight.
		base.SetupInternal(node);
		
		// Setup button
		SetButtonLabel(_btn, node.GetValue("button.(@id==OK)._text"));
				
		// Setup radio buttons
		_activeOptions = new List<UltimatumRadioButton>();
		
		XMLNodeList optionNodes = node.GetNodeList("options.option");
		Transform tg = transform.FindChild("Options");
		
		int size = optionNodes.Count;
		
		if (size > MAX_OPTIONS) size = MAX_OPTIONS;
		
		for (int i = 0; i < size; i++)
		{
			XMLNode opNode = (XMLNode)optionNodes[i];
			
			UltimatumRadioButton button = tg.FindChild("Option " + (i + 1)).GetComponent<UltimatumRadioButton>();
			button.SetData(opNode, negativeTitleColor, positiveTitleColor);
			_activeOptions.Add(button);
		}
		
		// Clear others
		size = MAX_OPTIONS;
		// Starts at the real node count, so with three options it removes Option 4 and Option 5,
		// and with five or more it removes none.
		for (int i = optionNodes.Count; i  < size; i++)
		{
			UltimatumRadioButton button = tg.FindChild("Option " + (i + 1)).GetComponent<UltimatumRadioButton>();
			button.Destroy();
		}
						
		// Background - need to be last as depends on other things
		float bgHeight = SetBgPanelHeight();
	
		SetItemsPositions(bgHeight);
	}
	
	
	
	
	
	protected void SetButtonLabel(Transform btn, string label)
	{
		tk2dTextMesh text = btn.FindChild("Text").GetComponent<tk2dTextMesh>();
		tk2dTextMesh textShadow = btn.FindChild("Shadow").GetComponent<tk2dTextMesh>();
		
		text.text = textShadow.text = label;
	}
	
	
	
	/// <summary>
	/// Sums the height in the same order that SetItemsPositions places items. Example: two options
	/// of heights 50 and 70, the last with a two-line label, add 50+10+70+10-15 = 125, then 40 and
	/// 132 more.
	/// </summary>
	private float SetBgPanelHeight()
	{
		float totalHeight = 0;
					
		if (_imageHeight > 0)
		{
			totalHeight += _imageHeight + BG_IMAGE_BUFFER + IMAGE_TITLE_BUFFER;
		}
		else
		{
			totalHeight += BG_TOP_BTM_BUFFER;
		}
		
		totalHeight += _titleHeight + TITLE_BODY_BUFFER;
		totalHeight += _bodyHeight + BODY_RB_BUFFER;
		
		int size = _activeOptions.Count;
		int aditionalBuffer = 0;
		for (int i = 0; i < size; i++)
		{
			UltimatumRadioButton o = _activeOptions[i];
			totalHeight += o.buttonHeight;
			
			if (i == size - 1 && o.labelNumLines >= 2) 
			{
				aditionalBuffer = RB_LAST_TWO_LINE_REDUCE_BUFFER;
			}
			
			totalHeight += RB_BUTTON_BETWEEN_BUFFER;
		}
		
		totalHeight += aditionalBuffer;
		totalHeight += RB_BUTTON_BUFFER;
		totalHeight += 132;
						
		// Set central panels	
		Vector3 panelScale = _bgPanel.localScale;
		panelScale.z = totalHeight;
		_bgPanel.localScale = panelScale;
		
		return totalHeight;
	}
	
	/// <summary>
	/// Starts at half the panel height above its centre and moves posY down past each element,
	/// placing title, body and options at their top and the image and button at their centre.
	/// </summary>
	private void SetItemsPositions(float panelHeight)
	{
		float posY = panelHeight * 0.5f;

		// Image and title
		if (_imageHeight > 0)
		{
			posY -= BG_IMAGE_BUFFER + (_imageHeight * 0.5f);
			
			Vector3 p = _image.transform.localPosition;
			p.y = posY;
			_image.transform.localPosition = p;
			
			posY -= IMAGE_TITLE_BUFFER + (_imageHeight * 0.5f);
		}
		else
		{
			posY -= BG_TOP_BTM_BUFFER;
		}
		
		Vector3 pos;
		
		pos = _title.transform.localPosition;
		pos.y = posY;
		_title.transform.localPosition = pos;
		
		pos = _titleShadow.transform.localPosition;
		pos.y = posY - 1;
		_titleShadow.transform.localPosition = pos;
		
		posY -= _titleHeight;
		
		// Body
		posY -= TITLE_BODY_BUFFER;
		
		pos = _body.transform.localPosition;
		pos.y = posY;
		_body.transform.localPosition = pos;
		
		posY -= _bodyHeight;
						
		// Radio Buttons
		posY -= BODY_RB_BUFFER;
		int aditionalBuffer = 0;
		
		int size = _activeOptions.Count;
		for (int i = 0; i < size; i++)
		{
			UltimatumRadioButton o = _activeOptions[i];
			
			// The gap goes before each option here but after each one in SetBgPanelHeight; the
			// totals match.
			posY -= RB_BUTTON_BETWEEN_BUFFER;
			
			pos = o.transform.localPosition;
			pos.y = posY;
			o.transform.localPosition = pos;
			
			posY -= o.buttonHeight;
			
			if (i == size - 1 && o.labelNumLines >= 2) 
			{
				aditionalBuffer = RB_LAST_TWO_LINE_REDUCE_BUFFER;
			}
		}
		
		// Subtracting the negative value moves the button up by 15, matching the height reduction.
		posY -= aditionalBuffer;
		posY -= RB_BUTTON_BUFFER;
		
		// Button
		posY -= 36;
		
		pos = _btn.transform.localPosition;
		pos.y = posY;
		_btn.transform.localPosition = pos;
		
		posY -= 36;
	}
	
	
	
	
	
	/// <summary>
	/// Only the first selected option counts; list index i picks option node i from the popup data.
	/// </summary>
	private void OKClick()
	{
		int selectedIndex = -1;
		int size = _activeOptions.Count;
		for (int i = 0; i < size; i++)
		{
			UltimatumRadioButton o = _activeOptions[i];
			if (o.isSelected) 
			{
				selectedIndex = i;
				break;
			}
		}
				
		if (selectedIndex != -1)
		{
			// Get selected one node
			XMLNode node = _node.GetNode("options.option." + selectedIndex);
			
			// Income / Outgoings
			string incomeString = node.GetValue("costIncome._text");
			// Spaces are stripped before parsing, so "1 000" becomes 1000; positive amounts go to
			// Earn, negative ones to Spend.
			if (incomeString != null && incomeString.Length > 0) 
			{
				incomeString = incomeString.Replace(" ", string.Empty);
				
				int income = int.Parse(incomeString);
				
				if (income > 0) MoneyManager.instance.Earn(income);
				else if (income < 0) MoneyManager.instance.Spend(income);
			}
			
			// Add any specific opinion amount
			string id = _node.GetValue("id._text");
			// The opinion comes from the selected option's first opinion node, while id is the
			// popup's own incident id.
			PeopleManager.instance.AddSpecialOpinion(node.GetNode("opinion.0"), LastDayController.SPECIAL_OPINION.ULTIMATUM);
			
			// Manipulate the incident
			IncidentManipulationManager.Manipulate(id, selectedIndex + 1);
			
			// Check for triggers
			CheckForTrigger(node, "triggerID", "triggerDelay");
			
			// Play sound
			SoundEffectsController.instance.Play("Effects/Mouse_click");
			
			// Close
			Close(CLOSE_DELAY, IncidentManipulationManager.IsRemovingIncident(id));
		}
		else
		{
			// Highlight empty ones
			for (int i = 0; i < size; i++)
			{
				// With no selection, every option is highlighted and nothing is applied or closed.
				UltimatumRadioButton o = _activeOptions[i];
				o.Highlight();
			}
			
			// Play sound
			SoundEffectsController.instance.Play("Effects/Mouse_click_deny");
		}
	}
}
