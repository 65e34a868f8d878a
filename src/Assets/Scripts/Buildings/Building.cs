/*
 * Runs one building on the map. It tracks the building's level, a state worked out from the decay
 * percent held by the Deteriorater, and the fire, crime and incident effects shown on top. Start
 * sets up components and effect prefabs, adds the building to the shared per-type config object
 * and its engine, and then sets the sprite and efficiency through UpdateState. Decay changes come
 * in through UpgradeDeteriorationPercent, which checks for state changes, warnings and fire or
 * crime spreading to neighbours. A click puts out fire or crime, opens an incident popup, or opens
 * a panel whose buttons call upgrade, downgrade, delete and maintenance. Save and load use the
 * same keys under BuildingManager/Building/[index].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;
using COVERAGE_STATES = CoverageSign.COVERAGE_STATES;

[RequireComponent(typeof(Deteriorater))]
[RequireComponent(typeof(BuildingTints))]
public class Building : MonoBehaviour
{
    /// <summary>
    /// Joins the sprite base name to the level in sprite names, e.g. HOUSE_RECTANGLE at level 2,
    /// state normal gives "house_rectangle_level_2_normal".
    /// </summary>
    public const string LEVEL_PREFIX = "_level_";

    private Deteriorater _deteriorater;
    private BuildingTints _tint;
    private tk2dSprite _sprite;
    private Collider _collider;
    private BuildingLights _lights;
    private BuildingPipeSmoke _pipeSmoke;
    private BuildingPoffSmoke _poffSmoke;
    private BuildingFire _fire;
    private BuildingSiren _siren;
    private BuildingPanel _buildPanel;
    private BuildingSigns _signs;

    public BUILDING_TYPE buildingType;
    public Vector2 menuOffsetPosition;
    /// <summary>
    /// Start copies only x and y to the Signs child; the child keeps its own z.
    /// </summary>
    public Vector2 signPosition = new Vector2(70, -146);
    /// <summary>
    /// SpreadFireCrime picks victims from these plots. It skips plots with no Building component
    /// and plots already burning or criming.
    /// </summary>
    public List<GameObject> neighbours;
    /// <summary>
    /// DeleteBuilding calls SetAvailable(this) on it, which frees the plot again.
    /// </summary>
    public NewBuilding newBuilding;

    /// <summary>
    /// Build calls Start directly, and Unity also calls Start. This flag makes the second call
    /// return at once, so components and prefabs are set up only once.
    /// </summary>
    private bool _hasStarted;

    /// <summary>
    /// Stays between 1 and BuildingConfig.LEVEL_MAX. DowngradeBuilding stops at 1 and
    /// UpgradeBuilding stops at the max.
    /// </summary>
    private int _currentLevel = 1;
    /// <summary>
    /// Holds "shiny", "normal" or "rundown", set by UpdateState. A burning or criming building is
    /// still stored as "rundown"; only the engine is given "fire".
    /// </summary>
    private string _currentState = "shiny";
    /// <summary>
    /// Shared by every building of this type. It supplies the state thresholds, the engine and the
    /// list this building joins in Start.
    /// </summary>
    private BuildingConfigObject _configObj;
    /// <summary>
    /// The type name in lower case with "culture_" removed. NAV keeps its original case.
    /// </summary>
    private string _spriteBaseName;

    private bool _hasActiveIncident;
    /// <summary>
    /// Kept only while _hasActiveIncident is true. CheckForIncidentByNode matches it by reference.
    /// </summary>
    private XMLNode _incidentNode;
    private bool _isInTutorialMode;

    private bool _isBurning;
    private bool _isCriming;

    /// <summary>
    /// True only in the rundown state at level 1 with a percent below 1. It is passed to the engine
    /// and triggers a tutorial incident.
    /// </summary>
    private bool _isCompletelyRundown;

    /// <summary>
    /// The engine returns this on each UpdateState call. SetCoverage multiplies it by the coverage
    /// fraction.
    /// </summary>
    private float _currentEfficiency;

    /// <summary>
    /// Percent points that one maintenance click adds in each state. When a click crosses into the
    /// next state, MaintenanceClick scales the part past the threshold by the ratio of the two
    /// rates.
    /// </summary>
    private float _maintenanceClickPercentShiny = 8.5f;
    private float _maintenanceClickPercentNormal = 16.5f;
    private float _maintenanceClickPercentRundown = 30;

    #region Getters & Setters
    public float deterioratePercent
    {
        get { return _deteriorater.percent; }
    }

    public bool hasActiveIncident
    {
        get { return _hasActiveIncident; }
    }

    public Deteriorater deteriorater
    {
        get { return _deteriorater; }
    }

    public bool isInTutorialMode
    {
        get { return _isInTutorialMode; }
        set { _isInTutorialMode = value; }
    }

    public bool isCompletelyRundown
    {
        get { return _isCompletelyRundown; }
    }

    public int currentLevel
    {
        get { return _currentLevel; }
    }
    #endregion

    #region Save & Load methods
    /// <summary>
    /// Set on every DowngradeBuilding call, even when level 1 stops the downgrade. OnDestroy clears
    /// it.
    /// </summary>
    private bool _hasDowngradeTriggered = false;
    /// <summary>
    /// Writes this building's values into the save tree at BuildingManager/Building/[index], using
    /// the GameObject name as plotName. The incident node is written as an XML string, or as an
    /// empty string when there is no incident. The Deteriorater then writes its own values under
    /// the same index.
    /// </summary>
    public void SaveGameValues(JSONNode node, int index)
    {
        node["BuildingManager"]["Building"][index]["buildingType"] = buildingType.ToString();
        node["BuildingManager"]["Building"][index]["plotName"] = name;

        node["BuildingManager"]["Building"][index]["hasDowngradeTriggered"].AsBool = _hasDowngradeTriggered;

        node["BuildingManager"]["Building"][index]["currentLevel"].AsInt = _currentLevel;
        node["BuildingManager"]["Building"][index]["currentState"] = _currentState;

        node["BuildingManager"]["Building"][index]["hasActiveIncident"].AsBool = _hasActiveIncident;

        string incidentNodeData = string.Empty;
        if (_hasActiveIncident)
        {
            XMLParser parser = new XMLParser();
            incidentNodeData = parser.Parse(_incidentNode);
        }
        node["BuildingManager"]["Building"][index]["incidentNode"] = incidentNodeData;

        node["BuildingManager"]["Building"][index]["isBurning"].AsBool = _isBurning;
        node["BuildingManager"]["Building"][index]["isCriming"].AsBool = _isCriming;

        node["BuildingManager"]["Building"][index]["isCompletelyRundown"].AsBool = _isCompletelyRundown;
        node["BuildingManager"]["Building"][index]["currentEfficiency"].AsFloat = _currentEfficiency;

        _deteriorater.SaveGameValues(node, index);
    }

    /// <summary>
    /// Reads back the keys that SaveGameValues wrote. The incident node is parsed only when an
    /// incident was saved. The Deteriorater is fetched here so this works whether or not Start has
    /// run yet.
    /// </summary>
    public void LoadGameValues(JSONNode node, int index)
    {
        _hasDowngradeTriggered = node["BuildingManager"]["Building"][index]["hasDowngradeTriggered"].AsBool;

        _currentLevel = node["BuildingManager"]["Building"][index]["currentLevel"].AsInt;
        _currentState = node["BuildingManager"]["Building"][index]["currentState"];

        _hasActiveIncident = node["BuildingManager"]["Building"][index]["hasActiveIncident"].AsBool;
        if (_hasActiveIncident)
        {
            string incidentNodeData = node["BuildingManager"]["Building"][index]["incidentNode"];
            XMLParser parser = new XMLParser();
            _incidentNode = parser.Parse(incidentNodeData);
        }

        _isBurning = node["BuildingManager"]["Building"][index]["isBurning"].AsBool;
        _isCriming = node["BuildingManager"]["Building"][index]["isCriming"].AsBool;

        _isCompletelyRundown = node["BuildingManager"]["Building"][index]["isCompletelyRundown"].AsBool;
        _currentEfficiency = node["BuildingManager"]["Building"][index]["currentEfficiency"].AsFloat;

        _deteriorater = GetComponent<Deteriorater>();
        _deteriorater.LoadGameValues(node, index);
    }
    #endregion

    #region Init
    void Start()
    {
        if (_hasStarted)
            return;
        _hasStarted = true;

        _deteriorater = GetComponent<Deteriorater>();
        _tint = GetComponentInChildren<BuildingTints>();

        // The config object is shared per type, so the engine sees this building and the type's
        // list includes it.
        _configObj = BuildingConfig.instance.GetVariables(buildingType);
        _configObj.engine.Init(this);

        _configObj.buildings.Add(this);

        // Only a loaded game applies the rate for the saved level here. A new building keeps the
        // rate its Deteriorater already has.
        if (SaveGameManager.instance.isLoadingGame)
            _deteriorater.SetRate(BuildingConfig.instance.GetDeteriorateRate(buildingType, _currentLevel));

        _collider = GetComponentInChildren<Collider>();

        _signs = transform.FindChild("Signs").GetComponent<BuildingSigns>();
        Vector3 signPos = _signs.transform.localPosition;
        signPos.x = signPosition.x;
        signPos.y = signPosition.y;
        _signs.transform.localPosition = signPos;

        // Prefab paths come from the enum name, e.g. "Prefabs/Lights/HOUSE_RECTANGLE Lights". Each
        // effect is parented and zeroed so it sits on the building.
        var lightsObj = Instantiate(Resources.Load("Prefabs/Lights/" + buildingType.ToString() + " Lights")) as GameObject;
        lightsObj.transform.parent = transform;
        lightsObj.transform.localPosition = Vector3.zero;
        _lights = lightsObj.GetComponent<BuildingLights>();

        // Only BUSINESS and RECYCLE get pipe smoke. For every other type _pipeSmoke stays null,
        // and UpdateTexture checks for that.
        if (buildingType == BUILDING_TYPE.BUSINESS || buildingType == BUILDING_TYPE.RECYCLE)
        {
            var pipeSmokeObj = Instantiate(Resources.Load("Prefabs/Pipesmoke/" + buildingType.ToString() + " Pipesmoke")) as GameObject;
            pipeSmokeObj.transform.parent = transform;
            pipeSmokeObj.transform.localPosition = Vector3.zero;
            _pipeSmoke = pipeSmokeObj.GetComponent<BuildingPipeSmoke>();
        }

        string assetName = "Building Poff Square";
        if (buildingType == BUILDING_TYPE.HOUSE_RECTANGLE)
        {
            assetName = "Building Poff Rectangle";
        }
        var poffSmokeObj = Instantiate(Resources.Load("Prefabs/" + assetName)) as GameObject;
        poffSmokeObj.transform.parent = transform;
        poffSmokeObj.transform.localPosition = Vector3.zero;
        _poffSmoke = poffSmokeObj.GetComponent<BuildingPoffSmoke>();

        // Brings back fire or crime from a save. The internal flag only sets the flag and spawns
        // the effect, leaving decay alone. This must come before UpdateState so the state maps to
        // "fire" and _fire exists for UpdateTexture.
        if (_isBurning)
        {
            StartFire(true);
        }
        if (_isCriming)
        {
            StartCrime(true);
        }

        _sprite = GetComponent<tk2dSprite>();
        _spriteBaseName = buildingType.ToString().ToLower();
        if (buildingType == BUILDING_TYPE.NAV)
        {
            _spriteBaseName = buildingType.ToString();
        }
        if (_spriteBaseName.Contains("culture_"))
        {
            _spriteBaseName = _spriteBaseName.Replace("culture_", string.Empty);
        }
        
        // This must come after _sprite, _lights, _spriteBaseName and _configObj are set, because
        // UpdateState and UpdateTexture use all of them.
        UpdateState(_deteriorater.percent);

        MoneyManager.instance.CalculateCurrentMaintenanceBudget();
        BuildingConfig.instance.SetNightModeBuilding(null);

        // In tutorial mode the Collider child's z is set relative to the GUI blocker.
        // ResetAfterTutorial sets it back to 0.
        if (GameManager.instance.isTutorialMode)
        {
            Transform t = transform.FindChild("Collider");
            signPos = t.localPosition;
            signPos.z = GuiManager.instance.blocker.position.z - 100;
            t.localPosition = signPos;
        }

        BuildingManager.instance.UpdateBuildingLoadComplete();
    }

    public void Build()
    {
        // The _hasStarted guard makes the later Unity Start call return at once.
        Start();
        Analytics.gua.sendEventHit("Building", "New", buildingType.ToString());
        // Decay stays paused during the smoke, and SmokeAnimationComplete resumes it after 0.8 s.
        _deteriorater.isPaused = true;
        _poffSmoke.StartPoff();
        SoundEffectsController.instance.Play("Effects/Building_new");
        Invoke("SmokeAnimationComplete", 0.8f);
    }
    #endregion

    #region Tutorial
    public void SetDeterioratePercent(float rate, int perc)
    {
        // Resets the Deteriorater with the given rate before forcing the percent.
        _deteriorater.Reset(rate, false);
        _deteriorater.SetPercent(perc);

        // Upgrade the decay percent to update the sprite and engine
        UpgradeDeteriorationPercent(perc);
    }
    #endregion

    #region Click handling
    public void Upgrade()
    {
        UpgradeBuilding();
    }

    public void Downgrade()
    {
        DowngradeBuilding(false);
    }

    public void Delete()
    {
        DeleteBuilding();
    }
    #endregion

    #region Upgrading & downgrading
    /// <summary>
    /// Check and update building state and level for the new decay percent
    /// </summary>
    public void UpgradeDeteriorationPercent(float percent)
    {
        // At zero or below, the building drops a level, the warning tint is cleared, and any fire
        // or crime spreads without the random roll.
        if (percent <= 0)
        {
            DowngradeBuilding(true);
            _tint.SetWarning(false);
            if (_isBurning)
                SpreadFireCrime(percent, true);
            if (_isCriming)
                SpreadFireCrime(percent, true, false);
        }
        else
        {
            CheckForStateChange(percent);
            CheckForWarning(percent);

            if (_isBurning)
            {
                // Fire size grows as the percent falls below the rundown threshold. With a
                // threshold of 30, percent 15 gives 100 − 50 = 50 and percent 29 gives 100 − 96 =
                // 4.
                int visualFirePerc = Mathf.FloorToInt((percent / BuildingConfig.instance.stateMinPercRundown) * 100.0f);
                visualFirePerc = 100 - visualFirePerc;
                _fire.UpdateSpread(visualFirePerc);
                SpreadFireCrime(percent, false);
            }
            if (_isCriming)
                SpreadFireCrime(percent, false, false);
        }

        if (_buildPanel != null)
            _buildPanel.UpdateLevelAndState(_currentLevel, _currentState, percent);
    }
    #endregion

    #region Panel & Maintenance methods
    /// <summary>
    /// A deleted building has its collider object turned off. In that case the panel is still
    /// destroyed, but the collider and the selected tint are left alone.
    /// </summary>
    public void PanelCloseComplete()
    {
        _buildPanel.Destroy();
        _buildPanel = null;

        if (!_collider.gameObject.activeSelf)
            return;

        _collider.enabled = true;
        _tint.SetSelected(false);
    }

    public void InvokeMaintenanceClick()
    {
        MaintenanceClick();
    }
    #endregion

    #region Emergency methods
    /// <summary>
    /// Returns false and changes nothing if an incident is already active. The marker state
    /// defaults to the lower-case NEUTRAL name. Only "happy" plays the positive alert.
    /// </summary>
    public bool ActivateIncidentIcon(XMLNode node)
    {
        if (_hasActiveIncident)
            return false;

        _incidentNode = node;
        _hasActiveIncident = true;
        string state = node.GetValue("markerState._text");
        if (state == null)
            state = INCIDENT_MARKER_STATES.NEUTRAL.ToString().ToLower();
        _signs.ShowIncident(state);

        IncidentManager.instance.CheckForFirstBuildingIncident(this);

        if (state == INCIDENT_MARKER_STATES.HAPPY.ToString().ToLower())
        {
            SoundEffectsController.instance.Play("Effects/Alert_positive");
        }
        else
        {
            SoundEffectsController.instance.Play("Effects/Alert_negative");
        }

        return true;
    }

    /// <summary>
    /// A match is handled as an internal click, so IncidentManager is not asked to remove it. If
    /// the building is burning or criming, that click puts out the fire or crime first and returns
    /// without handling the incident.
    /// </summary>
    public bool CheckForIncidentByNode(XMLNode node)
    {
        if (!_hasActiveIncident)
            return false;

        if (_incidentNode == node)
        {
            InvokeBuildingClick(true);
            return true;
        }

        return false;
    }
    #endregion

    #region Fire methods
    public bool CheckForFireCrime()
    {
        if (_isBurning || _isCriming)
            return true;

        return false;
    }

    /// <summary>
    /// The internal call only sets the flag and spawns the fire prefab. Otherwise the percent is
    /// set one below the rundown threshold so UpdateState picks "fire", decay switches to the fire
    /// rate, and any open panel is closed.
    /// </summary>
    public void StartFire(bool isInternal = false)
    {
        _isBurning = true;
        var go = Instantiate(Resources.Load("Prefabs/Fire/" + buildingType.ToString() + " Fire")) as GameObject;
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        _fire = go.GetComponent<BuildingFire>();

        if (isInternal)
            return;

        _deteriorater.SetPercent(BuildingConfig.instance.stateMinPercRundown - 1);
        _deteriorater.SetRate(BuildingConfig.instance.deteriorateFire);

        FireEffectsController.instance.Play();

        UpdateState(_deteriorater.percent);

        if (_buildPanel)
            _buildPanel.Close(0.0f);
    }
    #endregion

    #region Crime methods
    /// <summary>
    /// Works like StartFire, but with the siren prefab and crime effects. It uses the same
    /// deteriorateFire rate.
    /// </summary>
    public void StartCrime(bool isInternal = false)
    {
        _isCriming = true;
        var go = Instantiate(Resources.Load("Prefabs/Building/Police Siren")) as GameObject;
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        _siren = go.GetComponent<BuildingSiren>();

        if (isInternal)
            return;

        _deteriorater.SetPercent(BuildingConfig.instance.stateMinPercRundown - 1);
        _deteriorater.SetRate(BuildingConfig.instance.deteriorateFire);

        CrimeEffectsController.instance.Play();

        UpdateState(_deteriorater.percent);

        if (_buildPanel)
            _buildPanel.Close(0.0f);
    }
    #endregion

    #region Tutorial methods
    /// <summary>
    /// These three tutorial helpers need an open panel, because _buildPanel is used without a null
    /// check.
    /// </summary>
    public void ActivateMaintenanceButton()
    {
        _buildPanel.EnableMaintenanceButton();
    }

    public void ActivateUpgradeButton()
    {
        _buildPanel.EnableUpgradeButton();
    }

    public void ActivateDowngradeButton()
    {
        _buildPanel.EnableDowngradeButton();
    }

    public void ResetAfterTutorial()
    {
        _isInTutorialMode = false;
        // Puts the Collider z back to 0 after the offset Start applied in tutorial mode.
        Transform t = transform.FindChild("Collider");
        Vector3 pos = t.localPosition;
        pos.z = 0;
        t.localPosition = pos;

        // Drops only one level, so level 3 becomes 2. _isInTutorialMode is already false here, so
        // DowngradeBuilding skips its tutorial steps.
        if (_currentLevel > 1)
            DowngradeBuilding(false);

        _deteriorater.Reset(BuildingConfig.instance.GetDeteriorateRate(buildingType, _currentLevel), true);
        UpdateState(_deteriorater.percent);
    }
    #endregion

    #region Misc
    public void SetCoverage(float coverPerc)
    {
        // Always show the coverage as bad when the building is destroyed
        if (_deteriorater.percent < 1.0f)
        {
            _signs.ShowCoverage(COVERAGE_STATES.BAD);
            if (!_isBurning && !_isCriming)
                IncidentManager.instance.CheckForFirstBuildingCoverageDrop(this);
            return;
        }
        // For example, efficiency 0.9 × coverage 0.5 = 0.45, which falls between 0.3 and 0.8 and
        // shows NEUTRAL.
        float actualPercent = _currentEfficiency * coverPerc;
        if (_currentState == "shiny" && (coverPerc * 100.0f) < BuildingConfig.instance.stateMinPercShiny)
        {
            _signs.ShowCoverage(COVERAGE_STATES.UPGRADE, coverPerc);
            IncidentManager.instance.CheckForFirstBuildingCoverageUpgrade(this);
        }
        else if (actualPercent > 0.8f)
        {
            _signs.ShowCoverage(COVERAGE_STATES.GOOD);
        }
        else if (actualPercent < 0.3f)
        {
            _signs.ShowCoverage(COVERAGE_STATES.BAD);
            if (!_isBurning && !_isCriming)
                IncidentManager.instance.CheckForFirstBuildingCoverageDrop(this);
        }
        else
        {
            _signs.ShowCoverage(COVERAGE_STATES.NEUTRAL);
        }
    }

    /// <summary>
    /// Generic event called by NightMode to refresh the current sprite
    /// </summary>
    public void RefreshLevelState()
    {
        // Passes false so a sprite refresh does not recalculate happiness.
        UpdateState(_deteriorater.percent, false);
    }
    #endregion



    #region Private methods
    #region Building click & panel
    private void BuildingClick()
    {
        InvokeBuildingClick();

        // In tutorial mode the panel's buttons and close button are disabled, and the next
        // tutorial incident is triggered.
        if (_isInTutorialMode)
        {
            _buildPanel.DisableButtons();
            _buildPanel.DisableCloseButton();
            IncidentManager.instance.TriggerIncident("TUT_STP_13");
        }
    }

    private void SpreadFireCrime(float perc, bool isForced = false, bool isFire = true)
    {
        // Without forcing, spread is tried only when the whole percent is a multiple of 5, e.g.
        // 25.7 gives 25. The integer Range gives 0–100, so r ≤ 20 is a 21-in-101 chance.
        if (!isForced)
        {
            int inPerc = Mathf.FloorToInt(perc);
            if ((inPerc % 5) == 0)
            {
                int r = UnityEngine.Random.Range(0, 101);
                if (r <= 20)
                {
                    isForced = true;
                }
            }
        }

        if (!isForced)
            return;

        List<Building> possibleVictimBuildings = new List<Building>();

        int numNeighbours = neighbours.Count;
        for (int i = 0; i < numNeighbours; i++)
        {
            Building building = neighbours[i].GetComponent<Building>();
            // GetComponent returns null for plots with no Building, and Unity's bool conversion
            // skips them.
            if ((building) && (!building.CheckForFireCrime()))
                possibleVictimBuildings.Add(building);
        }

        if (possibleVictimBuildings.Count == 0)
            return;

        // Picks one victim uniformly. The integer Range excludes Count, so the index is always
        // valid.
        Building victimBuilding = possibleVictimBuildings[UnityEngine.Random.Range(0, possibleVictimBuildings.Count)];

        if (isFire)
        {
            victimBuilding.StartFire(false);
        }
        else
        {
            victimBuilding.StartCrime();
        }
    }

    /// <summary>
    /// Handles one thing per click, in this order: fire, crime, incident, panel. Each branch
    /// returns early. Putting out fire or crime restores the level's decay rate and refreshes the
    /// state.
    /// </summary>
    private void InvokeBuildingClick(bool isInternal = false)
    {
        if (_isBurning)
        {
            _isBurning = false;
            _fire.KillFire();
            _fire = null;
            _deteriorater.SetRate(BuildingConfig.instance.GetDeteriorateRate(buildingType, _currentLevel));
            UpdateState(_deteriorater.percent);
            FireEffectsController.instance.FadeOut(3.0f);
            return;
        }
        if (_isCriming)
        {
            _isCriming = false;
            _siren.StopSiren();
            _siren = null;
            _deteriorater.SetRate(BuildingConfig.instance.GetDeteriorateRate(buildingType, _currentLevel));
            UpdateState(_deteriorater.percent);
            CrimeEffectsController.instance.FadeOut(3.0f);
            return;
        }

        if (_hasActiveIncident)
        {
            XMLNode node = _incidentNode;
            GuiManager.instance.OpenPopup(node.GetValue("type._text"), node);

            _signs.HideIncident();

            // Internal calls skip removal from IncidentManager's active list.
            if (!isInternal)
                IncidentManager.instance.RemoveIncindentFromActive(node.GetValue("id._text"));

            _hasActiveIncident = false;
            _incidentNode = null;

            return;
        }

        // The collider stays off while the panel is open, and PanelCloseComplete turns it back on.
        _collider.enabled = false;

        Vector3 pos = transform.position;
        pos.x += menuOffsetPosition.x;
        pos.y += menuOffsetPosition.y;
        _buildPanel = GuiManager.instance.CreateBuildingPanel(pos);
        _buildPanel.target = this;
        _buildPanel.SetPositionOffset(menuOffsetPosition);
        _buildPanel.Init(buildingType, _currentLevel, _currentState, _deteriorater.percent);

        _tint.SetSelected(true);
    }
    #endregion

    #region Maintenance
    private void MaintenanceClick()
    {
        // mf scales the cost when a shiny click would go past 100. A negative percent is treated
        // as 0.
        float mf = 1.0f;
        float newPerc = _deteriorater.percent;
        if (newPerc < 0)
            newPerc = 0;
        if (_currentState == "rundown")
        {
            // For example, with thresholds of 30 and 70, rundown at 20 gives 50, so 30 + 20 ×
            // 16.5/30 = 41.
            newPerc += _maintenanceClickPercentRundown;
            if (newPerc > _configObj.stateMinPercRundown)
            {
                float abovePerc = newPerc - _configObj.stateMinPercRundown;
                newPerc = _configObj.stateMinPercRundown;
                newPerc += (abovePerc * (_maintenanceClickPercentNormal / _maintenanceClickPercentRundown));
            }
        }
        else if (_currentState == "normal")
        {
            // For example, normal at 60 gives 76.5, so 70 + 6.5 × 8.5/16.5 ≈ 73.35.
            newPerc += _maintenanceClickPercentNormal;
            if (newPerc > _configObj.stateMinPercShiny)
            {
                float abovePerc = newPerc - _configObj.stateMinPercShiny;
                newPerc = _configObj.stateMinPercShiny;
                newPerc += (abovePerc * (_maintenanceClickPercentShiny / _maintenanceClickPercentNormal));
            }
        }
        else
        {
            newPerc += _maintenanceClickPercentShiny;
            if (newPerc > 100)
            {
                // For example, shiny at 95 gives 103.5, so mf = (8.5 − 3.5)/8.5 ≈ 0.59 and the
                // percent is capped at 100.
                float abovePerc = newPerc - 100;
                mf = (_maintenanceClickPercentShiny - abovePerc) / _maintenanceClickPercentShiny;
                newPerc = 100;
            }
        }

        // The new percent is applied only when Spend returns true.
        bool isSaved = MoneyManager.instance.Spend(BuildingConfig.instance.GetMaintenanceCost(_currentLevel) * mf);
        if (isSaved)
        {
            _deteriorater.UpdatePercent(newPerc);
            CheckForStateChange(newPerc);

            if (_buildPanel != null)
            {
                _buildPanel.UpdateLevelAndState(_currentLevel, _currentState, _deteriorater.percent);
                _buildPanel.EnableButtons();
            }
        }

        if (_isInTutorialMode && newPerc == 100)
            IncidentManager.instance.TriggerIncident("TUT_STP_15");
    }
    #endregion

    #region Upgrade & Downgrade
    private void UpgradeBuilding()
    {
        // Does nothing at LEVEL_MAX. The budget is recalculated after the level changes because
        // maintenance cost depends on level.
        if (_currentLevel == BuildingConfig.LEVEL_MAX)
            return;

        _currentLevel ++;
        MoneyManager.instance.CalculateCurrentMaintenanceBudget();

        _deteriorater.isPaused = true;
        _poffSmoke.StartPoff();

        // Decay restarts with the rate for the new level. SmokeAnimationComplete resumes it after
        // 0.8 s.
        float rate = BuildingConfig.instance.GetDeteriorateRate(buildingType, _currentLevel);
        _deteriorater.Reset(rate, false);

        UpdateState(_deteriorater.percent);

        BuildingManager.instance.ReleaseNewPlots(1, true);

        Invoke("SmokeAnimationComplete", 0.8f);

        SoundEffectsController.instance.Play ("Effects/Building_new");

        if (_buildPanel != null)
            _buildPanel.UpdateLevelAndState(_currentLevel ,_currentState, _deteriorater.percent);

        if (_isInTutorialMode)
            IncidentManager.instance.TriggerIncident("TUT_STP_16");
    }

    private void DowngradeBuilding(bool isForced)
    {
        if (!_hasDowngradeTriggered)
            _hasDowngradeTriggered = true;

        // Level 1 cannot drop further. A forced call at zero percent then leaves the level
        // unchanged.
        if (_currentLevel == 1 )
            return;

        _currentLevel --;
        MoneyManager.instance.CalculateCurrentMaintenanceBudget();

        _deteriorater.isPaused = true;
        _poffSmoke.StartPoff();

        float rate = BuildingConfig.instance.GetDeteriorateRate(buildingType, _currentLevel);
        _deteriorater.Reset(rate, false);
        
        UpdateState(_deteriorater.percent);

        Invoke("SmokeAnimationComplete", 0.8f);

        SoundEffectsController.instance.Play ("Effects/Building_collapse");

        if (_buildPanel != null)
            _buildPanel.UpdateLevelAndState(_currentLevel ,_currentState, _deteriorater.percent);

        if (_isInTutorialMode)
        {
            GameManager.instance.Play();
            IncidentManager.instance.TriggerIncident("TUT_STP_17", "2/0/0/0");
            BuildingManager.instance.ResetBusinessDistrict();
        }
    }

    private void DeleteBuilding()
    {
        // Only a level-1 building can be deleted. It is hidden at once and destroyed after 1.4 s.
        if (_currentLevel != 1)
            return;

        _deteriorater.isPaused = true;
        _poffSmoke.StartPoff();

        _collider.gameObject.SetActive(false);
        _tint.enabled = false;

        // Any running iTween animations are stopped before the sprite is made fully transparent.
        iTween.Stop(this.gameObject);
        _sprite.color = new Color(0, 0, 0, 0);

        _signs.HideCoverage();
        _signs.HideIncident();

        newBuilding.SetAvailable(this);

        Invoke("SmokeAnimationDeleteComplete", 1.4f);

        SoundEffectsController.instance.Play ("Effects/Building_collapse");

        if (_buildPanel != null)
            _buildPanel.Close(0.0f);
    }

    private void SmokeAnimationDeleteComplete()
    {
        // Removes the building from its engine and the shared list before the GameObject is
        // destroyed.
        _configObj.engine.DeleteBuilding(this);
        _configObj.buildings.Remove(this);
        BuildingConfig.instance.SetNightModeBuilding(gameObject);
        Destroy(gameObject);
    }

    private void SmokeAnimationComplete()
    {
        // Resumes decay after an upgrade, downgrade or build. In tutorial mode the panel rechecks
        // which buttons to enable instead of enabling all of them.
        _deteriorater.isPaused = false;

        if (_isInTutorialMode)
        {
            if (_buildPanel)
                _buildPanel.CheckEnabledButtons();
        }
        else
        {
            if (_buildPanel)
                _buildPanel.EnableButtons();
        }
    }
    #endregion

    #region Progression states
    private void CheckForStateChange(float percent)
    {
        // Calls UpdateState only when a threshold is crossed, which limits sprite swaps and
        // happiness recalculation.
        switch (_currentState)
        {
            case "shiny":
                _isCompletelyRundown = false;
                if (percent < _configObj.stateMinPercShiny)
                {
                    UpdateState(percent);
                }
                break;
            case "normal":
                _isCompletelyRundown = false;
                if (percent >= _configObj.stateMinPercShiny || percent < _configObj.stateMinPercRundown)
                {
                    UpdateState(percent);
                }
                break;
            case "rundown":
                bool wasCompletelyRundown = _isCompletelyRundown;
                if (_currentLevel == 1 && percent < 1.0f)
                {
                    _isCompletelyRundown = true;
                }
                else
                {
                    _isCompletelyRundown = false;
                }

                // In rundown, a change in the completely-rundown flag also triggers UpdateState,
                // e.g. level 1 dropping from 1.2 to 0.5.
                if (percent >= _configObj.stateMinPercRundown || wasCompletelyRundown != _isCompletelyRundown)
                {
                    UpdateState(percent);
                }
                break;
        }
    }

    private void UpdateState(float percent, bool isUpdatingHappiness = true)
    {
        string currentState;
        // The comparisons are strict. With thresholds of 70 and 30, percent 70 gives normal, 71
        // gives shiny and 30 gives rundown.
        if (percent > _configObj.stateMinPercShiny)
        {
            currentState = _currentState = "shiny";
        }
        else if (percent > _configObj.stateMinPercRundown)
        {
            currentState = _currentState = "normal";
        }
        else
        {
            if (_isBurning || _isCriming)
            {
                _currentState = "rundown";
                currentState = "fire";
            }
            else
            {
                currentState = _currentState = "rundown";
            }
        }

        UpdateTexture();
        // The engine gets "fire" in place of "rundown" while the building burns or has crime, and
        // returns the efficiency.
        _currentEfficiency = _configObj.engine.UpdateLevelAndState(this, _currentLevel, currentState, _isCompletelyRundown);

        if (isUpdatingHappiness)
        {
            PeopleManager.instance.CalculateHappiness(true);
            PeopleManager.instance.CalculateOpinionatedPeopleHappiness(false);
        }

        if (_isInTutorialMode && _isCompletelyRundown)
        {
            IncidentManager.instance.TriggerIncident("TUT_STP_14");
        }
    }

    private void UpdateTexture()
    {
        string spriteName = _spriteBaseName + LEVEL_PREFIX + _currentLevel + "_" + _currentState;
        _sprite.SetSprite(spriteName);

        _lights.UpdateLevelAndState(_currentLevel, _currentState);

        if (_pipeSmoke)
            _pipeSmoke.UpdateLevelAndState(_currentLevel, _currentState);

        if (_isBurning)
            _fire.UpdateLevelAndState(_currentLevel);
    }

    private void CheckForWarning(float percent)
    {
        bool isWarning = false;
        // The warning tint appears only above level 1 and below BuildingConfig.WARNING_PERC.
        if (_currentLevel > 1 && percent < BuildingConfig.WARNING_PERC)
        {
            isWarning = true;
        }
        _tint.SetWarning(isWarning);
    }
    #endregion

    #endregion

    void OnDestroy()
    {
        // Clears the downgrade flag when the GameObject is destroyed.
        _hasDowngradeTriggered = false;
    }
}
