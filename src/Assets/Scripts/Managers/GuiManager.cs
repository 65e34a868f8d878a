/*
 * Coordinates the scene's GUI. SceneSetup finds the GUI transform under the scene's Root object
 * and, in city scenes, caches the top and bottom bars, the two advisor popups, the blocker with
 * its pause icon, and the two tutorial buttons. Pages, popups and building panels are created from
 * Resources prefabs, most of them parented under that GUI transform, and at most one current page
 * and one current popup are tracked. Escape either closes the open page or raises a quit popup
 * that pauses play and restores it when closed. OpenPopup sends each incident to a prefab, an
 * advisor or a building by its type string, after checking whether it can be afforded. The current
 * popup's incident id is saved and reloaded so it can be triggered again.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System;


public class GuiManager : MonoSingleton<GuiManager>
{
  /// <summary>
  /// Local z given to the GUI root in SceneSetup. The page, blocker and panel depths below are
  /// local z values under that root. The quit popup sits at -500 and incident popups at 0.
  /// </summary>
  public const int GUI_DEPTH = -2000;
  public const int GUI_PAGE_DEPTH = -2500;
  /// <summary>
  /// Blocker z when it is enabled from a click. BLOCKER_PAGE_DEPTH is used in every other case.
  /// </summary>
  public const int BLOCKER_CITY_DEPTH = 1000;
  public const int BLOCKER_PAGE_DEPTH = 100;
  /// <summary>
  /// Z forced onto building panel positions by CreateChooseBuildingPanel and CreateBuildingPanel,
  /// whatever z the caller passes.
  /// </summary>
  public const int GUI_BUILDING_PANELS_DEPTH = -150;

  /// <summary>
  /// Subtracted from each tutorial button's recorded y in MoveTutorialButtons. For example, a
  /// recorded y of 300 gives a target of 213.
  /// </summary>
  private const int TUT_BTNS_MOVE_Y = 87;

  public TopBar topbar;
  public BottomBar btmbar;
  public AdvisorPopup advisorBudget;
  public AdvisorPopup advisorPopularity;

  /*************************
  * Private Variables
  *************************/

  // References
  private QuitPopup _quitPopup;
  private Transform _blocker;
  private Transform _blockerPauseIcon;
  private Transform _gui;
  private Transform _tutorialSkipButton;
  private Transform _tutorialBackButton;

  // Scene Flags
  private bool _isCityScene;

  // Popup Vars
  private Popup _currentPopup;
  /// <summary>
  /// Empty means no incident popup needs restoring. OpenPopup sets it, KillPopup clears it, and
  /// SaveGameValues and LoadGameValues persist it.
  /// </summary>
  private string _currentPopupIncidentID = string.Empty;

  // Page Vars
  private Page _currentPage;

  // GUI Vars
  private float _tutorialSkipButtonOrgY;
  /// <summary>
  /// Y positions captured in SceneSetup. They serve as absolute anchors, so repeated move calls go
  /// to the same targets and never accumulate.
  /// </summary>
  private float _tutorialBackButtonOrgY;

  // States
  private bool _wasGamePlayingOnQuit;
  private bool _isPageOpen;
  /// <summary>
  /// Latch that makes a held Escape act once. It is cleared only on key up.
  /// </summary>
  private bool _isEscapeDown;


  /*************************
  * Public Getters
  *************************/

  public Transform blocker 
  {
    get { return _blocker; }
  }

  public bool isCityScene
  {
    get { return _isCityScene; }
  }


  /*************************
  * Init
  *************************/

  public override void Init ()
  {
    // References must exist before any other method runs. Saved values are restored only while
    // SaveGameManager reports that a game is being loaded.
    SceneSetup(Application.loadedLevelName);
    if (MonoSingleton<SaveGameManager>.instance.isLoadingGame) 
    {
      LoadGameValues(MonoSingleton<SaveGameManager>.instance.cityJSON);
    }
  }

  private void Update() 
  {
    if ((Input.GetKeyDown(KeyCode.Escape)) && (!_isEscapeDown))
    {
      _isEscapeDown = true;

      // GameManager is consulted only in city scenes; elsewhere the tutorial flag stays false.
      bool isTutorial = false;
      if (_isCityScene)
      {
        isTutorial = MonoSingleton<GameManager>.instance.isGamePlayTutorialMode;
      }

      // During gameplay tutorial mode, Escape never closes a page; it falls through to the quit
      // popup branch instead.
      if (_isPageOpen && _currentPage && !isTutorial) 
      {
        CloseCurrentPage(0);
      } 
      else
      {
        // Only one quit popup exists at a time. Because _isEscapeDown is already latched, a
        // further press does nothing until the key is released.
        if(_quitPopup != null)
          return;
        
        if (_isCityScene) 
        {
          // Captured before pausing, since both pause calls below change the playing state.
          _wasGamePlayingOnQuit = (MonoSingleton<GameManager>.instance.isPlaying);
          if (MonoSingleton<GameManager>.instance.isTutorialMode || !MonoSingleton<GameManager>.instance.hasFinishedTutorial) {
            MonoSingleton<GameManager>.instance.PauseTutorialMode();
          }
          else {
            MonoSingleton<GameManager>.instance.Pause(false, false);
          }
        }

        // The quit popup sits at local z -500 under the GUI root.
        GameObject go = Instantiate(Resources.Load("Prefabs/Popups/Quit Popup")) as GameObject;
        go.transform.parent = _gui;
        Vector3 pos = go.transform.localPosition;
        pos.z = -500;
        go.transform.localPosition = pos;
        _quitPopup = go.GetComponent<QuitPopup>();
        // OnQuitCloseComplete removes this handler itself and clears _quitPopup, which allows a
        // later Escape to open a new quit popup.
        _quitPopup.onCloseComplete += OnQuitCloseComplete;
        _quitPopup.Setup(MonoSingleton<GuiTextManager>.instance.GetQuitApplicationXML());
        go.SetActive(true);
        _quitPopup.Open(0.2f);

        // _currentPopup is not cleared here. OnQuitCloseComplete reopens it if it is still set
        // when the quit popup closes.
        if (_currentPopup) {
          _currentPopup.Close(0);
        }
      }
    }
    else if (Input.GetKeyUp(KeyCode.Escape)) {
      _isEscapeDown = false;
    }
  }

  /// <summary>
  /// Restores the state that held before the quit popup, in priority order: reopen the interrupted
  /// popup, otherwise resume if play was running, otherwise stay paused. Non-city scenes only reset
  /// the flags.
  /// </summary>
  private void OnQuitCloseComplete() 
  {
    _isPageOpen = false;
    _quitPopup.onCloseComplete -= OnQuitCloseComplete;
    _quitPopup = null;

    if (_isCityScene) 
    {
      if (_currentPopup) 
      {
        _currentPopup.gameObject.SetActive(true);
        _currentPopup.Open(0.5f);
      }
      else if (_wasGamePlayingOnQuit) 
      {
        MonoSingleton<GameManager>.instance.Play();
      }
      else 
      {
        bool showResGUI = true;
        if (_currentPopup) {
          showResGUI = false;
        }
        // The pause call shows the resource GUI only once TimeManager reports that the fireworks
        // have completed.
        if (!MonoSingleton<TimeManager>.instance.hasFireworksCompleted) {
          showResGUI = false;
        }

        MonoSingleton<GameManager>.instance.Pause(true, showResGUI);
      }
    }
  }

  public void SceneSetup(string sceneName)
  {
    // Cleared first so that a scene without Root leaves no reference to the previous scene's
    // blocker.
    _blocker = null;

    GameObject root = GameObject.Find("/Root");
    if (!root) 
    {
      Debug.LogError("GuiManager Error: Every scene has to have a 'Root' Object");
      return;
    }

    _gui = root.transform.Find("GUI");
    if (_gui == null) {
      return;
    }
    _gui.localPosition = new Vector3(0, 0, GUI_DEPTH);
    _blocker = _gui.Find("Blocker");

    _isCityScene = false;
    // City scenes are recognised only by the substring "City" in the scene name. Only those scenes
    // fill the bar, advisor, pause icon and tutorial button references that other methods
    // dereference.
    if (sceneName.Contains("City"))
    {
      _isCityScene = true;
 
      _blockerPauseIcon = _blocker.Find("Icon");
      // Hidden until SetEnabledBlocker decides that the pause state allows it.
      _blockerPauseIcon.gameObject.SetActive(false);

      // GUI
      topbar = _gui.Find("TopBar").GetComponent<TopBar>();
      btmbar = _gui.Find("BottomBar").GetComponent<BottomBar>();
      advisorBudget = _gui.Find("Budget Advisor Popup").GetComponent<AdvisorPopup>();
      advisorPopularity = _gui.Find("Popularity Advisor Popup").GetComponent<AdvisorPopup>();

      _tutorialSkipButton = _gui.Find("Tutorial Skip Button");
      // The tutorial buttons start inactive at zero scale. The ShowTutorial methods scale them up
      // to one.
      _tutorialSkipButton.localScale = Vector3.zero;
      _tutorialSkipButton.gameObject.SetActive(false);
      _tutorialSkipButtonOrgY = _tutorialSkipButton.localPosition.y;

      _tutorialBackButton = _gui.Find("Tutorial Back Button");
      _tutorialBackButton.localScale = Vector3.zero;
      _tutorialBackButton.gameObject.SetActive(false);
      _tutorialBackButtonOrgY = _tutorialBackButton.localPosition.y;
    }
  }

  /// <summary>
  /// Drops scene references before the scene is left. In a city scene it also unpauses without GUI,
  /// fades the crime, fire and ambient effects over one unit of time, and clears Panel's static
  /// references. _isCityScene is reset, so a second call skips the city block.
  /// </summary>
  public void CleanupReferences()
  {
    _gui = null;
    _blocker = null;

    if (_isCityScene) 
    {
      MonoSingleton<GameManager>.instance.Pause(false, false);

      _isCityScene = false;

      topbar = null;
      btmbar = null;
      advisorBudget = null;
      advisorPopularity = null;

      MonoSingleton<CrimeEffectsController>.instance.FadeOut(1);
      MonoSingleton<FireEffectsController>.instance.FadeOut(1);
      MonoSingleton<AmbientController>.instance.FadeOut(1);

      Panel.CleanupRefences();
    }
  }


  /*************************
  * Public Functions Display GUI
  *************************/

  public void SetEnabledScene(bool isEnabled, bool isFromClick = false, bool isForcingEnableGUI = false) 
  {
    // The blocker is active whenever the scene is disabled, and this happens in every scene that
    // has a blocker.
    SetEnabledBlocker(isEnabled, isFromClick);

    if (!_isCityScene)
      return;

    // Click-triggered calls toggle only the blocker and leave the bars and advisors as they are.
    if (!isFromClick) 
    {
      topbar.SetEnabled(isEnabled);
      btmbar.SetEnabled(isEnabled);
      advisorBudget.SetEnabled(isEnabled);
      advisorPopularity.SetEnabled(isEnabled);
    }

    // Forces all four GUI elements on afterwards. For example, SetEnabledScene(false, false, true)
    // activates the blocker, disables the GUI and then re-enables it.
    if (isForcingEnableGUI) 
    {
      topbar.SetEnabled(isForcingEnableGUI);
      btmbar.SetEnabled(isForcingEnableGUI);
      advisorBudget.SetEnabled(isForcingEnableGUI);
      advisorPopularity.SetEnabled(isForcingEnableGUI);
    }
  }

  private void SetEnabledBlocker(bool isEnabled, bool isFromClick) 
  {
    if (_blocker) 
    {
      _blocker.gameObject.SetActive(!isEnabled);

      if (_isCityScene) 
      {
        Vector3 pos = _blocker.localPosition;
        // Depth 100 by default and 1000 when the call comes from a click.
        pos.z = BLOCKER_PAGE_DEPTH;
        if (isFromClick) {
          pos.z = BLOCKER_CITY_DEPTH;
        }
        _blocker.localPosition = pos;

        // The pause icon appears only after the fireworks have completed and while no page or
        // popup is tracked. PauseBlockerClicked resumes play only while the icon is visible.
        if ((MonoSingleton<TimeManager>.instance.hasFireworksCompleted) 
          && (_currentPage == null) 
          && (_currentPopup == null)
        ) 
        {
          _blockerPauseIcon.gameObject.SetActive(true);
        }
        else 
        {
          _blockerPauseIcon.gameObject.SetActive(false);
        }
      }
    }
  }

  /// <summary>
  /// Staggered entrance. With the default 0.2, the bars show at 0.2, the popularity advisor at 0.5
  /// and the budget advisor at 0.7.
  /// </summary>
  public void ShowGUIElements(float delay = 0.2f) 
  {
    topbar.Show(delay);
    btmbar.Show(delay);

    advisorPopularity.Show(delay + 0.3f);
    advisorBudget.Show(delay + 0.5f);
  }

  public void HideGUIElements() 
  {
    topbar.Hide(0);
    btmbar.Hide(0);
    advisorBudget.Hide(0);
    advisorPopularity.Hide(0);
  }


  /*************************
  * Public Functions Tutorial Buttons
  *************************/

  public void ShowTutorialButtons(float delay = 0) 
  {
    // Colliders are re-enabled because the hide methods disable them. Each button scales from its
    // current size to one over 0.8 seconds with elastic easing.
    _tutorialSkipButton.gameObject.SetActive(true); 
    _tutorialSkipButton.GetComponent<Collider>().enabled = true;
    iTween.ScaleTo(_tutorialSkipButton.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.8f, "delay", delay, "easetype", iTween.EaseType.easeOutElastic));

    _tutorialBackButton.gameObject.SetActive(true); 
    _tutorialBackButton.GetComponent<Collider>().enabled = true;
    iTween.ScaleTo(_tutorialBackButton.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.8f, "delay", delay, "easetype", iTween.EaseType.easeOutElastic));
  }

  public void ShowTutorialSkipButton(float delay = 0) 
  {
    _tutorialSkipButton.gameObject.SetActive(true); 
    _tutorialSkipButton.GetComponent<Collider>().enabled = true;
    iTween.ScaleTo(_tutorialSkipButton.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.8f, "delay", delay, "easetype", iTween.EaseType.easeOutElastic));
  }

  public void ShowTutorialBackButton(float delay = 0) 
  {
    _tutorialBackButton.gameObject.SetActive(true); 
    _tutorialBackButton.GetComponent<Collider>().enabled = true;
    iTween.ScaleTo(_tutorialBackButton.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.8f, "delay", delay, "easetype", iTween.EaseType.easeOutElastic));
  }

  public void MoveTutorialButtons(float delay = 0) 
  {
    // Both buttons tween over 0.4 seconds to absolute targets derived from the recorded y, so the
    // move is the same no matter where the buttons are now.
    iTween.MoveTo(_tutorialSkipButton.gameObject, iTween.Hash("y", _tutorialSkipButtonOrgY - TUT_BTNS_MOVE_Y, "time", 0.4f, "easetype", iTween.EaseType.easeInOutExpo));
    iTween.MoveTo(_tutorialBackButton.gameObject, iTween.Hash("y", _tutorialBackButtonOrgY - TUT_BTNS_MOVE_Y, "time", 0.4f, "easetype", iTween.EaseType.easeInOutExpo));
  }

  public void MoveBackTutorialButtons(float delay = 0) 
  {
    // Returns both buttons to the y values recorded in SceneSetup.
    iTween.MoveTo(_tutorialSkipButton.gameObject, iTween.Hash("y", _tutorialSkipButtonOrgY, "time", 0.4f, "easetype", iTween.EaseType.easeInOutExpo));
    iTween.MoveTo(_tutorialBackButton.gameObject, iTween.Hash("y", _tutorialBackButtonOrgY, "time", 0.4f, "easetype", iTween.EaseType.easeInOutExpo));
  }

  public void HideTutorialButtons(bool isDestroying = false) 
  {
    // When destroying a skip button that was never shown, both buttons are destroyed at once with
    // no animation.
    if (isDestroying && !_tutorialSkipButton.gameObject.activeSelf)
    {
      HideTutorialButtonsComplete();
      return;
    }

    _tutorialSkipButton.GetComponent<Collider>().enabled = false;
    Hashtable skipHash = iTween.Hash("scale", Vector3.zero, "time", 0.5f, "easetype", iTween.EaseType.easeInOutExpo);
    // Stops any running tween on the skip button, such as an unfinished elastic show, before it
    // shrinks.
    iTween.Stop(_tutorialSkipButton.gameObject);
    iTween.ScaleTo(_tutorialSkipButton.gameObject, skipHash);

    HideTutorialBackButton(isDestroying);
  }

  public void HideTutorialBackButton(bool isDestroying = false) 
  {
    _tutorialBackButton.GetComponent<Collider>().enabled = false;
    Hashtable hash = iTween.Hash("scale", Vector3.zero, "time", 0.5f, "easetype", iTween.EaseType.easeInOutExpo);
    if (isDestroying) 
    {
      // iTween calls the named method on the given GameObject, so the private
      // HideTutorialButtonsComplete runs once the back button reaches zero scale.
      hash["oncomplete"] = "HideTutorialButtonsComplete";
      hash["oncompletetarget"] = gameObject;
    }

    iTween.ScaleTo(_tutorialBackButton.gameObject, hash);
  }


  /*************************
  * Public Functions Panels
  *************************/

  public ChooseBuildingPanel CreateChooseBuildingPanel(Vector3 pos)
  {
    // The caller owns the returned panel. Only x and y come from pos; z is forced to -150 before
    // Setup.
    GameObject go = Instantiate(Resources.Load("Prefabs/Choose Building Panel")) as GameObject;
    go.transform.parent = _gui;
    ChooseBuildingPanel p = go.GetComponent<ChooseBuildingPanel>();
    
    pos.z = GUI_BUILDING_PANELS_DEPTH;
    p.Setup(pos);

    return p;
  }

  public BuildingPanel CreateBuildingPanel(Vector3 pos) 
  {
    GameObject go = Instantiate(Resources.Load("Prefabs/Building Panel")) as GameObject;
    go.transform.parent = _gui;
    BuildingPanel p = go.GetComponent<BuildingPanel>();
    
    pos.z = GUI_BUILDING_PANELS_DEPTH;
    p.Setup(pos);

    return p;
  }

  
  /*************************
  * Pages
  *************************/

  public void OpenHighscorePage()
  {
    // Unlike the pages below, this one sets the page flag even in tutorial mode.
    _isPageOpen = true;

    GameObject go = Instantiate(Resources.Load("Prefabs/Highscore Page")) as GameObject;
    HighscorePage page = go.GetComponent<HighscorePage>();

    _currentPage = page;

    go.SetActive(true);
    page.Open(0);
  }

  public void OpenBudgetPage(int period, bool isShowingStatic, float openDelay = 0) 
  {
    // In tutorial mode the flag stays false, so Escape never closes this page through the page
    // branch.
    if (!MonoSingleton<GameManager>.instance.isTutorialMode) {
      _isPageOpen = true;    
    }

    GameObject go = Instantiate(Resources.Load("Prefabs/Budget Page")) as GameObject;
    go.transform.parent = _gui;
    BudgetPage page = go.GetComponent<BudgetPage>();

    // Uses the advisor's incident node. When that node is null but body text exists, an equivalent
    // node is built from the face state and the body. If neither exists, null is passed to Setup.
    XMLNode incident = advisorBudget.incindentNode;
    if ((incident == null) && (advisorBudget.currentIncidentBody != null)) {
      incident = new XMLNode();
      incident.SetTextValue("happiness", advisorBudget.currentIncidentFaceState);
      incident.SetTextValue("body", advisorBudget.currentIncidentBody);
    }

    _currentPage = page;

    go.SetActive(true);
    page.Setup(period, isShowingStatic, incident);
    page.Open(openDelay);
  }

  /// <summary>
  /// Always closes with a 0.2 delay. _currentPopup is not cleared here; KillPopup clears it when it
  /// is called with this popup.
  /// </summary>
  public void CloseCurrentPopup(float delay = 0) 
  {
    if (_currentPopup != null) {
      _currentPopup.Close(0.2f, true, true);
    }
  }

  public void CloseCurrentPage(float delay = 0) 
  {
    if (_currentPage != null) 
    {
      // The flag and the reference are cleared at once, while the page itself animates out after
      // the delay.
      _isPageOpen = false;

      _currentPage.Close(delay);
      _currentPage = null;
    }
  }

  public void OpenLineupPage(float openDelay = 0, bool isClosingPopup = false) 
  {
    if (!MonoSingleton<GameManager>.instance.isTutorialMode) {
      _isPageOpen = true;
    }

    // When a popup is closed first, the page opens 0.3 seconds later than requested (0 becomes
    // 0.3). Any tutorial highlight is also hidden.
    if (isClosingPopup && (_currentPopup != null)) {
      CloseCurrentPopup(0);
      openDelay += 0.3f;
      MonoSingleton<TutorialManager>.instance.HideHighlight();
    }

    GameObject go = Instantiate(Resources.Load("Prefabs/Lineup Page")) as GameObject;
    go.transform.parent = _gui;
    LineupPage page = go.GetComponent<LineupPage>();

    XMLNode incident = advisorPopularity.incindentNode;
    if ((incident == null) && (advisorPopularity.currentIncidentBody != null)) {
      incident = new XMLNode();
      incident.SetTextValue("happiness", advisorPopularity.currentIncidentFaceState);
      incident.SetTextValue("body", advisorPopularity.currentIncidentBody);
    }

    _currentPage = page;

    go.SetActive(true);
    page.Setup(incident);
    page.Open(openDelay);
  }

  public void OpenElectionPage(int yearIndex)
  {
    // Election pages are not stored as _currentPage, so Escape and CloseCurrentPage leave them
    // alone.
    GameObject electionPageGO = Instantiate(Resources.Load("Prefabs/Election Page")) as GameObject;
    electionPageGO.transform.parent = _gui;
    ElectionPage page = electionPageGO.GetComponent<ElectionPage>();
    page.Setup(yearIndex);
    page.Open(0);
    electionPageGO.SetActive(true);
  }

  public void OpenElectionResultPage(bool hasWon, float openDelay = 0) 
  {
    GameObject electionResultPageGO = Instantiate(Resources.Load("Prefabs/Election Result Page")) as GameObject;
    electionResultPageGO.transform.parent = _gui;
    ElectionResultPage page = electionResultPageGO.GetComponent<ElectionResultPage>();
    page.Setup(hasWon);
    page.Open(openDelay);
    electionResultPageGO.SetActive(true);
  }

  public void OpenGameCompletePage(bool hasWon, float openDelay = 0) 
  {
    GameObject electionResultPageGO = Instantiate(Resources.Load("Prefabs/Game Complete Page")) as GameObject;
    electionResultPageGO.transform.parent = _gui;
    GameCompletePage page = electionResultPageGO.GetComponent<GameCompletePage>();
    page.Setup(hasWon);
    page.Open(openDelay);
    electionResultPageGO.SetActive(true);
  }

  public void OpenHelpPage(float openDelay = 0)
  {
    // Tracked as the current page and flagged open even in tutorial mode.
    _isPageOpen = true;

    GameObject helpPageGO = Instantiate(Resources.Load("Prefabs/Help Page")) as GameObject;
    helpPageGO.transform.parent = _gui;
    HelpPage page = helpPageGO.GetComponent<HelpPage>();
    _currentPage = page;
    helpPageGO.SetActive(true);
    page.Open(openDelay);
  }

  public void OpenSettingsPage(float openDelay = 0)
  {
    _isPageOpen = true;

    GameObject settingsPageGO = Instantiate(Resources.Load("Prefabs/Settings Page")) as GameObject;
    settingsPageGO.transform.parent = _gui;
    SettingsPage page = settingsPageGO.GetComponent<SettingsPage>();
    _currentPage = page;
    
    settingsPageGO.SetActive(true);
    page.Open(openDelay);
  }


  /*************************
  * Popups
  *************************/

  public void OpenPopup(string type, XMLNode node, bool isCheckingForMarkerType = false, float delay = -1)
  {
    // -1 means "use the default", which is 0.5 seconds.
    if (delay == -1) {
      delay = 0.5f;
    }

    string incidentID = node.GetValue("id._text");

    // Incidents marked with the building icon type go to BuildingConfig on their named building,
    // and no popup is created.
    if (isCheckingForMarkerType) 
    {
      string markerType = node.GetValue("markerType._text");

      string iconType = INCIDENT_MARKER_TYPES.BUILDING_ICON.ToString().ToLower();

      if (markerType == iconType) {
        string building = node.GetValue("markerBuilding._text");
        MonoSingleton<BuildingConfig>.instance.ActivateIncidentEventOnBuilding(building, node);
        return;
      }
    }

    // incident can't be played in the current game phase
    if (!IncidentManipulationManager.CheckIncidentPlayable(node)) {
      // An incident that cannot be played is removed from the active set rather than postponed.
      MonoSingleton<IncidentManager>.instance.RemoveIncindentFromActive(incidentID);
      return;
    }

    string prefabName = string.Empty;

    // Type strings are matched against lowercased enum names; the "dilemma" type, for example,
    // maps to the Dilemma Popup prefab.
    if (type == INCIDENT_PANEL_TYPES.ADJUSTSUM.ToString().ToLower()) {
      prefabName = "Adjust Sum Popup";
    }
    else if (type == INCIDENT_PANEL_TYPES.DILEMMA.ToString().ToLower()) {
      prefabName = "Dilemma Popup";
    }
    else if (type == INCIDENT_PANEL_TYPES.ULTIMATUM.ToString().ToLower()) {
      prefabName = "Ultimatum Popup";
      // The affordability check postpones the incident itself when it fails, so this branch only
      // stops here.
      if (!CheckAffordabilityUltimatum(node)) {
        return;
      }
    }
    else if (type == INCIDENT_PANEL_TYPES.NEWS.ToString().ToLower()) {
      prefabName = "News Popup";
    }
    else if (type == INCIDENT_PANEL_TYPES.TUTORIAL.ToString().ToLower()) {
      prefabName = "Tutorial Popup";
      if (_currentPopup && (_currentPopup is TutorialPopup)) {
        TutorialPopup tutorialPopup = _currentPopup as TutorialPopup;
        // If the open tutorial popup can continue with this node, that popup is reused and no new
        // one is created.
        if (tutorialPopup.CheckForContinue(node)) {
          return;
        }
      }
    }
    else if (type == INCIDENT_PANEL_TYPES.INFO_NEUTRAL.ToString().ToLower() ||
      type == INCIDENT_PANEL_TYPES.INFO_POSITIVE.ToString().ToLower() ||
      type == INCIDENT_PANEL_TYPES.INFO_NEGATIVE.ToString().ToLower() ||
      type == INCIDENT_PANEL_TYPES.INFO_FIRE.ToString().ToLower()
    ) {
      prefabName = "Info Popup";
      if (!CheckAffordabilityInfo(node)) {
        return;
      }
    }
    else if (type == INCIDENT_PANEL_TYPES.INFO_ADVISOR.ToString().ToLower()) 
    {
      string advisorType = node.GetValue("advisorType._text");
      // The budget advisor is the default. The popularity advisor is used only when advisorType
      // matches its lowercased enum name. Advisor incidents then leave the active set at once.
      AdvisorPopup advisorPopup = advisorBudget;
      if (advisorType == ADVISOR_TYPE.POPULARITY.ToString().ToLower()) {
        advisorPopup = advisorPopularity;
      }

      advisorPopup.SetPopupData(node);

      MonoSingleton<IncidentManager>.instance.RemoveIncindentFromActive(incidentID);

      return;
    }
    else if (type == INCIDENT_PANEL_TYPES.QUIZ.ToString().ToLower()) {
      prefabName = "Quiz Popup";
    }
    else 
    {
      // Unknown types are only logged and dropped; they are not removed from the active set.
      D.Err("Trying to create a popup with an unknown type: '" + type + "'.");
      return;
    }

    GameObject go = Instantiate(Resources.Load("Prefabs/Popups/" + prefabName)) as GameObject;
    go.transform.parent = _gui;
    Vector3 pos = go.transform.localPosition;
    pos.z = 0;
    go.transform.localPosition = pos;
    Popup popup = go.GetComponent<Popup>();
    popup.isTutorialMode = MonoSingleton<GameManager>.instance.isTutorialMode;

    // Outside tutorial mode, open panels are closed before the popup is set up. The current panel
    // is then reset or reopened depending on the result.
    if (!MonoSingleton<GameManager>.instance.isTutorialMode) {
      Panel.CloseAllPanels();
    }

    popup.Setup(node);

    if (popup == null)
    {
      MonoSingleton<IncidentManager>.instance.RemoveIncindentFromActive(incidentID);
      if (!MonoSingleton<GameManager>.instance.isTutorialMode) {
        Panel.OpenCurrentPanel();
      }
      return;
    }

    if (!MonoSingleton<GameManager>.instance.isTutorialMode) {
      Panel.ResetCurrentPanel();
    }

    // In tutorial mode a new popup replaces the old one, which is closed first. Outside tutorial
    // mode the previous reference is simply overwritten.
    if ((_currentPopup != null) && (MonoSingleton<GameManager>.instance.isTutorialMode)) {
      CloseCurrentPopup(0);
    }

    if (MonoSingleton<GameManager>.instance.isTutorialMode) {
      MonoSingleton<TutorialManager>.instance.Setup(node, popup);
    }

    _currentPopup = popup;
    // Stored so SaveGameValues can persist which incident was on screen.
    _currentPopupIncidentID = incidentID;

    go.SetActive(true);
    popup.Open(delay);
  }


  /*************************
  * Public GUI Advisor Access
  *************************/

  public void UpdatePopAdvisorHappiness(float perc) 
  {
    advisorPopularity.SetAdvisorHappiness(perc, false);
  }

  public void UpdateBudgetAdvisorHappiness(float perc, bool isMoney) 
  {
    if (isMoney) {
      // Maps a money ratio from the range 0..1 onto -1..1. For example, 0.75 becomes 0.5 and 0
      // becomes -1.
      perc = (perc * 2) - 1;
    }
    advisorBudget.SetBudgetAdvisorHappiness(perc, isMoney);
  }

  public void UpdatePeopleHappiness(float perc) 
  {
    btmbar.UpdatePeopleHappiness(perc);
  }

  /// <summary>
  /// Acts only when the given popup is the current one. It then clears the tracking and saves the
  /// city, so the saved game no longer holds that incident id. Returns whether the popup was
  /// current.
  /// </summary>
  public bool KillPopup(Popup popup) 
  {
    if (popup == _currentPopup) 
    {
      _currentPopup = null;
      _currentPopupIncidentID = string.Empty;
      MonoSingleton<SaveGameManager>.instance.SaveCity();

      return true;
    }
    return false;
  }

  public void CloseBudgetAdvisorBubble(float delay = 0) 
  {
    advisorBudget.CloseBubble(delay);
  }

  public void PauseBlockerClicked() 
  {
    // Resumes play only while both the blocker and its pause icon are active, the state that
    // SetEnabledBlocker sets up for a plain pause.
    if (_blocker.gameObject.activeSelf && _blockerPauseIcon.gameObject.activeSelf) {
      MonoSingleton<SoundEffectsController>.instance.Play("Effects/Mouse_click");
      MonoSingleton<GameManager>.instance.Play();
    }
  }


  /*************************
  * Tutorial Functions
  *************************/

  public void ActivateBudgetAdvisor()
  {
    Vector3 pos = advisorBudget.transform.localPosition;
    // Places the advisor 100 below the blocker's z. With the blocker at 100, the advisor moves to
    // 0; ResetBudgetAdvisor moves it to 200 and hides it.
    pos.z = _blocker.localPosition.z - 100;
    advisorBudget.transform.localPosition = pos;
    advisorBudget.Show(0);
  }

  public void ResetBudgetAdvisor() 
  {
    Vector3 pos = advisorBudget.transform.localPosition;
    pos.z = _blocker.localPosition.z + 100;
    advisorBudget.transform.localPosition = pos;
    advisorBudget.Hide(0);
  }

  public void ActivatePRAdvisor()
  {
    Vector3 pos = advisorPopularity.transform.localPosition;
    // Same offset scheme as the budget advisor, applied to the popularity advisor.
    pos.z = _blocker.localPosition.z - 100;
    advisorPopularity.transform.localPosition = pos;
    advisorPopularity.Show(0);
  }

  public void ResetPRAdvisor() 
  {
    Vector3 pos = advisorPopularity.transform.localPosition;
    pos.z = _blocker.localPosition.z + 100;
    advisorPopularity.transform.localPosition = pos;
    advisorPopularity.Hide(0);
  }

  public void EnableBudgetAdvisorBubble()
  {
    advisorBudget.EnableBubble();
  }

  public void ResetBudgetAdvisorBubble()
  {
    advisorBudget.DisableBubble();
  }

  public void SetTutorialModeCurrentPopup() 
  {
    if (!MonoSingleton<GameManager>.instance.isTutorialMode) {
      return;
    }
    if (_currentPopup == null) {
      return;
    }
    // Only marks an existing popup. New popups get the flag in OpenPopup.
    _currentPopup.isTutorialMode = true;
  }

  public void ShiftCurrentPopup(float x, float y, float speed = 0.5f) 
  {
    if (_currentPopup == null) {
      return;
    }

    // The relative offset becomes an absolute target. A popup at (10, 20) shifted by (5, -20) aims
    // for (15, 0).
    x = _currentPopup.transform.localPosition.x + x;
    y = _currentPopup.transform.localPosition.y + y;
    iTween.MoveTo(_currentPopup.gameObject, iTween.Hash("x", x, "y", y, "time", speed, "easetype", iTween.EaseType.easeInQuad));
  }

  public void ReEnableBudgetPage() 
  {
    if (!_currentPage) {
      D.Warn("Trying to re enable budget page, but there's no current page.");
      return;
    }
    // The page is looked up through its component, so if the current page is not a BudgetPage
    // nothing happens.
    BudgetPage budgetPage = _currentPage.GetComponent<BudgetPage>();
    if (budgetPage) {
      budgetPage.EnablePage();
    }
  }

  public void DisableBudgetPage() 
  {
    if (!_currentPage) {
      D.Warn("Trying to disable budget page, but there's no current page.");
      return;
    }
    BudgetPage budgetPage = _currentPage.GetComponent<BudgetPage>();
    if (budgetPage) {
      budgetPage.DisablePage();
    }
  }

  public void DisableLineupPage() 
  {
    if (!_currentPage) {
      D.Warn("Trying to disable budget page, but there's no current page.");
      return;
    }
    // If the current page is not a LineupPage, the call does nothing.
    LineupPage page = _currentPage.GetComponent<LineupPage>();
    if (page) {
      page.DisablePage();
    }
  }

  public void ShowCurrentPageCloseButton(float delay = 0) 
  {
    if (_currentPage == null) {
      return;
    }

    _currentPage.ShowCloseButton(delay);
  }


  /*************************
  * Functions Save/Load Game
  *************************/

  public void SaveGameValues(JSONNode node)
  {
    // Stored under a "GuiManager" key; an empty id means no popup was open.
    node["GuiManager"]["currentPopupIncidentID"] = _currentPopupIncidentID;
  }

  private void LoadGameValues(JSONNode node) 
  {
    _currentPopupIncidentID = (string)node["GuiManager"]["currentPopupIncidentID"];
    // A null result is turned into the empty string so that OpenSavedIncident's comparison works.
    if (_currentPopupIncidentID == null) {
      _currentPopupIncidentID = string.Empty;
    }
  }

  public void OpenSavedIncident()
  {
    // The id is handed back to IncidentManager to trigger again, and only when one was saved.
    if (_currentPopupIncidentID != string.Empty) {
      MonoSingleton<IncidentManager>.instance.TriggerIncident(_currentPopupIncidentID);
    }
  }


  /*************************
  * Functions Check Affordability
  *************************/

  private bool CheckAffordabilityInfo(XMLNode node)
  {
    // Only a negative costIncome is checked. With 50 money and a cost of -80, the total is -30, so
    // the incident is postponed by 60 through IncidentManager. int.Parse throws if the value is
    // missing or not numeric.
    int money = int.Parse(node.GetValue("costIncome._text"));

    if (money < 0)
    {
      float realMoney = MonoSingleton<MoneyManager>.instance.money;
      if ((realMoney + money) < 0)
      {
        string id = node.GetValue("id._text");
        D.Warn("Incident is suppressed because of affordability: '" + id + "'.");
        MonoSingleton<IncidentManager>.instance.UpdateIncidentTimeFromID(id, 60);
        return false;
      }
    }

    return true;
  }

  private bool CheckAffordabilityUltimatum(XMLNode node)
  {
    // The incident is suppressed only if even the best-paying option is unaffordable. With options
    // -100 and -20 and 30 money, the best is -20 and 30 - 20 = 10, so the incident is allowed.
    // With no options, bestOption stays int.MinValue and the check fails for any realistic
    // balance.
    int bestOption = int.MinValue;
    XMLNodeList options = node.GetNodeList("options.option");
    for (int i = 0, count = options.Count; i < count; ++i)
    {
      XMLNode option = (XMLNode)options[i];

      int money = int.Parse(option.GetValue("costIncome._text"));
      if (money > bestOption) {
        bestOption = money;
      }
    }

    if (bestOption < 0)
    {
      float realMoney = MonoSingleton<MoneyManager>.instance.money;
      if ((realMoney + bestOption) < 0)
      {
        string id = node.GetValue("id._text");
        D.Warn("Incident is suppressed because of affordability: '" + id + "'.");
        MonoSingleton<IncidentManager>.instance.UpdateIncidentTimeFromID(id, 60);
        return false;
      }
    }

    return true;
  }


  /*************************
  * Private Functions
  *************************/

  private void HideTutorialButtonsComplete()
  {
    // Destroys both buttons and clears the references. The tutorial button methods then cannot be
    // used until SceneSetup runs again.
    Destroy(_tutorialSkipButton.gameObject);
    _tutorialSkipButton = null;

    Destroy(_tutorialBackButton.gameObject);
    _tutorialBackButton = null;
  }

}
