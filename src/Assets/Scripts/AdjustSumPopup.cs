/*
 * Drives a popup where the player picks an amount of money on a slider, up to a maximum read from
 * the popup's XML node. SetupInternal parses that maximum and limits the slider's starting level
 * to what the player can afford. It then sizes the background and stacks the items from the top
 * down; the height must be computed before positioning. OKClick spends the chosen sum, picks one
 * of three opinion tiers from the slider percentage, applies it and closes the popup.
 */
using UnityEngine;

public class AdjustSumPopup : Popup {
	
	private const int BODY_SLIDER_BUFFER = 80;
	private const int SLIDER_HEIGHT = 40;
	private const int SLIDER_SUM_BUFFER = 20;
	private const int SUM_HEIGHT = 40;
	private const int SUM_BUTTONS_BUFFER = 60;
	
	private AdjustSumSlider _slider;
	private tk2dTextMesh _sum;
	private Transform _btn;
	
	private bool _isCost;
	
	protected override void Start(){
		// Child lookups happen before base.Start, so the slider, sum label and button exist for
		// any setup the base start triggers.
		_slider = transform.FindChild("Slider").GetComponent<AdjustSumSlider>();
		_sum = transform.FindChild("Text Sum").GetComponent<tk2dTextMesh>();
		_btn = transform.FindChild("Button Standard");
		base.Start();
	}
	
	protected override void SetupInternal(XMLNode node){
		base.SetupInternal(node);
		
		// Setup max Sum vars
		string maxStr = node.GetValue("maxCostIncome._text");
		maxStr = maxStr.Replace(" ", string.Empty);
		int max = int.Parse(maxStr);
		if (max < 0){
			_isCost = true;
			max *= -1;
		}
		_slider.maxSum = max;
		float perc = 100;
		// If money cannot cover the maximum, the slider's level is cut to the share of the maximum
		// the player can pay; otherwise it stays at 100.
		if (MonoSingleton<MoneyManager>.instance.money - max < 0){
			perc = (MonoSingleton<MoneyManager>.instance.money/max) * 100;
		}
		
		string sliderStartPosStr = node.GetValue("sliderStartPos._text");
		// An empty start position leaves the slider's own startPercent untouched.
		if (sliderStartPosStr.Length > 0){
			_slider.startPercent = int.Parse(sliderStartPosStr);
		}
		
		_slider.Setup(perc, false);
		
		// Setup Buttons
		SetButtonLabel(_btn, node.GetValue("button.(@id==OK)._text"));
		
		// Set Height and Positions
		float totalHeight = SetBgPanelHeight();
		SetItemsPositions(totalHeight);
	}
	
	protected void SetButtonLabel(Transform btn, string label){
		// Text and shadow meshes always get the same label so they stay aligned.
		tk2dTextMesh text = btn.FindChild("Text").GetComponent<tk2dTextMesh>();
		tk2dTextMesh shadow = btn.FindChild("Shadow").GetComponent<tk2dTextMesh>();
		text.text = shadow.text = label;
	}
	
	/// <summary>
	/// Adds each item's height and gap, plus a fixed 132 for the button area, and stores the total
	/// in the panel's z scale. With no image, only the top buffer is counted.
	/// </summary>
	private float SetBgPanelHeight(){
		float totalHeight = 0;
		
		if (_imageHeight > 0){ totalHeight += _imageHeight + BG_IMAGE_BUFFER + IMAGE_TITLE_BUFFER; }
		else { totalHeight += BG_TOP_BTM_BUFFER; }
		
		totalHeight += _titleHeight + TITLE_BODY_BUFFER;
		totalHeight += _bodyHeight + BODY_SLIDER_BUFFER;
		totalHeight += SLIDER_HEIGHT + SLIDER_SUM_BUFFER;
		totalHeight += SUM_HEIGHT + SUM_BUTTONS_BUFFER;
		totalHeight += 132;
		
		Vector3 newScale = _bgPanel.localScale;
		newScale.z = totalHeight;
		_bgPanel.localScale = newScale;
		
		return totalHeight;
	}
	
	private void SetItemsPositions(float panelHeight){
		// everything set to top, then adjusted down
		float halfPanelHeight = panelHeight * 0.5f;
		
		Vector3 position;
		float startPos = halfPanelHeight;
		if (_imageHeight > 0){
			startPos -= BG_IMAGE_BUFFER + (_imageHeight * 0.5f); 
			position = _image.transform.localPosition;
			position.y = startPos;
			_image.transform.localPosition = position;
			startPos -= IMAGE_TITLE_BUFFER + (_imageHeight * 0.5f);
		}else{
			startPos -= BG_TOP_BTM_BUFFER;
		}
		
		position = _title.transform.localPosition;
		position.y = startPos;
		_title.transform.localPosition = position;
		
		position = _titleShadow.transform.localPosition;
		// The shadow sits one unit below the title.
		position.y = startPos - 1;
		_titleShadow.transform.localPosition = position;
		
		startPos -= _titleHeight;
		startPos -= TITLE_BODY_BUFFER;
		
		position = _body.transform.localPosition;
		position.y = startPos;
		_body.transform.localPosition = position;
		
		startPos -= _bodyHeight;
		startPos -= BODY_SLIDER_BUFFER;
		startPos -= SLIDER_SUM_BUFFER;
		
		position = _slider.transform.localPosition;
		position.y = startPos;
		_slider.transform.localPosition = position;
		
		startPos -= SLIDER_SUM_BUFFER;
		startPos -= SUM_HEIGHT * 0.5f;
		
		position = _sum.transform.localPosition;
		position.y = startPos;
		_sum.transform.localPosition = position;
		
		startPos -= SUM_HEIGHT;
		startPos -= SUM_BUTTONS_BUFFER;
		startPos -= 36;
		
		position = _btn.transform.localPosition;
		position.y = startPos;
		_btn.transform.localPosition = position;
		startPos -= 36;
	}
	
	private void OKClick(){
		int currentSum = _slider.currentSum;
		// A cost popup flips the slider's positive sum back to the negative sign the XML used.
		if (_isCost){
			currentSum *= -1;
		}
		
		MonoSingleton<MoneyManager>.instance.Spend(currentSum);
		
		// Manipulating Opinion
		XMLNode triggerNode = _node.GetNode("triggers.0");
		// Tiers are checked in order and the first one whose max is at least the slider percentage
		// wins. With maxes 33, 66, 100 and a percentage of 50, tier 2 applies opinion2,
		// manipulation 2 and trigger 2. If no tier matches, no opinion or trigger is applied.
		for (int i = 1; i <= 3; i++){
			int maxRange = int.Parse(triggerNode.GetValue("triggerMaxValue" + i + "._text"));
			if (_slider.currentPerc <= maxRange){
				string opinionPath = "opinion" + i + ".0";
				
				MonoSingleton<PeopleManager>.instance.AddSpecialOpinion(_node.GetNode(opinionPath), 90);
				
				IncidentManipulationManager.Manipulate(_node.GetValue("id._text"), i);
				
				CheckForTrigger(triggerNode, "triggerID" + i, "triggerDelay" + i);
				break;
			}
		}
		
		Close(CLOSE_DELAY, true, true);
	}
	
}
