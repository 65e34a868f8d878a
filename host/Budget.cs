using UnityEngine;

// The budget: the money's particles, and the budget page that the budget advisor, the tutorial and a won election open.
public static partial class Scenes
{
	static partial void CityBudget(GameObject managers, Transform gui)
	{
		MoneyManager money = managers.GetComponent<MoneyManager>();
		money.rainingMoney = Child(gui, "TopBar/Money/Raining Money").AddComponent<ParticleSystem>();
		// the start money is the balance transferred and a first year's budget, whose oil income (BudgetPage.SetStartMoney)
		// fits the 5000 people the city starts with: a budget above the start money leaves a deficit transferred
		money.startBalanceAmount = -881500;
		Prefab("Prefabs/Budget Page", typeof(BudgetPage), BudgetPageParts);
	}

	// The page's texts, its buttons and the inspector values of its parts (the rest the lenient engine makes as asked).
	private static void BudgetPageParts(GameObject page)
	{
		Transform root = page.transform;
		Text(root, "Title", "budget.title");
		Button(root, "Button Close Red", page, "CloseClick");

		string[] rows = { "0.1 Balance", "1 Income", "2 Business", "3 MVA", "4 Oil", "5 Other", "6 Total" };
		string[] ids = { "balance", "income", "business", "mva", "oil", "other", "total" };
		for (int i = 0; i < rows.Length; i++) {
			Text(root, "Spreadsheet/Texts - Static Income/" + rows[i], "budget.spreadsheet." + ids[i]);
			Child(root, "Spreadsheet/Texts - Dynamic Income/" + rows[i]).AddComponent<tk2dTextMesh>();
		}

		// each tax: its tooltip and its panel with the value and the - and + buttons
		string[] taxes = { "Income", "Business", "MVA" };
		for (int i = 0; i < taxes.Length; i++) {
			Text(root, "Spreadsheet/Tooltips/" + (i + 1) + ". Info Tooltip " + taxes[i] + "/Bubble/Text", "budget.tooltips." + ids[i + 1]);
			GameObject panel = Child(root, "Spreadsheet/Panel Adjust Percentage " + (i + 1));
			AdjustPercentage adjust = panel.AddComponent<AdjustPercentage>();
			adjust.type = (TAX_TYPE)i;
			adjust.text = Child(panel.transform, "Text").AddComponent<tk2dTextMesh>();
			Button(panel.transform, "Button Minus", panel, "MinusClick");
			Button(panel.transform, "Button Plus", panel, "PlussClick");
		}

		BudgetPage budget = page.GetComponent<BudgetPage>();
		Colours(budget.charBgGreen, budget.charBgYellow, budget.charBgRed);
		CharacterParts(Child(root, "Character/Character").AddComponent<Character>(), "Finance Advisor");

		Button(root, "Yearly Budgets/Income Button", page, "GraphIncomeClick").AddComponent<UIButtoniTweenPlaneColour>();
		Text(root, "Yearly Budgets/Income Button/Text", "budget.graph.income");
		Button(root, "Yearly Budgets/Population Button", page, "GraphPopulationClick").AddComponent<UIButtoniTweenPlaneColour>();
		Text(root, "Yearly Budgets/Population Button/Text", "budget.graph.population");
	}
}
