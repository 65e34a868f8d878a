/*
 * Computes the city's yearly tax budget and shows it on a spreadsheet page with an advisor
 * character, a yearly bar graph and tax-level incidents. The budget state (balance, population,
 * jobs, current and previous budget, trigger and tutorial flags) is held in static fields. This
 * lets SetStartMoney, CalculateNewBudget and TriggerNewBudgetIncident run with no page open, and
 * SaveGameValues/LoadGameValues persist that state. A page instance is prepared by Setup, which
 * starts it if needed, builds the graph, recalculates through the shared CalculateBudgetValues and
 * picks the advisor text. While the page is open, UpdateBudget refreshes the figures, and closing
 * through CloseClick or Close commits the budget to MoneyManager once, via SetElectionBudget.
 */
using UnityEngine;
using System.Collections.Generic;


public class BudgetPage : Page
{
	#region CONST

	/// <summary>
	/// Business tax is levied on a base of the average wage times this ratio per job, so a wage of
	/// 400,000 gives each job a base of 700,000.
	/// </summary>
	private const float BUSINESS_RATIO = 1.75f;

	#endregion

	#region FIELDS

	private tk2dTextMesh _balanceText;
	private tk2dTextMesh _incomeText;
	private tk2dTextMesh _businessText;
	private tk2dTextMesh _mvaText;
	private tk2dTextMesh _oilText;
	private tk2dTextMesh _otherText;
	private tk2dTextMesh _totalText;

	private Character _char;
	private tk2dSprite _charBg;
	private tk2dSprite _charBg2;
	private SimpleTextBubble _bubble;

	/// <summary>
	/// Only one graph button is enabled at a time; the disabled one marks which graph is shown, and
	/// UpdateYearlyBudgetGraph redraws only while the income button is disabled.
	/// </summary>
	private UIButtoniTweenPlaneColour _btnIncome;
	private UIButtoniTweenPlaneColour _btnPopulation;

	// materials
	public Material charBgGreen;
	/// <summary>
	/// These three colours tint the inner character background in UpdateColour: red at 0, yellow at
	/// 0.5 and green at 1.
	/// </summary>
	public Material charBgYellow;
	public Material charBgRed;

	// static values
	private static float _balance;
	/// <summary>
	/// Static, like _balance above, so the yearly calculation can run and be saved while no page
	/// exists; every instance reads and writes the same values.
	/// </summary>
	private static int _population;
	private static int _jobs;
	/// <summary>
	/// Sum of the three rounded tax lines from the latest calculation; CalculateBudgetValues moves
	/// it to _prevBudget before recomputing, unless it is zero.
	/// </summary>
	private static float _currentBudget;
	private static float _prevBudget;
	private static bool _hasBudgetTriggered = false; // always false until the first yearly budget incident or until the player visits the page via the Finance panel
	/// <summary>
	/// Cleared in OpenComplete on the first live opening that plays the tutorial, saved with the
	/// game, and set again by SetStartMoney for a new city.
	/// </summary>
	private static bool _isGoingToPlayTutorial = true;

	private GameManager _gameMng;
	private MoneyManager _mnyMng;

	// start check
	private bool _isShowingStatic = false;
	/// <summary>
	/// Largest saved yearly budget, recomputed each time the graph is set up or updated.
	/// </summary>
	private float _prevBudgetsMax;
	private bool _hasTutorialPlayed = false;
	/// <summary>
	/// Set by CloseClick after it has committed the budget, so that Close does not commit it a
	/// second time.
	/// </summary>
	private bool _isCloseClicked = false;

	// text
	private XMLNode _staticXML;
	/// <summary>
	/// Both XML nodes are kept so CheckForTaxOpinions can bring back the normal advisor text
	/// through SetOpinionText after a tax opinion.
	/// </summary>
	private XMLNode _dynamicXML;
	/// <summary>
	/// Tax percentages last seen by CheckForTaxOpinions; a difference from MoneyManager marks a tax
	/// the player has just changed.
	/// </summary>
	private int _currentIncomeTaxPerc;
	private int _currentBusinessTaxPerc;
	private int _currentMvaTaxPerc;
	/// <summary>
	/// True while the bubble shows a tax opinion instead of the normal advisor text.
	/// </summary>
	private bool _hasTaxOpinion = false;

	// adjust percentage registration
	private List<AdjustPercentage> _adjustPercentages = new List<AdjustPercentage>();

	// tooltips
	private List<InfoTooltip> _tooltips = new List<InfoTooltip>();

	#endregion

	#region PROPERTIES

	public static float currentBudget { get { return _currentBudget; } }
	public static float prevBudget { get { return _prevBudget; } }

	public static bool hasBudgetTriggered { get { return _hasBudgetTriggered; } set { _hasBudgetTriggered = value; } }

	#endregion

	#region INIT

	protected override void Start ()
	{
		// Setup calls Start itself when the page has not started, so this guard stops a second
		// call from fetching children again and adding every tooltip to _tooltips twice.
		if (_hasStarted) return;

		base.Start ();

		_gameMng = MonoSingleton<GameManager>.instance;
		_mnyMng = MonoSingleton<MoneyManager>.instance;

		// child fetching
		// spreadsheet
		_balanceText = transform.Find ("Spreadsheet/Texts - Dynamic Income/0.1 Balance").GetComponent <tk2dTextMesh> ();
		_incomeText = transform.Find ("Spreadsheet/Texts - Dynamic Income/1 Income").GetComponent <tk2dTextMesh> ();
		_businessText = transform.Find ("Spreadsheet/Texts - Dynamic Income/2 Business").GetComponent <tk2dTextMesh> ();
		_mvaText = transform.Find ("Spreadsheet/Texts - Dynamic Income/3 MVA").GetComponent <tk2dTextMesh> ();
		_oilText = transform.Find ("Spreadsheet/Texts - Dynamic Income/4 Oil").GetComponent <tk2dTextMesh> ();
		_otherText = transform.Find ("Spreadsheet/Texts - Dynamic Income/5 Other").GetComponent <tk2dTextMesh> ();
		_totalText = transform.Find ("Spreadsheet/Texts - Dynamic Income/6 Total").GetComponent <tk2dTextMesh> ();

		// character
		_char = transform.Find ("Character/Character").GetComponent <Character> ();
		_charBg = transform.Find ("Character/Bg Inner").GetComponent <tk2dSprite> ();
		_charBg2 = transform.Find ("Character/Bg Outer").GetComponent <tk2dSprite> ();
		_bubble = transform.Find ("Character/Text Bubble").GetComponent <SimpleTextBubble> ();
		
		// buttons
		_btnIncome = transform.Find ("Yearly Budgets/Income Button").GetComponent <UIButtoniTweenPlaneColour> ();
		_btnPopulation = transform.Find ("Yearly Budgets/Population Button").GetComponent <UIButtoniTweenPlaneColour> ();
		// The income graph is shown first, so its button starts disabled; UpdateYearlyBudgetGraph
		// and the click handlers rely on that state.
		_btnIncome.Disable (false);

		// tax values
		_currentIncomeTaxPerc = _mnyMng.incomeTax;
		// These snapshots, income tax included, are the baseline CheckForTaxOpinions compares
		// MoneyManager's taxes against.
		_currentBusinessTaxPerc = _mnyMng.businessTax;
		_currentMvaTaxPerc = _mnyMng.mvaTax;

		// position tooltips
		Transform tooltips = transform.Find ("Spreadsheet/Tooltips");
		// Every child of Tooltips is collected so ToggleTooltips can switch their buttons
		// together.
		foreach (Transform child in tooltips)
		{
			_tooltips.Add (child.GetComponent <InfoTooltip> ());
		}

		_char.Setup ();
	}
	
	#endregion

	#region CALC FEEDBACK

	/// <summary>
	/// Derives a starting population and first budget from the start money and returns the balance
	/// left after that budget. Example: startMoney 1,000,000 and startBalance 200,000 give a
	/// capital of 800,000 and an oil share of 244,000; with an avgOilIncome of 1,000 that is 244
	/// people and 122 jobs. The taxes follow CalculateBudgetValues, but without other costs and
	/// without its 500 floor.
	/// </summary>
	public static int SetStartMoney (int startMoney, int startBalance)
	{
		MoneyManager mm = MonoSingleton<MoneyManager>.instance;
		float startingCapital = startMoney - startBalance;
		float oilTaxesPerc = startingCapital * 0.305f;
		_population = Mathf.FloorToInt (oilTaxesPerc / mm.avgOilIncome);
		_jobs = Mathf.FloorToInt (_population * 0.5f);
		float incomeOffsetPerc = mm.totalIncomeOffsetPerc; // totalIncomeOffsetPerc
		
		// yearly jobs income
		float income = _jobs * mm.avgWage * (mm.incomeTax * 0.01f) * incomeOffsetPerc * mm.incomeTaxOffsetPerc;
		
		// Svart
		income -= income * MonoSingleton<GameManager>.instance.svartJobsPerc;
		
		// yearly job businesses taxes
		float business = _jobs * (mm.avgWage * BUSINESS_RATIO) * (mm.businessTax * 0.01f) * incomeOffsetPerc * mm.businessTaxOffsetPerc;
		
		// Svart
		business -= business * MonoSingleton<GameManager>.instance.svartJobsPerc;
		
		// MVA
		float mva = _population * (mm.avgMnthSpend * 12) * (mm.mvaTax * 0.01f) * incomeOffsetPerc * mm.mvaTaxOffsetPerc;
		
		// Svart
		mva -= mva * MonoSingleton<GameManager>.instance.svartJobsPerc;
		
		// yearly oil barrels income
		int oilIncome = MoneyManager.RoundToNearestFiveHundred (_population * mm.avgOilIncome * incomeOffsetPerc);
		// Oil and other income are each rounded to the nearest 500 before being combined.
		int otherIncome = MoneyManager.RoundToNearestFiveHundred (_population * mm.avgOtherIncome * incomeOffsetPerc);
		
		// get other
		float otherGain = oilIncome + otherIncome;
		// A third of oil plus other income is added to each of the three tax lines; oil 3,000 and
		// other 1,500 give 1,499.85 per line.
		otherGain *= 0.3333f;

		int incomeRounded = MoneyManager.RoundToNearestFiveHundred (income + otherGain);
		int businessRounded = MoneyManager.RoundToNearestFiveHundred (business + otherGain);
		int mvaRounded = MoneyManager.RoundToNearestFiveHundred (mva + otherGain);
		int budget = incomeRounded + businessRounded + mvaRounded;

		// Capital minus budget plus start balance reduces to startMoney minus the budget; the
		// return value rounds it down.
		_balance = startingCapital - budget + startBalance;
		// A zero current budget keeps CalculateBudgetValues from overwriting _prevBudget on its
		// first run, so the first yearly comparison is made against this starting budget.
		_currentBudget = 0;
		_prevBudget = budget;
		_hasBudgetTriggered = false; // a new city: no yearly budget yet
		_isGoingToPlayTutorial = true; // nor its first budget page
		
		return Mathf.FloorToInt (_balance);
	}

	/// <summary>
	/// Runs once per year: syncs the static figures from the managers, then either starts the
	/// first-year finance tutorial or computes and commits the new budget; both paths save the city
	/// afterwards.
	/// </summary>
	public static void CalculateNewBudget ()
	{
		// account for changes in money, population and jobs as we bring in new settlers
		_balance = MonoSingleton<MoneyManager>.instance.money;
		_population = Mathf.FloorToInt (MonoSingleton<GameManager>.instance.population);
		_jobs = Mathf.FloorToInt (MonoSingleton<GameManager>.instance.jobsEmployed);

		// tutorial
		if (MonoSingleton<TimeManager>.instance.currentYearIndex == 1 && MonoSingleton<GameManager>.instance.hasChosenTutorial)
		{
			// don't calc budget, not yet at least
			MonoSingleton<TutorialManager>.instance.ResetTutorialSteps ();
			MonoSingleton<GameManager>.instance.Pause (false, false); // no pause overlay
			MonoSingleton<GameManager>.instance.isTutorialMode = true;
			
			// The finance tutorial incident fires only while no budget has been triggered; Setup's
			// early-tutorial path sets the flag once the page commits the first budget.
			if (!_hasBudgetTriggered)
			{
				MonoSingleton<IncidentManager>.instance.TriggerIncident ("TUT_STP_00_06_FINANCE");
			}
		}
		else
		{
			// Set before the calculation, so TriggerNewBudgetIncident below skips its own
			// calculation and only chooses the incident.
			_hasBudgetTriggered = true;
			
			// Non-static and without text meshes, so the year's first other cost is added to the
			// budget and removed from the list.
			CalculateBudgetValues (false);
			
			MonoSingleton<MoneyManager>.instance.SetNewBudgetAmount (_currentBudget);
			
			// show advisor
			if (MonoSingleton<TimeManager>.instance.currentYearIndex == 1)
			{
				// The budget advisor is shown automatically only in the first year.
				MonoSingleton<GuiManager>.instance.advisorBudget.Show ();
			}

			TriggerNewBudgetIncident ();
		}

		MonoSingleton<SaveGameManager>.instance.SaveCity ();
	}

	/// <summary>
	/// Computes and commits the budget only when none was triggered this year. It then raises
	/// BUDGET_BETTER if the budget beats the previous one and BUDGET_WORSE otherwise, including
	/// when the two are equal.
	/// </summary>
	public static void TriggerNewBudgetIncident ()
	{
		// trigger incident, dependant on whether we are gaining or losing money
		if (!_hasBudgetTriggered)
		{
			CalculateBudgetValues (false);
			
			// set yearly amount
			MonoSingleton<MoneyManager>.instance.SetNewBudgetAmount (_currentBudget);
		}

		_hasBudgetTriggered = true;

		if (_currentBudget > _prevBudget)
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("BUDGET_BETTER");
		}
		else
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("BUDGET_WORSE");
		}
	}

	#endregion

	#region SAVE/LOAD

	/// <summary>
	/// Writes the static budget state under MoneyManager/BudgetPage; LoadGameValues reads the same
	/// keys back, so a key renamed in one must be renamed in the other.
	/// </summary>
	public static void SaveGameValues (SimpleJSON.JSONNode node)
	{
		node ["MoneyManager"] ["BudgetPage"] ["isGoingToPlayTutorial"].AsBool = _isGoingToPlayTutorial;
		node ["MoneyManager"] ["BudgetPage"] ["balance"].AsFloat = _balance;
		node ["MoneyManager"] ["BudgetPage"] ["population"].AsInt = _population;
		node ["MoneyManager"] ["BudgetPage"] ["jobs"].AsInt = _jobs;
		node ["MoneyManager"] ["BudgetPage"] ["currentBudget"].AsFloat = _currentBudget;
		node ["MoneyManager"] ["BudgetPage"] ["prevBudget"].AsFloat = _prevBudget;
		node ["MoneyManager"] ["BudgetPage"] ["hasBudgetTriggered"].AsBool = _hasBudgetTriggered;
	}
	
	public static void LoadGameValues (SimpleJSON.JSONNode node)
	{
		_isGoingToPlayTutorial = node ["MoneyManager"] ["BudgetPage"] ["isGoingToPlayTutorial"].AsBool;
		_balance = node ["MoneyManager"] ["BudgetPage"] ["balance"].AsFloat;
		_population = node ["MoneyManager"] ["BudgetPage"] ["population"].AsInt;
		_jobs = node ["MoneyManager"] ["BudgetPage"] ["jobs"].AsInt;
		_currentBudget = node ["MoneyManager"] ["BudgetPage"] ["currentBudget"].AsFloat;
		_prevBudget = node ["MoneyManager"] ["BudgetPage"] ["prevBudget"].AsFloat;
		_hasBudgetTriggered = node ["MoneyManager"] ["BudgetPage"] ["hasBudgetTriggered"].AsBool;
	}

	#endregion

	#region PUBLIC

	/// <summary>
	/// SetupGraphs resets every bar and UpdateBudget then fills them, so the two must run in this
	/// order. After that the page chooses between the early tutorial, which hides the advisor and
	/// commits the budget, and the normal advisor opinion. Lastly it either starts the first-time
	/// tutorial or enables the adjust buttons.
	/// </summary>
	public void Setup (int period, bool isShowingStatic, XMLNode dynamicXML)
	{
		if (!_hasStarted) Start ();

		_isShowingStatic = isShowingStatic;

		if (_isShowingStatic)
		{
			// disable 3 last panels (not yet visible in scene)
			for (int i = 0; i < 3; i++)
			{
				Transform child = transform.Find ("Spreadsheet/Panel Adjust Percentage " + (i + 1));
				child.gameObject.SetActive (false);
			}
		}

		SetupGraphs (period);
		UpdateBudget ();

		// Tutorial mode that is not yet gameplay tutorial: the page commits the first budget
		// itself and the next finance tutorial step follows.
		if (MonoSingleton<GameManager>.instance.isTutorialMode && !MonoSingleton<GameManager>.instance.isGamePlayTutorialMode)
		{
			// early tutorial, to calc starting out income
			_hasBudgetTriggered = true;

			_char.gameObject.SetActive (false);
			_charBg.gameObject.SetActive (false);
			_charBg2.gameObject.SetActive (false);
			_bubble.gameObject.SetActive (false);

			MonoSingleton<MoneyManager>.instance.SetNewBudgetAmount (_currentBudget);
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("TUT_STP_00_09_FINANCE");
		}
		else
		{
			XMLNode xml = MonoSingleton<GuiTextManager>.instance.GetBudgetPageXML ();
			SetOpinionText (xml.GetNode ("advisor.0"), dynamicXML);
		}

		// Tooltips are placed after the static labels have their text, because their x position
		// depends on the label width.
		PositionTooltips ();


		// The tutorial plays on the first live opening outside tutorial mode; tooltips stay
		// disabled until EnablePage turns them back on.
		if (!MonoSingleton<GameManager>.instance.isTutorialMode && _isGoingToPlayTutorial && !_isShowingStatic)
		{
			// trigger first time tutorial
			PlayTutorial (false);
			ToggleTooltips (false);
		}
		else
		{
			EnableAdjustPercentageGUI ();
			
			// Forced on a live page, so an opinion on the current taxes shows even though no tax
			// has changed yet.
			if (!_isShowingStatic)
			{
				// check for changes in taxes
				CheckForTaxOpinions (true);
			}
		}
	}
	
	/// <summary>
	/// Outside tutorial mode, opening pauses the game and hides the HUD; CloseComplete resumes the
	/// game with Play.
	/// </summary>
	public override void Open (float delay = 0)
	{
		_isCloseClicked = false;

		if (!MonoSingleton<GameManager>.instance.isTutorialMode)
		{
			// pause game
			MonoSingleton<GameManager>.instance.Pause (false, false);
			
			// hide hud
			MonoSingleton<GuiManager>.instance.HideGUIElements ();
		}
		else
		{
			if (MonoSingleton<GameManager>.instance.isGamePlayTutorialMode)
			{
				// close speech bubble
				MonoSingleton<GuiManager>.instance.CloseCurrentPopup (0);
			}
		}

		base.Open (delay);
	}
	
	/// <summary>
	/// Restores the HUD and closes the advisor popup if the tutorial played. A live page closed by
	/// any route other than CloseClick commits its budget here.
	/// </summary>
	public override void Close (float delay = 0.2f)
	{
		if (!MonoSingleton<GameManager>.instance.isTutorialMode) MonoSingleton<GuiManager>.instance.ShowGUIElements (0.2f);

		if (_hasTutorialPlayed)
		{
			// close advisor popup
			MonoSingleton<GuiManager>.instance.CloseCurrentPopup (0);
		}

		// Committing twice would remove a second other-cost entry and raise the tax incidents
		// again.
		if (!_isShowingStatic && !_isCloseClicked)
		{
			// set money
			SetElectionBudget ();
		}

		_isCloseClicked = false;

		StartCoroutine (HideCloseButton (delay));
		base.Close (delay);
	}

	/// <summary>
	/// A live page resyncs the static figures from the managers before each calculation, while a
	/// static page keeps the stored ones. Because text meshes are passed, the year's other cost
	/// stays in the list for SetElectionBudget to remove.
	/// </summary>
	public void UpdateBudget ()
	{
		if (!_isShowingStatic)
		{
			// sync values
			_balance = _mnyMng.money;
			_population = Mathf.FloorToInt (_gameMng.population);
			_jobs = Mathf.FloorToInt (_gameMng.jobsEmployed);
		}

		CalculateBudgetValues (_isShowingStatic, _balanceText, _incomeText, _businessText, _mvaText, _oilText, _otherText, _totalText);
		UpdateYearlyBudgetGraph ();
		CheckForTaxOpinions ();
	}
	
	/// <summary>
	/// Releases what PlayTutorial and the first OpenComplete held back: clears the played flag,
	/// shows the close button, opens the bubble and enables the adjust buttons and tooltips.
	/// </summary>
	public void EnablePage ()
	{
		_hasTutorialPlayed = false;

		// show close button
		ShowCloseButton (0.15f);

		// open speech bubble
		_bubble.Open (0.3f);
		
		EnableAdjustPercentageGUI ();
		ToggleTooltips (true);
	}
	
	/// <summary>
	/// Marks the tutorial as playing so Close also closes the advisor popup.
	/// </summary>
	public void DisablePage ()
	{
		_hasTutorialPlayed = true;
	}

	// register AdjustPercentage functionality, so we may toggle their buttons
	public void AddAdjustGUI (AdjustPercentage gui)
	{
		_adjustPercentages.Add (gui);
	}

	public override void Destroy ()
	{
		_gameMng = null;
		_mnyMng = null;

		base.Destroy ();
	}

	#endregion

	#region PROTECTED & PRIVATE

	/// <summary>
	/// Pre-game tutorials get no close button. On the first live opening that plays the tutorial,
	/// the pending flag is cleared and the button is left to EnablePage; every other opening shows
	/// it.
	/// </summary>
	protected override void OpenComplete ()
	{
		// don't show close-button during all tutorials before the game starts
		if (MonoSingleton<GameManager>.instance.isTutorialMode && !MonoSingleton<GameManager>.instance.isGamePlayTutorialMode)
		{
			return;
		}
	
		if (!_isShowingStatic && _isGoingToPlayTutorial)
		{
			_isGoingToPlayTutorial = false;
		}
		else
		{
			// show close button
			ShowCloseButton (0.15f);
		}
	}
	
	/// <summary>
	/// Outside tutorial mode the game resumes. In the pre-game tutorial, a closing that passes the
	/// BUDGET_TUT_COMPLETE trigger stops the intro and shows the budget advisor.
	/// </summary>
	protected override void CloseComplete ()
	{
		if (!MonoSingleton<GameManager>.instance.isTutorialMode)
		{
			MonoSingleton<GameManager>.instance.Play ();
		}
		else
		{
			// trigger tutorial only if we closed this page during the tutorial before the game starts (incl. advisor)
			if (!MonoSingleton<GameManager>.instance.isGamePlayTutorialMode &&
				MonoSingleton<TutorialManager>.instance.CheckTrigger ("BUDGET_TUT_COMPLETE"))
			{
				// open change budget guide
				MonoSingleton<GameManager>.instance.StopTutorialIntro (true);
				
				// trigger new budget advisor
				MonoSingleton<GuiManager>.instance.advisorBudget.Show ();
			}
		}

		base.CloseComplete ();
	}
	
	#endregion
	
	#region CALCULATE FEEDBACK
	
	/// <summary>
	/// Shared budget calculation. It taxes jobs (income, business) and population (mva), each
	/// reduced by the svart share, and adds a third of oil plus other income to each line. Each
	/// line is rounded to 500 and their sum is stored in _currentBudget. With isStatic false, the
	/// first other-cost entry joins the other income; text meshes, when given, receive the figures.
	/// </summary>
	private static void CalculateBudgetValues (bool isStatic = true,
	                                                               tk2dTextMesh _balanceText = null,
	                                                               tk2dTextMesh _incomeText = null,
	                                                               tk2dTextMesh _businessText = null,
	                                                               tk2dTextMesh _mvaText = null,
	                                                               tk2dTextMesh _oilText = null,
	                                                               tk2dTextMesh _otherText = null,
	                                                               tk2dTextMesh _totalText = null)
	{
		// Zero means no budget yet, as left by SetStartMoney, so _prevBudget keeps the start
		// budget.
		if (_currentBudget != 0) _prevBudget = _currentBudget;

		GameManager gm = MonoSingleton<GameManager>.instance;
		MoneyManager mm = MonoSingleton<MoneyManager>.instance;
		float incomeOffsetPerc = mm.totalIncomeOffsetPerc;
		
		// show balance
		int balance = Mathf.RoundToInt (_balance);
		
		// yearly jobs income
		float income = _jobs * mm.avgWage * (mm.incomeTax * 0.01f) * incomeOffsetPerc * mm.incomeTaxOffsetPerc;
		
		// Svart
		income -= income * gm.svartJobsPerc;
		
		// yearly job businesses taxes
		float business = _jobs * (mm.avgWage * BUSINESS_RATIO) * (mm.businessTax * 0.01f) * incomeOffsetPerc * mm.businessTaxOffsetPerc;
		
		// Svart
		business -= business * gm.svartJobsPerc;

		// MVA
		float mva = _population * (mm.avgMnthSpend * 12) * (mm.mvaTax * 0.01f) * incomeOffsetPerc * mm.mvaTaxOffsetPerc;
		
		// Svart
		mva -= mva * gm.svartJobsPerc;
		
		// yearly oil barrels income
		int oilIncome = MoneyManager.RoundToNearestFiveHundred (_population * mm.avgOilIncome * incomeOffsetPerc);
		int otherIncome = MoneyManager.RoundToNearestFiveHundred (_population * mm.avgOtherIncome * incomeOffsetPerc);

		// other costs (the page's own calculations keep the year's one until its budget is set)
		if (!isStatic)
		{
			List <int> otherCosts = mm.otherCostsIncomesPerYear;
			
			if (otherCosts.Count > 0)
			{
				int otherCostAmount = otherCosts[0];
				// Only callers without text meshes consume the entry; the page keeps it so
				// repeated UpdateBudget calls count the same cost, and SetElectionBudget removes
				// it on commit.
				if (_balanceText == null) otherCosts.RemoveAt (0);
				otherIncome += otherCostAmount;
			}
		}

		// get other
		float otherGain = oilIncome + otherIncome;
		otherGain *= 0.3333f;

		// The floor makes every line gain at least 500, even when oil and other income sum to zero
		// or a large other cost pushes them below.
		if (otherGain < 500) otherGain = 500;

		int incomeRounded = MoneyManager.RoundToNearestFiveHundred (income + otherGain);
		int businessRounded = MoneyManager.RoundToNearestFiveHundred (business + otherGain);
		int mvaRounded = MoneyManager.RoundToNearestFiveHundred (mva + otherGain);
		int budget = balance + incomeRounded + businessRounded + mvaRounded;
		
		_currentBudget = budget - balance;

		// apply values to gui
		if (_balanceText != null)
		{
			_balanceText.text = MoneyManager.MoneyToString (balance);
			_incomeText.text = MoneyManager.MoneyToString (incomeRounded);
			_businessText.text = MoneyManager.MoneyToString (businessRounded);
			_mvaText.text = MoneyManager.MoneyToString (mvaRounded);
			_totalText.text = MoneyManager.MoneyToString (budget);
		}
	}
	
	/// <summary>
	/// Picks the advisor text in this order: the dynamic XML when given; a low-population message
	/// when population is at or below the advisor's minimum; a hidden bubble with a neutral face on
	/// a live page; otherwise a population-growth opinion on a static page.
	/// </summary>
	private void SetOpinionText (XMLNode staticXML, XMLNode dynamicXML)
	{
		_staticXML = staticXML;
		_dynamicXML = dynamicXML;

		if (dynamicXML != null)
		{
			// dynamic
			string faceState = dynamicXML.GetValue ("happiness._text");
			_bubble.Setup (dynamicXML.GetValue ("body._text"));
			_char.SetHappiness (faceState);
			// The face state is converted to a 0..1 happiness to tint the background like the
			// face.
			UpdateColour (Character.CalculateHappinessFromFaceState (faceState, 0, 1));
		}
		else if (MonoSingleton<GameManager>.instance.population <= MonoSingleton<GuiManager>.instance.advisorBudget.minPopulation)
		{
			XMLNode special = MonoSingleton<GuiTextManager>.instance.GetBudgetSpecialOpinion ("population", "population_low");
			string body = MonoSingleton<GuiTextManager>.instance.GetRandomNodeEntry (special, "body");
			_bubble.Setup (body);
			_char.SetHappiness (-1f);
			UpdateColour (0);
		}
		else if (!_isShowingStatic)
		{
			// please wait
			_bubble.gameObject.SetActive (false);
			_char.SetHappiness (0f);
			UpdateColour (0.5f);
		}
		else
		{
			// static
			float populationGrowthPerc = MonoSingleton<GameManager>.instance.populationGrowthDeclinePerc;
			SetAdvisorOpinion (staticXML, populationGrowthPerc);
			_char.SetHappiness (populationGrowthPerc);
			// Maps a growth of -1 to red (0), 0 to yellow (0.5) and 1 to green (1); a growth of
			// 0.2 gives 0.6, slightly past yellow.
			UpdateColour ((populationGrowthPerc + 1) / 2);
		}
	}

	// check for tax changes
	private bool CheckForTaxOpinions (bool isForced = false)
	{
		// Forced mode looks for an opinion on the current income, then business, then mva tax, and
		// falls back to the normal text when all three are empty. Otherwise only the first tax
		// that differs from its snapshot is handled per call, and its snapshot is updated.
		XMLNode node = null;

		if (isForced)
		{
			// update to current tax, load opinion
			node = MonoSingleton<GuiTextManager>.instance.GetBudgetOpinionNode (_currentIncomeTaxPerc, "income_tax");
			string body = MonoSingleton<GuiTextManager>.instance.GetRandomNodeEntry (node, "body");
		
			if (body.Length == 0)
			{
				node = MonoSingleton<GuiTextManager>.instance.GetBudgetOpinionNode (_currentBusinessTaxPerc, "business_tax");
				body = MonoSingleton<GuiTextManager>.instance.GetRandomNodeEntry (node, "body");

				if (body.Length == 0)
				{
					node = MonoSingleton<GuiTextManager>.instance.GetBudgetOpinionNode (_currentMvaTaxPerc, "mva_tax");
					body = MonoSingleton<GuiTextManager>.instance.GetRandomNodeEntry (node, "body");
					
					if (body.Length == 0)
					{
						SetOpinionText (_staticXML, _dynamicXML);
						_hasTaxOpinion = false;
					}
				}
			}
		}
		else
		{
			if (_mnyMng.incomeTax != _currentIncomeTaxPerc)
			{
				_currentIncomeTaxPerc = _mnyMng.incomeTax;
				node = MonoSingleton<GuiTextManager>.instance.GetBudgetOpinionNode (_currentIncomeTaxPerc, "income_tax");
			}
			else if (_mnyMng.businessTax != _currentBusinessTaxPerc)
			{
				_currentBusinessTaxPerc = _mnyMng.businessTax;
				node = MonoSingleton<GuiTextManager>.instance.GetBudgetOpinionNode (_currentBusinessTaxPerc, "business_tax");
			}
			else if (_mnyMng.mvaTax != _currentMvaTaxPerc)
			{
				_currentMvaTaxPerc = _mnyMng.mvaTax;
				node = MonoSingleton<GuiTextManager>.instance.GetBudgetOpinionNode (_currentMvaTaxPerc, "mva_tax");
			}
		}
		
		// A body with text is shown with the node's face state; an empty one restores the normal
		// text only if a tax opinion was showing.
		if (node != null)
		{
			string body = MonoSingleton<GuiTextManager>.instance.GetRandomNodeEntry (node, "body");
			
			// get opinions
			if (body.Length > 0)
			{
				_hasTaxOpinion = true;
				_bubble.gameObject.SetActive (true);
				_bubble.Setup (body);
				string faceState = node.GetValue ("@facestate");
				_char.SetHappiness (faceState);
				UpdateColour (Character.CalculateHappinessFromFaceState (faceState, 0, 1));
			}
			else if (_hasTaxOpinion)
			{
				SetOpinionText (_staticXML, _dynamicXML);
				_hasTaxOpinion = false;
			}
		}

		// The result is false on every path.
		return false;
	}
	
	/// <summary>
	/// The growth fraction is scaled to a percentage for the lookup, so 0.05 looks up the
	/// population opinion for 5.
	/// </summary>
	private void SetAdvisorOpinion (XMLNode staticXML, float perc)
	{
		perc *= 100f;

		XMLNode node = MonoSingleton<GuiTextManager>.instance.GetBudgetOpinionNode (perc, "population");
		string body = MonoSingleton<GuiTextManager>.instance.GetRandomNodeEntry (node, "body");
		
		_bubble.Setup (body);
	}
	
	/// <summary>
	/// Activates the three periods, writes each header and resets every bar to zero with value -1.
	/// Period 1 starts at the start year and each later period starts YEARS_PER_PERIOD later; with
	/// four years per period and a start of 2000, the headers read 2000–2003, 2004–2007 and
	/// 2008–2011.
	/// </summary>
	private void SetupGraphs (int currentPeriod)
	{
		int currentPeriodIndex = currentPeriod - 1;
		currentPeriodIndex = (currentPeriodIndex > 3) ? 3 : currentPeriodIndex;

		Transform graph = transform.Find ("Yearly Budgets");
		string headerText = MonoSingleton<GuiTextManager>.instance.GetBudgetPageXML ().GetValue ("graph.section_title._text");
		
		// longest bar from previous budgets
		_prevBudgetsMax = -1;
		List <int> values = new List <int> ();
		values.AddRange (MonoSingleton<MoneyManager>.instance.yearlyBudgets);
		int valuesCount = values.Count;

		for (int i = 0; i < valuesCount; i++)
		{
			if (values[i] > _prevBudgetsMax) _prevBudgetsMax = values[i];
		}
		
		// A new list, so bars registered by earlier setups are dropped.
		BudgetGraphBar.currentBars = new List <BudgetGraphBar> ();

		// convert data
		int yearStart = MonoSingleton<TimeManager>.instance.startYear;

		for (int p = 0; p < 3; p++)
		{
			// setup periods
			Transform period = graph.Find ("Period " + (p+1));
			period.gameObject.SetActive (true);
			
			if (p != 0) yearStart += TimeManager.YEARS_PER_PERIOD;
			int yearEnd = yearStart + TimeManager.YEARS_PER_PERIOD - 1;
			
			// header text
			string headerVal = headerText.Replace ("#PERIOD#", (p + 1) + "");
			headerVal = headerVal.Replace ("#START_YEAR#", yearStart + "");
			headerVal = headerVal.Replace ("#END_YEAR#", yearEnd + "");
			tk2dTextMesh headerTextMesh = period.Find ("Text Year").GetComponent <tk2dTextMesh> ();
			headerTextMesh.text = headerVal;
			// maxChars is set to the header length so the text mesh can hold the whole replaced
			// header.
			headerTextMesh.maxChars = headerVal.Length;
			
			for (int y = 0; y < TimeManager.YEARS_PER_PERIOD; y++)
			{
				// setup bars
				BudgetGraphBar bar = period.Find ("Bar " + (y + 1)).GetComponent <BudgetGraphBar> ();
				bar.Setup (0, -1, true);
			}
		}
	}

	/// <summary>
	/// Bars are filled in order across periods up to the current one, stopping when the values run
	/// out. Each bar height is its value over the largest of the saved budgets and the current one:
	/// budgets 400,000 and 500,000 with a current 600,000 give 0.667, 0.833 and 1.0.
	/// </summary>
	private void UpdateYearlyBudgetGraph ()
	{
		if (_btnIncome.enabled) return;

		int currentPeriodIndex = MonoSingleton<TimeManager>.instance.currentPeriod - 1;
		currentPeriodIndex = (currentPeriodIndex > 3) ? 3 : currentPeriodIndex;
		Transform graph = transform.Find ("Yearly Budgets");

		// longest bar from previous budgets
		_prevBudgetsMax = -1;
		List <int> values = new List <int> ();
		values.AddRange (MonoSingleton<MoneyManager>.instance.yearlyBudgets);
		int valuesCount = values.Count;
		
		for (int i = 0; i < valuesCount; i++)
		{
			if (values[i] > _prevBudgetsMax) _prevBudgetsMax = values[i];
		}
		
		float values_max = _prevBudgetsMax;
		
		if (_currentBudget > values_max) values_max = _currentBudget;
		
		// add current new one
		if (!_isShowingStatic)
		{
			// A live page appends the budget being edited as the newest bar.
			values.Add (Mathf.FloorToInt (_currentBudget));
			valuesCount += 1;
		}

		// convert data
		int current = 0;

		for (int p = 0; p < 3; p++)
		{
			Transform period = graph.Find ("Period " + (p+1));
			
			if (p <= currentPeriodIndex)
			{
				for (int y = 0; y < TimeManager.YEARS_PER_PERIOD; y++)
				{
					if (current >= valuesCount) break;

					BudgetGraphBar bar = period.Find ("Bar " + (y + 1)).GetComponent <BudgetGraphBar> ();
					int val = values [current];
					float perc = val / values_max;
					current++;
					bar.Setup (perc, val, true);
				}
			}
		}
	}
	
	/// <summary>
	/// Same layout as UpdateYearlyBudgetGraph, but the largest value comes only from the given
	/// list, and bars animate with a 0.1 second stagger; the first period beyond the current one
	/// ends the loop.
	/// </summary>
	private void SwitchGraph (List <int> values, bool isMoney)
	{
		int currentPeriodIndex = MonoSingleton<TimeManager>.instance.currentPeriod - 1;
		currentPeriodIndex = (currentPeriodIndex > 3) ? 3 : currentPeriodIndex;

		Transform graph = transform.Find ("Yearly Budgets");

		// convert data
		int valuesCount = values.Count;
		
		// find longest bar
		float values_max = -1;
		
		for (int i = 0; i < valuesCount; i++)
		{
			if (values [i] > values_max) values_max = values [i];
		}

		float animTime = 0;
		int current = 0;

		for (int p = 0; p < 3; p++)
		{
			Transform period = graph.Find ("Period " + (p+1));
			
			if (p <= currentPeriodIndex)
			{
				for (int y = 0; y < TimeManager.YEARS_PER_PERIOD; y++)
				{
					if (current >= valuesCount) break;
					
					BudgetGraphBar bar = period.Find ("Bar " + (y + 1)).GetComponent <BudgetGraphBar> ();
					int val = values [current];
					float perc = val / values_max;
					current++;
					bar.Animate (perc, val, isMoney, animTime);
					animTime += 0.1f;
				}
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Two-segment blend: 0..0.5 runs red to yellow and 0.5..1 runs yellow to green, so 0.75 is
	/// halfway between yellow and green. Only the RGB channels are replaced, keeping the sprite's
	/// alpha.
	/// </summary>
	private void UpdateColour (float perc)
	{
		Color from = charBgRed.color;
		Color to = charBgYellow.color;
		float p = perc / 0.5f;

		if (perc >= 0.5f)
		{
			from = charBgYellow.color;
			to = charBgGreen.color;
			p = (perc - 0.5f) / 0.5f;
		}

		Color c = Color.Lerp (from, to, p);
		Color t = _charBg.color;
		t.r = c.r;
		t.g = c.g;
		t.b = c.b;
		_charBg.color = t;
	}

	/// <summary>
	/// Marks the tutorial as playing and starts TUT_BUDGET_1; the help button closes the bubble
	/// with animation, while the first opening hides it at once.
	/// </summary>
	private void PlayTutorial (bool isAnimating)
	{
		_hasTutorialPlayed = true;
		
		if (isAnimating)
		{
			_bubble.Close (0);
		}
		else
		{
			_bubble.Hide ();
		}

		MonoSingleton<IncidentManager>.instance.TriggerIncident ("TUT_BUDGET_1");
	}
	
	/// <summary>
	/// Puts each info tooltip beside its static label. The label's XML text is loaded first so its
	/// measured width is current. The tooltip's x is set 20 units past the label's right edge (plus
	/// 40, then minus 20), and its y is moved up 10 from where it is.
	/// </summary>
	private void PositionTooltips ()
	{
		InfoTooltip.currentTooltips = new List <InfoTooltip> ();
		Transform spreadSheet = transform.Find ("Spreadsheet/Texts - Static Income");
		Transform tooltips = transform.Find ("Spreadsheet/Tooltips");

		List <string> tooltipsElements = new List <string> (new string []
		{
			"1 Income",
			"2 Business",
			"3 MVA"
		});
		
		List <string> tooltipsName = new List <string> (new string []
		{
			"1. Info Tooltip Income",
			"2. Info Tooltip Business",
			"3. Info Tooltip MVA"
		});

		int tooltipsCount = tooltipsElements.Count;
		
		for (int i = 0; i < tooltipsCount; i++)
		{
			Transform child = spreadSheet.Find (tooltipsElements [i]);
			child.GetComponent <GUITextFromXML> ().Start ();
			tk2dTextMesh textMesh = child.GetComponent <tk2dTextMesh> ();
			Bounds bounds = textMesh.GetEstimatedMeshBoundsForString (textMesh.text);
			float maxWidth = Mathf.CeilToInt (bounds.size.x);
			
			Transform tooltip = tooltips.Find (tooltipsName [i]);
			Vector3 pos = tooltip.localPosition;
			pos.x = textMesh.transform.localPosition.x + maxWidth + 40;
			tooltip.GetComponent <InfoTooltip> ().Resize (0.5f);
			pos.y += 10;
			pos.x -= 20;
			tooltip.localPosition = pos;
		}
	}

	/// <summary>
	/// Every AdjustPercentage registered through AddAdjustGUI gets its buttons enabled.
	/// </summary>
	private void EnableAdjustPercentageGUI ()
	{
		// enable plus/minus buttons
		int adjustPercentagesCount = _adjustPercentages.Count;
		
		for (int i = 0; i < adjustPercentagesCount; i++)
		{
			AdjustPercentage gui = _adjustPercentages [i];
			gui.EnableButtons ();
		}
	}

	private void ToggleTooltips (bool isEnabled)
	{
		// disable / enable tooltips
		int len = _tooltips.Count;
		
		for (int i = 0; i < len; i++)
		{
			InfoTooltip tooltip = _tooltips [i];

			if (isEnabled)
			{
				tooltip.EnableButtons ();
			}
			else
			{
				tooltip.DisableButtons ();
			}
		}
	}

	/// <summary>
	/// Commits the budget and raises one incident per tax band. Income tax: above 45 extreme high,
	/// 41–45 high, up to 25 extreme low, 26–30 low, 31–40 none. Business and mva: above 35 extreme
	/// high, 31–35 high, up to 20 extreme low, 21–25 low, 26–30 none.
	/// </summary>
	private void SetElectionBudget ()
	{
		// set the new budget, which took the year's other cost
		_mnyMng.SetNewBudgetAmount (_currentBudget);
		// Removes the year's other cost that the page's calculation included but left in the list.
		if (_mnyMng.otherCostsIncomesPerYear.Count > 0) _mnyMng.otherCostsIncomesPerYear.RemoveAt (0);
		
		// income tax
		if (_mnyMng.incomeTax > 45)
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("INCOME_TAX_EXTREME_HIGH");
		}
		else if (_mnyMng.incomeTax > 40)
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("INCOME_TAX_HIGH");
		}
		else if (_mnyMng.incomeTax <= 25)
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("INCOME_TAX_EXTREME_LOW");
		}
		else if (_mnyMng.incomeTax <= 30)
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("INCOME_TAX_LOW");
		}
		
		// business tax
		if (_mnyMng.businessTax > 35)
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("BUSINESS_TAX_EXTREME_HIGH");
		}
		else if (_mnyMng.businessTax > 30)
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("BUSINESS_TAX_HIGH");
		}
		else if (_mnyMng.businessTax <= 20)
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("BUSINESS_TAX_EXTREME_LOW");
		}
		else if (_mnyMng.businessTax <= 25)
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("BUSINESS_TAX_LOW");
		}
		
		// mva tax
		if (_mnyMng.mvaTax > 35)
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("MVA_TAX_EXTREME_HIGH");
		}
		else if (_mnyMng.mvaTax > 30)
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("MVA_TAX_HIGH");
		}
		else if (_mnyMng.mvaTax <= 20)
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("MVA_TAX_EXTREME_LOW");
		}
		else if (_mnyMng.mvaTax <= 25)
		{
			MonoSingleton<IncidentManager>.instance.TriggerIncident ("MVA_TAX_LOW");
		}
	}
	
	#endregion
	
	#region CLICK
	
	/// <summary>
	/// The flag is set first so the following Close sees the budget already committed.
	/// </summary>
	protected override void CloseClick ()
	{
		_isCloseClicked = true;
		
		if (!_isShowingStatic)
		{
			// changed budget
			SetElectionBudget ();
		}
		
		base.CloseClick ();
	}

	/// <summary>
	/// Help replays the tutorial with the bubble closing animated.
	/// </summary>
	protected override void HelpClick ()
	{
		PlayTutorial (true);
	}
	
	/// <summary>
	/// Acts only when the population graph is showing, then swaps the button states and animates
	/// the saved budgets, plus the one being edited on a live page, as money.
	/// </summary>
	private void GraphIncomeClick ()
	{
		if (!_btnIncome.enabled) return;

		_btnIncome.Disable (true);
		_btnPopulation.Enable (true);

		List <int> values = new List <int> ();
		values.AddRange (MonoSingleton<MoneyManager>.instance.yearlyBudgets);
		
		if (!_isShowingStatic) values.Add (Mathf.FloorToInt (_currentBudget));
		
		SwitchGraph (values, true);
	}

	/// <summary>
	/// Acts only when the income graph is showing; yearly population values are animated as plain
	/// numbers, without the current year.
	/// </summary>
	private void GraphPopulationClick ()
	{
		if (!_btnPopulation.enabled) return;

		_btnPopulation.Disable (true);
		_btnIncome.Enable (true);

		List <int> values = new List <int> ();
		values.AddRange (MonoSingleton<GameManager>.instance.yearlyPopulation);
		
		SwitchGraph (values, false);
	}

	#endregion
}
