/*
 * Keeps the city's happiness multipliers: one per tax, derived from how far each tax rate is from
 * its starting value, and a general happiness value that timed changes push up and then wear off
 * month by month. Callers set the start values with SetupTaxValues, pass new rates to the
 * Update*Tax methods, and read the multipliers back through the growth and decline calculations.
 * Tax bounds come from MoneyManager, which is fetched in Start, so the tax updates rely on Start
 * having run. All state round-trips through SaveGameValues and LoadGameValues, and Init runs the
 * latter when a saved game is loading.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class HappinessManager : MonoSingleton <HappinessManager>
{
			/// <summary>
			/// Half-width of the curve input: each tax distance is mapped onto -3..3 before the
			/// arctangent.
			/// </summary>
			private const float TANH_MAX = 3f;

			/// <summary>
			/// Curve value at the upper end of that input range, used to normalise results into
			/// 0..1.
			/// </summary>
			private float TANH_PERC_MAX = UnityEngine.Mathf.Atan (TANH_MAX);
			
			/// <summary>
			/// Income and business multipliers reached at the extreme rates: the maximum rate gives
			/// 0.5 and the minimum rate gives 1.5.
			/// </summary>
			public float minTaxRatioPerc = 0.5f;
			public float maxTaxRatioPerc = 1.5f;
	
			private float _generalHappinessPerc = 1f;
			/// <summary>
			/// Share of the full multiplier range that the MVA tax is allowed to use.
			/// </summary>
			private float _mvaRatioPercEffect = 0.5f;
			private float _incomeTaxHappinessPerc = 1f;
			private float _businessTaxHappinessPerc = 1f;
			private float _mvaTaxHappinessPerc = 1f;
			private List<ChangeObj> _genHappinessList = new List<ChangeObj> ();		
			/// <summary>
			/// Reference tax rates at which each multiplier is exactly 1.
			/// </summary>
			private int _incomeStartValue;
			private int _businessStartValue;
			private int _mvaStartValue;
	
			private MoneyManager _mnyMng;
	
			public float incomeTaxHappinessPerc {
						get {
								return _incomeTaxHappinessPerc;
						}
			}
	
			public float businessTaxHappinessPerc {
						get {
								return _businessTaxHappinessPerc;
						}
			}
	
			public float mvaTaxHappinessPerc {
						get {
								return _mvaTaxHappinessPerc;
						}
			}

			public float generalHappinessPerc {
						get {
								return _generalHappinessPerc;
						}
						set {
								_generalHappinessPerc = value;
						}
			}
	
			private void Start ()
			{
						_mnyMng = MonoSingleton<MoneyManager>.instance;
			}

			override public void Init ()
			{
						if (MonoSingleton<SaveGameManager>.instance.isLoadingGame) {
								LoadGameValues (MonoSingleton<SaveGameManager>.instance.cityJSON);
						}
			}

			public void SetupTaxValues (int startValueIncome, int startValueBusiness, int startValueMva)
			{
						_incomeStartValue = startValueIncome;
						_businessStartValue = startValueBusiness;
						_mvaStartValue = startValueMva;
			}

			public void UpdateIncomeTax (int value)
			{
						_incomeTaxHappinessPerc = UpdateTaxHappiness (value, _incomeStartValue, _mnyMng.INCOME_MIN, _mnyMng.INCOME_MAX, minTaxRatioPerc, maxTaxRatioPerc);
			}
	
			public void UpdateBusinessTax (int value)
			{
						_businessTaxHappinessPerc = UpdateTaxHappiness (value, _businessStartValue, _mnyMng.BUSINESS_MIN, _mnyMng.BUSINESS_MAX, minTaxRatioPerc, maxTaxRatioPerc);
			}
	
			public void UpdateMvaTax (int value)
			{
						// With the default values 0.5, 0.5 and 1.5, the MVA multiplier range
						// narrows to 0.75..1.25.
						float minPerc = 1f - _mvaRatioPercEffect * (1f - minTaxRatioPerc);
						float maxPerc = 1f + _mvaRatioPercEffect * (maxTaxRatioPerc - 1f);
			
						_mvaTaxHappinessPerc = UpdateTaxHappiness (value, _mvaStartValue, _mnyMng.MVA_MIN, _mnyMng.MVA_MAX, minPerc, maxPerc);
			}
	
			/// <summary>
			/// Rates below the start value raise the multiplier toward maxPerc, and rates above it
			/// lower the multiplier toward minPerc, along an S-shaped arctangent curve. A rate
			/// equal to the start value gives 1.
			/// </summary>
			private float UpdateTaxHappiness (int value, int startValue, int min, int max, float minPerc, float maxPerc)
			{
						float perc = 1f;
						if (value < startValue) {
				
								float totalRange = startValue - min;
								float currentRangeAdjusted = startValue - value;
								//Range is equal to x of the possible points
								float rangePerc = currentRangeAdjusted / totalRange;
								// Select a new x value in between -TANH_MAX and TANH_MAX
								float curveValue = rangePerc * TANH_MAX * 2f - TANH_MAX;
						
								// Example with start 20, min 0 and value 10: rangePerc is 0.5, the
								// curve input is 0 and the normalised value is 0.5, so perc is 1 +
								// 0.5 × 0.5 = 1.25 for maxPerc 1.5. At value 0 the normalised
								// curve is 1 and perc reaches maxPerc. Just below 20 it is near 0,
								// so perc starts from 1 with no jump.
								curveValue = UnityEngine.Mathf.Atan (curveValue);
								//normalise
								curveValue = (curveValue + TANH_PERC_MAX) / (TANH_PERC_MAX * 2f);
								
								perc = 1f + curveValue * (maxPerc - 1f);
				
						} else if (value > startValue) {
				
								float totalRange = max - startValue;
								float currentRangeAdjusted = value - startValue;
								//Range is equal to x of the possible points
								float rangePerc = currentRangeAdjusted / totalRange;
								// Select a new x value in between -TANH_MAX and TANH_MAX
								float curveValue = rangePerc * TANH_MAX * 2f - TANH_MAX;
						
								curveValue = UnityEngine.Mathf.Atan (curveValue);
								//normalise
								curveValue = (curveValue + TANH_PERC_MAX) / (TANH_PERC_MAX * 2f);
					
								// Mirror case: at value equal to max, the normalised curve is 1
								// and perc falls to minPerc.
								perc = 1f - curveValue * (1f - minPerc);
						}
			
						return perc;
			}
	
			public float CalculatePopulationGrowth (float growthValue)
			{
						// For example, growth 10 with income 1.25 and MVA 0.9 gives 11.25.
						return growthValue * _incomeTaxHappinessPerc * _mvaTaxHappinessPerc;
			}
	
			public float CalculateBusinessGrowth (float growthValue)
			{
						return growthValue * _businessTaxHappinessPerc * _mvaTaxHappinessPerc;
			}
	
			public float CalculatePopulationDecline (float declineValue)
			{
						// The income effect is applied first, then the MVA effect on the adjusted
						// value, so the two factors compound.
						float dec = CalculateTaxDecline (declineValue, _incomeTaxHappinessPerc);
			
						return CalculateTaxDecline (dec, _mvaTaxHappinessPerc);
			}
	
			public float CalculateBusinessDecline (float declineValue)
			{
						float dec = CalculateTaxDecline (declineValue, _businessTaxHappinessPerc);
			
						return CalculateTaxDecline (dec, _mvaTaxHappinessPerc);
			}
	
			/// <summary>
			/// Unhappiness adds the shortfall as a share of the decline, and happiness subtracts
			/// the surplus. A decline of 10 becomes 12 at 0.8 and 5 at 1.5.
			/// </summary>
			private float CalculateTaxDecline (float declineValue, float happiness)
			{
						float dec = declineValue;
			
						if (happiness < 1) {
				
								dec = declineValue + declineValue * (1 - happiness);
				
						} else if (happiness > 1) {
				
								dec = declineValue - declineValue * (happiness - 1);
				
						}
			
						return dec;
			}

			/// <summary>
			/// Without a delay the change lands at once, and numMonths -1 makes it permanent with
			/// nothing queued. Otherwise a ChangeObj undoes the change in numMonths equal monthly
			/// steps; change 0.2 over 4 months adds 0.2 now and -0.05 in each following month.
			/// </summary>
			public void SetGeneralHappiness (float change, int numMonths, int numMonthsDelay = 0)
			{
						if (numMonthsDelay == 0) {
								_generalHappinessPerc += change;
				
								if (numMonths == -1)
										return;
						}
			
						ChangeObj obj = new ChangeObj ();
						obj.changeValue = -change / numMonths;
						obj.monthCounter = numMonths;
						// With a delay nothing is applied yet. UpdateGeneralHappiness adds the
						// full change when the delay runs out and starts the monthly steps only
						// after that.
						obj.delayCounter = numMonthsDelay;
			
						_genHappinessList.Add (obj);
			}
	
			public void UpdateGeneralHappiness ()
			{
						int numChanges = _genHappinessList.Count;
			
						// Walks backwards so that RemoveAt does not shift entries still to be
						// visited.
						for (int i = numChanges-1; i >= 0; i--) {
				
								ChangeObj obj = _genHappinessList [i];
				
								if (obj.delayCounter > 0) {
					
										obj.delayCounter--;
					
										if (obj.delayCounter == 0) {
												// Subtracting changeValue × monthCounter adds back
												// the original change. This also holds for
												// monthCounter -1, where changeValue equals the
												// change itself.
												_generalHappinessPerc -= obj.changeValue * obj.monthCounter;

												// a permanent change (-1) is applied once and is done
												if (obj.monthCounter == -1) {
														_genHappinessList.RemoveAt (i);
												}
										}
					
								} else {
					
										// One monthly step back toward the level before the
										// change.
										_generalHappinessPerc += obj.changeValue;
					
										obj.monthCounter--;
				
										if (obj.monthCounter == 0) {
												_genHappinessList.RemoveAt (i);
										}
								}
				
						}
			}

			public void SaveGameValues (SimpleJSON.JSONNode node)
			{
						// Every value is written under a HappinessManager key of the given save
						// node.
						node ["HappinessManager"] ["generalHappinessPerc"].AsFloat = _generalHappinessPerc;
						node ["HappinessManager"] ["mvaRatioPercEffect"].AsFloat = _mvaRatioPercEffect;
						node ["HappinessManager"] ["incomeTaxHappinessPerc"].AsFloat = _incomeTaxHappinessPerc;
						node ["HappinessManager"] ["businessTaxHappinessPerc"].AsFloat = _businessTaxHappinessPerc;
						node ["HappinessManager"] ["mvaTaxHappinessPerc"].AsFloat = _mvaTaxHappinessPerc;
						node ["HappinessManager"] ["incomeStartValue"].AsInt = _incomeStartValue;
						node ["HappinessManager"] ["businessStartValue"].AsInt = _businessStartValue;
						node ["HappinessManager"] ["mvaStartValue"].AsInt = _mvaStartValue;

						int len = _genHappinessList.Count;

						for (int i = 0; i < len; i++) {
								ChangeObj obj = _genHappinessList [i];
								node ["HappinessManager"] ["genHappinessList"] [i] ["changeValue"].AsFloat = obj.changeValue;
								node ["HappinessManager"] ["genHappinessList"] [i] ["monthCounter"].AsInt = obj.monthCounter;
								node ["HappinessManager"] ["genHappinessList"] [i] ["delayCounter"].AsInt = obj.delayCounter;

						}

						// The node may still hold a longer list from an earlier save. Removing
						// index len repeatedly drops the surplus, because each removal shifts the
						// later items down.
						int amountOfItems = node ["HappinessManager"] ["genHappinessList"].Count;

						if (amountOfItems > len) {
			
								for (int i = len; i < amountOfItems; i++) {
										node ["HappinessManager"] ["genHappinessList"].Remove (len);
								}
			
						}
			}
	
			private void LoadGameValues (JSONNode node)
			{
						_generalHappinessPerc = node ["HappinessManager"] ["generalHappinessPerc"].AsFloat;
						_mvaRatioPercEffect = node ["HappinessManager"] ["mvaRatioPercEffect"].AsFloat;
						_incomeTaxHappinessPerc = node ["HappinessManager"] ["incomeTaxHappinessPerc"].AsFloat;
						_businessTaxHappinessPerc = node ["HappinessManager"] ["businessTaxHappinessPerc"].AsFloat;
						_mvaTaxHappinessPerc = node ["HappinessManager"] ["mvaTaxHappinessPerc"].AsFloat;
						_incomeStartValue = node ["HappinessManager"] ["incomeStartValue"].AsInt;
						_businessStartValue = node ["HappinessManager"] ["businessStartValue"].AsInt;
						_mvaStartValue = node ["HappinessManager"] ["mvaStartValue"].AsInt;

						// Saved changes are appended to _genHappinessList rather than replacing
						// its contents.
						int len = node ["HappinessManager"] ["genHappinessList"].Count;

						for (int i = 0; i < len; i++) {
								ChangeObj obj = new ChangeObj ();
								obj.changeValue = node ["HappinessManager"] ["genHappinessList"] [i] ["changeValue"].AsFloat;
								obj.monthCounter = node ["HappinessManager"] ["genHappinessList"] [i] ["monthCounter"].AsInt;
								obj.delayCounter = node ["HappinessManager"] ["genHappinessList"] [i] ["delayCounter"].AsInt;

								_genHappinessList.Add (obj);
						}

			}
}
