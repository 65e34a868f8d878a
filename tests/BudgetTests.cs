/*
 * Drives the budget page through Game.Run command strings, each a click on an object path or a
 * wait in seconds, and checks both the managers' fields and the text that Game.Screen reports
 * under each object's path. The helpers set the scene in a fixed order: Game.ToCity first, then
 * SkipTutorial where a test wants no tutorial, then the page is opened as after an election or
 * reached by playing into a new year. Closing the election page adds its budget to money and
 * yearlyBudgets, while closing the advisor's page leaves both as they were, so tests take values
 * before and after that click.
 */
using UnityEngine;
using Xunit;

public class BudgetTests
{
	private const string PAGE = "/Root/GUI/Budget Page(Clone)";
	/// <summary>
	/// Ends in a space so that a row number follows: row 1 changes incomeTax and row 2 businessTax,
	/// as the first test's clicks and assertions show.
	/// </summary>
	private const string TAXES = PAGE + "/Spreadsheet/Panel Adjust Percentage ";
	private const string ADVISOR = "/Root/GUI/Budget Advisor Popup";

	// In the City after the tutorial, the budget page open as a won election opens it.
	private static MoneyManager OpenAfterElection()
	{
		Game.ToCity();
		Game.SkipTutorial();
		OpenAsAWonElection();
		return MonoSingleton<MoneyManager>.instance;
	}

	// The budget page as a won election opens it (ElectionResultPage.CloseComplete); the city's first plays its tutorial.
	internal static void OpenAsAWonElection()
	{
		// false opens the page with the tax rows, as after an election; the advisor's page,
		// without them, is opened with true further down.
		MonoSingleton<GuiManager>.instance.OpenBudgetPage(MonoSingleton<TimeManager>.instance.currentPeriod, false);
		string next = "click /Root/GUI/Tutorial Popup(Clone)/Popup Holder/Button Standard";
		// The waits let each tutorial popup appear before its button is clicked.
		Game.Run("wait 1", next, "wait 2", next, "wait 2");
	}

	// Plays on at top speed, answering each popup as a player would, until the year starts.
	private static void PlayUntilYear(int year)
	{
		// Paths under /Root/GUI, tried in this order each second: an ultimatum's Option 1 comes
		// before its Button Standard, so the choice is made before it is confirmed, and dilemmas
		// take the red button.
		string[] answers = { "News Popup(Clone)/Close Button", "Info Popup(Clone)/Button Standard", "Dilemma Popup(Clone)/Button Standard Red",
			"Ultimatum Popup(Clone)/Options/Option 1", "Ultimatum Popup(Clone)/Button Standard", "Adjust Sum Popup(Clone)/Button Standard",
			"Tutorial Popup(Clone)/Popup Holder/Button Standard" };
		for (int i = 0; i < 4; i++) {
			Game.Run("click /Root/GUI/TopBar/Button Speed");
		}
		// At most 120 waits: the loop ends early once currentYearIndex reaches year, and if it
		// never does it simply returns, leaving the caller's assertions to fail.
		for (int second = 0; second < 120 && MonoSingleton<TimeManager>.instance.currentYearIndex < year; second++) {
			foreach (string answer in answers) {
				GameObject button = Engine.FindPath("/Root/GUI/" + answer);
				// FindPath gives null for a popup that is not there, and hidden ones are skipped
				// so no click lands on them.
				if (button != null && button.activeInHierarchy) {
					Game.Run("click /Root/GUI/" + answer);
				}
			}
			Game.Run("wait 1");
		}
	}

	// The title of BUDGET_BETTER or BUDGET_WORSE, as the year's budget compares with the last one.
	private static string YearlyBudgetTitle()
	{
		// A budget equal to the last one counts as worse, because the comparison is strict.
		return BudgetPage.currentBudget > BudgetPage.prevBudget ? "Bedre budsjett!" : "Dårligere budsjett";
	}

	[Fact]
	public void AfterAnElectionThePlayerSetsTheTaxesAndClosingSetsTheNewBudget()
	{
		MoneyManager money = OpenAfterElection();
		float budget = BudgetPage.currentBudget;
		Game.Run("click " + TAXES + "1/Button Plus", "click " + TAXES + "1/Button Plus", "click " + TAXES + "1/Button Plus",
			"click " + TAXES + "2/Button Minus", "wait 1");

		Assert.Equal(33, money.incomeTax);
		Assert.Equal(17, money.businessTax);
		Assert.True(MonoSingleton<HappinessManager>.instance.incomeTaxHappinessPerc < 1);
		string screen = Game.Screen();
		Assert.Contains(TAXES + "1/Text: 33 %", screen);
		Assert.True(BudgetPage.currentBudget > budget);
		// The total shown is the money held plus the page's budget, rounded to whole money before
		// MoneyToString formats it.
		Assert.Contains(PAGE + "/Spreadsheet/Texts - Dynamic Income/6 Total: " + MoneyManager.MoneyToString(Mathf.RoundToInt(money.money + BudgetPage.currentBudget)), screen);
		Assert.Contains(PAGE + "/Character/Text Bubble/Text Body: Så lav selskapsskatt tømmer kommunekassa.", screen);
		Assert.Equal("FinanceAdvisor_Face_Worried", Engine.FindPath(PAGE + "/Character/Character/Face").GetComponent<tk2dSprite>().CurrentSprite.name);

		float before = money.money;
		Game.Run("click " + PAGE + "/Button Close Red", "wait 2");
		Assert.Null(Engine.FindPath(PAGE));
		// Closing adds the budget to money once and records it, rounded to an integer, as the last
		// entry of yearlyBudgets.
		Assert.Equal(before + BudgetPage.currentBudget, money.money);
		Assert.Equal(Mathf.RoundToInt(BudgetPage.currentBudget), money.yearlyBudgets[money.yearlyBudgets.Count - 1]);
		Assert.True(MonoSingleton<GameManager>.instance.isPlaying);
		// a business tax of 20 % or less: the union leader speaks
		Assert.Equal("Bedriftene slipper nesten skatt. Er det rettferdig?",
			MonoSingleton<PeopleManager>.instance.GetPersonalityByID("UNION_LEADER").GetSpecialOpinion().text);
	}

	[Fact]
	public void AYearlyCostChosenInAnUltimatumLowersTheElectionBudgetAndIsTakenOnce()
	{
		Game.ToCity();
		Game.SkipTutorial();
		MoneyManager money = MonoSingleton<MoneyManager>.instance;
		// building over three years costs its sum each year
		MonoSingleton<IncidentManager>.instance.TriggerIncident("RETIREMENT_HOME", null);
		// Option 2 is chosen, then confirmed with Button Standard, with waits for each popup; the
		// three entries checked next are one per year.
		Game.Run("wait 2", "click /Root/GUI/Ultimatum Popup(Clone)/Options/Option 2", "wait 1", "click /Root/GUI/Ultimatum Popup(Clone)/Button Standard", "wait 2");
		Assert.Equal(3, money.otherCostsIncomesPerYear.Count);

		OpenAsAWonElection();
		float withCost = BudgetPage.currentBudget;
		// A plus and then a minus return income tax to where it was, and the budget must come back
		// to exactly the same float.
		Game.Run("click " + TAXES + "1/Button Plus", "click " + TAXES + "1/Button Minus", "wait 1");
		Assert.Equal(withCost, BudgetPage.currentBudget);
		Game.Run("click " + PAGE + "/Button Close Red", "wait 2");
		Assert.Equal(2, money.otherCostsIncomesPerYear.Count);
		// the advisor's page shows the same budget without the year's cost
		MonoSingleton<GuiManager>.instance.OpenBudgetPage(MonoSingleton<TimeManager>.instance.currentPeriod, true);
		Game.Run("wait 1");
		Assert.True(withCost < BudgetPage.currentBudget, withCost + " < " + BudgetPage.currentBudget);
	}

	[Fact]
	public void ATaxStopsAtItsLimit()
	{
		MoneyManager money = OpenAfterElection();
		// tax is a local count fixed at the start, so the loop makes businessTax - BUSINESS_MIN +
		// 1 clicks, one more than reaching the floor needs: from 18 with a floor of 15 it makes
		// four, the last at 15.
		for (int tax = money.businessTax; tax >= money.BUSINESS_MIN; tax--) {
			Game.Run("click " + TAXES + "2/Button Minus");
		}
		Assert.Equal(money.BUSINESS_MIN, money.businessTax);
		Assert.Contains(TAXES + "2/Text: " + money.BUSINESS_MIN + " %", Game.Screen());
	}

	[Fact]
	public void TheGraphButtonsSwitchTheBarsBetweenBudgetsAndPopulation()
	{
		MoneyManager money = OpenAfterElection();
		string bar = PAGE + "/Yearly Budgets/Period 1/Bar 1";
		// Period 1/Bar 1 is the first year's bar, so with population shown its bubble must give
		// yearlyPopulation[0], and back on income yearlyBudgets[0].
		Game.Run("click " + PAGE + "/Yearly Budgets/Population Button", "wait 2", "click " + bar, "wait 1");
		int population = MonoSingleton<GameManager>.instance.yearlyPopulation[0];
		Assert.Contains(bar + "/Text Bubble/Text Body: " + BudgetGraphBar.IntegerToString(population), Game.Screen());

		Game.Run("click " + PAGE + "/Yearly Budgets/Income Button", "wait 2", "click " + bar, "wait 1");
		Assert.Contains(bar + "/Text Bubble/Text Body: " + MoneyManager.MoneyToString(money.yearlyBudgets[0]), Game.Screen());
	}

	[Fact]
	public void ANewYearBringsTheYearlyBudgetWhichTheAdvisorsPageShows()
	{
		Game.ToCity();
		// No SkipTutorial here: the opening news popup is closed and the first dilemma answered
		// red by hand.
		Game.Run("wait 2", "click /Root/GUI/News Popup(Clone)/Close Button", "wait 3", "click /Root/GUI/Dilemma Popup(Clone)/Button Standard Red");
		MoneyManager money = MonoSingleton<MoneyManager>.instance;
		PlayUntilYear(1);
		Game.Run("wait 1");
		Assert.Equal(2, money.yearlyBudgets.Count);
		Assert.Contains(ADVISOR + "/Info/Text Title: " + YearlyBudgetTitle(), Game.Screen());

		float before = money.money;
		// The advisor's icon opens the budget page without the tax rows, as the DoesNotContain
		// below shows.
		Game.Run("click " + ADVISOR + "/Icon", "wait 2");
		string screen = Game.Screen();
		Assert.Contains(PAGE + "/Character/Text Bubble/Text Body: Årets budsjett er " + MoneyManager.MoneyToString(money.yearlyBudgets[1]), screen);
		Assert.DoesNotContain(TAXES, screen);
		Game.Run("click " + PAGE + "/Button Close Red", "wait 2");
		Assert.Null(Engine.FindPath(PAGE));
		// Closing the advisor's page leaves money and yearlyBudgets as they were, unlike the
		// election page.
		Assert.Equal(before, money.money);
		Assert.Equal(2, money.yearlyBudgets.Count);
	}

	[Fact]
	public void AMoneyShortageWhileTheAdvisorSpeaksGetsItsPopupOnceThePanelHasClosed()
	{
		Game.ToCity();
		Game.Run("wait 2", "click /Root/GUI/News Popup(Clone)/Close Button", "wait 3", "click /Root/GUI/Dilemma Popup(Clone)/Button Standard Red");
		PlayUntilYear(1);
		// past the year's budget, the advisor speaks of the few people left
		Game.Run("wait 1", "click " + ADVISOR + "/Info/Button Close Grey", "wait 2");
		AdvisorPopup advisor = MonoSingleton<GuiManager>.instance.advisorBudget;
		Assert.NotNull(advisor.currentIncidentBody);

		// the money runs out: the panel closes for the news and opens with it
		MoneyManager money = MonoSingleton<MoneyManager>.instance;
		money.Spend(money.money - 100);
		Game.Run("wait 2");
		Assert.True(Engine.FindPath(ADVISOR + "/Info").activeSelf);
		Assert.NotNull(advisor.currentIncidentBody);
	}

	[Fact]
	public void TheFinanceTutorialOpensThePageAtTheFirstNewYear()
	{
		Game.ToCity();
		Game.SkipTutorial();
		MoneyManager money = MonoSingleton<MoneyManager>.instance;
		PlayUntilYear(1);
		string next = "click /Root/GUI/Tutorial Popup(Clone)/Popup Holder/Button Standard";
		Game.Run("wait 2", next, "wait 2", "click " + ADVISOR + "/Icon", "wait 2");
		Assert.Equal(2, money.yearlyBudgets.Count);
		// While the finance tutorial runs, the advisor's character on the page stays hidden.
		Assert.False(Engine.FindPath(PAGE + "/Character/Character").activeSelf);

		Game.Run(next, "wait 2", next, "wait 2", "click " + PAGE + "/Button Close Red", "wait 2");
		Assert.Null(Engine.FindPath(PAGE));
		Assert.False(MonoSingleton<GameManager>.instance.isTutorialMode);
		Assert.Contains(ADVISOR + "/Info/Text Title: " + YearlyBudgetTitle(), Game.Screen());
	}
}
