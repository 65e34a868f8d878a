/*
 * Keeps the city's cash balance together with the tax, wage and offset values used in budget
 * calculations. On Start it either restores everything from the save JSON or seeds the balance
 * through BudgetPage and pushes the tax rates to HappinessManager. Spend, Earn and
 * SetNewBudgetAmount change the balance, and each ends in UpdateCurrentMoney, which turns the
 * balance into a 0 to 1 budget happiness ratio and pushes both to the top bar, panels and budget
 * advisor. Scheduled changes to avgWage and mvaTaxOffsetPerc are queued as ChangeObj entries and
 * stepped once per call of UpdateAvgWage or UpdateMvaChange. SaveGameValues and LoadGameValues
 * mirror each other under the "MoneyManager" key.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoneyManager : MonoSingleton<MoneyManager>
{
    /// <summary>
    /// Groups thousands and drops decimals; with a culture that groups with commas, 1234567 becomes
    /// "$ 1,234,567" before MoneyToString swaps the commas for spaces.
    /// </summary>
    private const string MONEY_FORMAT = "$ {0:#,0}";

    //Fields in inspector
    public TopBarMoney moneyGUI;
    public ParticleSystem rainingMoney;
    [Tooltip("The amount of money the player starts with")]
    public int startAmount = 250000;
    [Tooltip("The amount of money which is transferred balance (will not be shown on budget graph)")]
    public int startBalanceAmount = 250000;

    //Calculations values
    public int INCOME_MAX = 50;
    public int INCOME_MIN = 15;
    public int BUSINESS_MAX = 30;
    public int BUSINESS_MIN = 10;
    public int MVA_MAX = 40;
    public int MVA_MIN = 10;
    public int incomeTax = 30;
    public int businessTax = 18;
    public int mvaTax = 25;
    public float avgWage = 240.0f;
    public float avgMnthSpend = 13.5f;
    public float avgOilIncome = 69.0f;
    public float avgOtherIncome = 28.0f;
    /// <summary>
    /// mvaTaxOffsetPerc is the only offset changed in this class, by SetMvaChange,
    /// SetTemporaryMvaChange and UpdateMvaChange; all four offsets are saved and loaded.
    /// </summary>
    public float incomeTaxOffsetPerc = 1.0f;
    public float businessTaxOffsetPerc = 1.0f;
    public float mvaTaxOffsetPerc = 1.0f;
    public float totalIncomeOffsetPerc = 1.0f;

    //Calculation values (not shown in inspector)
    float _startMoney;
    float _money;
    /// <summary>
    /// Kept between 0 and 1 by UpdateCurrentMoney.
    /// </summary>
    float _budgetHappinessPerc;
    /// <summary>
    /// UpdateMonth does nothing when given this same index again.
    /// </summary>
    int _currentMonthIndex;
    /// <summary>
    /// Written by CalculateCurrentMaintenanceBudget and read by UpdateCurrentMoney, so it only
    /// changes when that method is called or a save is loaded.
    /// </summary>
    int _currentMaintenanceBudget;
    List<ChangeObj> _avgWageList = new List<ChangeObj>();
    /// <summary>
    /// Holds one entry from SetStartAmount on a new game, then one per SetNewBudgetAmount call.
    /// </summary>
    List<int> _yearlyBudgets = new List<int>();
    List<ChangeObj> _mvaChangeList = new List<ChangeObj>();
    /// <summary>
    /// Index i is the i-th year counted from the start of the list; AddOtherCostIncome adds into
    /// the first numYears entries.
    /// </summary>
    List<int> _otherCostsIncomesPerYear = new List<int>();

    //Getters
    public float money { get { return _money; } }
    public float budgetHappinessPerc { get { return _budgetHappinessPerc; } }
    public List<int> yearlyBudgets { get { return _yearlyBudgets; } }
    public List<int> otherCostsIncomesPerYear { get { return _otherCostsIncomesPerYear; } }

    //Public Methods
    void Start()
    {
        // A loaded game only refreshes the displays after restoring values; the tax setup on
        // HappinessManager runs only for a new game.
        if (SaveGameManager.instance.isLoadingGame)
        {
            LoadGameValues(SaveGameManager.instance.cityJSON);
            UpdateCurrentMoney();
        }
        else
        {
            // The balance amount returned by BudgetPage is subtracted from startAmount for the
            // first yearly budget entry.
            int balanceAmount = BudgetPage.SetStartMoney(startAmount, startBalanceAmount);
            SetStartAmount(startAmount, balanceAmount);
            HappinessManager.instance.SetupTaxValues(incomeTax, businessTax, mvaTax);
        }
    }

    public override void Init()
    {
    }

    /// <summary>
    /// Rounds to a multiple of 500: 1300 gives 2.6 then 3, so 1500; Mathf.Round sends halves to the
    /// even integer, so 1250 gives 1000 and 1750 gives 2000.
    /// </summary>
    public static int RoundToNearestFiveHundred(float value)
    {
        return (int)(Mathf.Round(value / 500) * 500);
    }

    /// <summary>
    /// Floors toward negative infinity: 1499 gives 1000, and -100 gives -0.2, floored to -1, so
    /// -500.
    /// </summary>
    public static int FloorToNearestFiveHundred(float value)
    {
        return (int)(Mathf.Floor(value / 500) * 500);
    }

    /// <summary>
    /// For -1234567 the format yields "$ -1,234,567", commas become spaces, the minus is removed
    /// and re-added in front, giving "- $ 1 234 567"; zero skips formatting and returns "$ 0".
    /// </summary>
    public static string MoneyToString(int money)
    {
        string numbersString = "$ 0";
        if (money != 0)
        {
            numbersString = string.Format(MONEY_FORMAT, money);
            numbersString = numbersString.Replace(',', ' ');

            if (money < 0)
            {
                numbersString = numbersString.Replace("-", string.Empty);
                numbersString = "- " + numbersString;
            }
        }

        return numbersString;
    }

    /// <summary>
    /// Returns the balance to the value captured in SetStartAmount, discarding every later Spend,
    /// Earn and budget change.
    /// </summary>
    public void ResetStartAmount()
    {
        _money = _startMoney;

        //Make business cost disappear if it's built, since it's added to total budget
        if (BuildingManager.instance.CheckBuildingBuilt(BUILDING_TYPE.BUSINESS))
        {
            _money -= BuildingConfig.instance.businessEngine.newPrice;
        }

        UpdateCurrentMoney();
    }

    /// <summary>
    /// Adds a budget to the balance and records it rounded to an int (12345.6 is logged as 12346);
    /// effects play whatever the sign.
    /// </summary>
    public void SetNewBudgetAmount(float value)
    {
        _money += value;
        _yearlyBudgets.Add(Mathf.RoundToInt(value));
        UpdateCurrentMoney();
        rainingMoney.Play();
        SoundEffectsController.instance.Play("Effects/Money_in", -1, -1f);
    }

    /// <summary>
    /// The sign is dropped, so Spend(-100) also deducts 100. Zero succeeds with no effects; an
    /// amount above the balance returns false and leaves it unchanged, while the exact balance may
    /// be spent down to 0.
    /// </summary>
    public bool Spend(float value)
    {
        value = Mathf.Abs(value);

        if (value == 0)
        {
            return true;
        }
        else if (value <= _money)
        {
            _money -= value;
            UpdateCurrentMoney();
            rainingMoney.Play();
            SoundEffectsController.instance.Play("Effects/Money_out", -1, -1f);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unlike Spend there is no balance check, so a negative value can push the balance below zero;
    /// effects play only for positive amounts.
    /// </summary>
    public void Earn(float value)
    {
        _money += value;
        UpdateCurrentMoney();

        if (value > 0)
        {
            rainingMoney.Play();
            SoundEffectsController.instance.Play("Effects/Money_in", -1, -1f);
        }
    }

    /// <summary>
    /// Applies the same test as Spend without changing anything, so it can be checked before a
    /// purchase.
    /// </summary>
    public bool HasMoney(float value)
    {
        value = Mathf.Abs(value);

        if (value == 0)
        {
            return true;
        }
        else if (value <= _money)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Repeated calls with the same month index step the wage queue once; the MVA queue is not
    /// stepped here.
    /// </summary>
    public void UpdateMonth(int currentMonthIndex)
    {
        if (currentMonthIndex != _currentMonthIndex)
        {
            _currentMonthIndex = currentMonthIndex;
            UpdateCurrentMoney();
            UpdateAvgWage();
        }
    }

    /// <summary>
    /// Splits the total change into equal monthly steps based on the current avgWage: avgWage 240,
    /// changePerc 0.1, numMonths 4 gives 6 per month, 24 in all. numMonths must be at least 1.
    /// </summary>
    public void SetAvgWage(float changePerc, int numMonths, int numMonthsDelay = 0)
    {
        ChangeObj changeObj = new ChangeObj();
        changeObj.changeValue = avgWage * changePerc / numMonths;
        changeObj.monthCounter = numMonths;
        changeObj.delayCounter = numMonthsDelay;
        _avgWageList.Add(changeObj);
    }

    /// <summary>
    /// Walks the list backwards so RemoveAt does not shift entries that are still to be visited. An
    /// entry with a positive delayCounter only has it decremented; otherwise changeValue is added
    /// and monthCounter decremented, and the entry is removed at zero.
    /// </summary>
    public void UpdateAvgWage()
    {

        int size = _avgWageList.Count;

        for (int i = size - 1; i >= 0; i--)
        {
            ChangeObj changeObj = _avgWageList[i];

            if (changeObj.delayCounter > 0)
            {
                changeObj.delayCounter--;
            }
            else
            {
                avgWage += changeObj.changeValue;
                changeObj.monthCounter--;

                if (changeObj.monthCounter == 0)
                {
                    _avgWageList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Levels other than 2 and 3 use the level 1 cost. Example: two level 1 buildings at 100 and
    /// one level 3 at 300 give (100 + 100 + 300) * 3 = 1500; no active buildings give 0.
    /// </summary>
    public void CalculateCurrentMaintenanceBudget()
    {
        int budget = 0;
        List<Building> buildings = BuildingManager.instance.GetActiveBuildings();
        int size = buildings.Count;
        for (int i = 0; i < size; i++)
        {   
            Building building = buildings[i];
            int buildingCost = BuildingConfig.instance.maintenanceCostLevel1;

            if (building.currentLevel == 2)
            {
                buildingCost = BuildingConfig.instance.maintenanceCostLevel2;
            }
            else if (building.currentLevel == 3)
            {
                buildingCost = BuildingConfig.instance.maintenanceCostLevel3;
            }

            budget += (buildingCost * 3);
        }

        _currentMaintenanceBudget = budget;
    }

    /// <summary>
    /// A permanent change with no delay is applied at once. Otherwise the change is spread over
    /// |numMonths| steps, so change 0.2 over 4 months adds 0.05 per step; numMonths must not be 0.
    /// </summary>
    public void SetMvaChange(float change, int numMonths, int numMonthsDelay = 0)
    {
        if (numMonthsDelay == 0 && numMonths == -1)
        {
            mvaTaxOffsetPerc += change;
            return;
        }

        // a permanent change (-1) after a delay is applied once, when the delay is over
        ChangeObj changeObj = new ChangeObj();
        changeObj.changeValue = change / System.Math.Abs(numMonths);
        changeObj.monthCounter = System.Math.Abs(numMonths);
        changeObj.delayCounter = numMonthsDelay;
        _mvaChangeList.Add(changeObj);
    }

    /// <summary>
    /// Applies the change now and queues its reversal: a single step of -change that waits
    /// numMonths delay steps of UpdateMvaChange. Example: change 0.1, numMonths 3 raises the offset
    /// by 0.1, and the fourth later step removes it.
    /// </summary>
    public void SetTemporaryMvaChange(float change, int numMonths, int numMonthsDelay = 0)
    {
        mvaTaxOffsetPerc += change;

        ChangeObj changeObj = new ChangeObj();
        changeObj.changeValue = -change;
        changeObj.monthCounter = 1;
        changeObj.delayCounter = numMonths;
        _mvaChangeList.Add(changeObj);
    }

    /// <summary>
    /// Uses the same backward stepping as UpdateAvgWage, applied to mvaTaxOffsetPerc; callers drive
    /// it separately from UpdateMonth.
    /// </summary>
    public void UpdateMvaChange()
    {

        int size = _mvaChangeList.Count;
        for (int i = size - 1; i >= 0; i--)
        {
            ChangeObj changeObj = _mvaChangeList[i];

            if (changeObj.delayCounter > 0)
            {
                changeObj.delayCounter--;
            }
            else
            {
                mvaTaxOffsetPerc += changeObj.changeValue;
                changeObj.monthCounter--;

                if (changeObj.monthCounter == 0)
                {
                    _mvaChangeList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Adds price into each of the first numYears entries and appends any that do not exist yet:
    /// [100] with (50, 3) becomes [150, 50, 50]. numYears of 0 or less changes nothing.
    /// </summary>
    public void AddOtherCostIncome(int price, int numYears)
    {
        for (int i = 0; i < numYears; i++)
        {
            if (_otherCostsIncomesPerYear.Count > i)
            {
                _otherCostsIncomesPerYear[i] += price;
            }
            else
            {
                _otherCostsIncomesPerYear.Add(price);
            }
        }
    }

    /// <summary>
    /// Writes into a node that may hold an earlier save, so each queue list is afterwards trimmed
    /// to its current length.
    /// </summary>
    public void SaveGameValues(SimpleJSON.JSONNode node)
    {

        node["MoneyManager"]["money"].AsFloat = _money;
        node["MoneyManager"]["incomeTax"].AsInt = incomeTax;
        node["MoneyManager"]["businessTax"].AsInt = businessTax;
        node["MoneyManager"]["mvaTax"].AsInt = mvaTax;
        node["MoneyManager"]["incomeTaxOffsetPerc"].AsFloat = incomeTaxOffsetPerc;
        node["MoneyManager"]["businessTaxOffsetPerc"].AsFloat = businessTaxOffsetPerc;
        node["MoneyManager"]["mvaTaxOffsetPerc"].AsFloat = mvaTaxOffsetPerc;
        node["MoneyManager"]["totalIncomeOffsetPerc"].AsFloat = totalIncomeOffsetPerc;
        node["MoneyManager"]["avgWage"].AsFloat = avgWage;
        node["MoneyManager"]["budgetHappinessPerc"].AsFloat = _budgetHappinessPerc;
        node["MoneyManager"]["currentMonthIndex"].AsInt = _currentMonthIndex;
        node["MoneyManager"]["currentMaintenanceBudget"].AsInt = _currentMaintenanceBudget;
        
        //Save budgets from all years
        int size = _yearlyBudgets.Count;
        for (int i = 0; i < size; i++)
        {
            node["MoneyManager"]["yearlyBudgets"][i].AsInt = _yearlyBudgets[i];
        }

        
        //Save average wage change
        size = _avgWageList.Count;
        for (int i = 0; i < size; i++)
        {
            ChangeObj changeObj = _avgWageList[i];

            node["MoneyManager"]["avgWageList"][i]["changeValue"].AsFloat = changeObj.changeValue;
            node["MoneyManager"]["avgWageList"][i]["monthCounter"].AsInt = changeObj.monthCounter;
            node["MoneyManager"]["avgWageList"][i]["delayCounter"].AsInt = changeObj.delayCounter;
        }

        // Removes stale trailing entries from the highest index down, so the indexes still to be
        // removed stay valid.
        int prevSize = node["MoneyManager"]["avgWageList"].Count;
        if (prevSize > size)
        {
            for (int i = prevSize - 1; i >= size; i--)
            {
                node["MoneyManager"]["avgWageList"].Remove(i);
            }
        }
        
        //Save mva change
        size = _mvaChangeList.Count;
        for (int i = 0; i < size; i++)
        {
            ChangeObj changeObj = _mvaChangeList[i];

            node["MoneyManager"]["mvaChangeList"][i]["changeValue"].AsFloat = changeObj.changeValue;
            node["MoneyManager"]["mvaChangeList"][i]["monthCounter"].AsInt = changeObj.monthCounter;
            node["MoneyManager"]["mvaChangeList"][i]["delayCounter"].AsInt = changeObj.delayCounter;
        }

        prevSize = node["MoneyManager"]["mvaChangeList"].Count;
        if (prevSize > size)
        {
            for (int i = prevSize - 1; i >= size; i--)
            {
                node["MoneyManager"]["mvaChangeList"].Remove(i);
            }
        }

        //Save other costs/incomes
        size = _otherCostsIncomesPerYear.Count;
        for (int i = 0; i < size; i++)
        {
            node["MoneyManager"]["otherCostsIncomesPerYear"][i].AsInt = _otherCostsIncomesPerYear[i];
        }

        prevSize = node["MoneyManager"]["otherCostsIncomesPerYear"].Count;
        if (prevSize > size)
        {
            for (int i = prevSize - 1; i >= size; i--)
            {
                node["MoneyManager"]["otherCostsIncomesPerYear"].Remove(i);
            }
        }

        // BudgetPage writes its own values into the same node after this class.
        BudgetPage.SaveGameValues(node);
    }

    //Private Methods
    void LoadGameValues(SimpleJSON.JSONNode node)
    {
        _money = node["MoneyManager"]["money"].AsFloat;
        incomeTax = node["MoneyManager"]["incomeTax"].AsInt;
        businessTax = node["MoneyManager"]["businessTax"].AsInt;
        mvaTax = node["MoneyManager"]["mvaTax"].AsInt;
        incomeTaxOffsetPerc = node["MoneyManager"]["incomeTaxOffsetPerc"].AsFloat;
        businessTaxOffsetPerc = node["MoneyManager"]["businessTaxOffsetPerc"].AsFloat;
        mvaTaxOffsetPerc = node["MoneyManager"]["mvaTaxOffsetPerc"].AsFloat;
        totalIncomeOffsetPerc = node["MoneyManager"]["totalIncomeOffsetPerc"].AsFloat;
        avgWage = node["MoneyManager"]["avgWage"].AsFloat;
        _budgetHappinessPerc = node["MoneyManager"]["budgetHappinessPerc"].AsFloat;
        _currentMonthIndex = node["MoneyManager"]["currentMonthIndex"].AsInt;
        _currentMaintenanceBudget = node["MoneyManager"]["currentMaintenanceBudget"].AsInt;
        
        //Load budgets from all years
        int size = node["MoneyManager"]["yearlyBudgets"].Count;
        for (int i = 0; i < size; i++)
        {
            _yearlyBudgets.Add(node["MoneyManager"]["yearlyBudgets"][i].AsInt);
        }

        //Load average wage change
        size = node["MoneyManager"]["avgWageList"].Count;
        for (int i = 0; i < size; i++)
        {
            ChangeObj changeObj = new ChangeObj();
            changeObj.changeValue = node["MoneyManager"]["avgWageList"][i]["changeValue"].AsFloat;
            changeObj.monthCounter = node["MoneyManager"]["avgWageList"][i]["monthCounter"].AsInt;
            changeObj.delayCounter = node["MoneyManager"]["avgWageList"][i]["delayCounter"].AsInt;
            _avgWageList.Add(changeObj);
        }

        //Load mva change
        size = node["MoneyManager"]["mvaChangeList"].Count;
        for (int i = 0; i < size; i++)
        {
            ChangeObj changeObj = new ChangeObj();
            changeObj.changeValue = node["MoneyManager"]["mvaChangeList"][i]["changeValue"].AsFloat;
            changeObj.monthCounter = node["MoneyManager"]["mvaChangeList"][i]["monthCounter"].AsInt;
            changeObj.delayCounter = node["MoneyManager"]["mvaChangeList"][i]["delayCounter"].AsInt;
            _mvaChangeList.Add(changeObj);
        }

        //Load other costs/incomes
        size = node["MoneyManager"]["otherCostsIncomesPerYear"].Count;
        for (int i = 0; i < size; i++)
        {
            _otherCostsIncomesPerYear.Add(node["MoneyManager"]["otherCostsIncomesPerYear"][i].AsInt);
        }

        BudgetPage.LoadGameValues(node);
    }

    /// <summary>
    /// The first yearly budget excludes the transferred balance: startAmount 250000 with balance
    /// 250000 records 0. It reads the startAmount field, not value.
    /// </summary>
    void SetStartAmount(int value, int balance)
    {
        _startMoney = value;
        _money = value;
        _yearlyBudgets.Add(startAmount - balance);
        UpdateCurrentMoney();
    }

    /// <summary>
    /// Remaining maintenance is _currentMaintenanceBudget * (1 - progress) / 0.125. Budget 1500 at
    /// progress 0.5 gives 6000, so money 3000 gives 0.5 and 9000 gives 1.5, clamped to 1. With no
    /// maintenance, positive money divides to infinity and clamps to 1, and negative money clamps
    /// to 0.
    /// </summary>
    void UpdateCurrentMoney()
    {
        float yearProgressPercent = TimeManager.instance.GetCurrentYearProgressPercent();
        float maintenanceBudgetMonth = _currentMaintenanceBudget * (1.0f - yearProgressPercent) / 0.125f;
            
        _budgetHappinessPerc = _money / maintenanceBudgetMonth;
        if (_budgetHappinessPerc < 0)
        {
            _budgetHappinessPerc = 0;
        }
        else if (_budgetHappinessPerc > 1)
        {
            _budgetHappinessPerc = 1;
        }

        // The top bar is optional; panels and the advisor are updated either way.
        if (moneyGUI)
        {
            // The display is floored, so 1234.9 shows as 1234.
            moneyGUI.UpdateMoney(Mathf.FloorToInt(_money));
            moneyGUI.UpdateColour(_budgetHappinessPerc);
        }

        Panel.MoneyUpdateAllPanels(_money);
        GuiManager.instance.UpdateBudgetAdvisorHappiness(_budgetHappinessPerc, true);
    }
}
