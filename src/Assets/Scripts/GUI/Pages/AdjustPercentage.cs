/*
 * Shows one tax rate (income, business or MVA, chosen by type) and lets the player step it by one.
 * Awake registers with the BudgetPage two levels up and disables the child button colliders, and
 * Start reads the current rate from MoneyManager. Each click adds the step, clamps the rate to
 * that tax's limits, writes it to MoneyManager and HappinessManager, updates the label and asks
 * the page to recompute the budget.
 */
using UnityEngine;

public class AdjustPercentage : MonoBehaviour
{
	public tk2dTextMesh text;
	public TAX_TYPE type;
	
	private int _currentValue = 0;
	private MoneyManager mnyMng;
	
	private BudgetPage _parentPage;
	
	void Awake()
	{
		// The grandparent must carry a BudgetPage; registering in Awake lets the page know this
		// control before any Start runs.
		_parentPage = transform.parent.parent.GetComponent<BudgetPage>();
		_parentPage.AddAdjustGUI(this);
		DisableButtons();
	}
	
	void Start()
	{
		// mnyMng is only set here, so ChangeValue must not run before Start.
		mnyMng = MonoSingleton<MoneyManager>.instance;
		Setup();
	}
	
	public void Setup()
	{
		// A type matching none of the three branches shows 0 %.
		_currentValue = 0;
		if(type == TAX_TYPE.INCOME)
		{
			_currentValue = mnyMng.incomeTax;	
		}
		else if(type == TAX_TYPE.BUSINESS)
		{
			_currentValue = mnyMng.businessTax;	
		}
		else if(type == TAX_TYPE.MVA)
		{
			_currentValue = mnyMng.mvaTax;	
		}
		
		text.text = _currentValue + " %";
	}
	
	//Buttons
	public void EnableButtons()
	{
		foreach(Transform child in transform)
		{
			if(child.GetComponent<Collider>() != null)
			{
				child.GetComponent<Collider>().enabled = true;
			}
		}
	}
	public void DisableButtons()
	{
		foreach(Transform child in transform)
		{
			if(child.GetComponent<Collider>() != null)
			{
				child.GetComponent<Collider>().enabled = false;
			}
		}
	}
	
	//Click
	private void ChangeValue(int step)
	{
		// The step is added before clamping: at the maximum, a plus click gives max + 1, is
		// clamped back to max, and the same rate is written again.
		_currentValue += step;
		
		if(type == TAX_TYPE.INCOME)
		{
			CheckMaxMinValues(mnyMng.INCOME_MAX, mnyMng.INCOME_MIN);
			mnyMng.incomeTax = _currentValue;
			MonoSingleton<HappinessManager>.instance.UpdateIncomeTax(_currentValue);
		}
		else if(type == TAX_TYPE.BUSINESS)
		{
			CheckMaxMinValues(mnyMng.BUSINESS_MAX, mnyMng.BUSINESS_MIN);
			mnyMng.businessTax = _currentValue;
			MonoSingleton<HappinessManager>.instance.UpdateBusinessTax(_currentValue);
		}
		else if(type == TAX_TYPE.MVA)
		{
			CheckMaxMinValues(mnyMng.MVA_MAX, mnyMng.MVA_MIN);
			mnyMng.mvaTax = _currentValue;
			MonoSingleton<HappinessManager>.instance.UpdateMvaTax(_currentValue);
		}
		
		text.text = _currentValue + " %";
		_parentPage.UpdateBudget();
	}
	/// <summary>
	/// Raises to min first, then lowers to max; if min exceeded max, the result would be max.
	/// </summary>
	private void CheckMaxMinValues(int max, int min)
	{
		_currentValue = Mathf.Max(min, _currentValue);
		_currentValue = Mathf.Min(max, _currentValue);
	}
	private void MinusClick()
	{
		ChangeValue(-1);
	}
	private void PlussClick()
	{
		ChangeValue(1);
	}
}
