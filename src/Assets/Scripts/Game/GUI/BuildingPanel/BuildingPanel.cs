/*
 * Drives the panel for a single building. Init fills in the type text, level, maintenance bar,
 * icon, tooltip and delete price, and then MoneyUpdate decides which of the maintenance, upgrade,
 * downgrade and delete buttons can be used, based on the player's money, the current level and
 * four flags. The Enable*Button methods narrow the flags to one action. DisableButtons clears a
 * master flag, and until EnableButtons sets it again MoneyUpdate and every click handler do
 * nothing. Each click handler disables the buttons, moves money through MoneyManager and hands the
 * action to target. Init must run first, because it finds the level bar transforms that the state
 * and percent setters use.
 */
using UnityEngine;

public class BuildingPanel : Panel {

    public Building target;

    public tk2dTextMesh textCostMaintenance;
    public tk2dTextMesh textCostUpgrade;
    public tk2dTextMesh textCostDowngrade;

    public GameObject infoTooltipObject;

    private Transform _levelBg;
    private Transform _levelFg;

    private tk2dSprite _icon;

    public Material maintenanceLow;
    public Material maintenanceMedium;
    public Material maintenanceHigh;

    /// <summary>
    /// -1 matches no real level, so the first SetCurrentLevel call always gets past its change
    /// check.
    /// </summary>
    int _currentLevel = -1;

    /// <summary>
    /// Master switch for the buttons. While it is false, MoneyUpdate leaves the buttons as they are
    /// and every click handler returns at once.
    /// </summary>
    private bool _isButtonsActive = true;
    /// <summary>
    /// Per-action flags set by the Enable*Button methods. When a flag is false, MoneyUpdate forces
    /// the matching button off regardless of money.
    /// </summary>
    private bool _isMaintenanceActive = true;
    private bool _isUpgradeActive = true;
    private bool _isDowngradeActive = true;

    private Vector2 _offsetPos;

    /// <summary>
    /// The last state string applied, so SetCurrentState only swaps the material when the state
    /// actually changes.
    /// </summary>
    private string _currentLocalState;

    private const string BTN_MAINTENANCE = "Button Maintenance";
    private const string BTN_UPGRADE = "Button Upgrade";
    private const string BTN_DOWNGRADE = "Button Downgrade";
    private const string BTN_DELETE = "Button Delete";

    /// <summary>
    /// The delete refund is computed once in Init and paid out by DeleteClick.
    /// </summary>
    private int _deleteMoneyValue;

    protected override void Start()
    {
        base.Start();

        // Replaces the static list held on InfoTooltip with an empty one whenever a panel starts.
        InfoTooltip.currentTooltips = new System.Collections.Generic.List<InfoTooltip>();
    }

    public void Init(BUILDING_TYPE typeCode, int level, string currentState, float statePercent)
    {
        string translatedString = GuiTextManager.instance.GetBuildingPanelType(typeCode.ToString());

        // update level darting background
        _levelBg = transform.Find("State Background"); ;
        _levelFg = transform.Find("State Progress");

        // update deleteMoneyEarned
        BuildingEngine engine = BuildingConfig.instance.GetVariables(typeCode).engine;
        // The refund is the price share rounded to whole money. For example, newPrice 1000 with
        // deleteEarnPercent 0.25 gives 250, which the delete button shows as "+ " followed by the
        // formatted amount.
        _deleteMoneyValue = Mathf.RoundToInt(engine.newPrice * BuildingConfig.instance.deleteEarnPercent);

        UpdateMoneyButtonData(BTN_DELETE, true, true, _deleteMoneyValue, "+ ");

        // update text type
        Transform textTypeTrans = transform.Find("Text Type");
        tk2dTextMesh typeText = textTypeTrans.GetComponent<tk2dTextMesh>();
        typeText.text = translatedString;

        // Passing false skips MoneyUpdate here. It runs once at the end of Init instead, after the
        // delete price has been set.
        SetCurrentLevel(level,false);

        SetCurrentState(currentState);

        SetCurrentMaintenancePercent(statePercent);

        _icon = transform.Find("Icon").GetComponent<tk2dSprite>();
        // The sprite name is split on '-', its last part is emptied and the parts are rejoined,
        // which keeps the trailing dash. The building name is then appended, so a sprite named
        // "a-b" becomes "a-" plus the type string.
        string[] split = _icon.GetCurrentSpriteDef().name.Split("-"[0]);
        split[split.Length - 1] = string.Empty;
        string typeCodeString = typeCode.ToString().ToLower();
        // Both house types share one sprite name. The stadium and theatre names lose their
        // "culture_" prefix, so CULTURE_STADIUM gives "stadium".
        if (typeCode == BUILDING_TYPE.HOUSE_RECTANGLE || typeCode == BUILDING_TYPE.HOUSE) typeCodeString = "house";
        if (typeCode == BUILDING_TYPE.CULTURE_STADIUM || typeCode == BUILDING_TYPE.CULTURE_THEATRE) typeCodeString = typeCodeString.Replace("culture_", string.Empty);
        _icon.SetSprite(string.Join("-", split) + typeCodeString);

        // Tooltip
        GameObject panelGameObject = Instantiate(infoTooltipObject, transform.position, Quaternion.Euler(0, 0, 0)) as GameObject;
        panelGameObject.transform.parent = transform.Find("Tooltip Holder");
        panelGameObject.transform.localPosition = Vector3.zero;
        InfoTooltip panel = panelGameObject.GetComponent<InfoTooltip>();

        panel.Resize(0.5f);

        string tooltipID = typeCode.ToString();
        // Both house types also share the "HOUSE" tooltip entry in the XML lookup.
        if (typeCode == BUILDING_TYPE.HOUSE_RECTANGLE || typeCode == BUILDING_TYPE.HOUSE)
            tooltipID = "HOUSE";

        panel.SetTextFromXMLPath("building.tooltips.tooltip.(@id==" + tooltipID + ")", "_text");

        MoneyUpdate(MoneyManager.instance.money);

    }

    /// <summary>
    /// Called with fresh values after Init. Passing true lets a level change recheck the buttons at
    /// once.
    /// </summary>
    public void UpdateLevelAndState(int level, string currentState, float statePercent)
    {
        SetCurrentLevel(level,true);

        SetCurrentState(currentState);

        SetCurrentMaintenancePercent(statePercent);
    }

    /// <summary>
    /// Places the panel at _startPosition minus the offset. Close tweens back to this same point,
    /// while Open tweens to _startPosition itself.
    /// </summary>
    public void SetPositionOffset(Vector2 offsetPosition)
    {
        _offsetPos = offsetPosition;

        Vector3 pos = _startPosition;
        pos.x -= _offsetPos.x;
        pos.y -= _offsetPos.y;
        this.transform.localPosition = pos;
    }

    public override void Open(float delay = 0)
    {
        base.Open(delay);
        _isClosing = false;

        iTween.MoveTo(this.gameObject, iTween.Hash("x", _startPosition.x, "y", _startPosition.y, "time", animSpeedOpen, "delay", delay, "easetype", iTween.EaseType.easeOutExpo));
    }

    public override void Close(float delay = 0)
    {
        // A second Close during a close is ignored. The buttons are switched off so that money
        // changes during the tween cannot re-enable them.
        if (_isClosing) return;

        _isButtonsActive = false;

        base.Close(delay);

        Vector3 pos = _startPosition;
        pos.x -= _offsetPos.x;
        pos.y -= _offsetPos.y;

        iTween.MoveTo(this.gameObject, iTween.Hash("x", pos.x, "y", pos.y, "time", animSpeedClose, "delay", delay, "easetype", iTween.EaseType.easeInQuad));
    }

    /// <summary>
    /// Recomputes all four buttons. Maintenance is usable when money covers the maintenance cost
    /// for the current level. Below LEVEL_MAX, upgrade costs upgradeCostLevel2 at level 1 and
    /// upgradeCostLevel3 at level 2; any other level leaves the price at -1, which shows as blank.
    /// For example, at level 2 with 300 money and a level-3 cost of 500, upgrade shows "- 500" but
    /// is greyed out.
    /// </summary>
    public override void MoneyUpdate(float money)
    {
        if (!_isButtonsActive) return;

        bool isActive = true;

        // Maintenance Button
        if (money < BuildingConfig.instance.GetMaintenanceCost(_currentLevel))
            isActive = false;

        if (!_isMaintenanceActive)
            isActive = false;

        UpdateMoneyButtonData(BTN_MAINTENANCE, isActive, true, BuildingConfig.instance.GetMaintenanceCost(_currentLevel));

        // Upgrade Button
        isActive = _currentLevel < BuildingConfig.LEVEL_MAX ? true : false;
        int moneyValue = -1;
        if (isActive)
        {
            if (_currentLevel == 1) {
                moneyValue = BuildingConfig.instance.upgradeCostLevel2;
            } else if (_currentLevel == 2) {
                moneyValue = BuildingConfig.instance.upgradeCostLevel3;
            }
            // This check reads MoneyManager's current money rather than the money argument.
            if (MoneyManager.instance.money < moneyValue) {
                isActive = false;
            }
        }

		if (_isUpgradeActive == false) isActive = false;

        UpdateMoneyButtonData(BTN_UPGRADE, isActive, true, moneyValue);

        // Downgrade Button
        isActive = _currentLevel == 1 ? false : true;
        moneyValue = -1;
        if (isActive)
        {
            if (_currentLevel == 2)
                moneyValue = BuildingConfig.instance.downgradeEarnLevel1;
            else if (_currentLevel == 3)
                moneyValue = BuildingConfig.instance.downgradeEarnLevel2;
        }
        
        if (_isDowngradeActive == false) isActive = false;

        UpdateMoneyButtonData(BTN_DOWNGRADE, isActive, true, moneyValue, "+ ");

		// Delete gets the inverse of the final downgrade flag and keeps the price set in Init. In
		// tutorial mode it is left untouched.
		if (GameManager.instance.isTutorialMode == false)
        	UpdateMoneyButtonData(BTN_DELETE, !isActive, false);
    }
    
    /// <summary>
    /// Greys out and blocks every button. Only EnableButtons or one of the Enable*Button methods
    /// lifts the block.
    /// </summary>
    public void DisableButtons()
    {
        _isButtonsActive = false;
		UpdateMoneyButtonData(BTN_MAINTENANCE, false, false);
		UpdateMoneyButtonData(BTN_DOWNGRADE, false, false);
		UpdateMoneyButtonData(BTN_UPGRADE, false, false);
        UpdateMoneyButtonData(BTN_DELETE, false, false);
    }

    public void DisableCloseButton()
    {
        Transform closetrans = transform.Find("Button Close Grey");
        // DestroyImmediate removes the button at once instead of at the end of the frame.
        DestroyImmediate(closetrans.gameObject);
    }

    public void EnableButtons()
    {
        _isButtonsActive = true;
        MoneyUpdate(MoneyManager.instance.money);
    }

    public void CheckEnabledButtons()
    {
        MoneyUpdate(MoneyManager.instance.money);
    }

    /// <summary>
    /// Allows only maintenance. The other action flags go false, so later MoneyUpdate calls keep
    /// upgrade and downgrade off. The price text is not changed.
    /// </summary>
    public void EnableMaintenanceButton()
    {
        _isButtonsActive = true;
        _isMaintenanceActive = true;
        _isUpgradeActive = false;
        _isDowngradeActive = false;

        UpdateMoneyButtonData(BTN_MAINTENANCE, true, false);
    }

    public void EnableUpgradeButton()
    {
        _isButtonsActive = true;
        _isMaintenanceActive = false;
        _isUpgradeActive = true;
        _isDowngradeActive = false;

        UpdateMoneyButtonData(BTN_MAINTENANCE, false, false);
        UpdateMoneyButtonData(BTN_UPGRADE, true, false);
        UpdateMoneyButtonData(BTN_DELETE, false, false);
    }

    public void EnableDowngradeButton()
    {
        _isButtonsActive = true;
        _isMaintenanceActive = false;
        _isUpgradeActive = false;
        _isDowngradeActive = true;

        UpdateMoneyButtonData(BTN_DOWNGRADE, true, false);
        UpdateMoneyButtonData(BTN_UPGRADE, false, false);
        UpdateMoneyButtonData(BTN_DELETE, false, false);

        // Recomputes every button under the new flags.
        MoneyUpdate(MoneyManager.instance.money);
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    protected override void CloseComplete()
    {
        base.CloseComplete();
        if (target)
            target.PanelCloseComplete();
    }

    void CloseClick()
    {
        Close();
    }

    void MaintenanceClick()
    {
        if (!_isButtonsActive) return;

        // The buttons go off before the action runs, so a repeated click is ignored.
        DisableButtons();
        target.InvokeMaintenanceClick();
    }

    void UpgradeClick()
    {
        if (!_isButtonsActive) return;

        bool isActive = _currentLevel < BuildingConfig.LEVEL_MAX ? true : false;
        int moneyValue = 0;
        if (isActive)
        {
            if (_currentLevel == 1) {
                moneyValue = BuildingConfig.instance.upgradeCostLevel2;
            } else if (_currentLevel == 2) {
                moneyValue = BuildingConfig.instance.upgradeCostLevel3;
            }

            // A zero cost means the level is at LEVEL_MAX or matched neither case, so nothing
            // happens. target.Upgrade only runs when Spend reports success.
            if (moneyValue > 0)
            {
                DisableButtons();
                bool spent = MoneyManager.instance.Spend(moneyValue);
                if (spent)
                {
                    target.Upgrade();
                }
            }
        }
    }

    void DowngradeClick()
    {
        if (!_isButtonsActive) return;

        bool isActive = _currentLevel == 1 ? false : true;
        int moneyValue = 0;
        if (isActive)
        {
            // Level 2 earns downgradeEarnLevel1 and level 3 earns downgradeEarnLevel2. The money
            // is credited before the target downgrades.
            moneyValue = BuildingConfig.instance.downgradeEarnLevel1;
            if (_currentLevel == 3)
                moneyValue = BuildingConfig.instance.downgradeEarnLevel2;

            MoneyManager.instance.Earn(moneyValue);
            DisableButtons();
            target.Downgrade();
        }
    }

    void DeleteClick()
    {
        if (!_isButtonsActive) return;

        // Delete only acts at level 1, which is also the only level at which UpdateMoneyButtonData
        // shows its button.
        bool isActive = _currentLevel == 1 ? true : false;

        if (isActive)
        {
            MoneyManager.instance.Earn(_deleteMoneyValue);
            DisableButtons();

            target.Delete();
        }
    }

    void SetCurrentLevel(int level, bool isCheckingMoney = true)
    {
        // Setting the same level again does nothing, so the text update and money recheck only run
        // on a real change.
        if (_currentLevel == level) return;
        _currentLevel = level;

        Transform level_trans = transform.Find("Text Level");
        GUITextFromXML level_text = level_trans.GetComponent<GUITextFromXML>();
        level_text.SetPostfixValue(level.ToString());

        if (isCheckingMoney)
            MoneyUpdate(MoneyManager.instance.money);
    }

    void SetCurrentState(string state)
    {
        if (_currentLocalState == state) return;
        _currentLocalState = state;

        // A state string that matches none of these is still recorded, but the material stays as
        // it was.
        if (state == "rundown")
            _levelFg.GetComponent<Renderer>().material = maintenanceLow;
        else if (state == "normal")
            _levelFg.GetComponent<Renderer>().material = maintenanceMedium;
        else if (state == "shiny")
            _levelFg.GetComponent<Renderer>().material = maintenanceHigh;
    }


    void SetCurrentMaintenancePercent(float perc)
    {
        // perc arrives as a 0-100 value and is turned into a fraction; only negative values are
        // clamped. The foreground copies the background scale with x shrunk, then shifts left so
        // both left edges line up. For example, a background at x 0 with width 2 and perc 50 gives
        // a foreground of width 1 at x = 0 - 2*0.5*0.5 = -0.5, spanning -1 to 0.
        if (perc < 0) perc = 0;
        perc *= 0.01f;
        Vector3 scale = _levelBg.localScale;
        scale.x *= (perc);
        _levelFg.localScale = scale;

        Vector3 pos = _levelFg.localPosition;
        pos.x = (_levelBg.localPosition.x - _levelBg.localScale.x * (1 - perc) * 0.5f);
        _levelFg.localPosition = pos;
    }

    /// <summary>
    /// Each button id names a child transform that must contain "Text Type", "Text Price" and
    /// "Icon" children. A disabled button drops to 0.3 alpha and loses its collider, so clicks stop
    /// reaching it. A price of -1 blanks the price text, and when isChangingCost is false the price
    /// text is left as it was.
    /// </summary>
    void UpdateMoneyButtonData(string id, bool isEnabled, bool isChangingCost, int priceValue = -1, string costPrefix = "- ")
    {
        Transform buttonTrans = transform.Find(id);
        Transform titleTrans = buttonTrans.Find("Text Type");
        tk2dTextMesh priceText = buttonTrans.Find("Text Price").GetComponent<tk2dTextMesh>();
        Transform buttonIconTrans = buttonTrans.Find("Icon");
        float alpha = 1f;

        if (isEnabled) {
            alpha = 1f;
            buttonTrans.GetComponent<Collider>().enabled = true;
        } else {
            alpha = .3f;
            buttonTrans.GetComponent<Collider>().enabled = false;
        }

        if (isChangingCost) {
            if (priceValue == -1) {
                priceText.text = string.Empty;
            } else {
                priceText.text = costPrefix + MoneyManager.MoneyToString(priceValue);
            }
        }

		priceText.SetTextMeshAlpha(alpha);
        titleTrans.GetComponent<tk2dTextMesh>().SetTextMeshAlpha(alpha);
        buttonIconTrans.GetComponent<tk2dSprite>().SetSpriteAlpha(alpha);

        // Visibility depends on the level alone: delete shows only at level 1, and downgrade shows
        // at every other level.
        if (id == BTN_DELETE)
        {
            if (_currentLevel == 1)
                buttonTrans.gameObject.SetActive(true);
            else
                buttonTrans.gameObject.SetActive(false);
        } else if (id == BTN_DOWNGRADE)
        {
            if (_currentLevel == 1)
                buttonTrans.gameObject.SetActive(false);
            else
                buttonTrans.gameObject.SetActive(true);
        }
    }
}
