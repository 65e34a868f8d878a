/*
 * Drives a panel offering up to four building choices from a fixed set of "Button Item" children.
 * Init keeps the available types and sets up one button per type. It hides the unused buttons and
 * shrinks the background so the panel fits. Buttons dim and lose their collider while their price
 * exceeds the player's money, and MoneyUpdate reevaluates this as money changes. A click disables
 * every button and passes the chosen type to the target building, which also hears when the close
 * animation ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChooseBuildingPanel : Panel {
	
	// CONSTS
	public const int MAX_NUM_BTNS = 4;
	
	// PUBLIC VARS
	public NewBuilding target;
	
	// PRIVATE VARS
	private ChooseBuildingTextColours _colours;
	/// <summary>
	/// The button height comes from the first button's highlight depth, floored, and drives all the
	/// shrinking in Init.
	/// </summary>
	private int BTN_HEIGHT;
	
	private Vector2 _offsetPos;
	private BUILDING_TYPE[] _types;
	private List<Transform> _btns;
	/// <summary>
	/// Prices are added in the same order as _types, so _prices[i] belongs to button i.
	/// </summary>
	private List<int> _prices;
	private bool _isButtonsActive = true;
	
	// INIT
	protected override void Awake(){
		base.Awake();
		Transform item = transform.FindChild("Button Item 1").FindChild("Highlight");
		BTN_HEIGHT = Mathf.FloorToInt(item.localScale.z);
	}
	
	public void Init(BUILDING_TYPE[] types){
		_types = MonoSingleton<BuildingManager>.instance.CheckAvailableBuildings(types);
		_colours = GetComponent<ChooseBuildingTextColours>();
		
		_btns = new List<Transform>();
		_prices = new List<int>();

		// loop through constant index and show/hide uneeded 
		int totalBuildings = _types.Length;
		float totalHeightModifier;
		float totalHeightModifierHalf;
		for (int i = 0; i < MAX_NUM_BTNS; i++){
			string name = "Button Item " + (i + 1);
			Transform btn = transform.FindChild(name);
			if (i < totalBuildings){
				btn.gameObject.SetActive(true);
				SetupButton(i, btn);
			}else{
				btn.gameObject.SetActive(false);
			}
			_btns.Add(btn);
		}
		// With fewer buildings the gap is negative. Say two buildings at height 50: the modifier
		// is -100 and the half is -50. Grey becomes 100 deep, the blocker loses 100, Black rises
		// 50, and the close and item buttons drop 50.
		if (totalBuildings < MAX_NUM_BTNS){
			int btnGap = totalBuildings - MAX_NUM_BTNS;
			totalHeightModifier = btnGap * BTN_HEIGHT;;
			totalHeightModifierHalf = totalHeightModifier * 0.5f;
			
			Transform background = transform.FindChild("Background");
			Transform Grey = background.FindChild("Grey");
			Vector3 curScale = Grey.localScale;
			curScale.z = totalBuildings * BTN_HEIGHT;
			Grey.localScale = curScale;
			
			Transform Blocker = transform.FindChild("_Blocker");
			curScale = Blocker.localScale;
			curScale.z -= (MAX_NUM_BTNS - totalBuildings) * BTN_HEIGHT;
			Blocker.localScale = curScale;
			
			Transform Black = background.FindChild("Black");
			Vector3 curPos = Black.localPosition;
			curPos.y -= totalHeightModifierHalf;
			Black.localPosition = curPos;
			
			Transform Close = transform.FindChild("Button Close Grey");
			curPos = Close.localPosition;
			curPos.y += totalHeightModifierHalf;
			Close.localPosition = curPos;
			
			for (int i = 0; i < totalBuildings; i++){
				string name = "Button Item " + (i + 1);
				Transform btn = transform.FindChild(name);
				curPos = btn.localPosition;
				curPos.y += totalHeightModifierHalf;
				btn.localPosition = curPos;
			}
		}
	}
	
	/// <summary>
	/// The offset position is where the panel waits before opening and where it returns on closing;
	/// Open moves it to _startPosition.
	/// </summary>
	public void SetPositionOffset(Vector2 offsetPosition){
		_offsetPos = offsetPosition;
		Vector3 panelPosition = _startPosition;
		panelPosition.x -= _offsetPos.x;
		panelPosition.y -= _offsetPos.y;
		transform.localPosition = panelPosition;
	}
	
	public override void Open(float delay = 0){
		base.Open(delay);
		iTween.MoveTo(gameObject, iTween.Hash(
			"x", _startPosition.x, "y", _startPosition.y,
			"time", animSpeedOpen,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutExpo
		));
	}
	
	public override void Close(float delay = 0){
		// Checked before base.Close so a second call does not start a second move tween.
		if (_isClosing){ return; }
		
		base.Close(delay);

		Vector3 panelPosition = _startPosition;
		panelPosition.x -= _offsetPos.x;
		panelPosition.y -= _offsetPos.y;
		
		iTween.MoveTo(gameObject, iTween.Hash(
			"x", panelPosition.x, "y", panelPosition.y,
			"time", animSpeedClose,
			"delay", delay,
			"easetype", iTween.EaseType.easeInQuad
		));
	}
	
	public void HideCloseButton(){
		Transform close = transform.FindChild("Button Close Grey");
		close.gameObject.SetActive(false);
	}

    public override void Destroy()
    {
        target = null;
		base.Destroy();
	}

    protected override void CloseComplete()
    {
        base.CloseComplete();
        
        // With a target, the target handles the panel after closing; otherwise the panel destroys
        // itself.
        if (target)
        {
            target.PanelCloseComplete();
        }
        else
        {
			Destroy();
        }
	}
	
	public override void MoneyUpdate(float money){
		// After a choice, buttons stay dead until EnableButtons, even if money changes.
		if (!_isButtonsActive){ return; }
		
		// Only the first _types.Length buttons are reevaluated; hidden slots keep their state.
		// Init must have run to fill _btns and _prices.
		int totalBtns = _types.Length;
		for (int i = 0; i < MAX_NUM_BTNS; i++){
			Transform btn = _btns[i];
			if (i < totalBtns){
				int price = _prices[i];
				bool isEnabled = false;
				if (MonoSingleton<MoneyManager>.instance.money >= price){
					isEnabled = true;
				}
				UpdateMoneyButtonData(btn, isEnabled, false);
			}
		}
	}
	
	public void DisableButtons(){
		// KILL ALL BUTTONS
		_isButtonsActive = false;
		// All four slots are disabled, including hidden ones.
		for (int i = 0; i < MAX_NUM_BTNS; i++){
			UpdateMoneyButtonData(_btns[i], false, false);
		}
	}
	
	public void EnableButtons(){
		// RESURRECT ALL BUTTONS
		_isButtonsActive = true;
		MoneyUpdate(MonoSingleton<MoneyManager>.instance.money);
	}
	
	// PRIVATE METHODS	
	private void SetupButton(int index, Transform btn){
		// add type
		BUILDING_TYPE def = _types[index];
		tk2dTextMesh text = btn.FindChild("Text Type").GetComponent<tk2dTextMesh>();
		tk2dSprite icon = btn.FindChild("Icon").GetComponent<tk2dSprite>();
		
		// The icon's current sprite name loses its last dash segment and gets the building's name
		// instead. For example, "icon-big-house" becomes "icon-big-" plus "stadium".
		string[] splitSprite = icon.GetCurrentSpriteDef().name.Split("-"[0]);
		splitSprite[splitSprite.Length - 1] = string.Empty;
		
		string sprite = def.ToString().ToLower();
		// These types share a generic sprite name instead of their enum name.
		if (def == BUILDING_TYPE.HOUSE_RECTANGLE || def == BUILDING_TYPE.HOUSE_SQUARE){
			sprite = "house";
		}else if (def == BUILDING_TYPE.CULTURE_STADIUM){
			sprite = "stadium";
		}else if (def == BUILDING_TYPE.CULTURE_THEATRE){
			sprite = "theatre";
		}
		icon.SetSprite(string.Join("-", splitSprite) + sprite);
		
		string translatedType = MonoSingleton<GuiTextManager>.instance.GetBuildingPanelType(def.ToString());
		text.text = translatedType;
		
		// Add colours
		Color color = _colours.Get(def);
		text.SetTextMeshColour(color);
		
		// add cost
		BuildingConfigObject config = MonoSingleton<BuildingConfig>.instance.GetVariables(def);
		int price = config.engine.newPrice;
		_prices.Add(price);
		bool isEnabled = false;
		if (MonoSingleton<MoneyManager>.instance.money >= price){
			isEnabled = true;
		}
		UpdateMoneyButtonData(btn, isEnabled, true, price);
	}
	
	private void UpdateMoneyButtonData(Transform btn, bool isEnabled, bool isChangingCost, int priceValue = -1, string costPrefix = "- "){
		tk2dTextMesh priceText = btn.FindChild("Text Price").GetComponent<tk2dTextMesh>();
		tk2dTextMesh typeText = btn.FindChild("Text Type").GetComponent<tk2dTextMesh>();
		Transform icon = btn.FindChild("Icon");

		float alpha = 1f;
		// Unaffordable buttons are drawn at 0.3 alpha and lose their collider so they cannot be
		// clicked.
		if (isEnabled){
			alpha = 1.0f;
			btn.GetComponent<Collider>().enabled = true;
		}else{
			alpha = 0.3f;
			btn.GetComponent<Collider>().enabled = false;
		}
		
		// The price text is rewritten only when a cost is supplied, so money updates change just
		// alpha and clickability.
		if (isChangingCost){
			priceText.text = costPrefix + MoneyManager.MoneyToString(priceValue);
		}
		
		priceText.SetTextMeshAlpha(alpha);
		typeText.SetTextMeshAlpha(alpha);
		icon.GetComponent<tk2dSprite>().SetSpriteAlpha(alpha);
	}

	// EVENTS
	private void ChosenBuildingIndex(int index){
		// Buttons are disabled before the target hears the choice, so repeated clicks are ignored.
		DisableButtons();
		target.ChosenBuilding(_types[index], false);
	}

    private void CloseClick()
    {
        Close();
    }

	private void ItemClick(GameObject go)
	{
		// "Button Item 3" gives index 2, matching _types and _prices.
		int index = int.Parse(go.name.Replace("Button Item ", string.Empty)) - 1;
		ChosenBuildingIndex(index);
	}
}
