/*
 * Models one citizen's opinions. Each of the thirteen names in the static list is also a public
 * int field holding an importance from -100 to 100, and these fields are read by reflection.
 * CalculateHappiness scores each importance against building-engine coverage from BuildingConfig
 * or against GameManager figures. It writes each score into the matching "Happiness" float field
 * and averages the scores into happinessPerc, between -1 and 1. A timed special opinion is kept
 * alongside; it is dropped and reported to PeopleManager once TimeManager's progress passes its
 * timeout.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class Personality
{
	/// <summary>
	/// Order matters, because scores are stored in _attributeValues at the same index. Every name
	/// must match a public int field and also a float field with "Happiness" appended, or GetField
	/// returns null and the cast or SetValue throws.
	/// </summary>
	private static List<string> _attributes = new List<string>(
		new string[]
		{
			"businessPerc",
			"firePolicePerc",
			"hospitalPerc",
			"housingPerc",
			"navPerc",
			"recyclePerc",
			"schoolPerc",
			"culturePerc",
			"stadiumPerc",
			"theatrePerc",
			"svartArbeidPerc",
			"ratioBusinessHousePerc",
            "mayorPerc"
		}
	);
	
	public string id;
	public PERSONALITY_TYPE type;
	public GENDER gender;
	public string characterPath;
	public RandomCharacterData characterData;
	public bool isActive;
	public bool isActiveFromTheStart = true;
	
	[Range(0.95f, 1.05f)]
	public float characterHeight = 1f;
	
	[Range(-100, 100)]
	public int businessPerc;
	[Range(-100, 100)]
	public int firePolicePerc;
	[Range(-100, 100)]
	public int hospitalPerc;
	[Range(-100, 100)]
	public int housingPerc;
	[Range(-100, 100)]
	public int navPerc;
	[Range(-100, 100)]
	public int recyclePerc;
	[Range(-100, 100)]
	public int schoolPerc;
	[Range(-100, 100)]
	public int culturePerc;
	[Range(-100, 100)]
	public int stadiumPerc;
	[Range(-100, 100)]
	public int theatrePerc;
	[Range(-100, 100)]
	public int svartArbeidPerc;
	[Range(-100, 100)]
	public int ratioBusinessHousePerc;
    [Range(-100, 100)]
    public int mayorPerc;

    /// <summary>
    /// Holds the last score CalculateHappiness wrote for each attribute, from -100 to 100. The
    /// value stays at -100 until the attribute is first scored, and an attribute skipped in a call
    /// keeps its earlier value.
    /// </summary>
    public float businessPercHappiness = -100f;
	public float firePolicePercHappiness = -100f;
	public float hospitalPercHappiness = -100f;
	public float housingPercHappiness = -100f;
	public float navPercHappiness = -100f;
	public float recyclePercHappiness = -100f;
	public float schoolPercHappiness = -100f;
	public float culturePercHappiness = -100f;
	public float stadiumPercHappiness = -100f;
	public float theatrePercHappiness = -100f;
	public float svartArbeidPercHappiness = -100f;
	public float ratioBusinessHousePercHappiness = -100f;
	public float mayorPercHappiness = -100f;

	private static Type _systemType;
	private List<float> _attributeValues;
	private SpecialOpinion _specialOpinion;
	/// <summary>
	/// CalculateHappiness adds (this - 1) to its average, so the starting value of 1 has no effect;
	/// UpdateGeneralHappiness moves it without bounds.
	/// </summary>
	private float _generalHappinessPerc = 1f;
	private string _mostExtremeOpinion;
	private float _mostExtremeOpinionValue;

	public float happinessPerc = 1f;

	private bool _hasValues = true;


	public Personality()
	{
		if (_systemType == null)
		{
			_systemType = typeof(Personality);
		}
		
		_attributeValues = new List<float>(_attributes.Count);
		for (int i = _attributes.Count, ilen = 0; i > ilen; i--)
		{
			_attributeValues.Add(0f);
		}

		if (id == null)
		{
			id = "Default";
			type = PERSONALITY_TYPE.GENERIC_MAN;
		}
	}

	public static List<string> attributes { get { return _attributes; } }
	public static Type systemType { get { return _systemType; } }
	public bool hasValues { get { return _hasValues; } }
	public string mostExtremeOpinion { get { return _mostExtremeOpinion; } }
	public float mostExtremeOpinionValue { get { return _mostExtremeOpinionValue; } }

	/// <summary>
	/// Any current opinion is replaced, and PeopleManager is first asked to drop this personality's
	/// old one; numDaysActive is handed to the SpecialOpinion constructor.
	/// </summary>
	public void SetSpecialOpinion(string text, string faceState, int numDaysActive = 90 /*~3 months*/)
	{
		if (_specialOpinion != null)
		{
			MonoSingleton<PeopleManager>.instance.RemoveSpecialOpinion(this);
		}
		_specialOpinion = new SpecialOpinion(text, faceState, numDaysActive);
	}

	/// <summary>
	/// Returns the opinion only while TimeManager.currentPercent is at or below its timeoutPerc;
	/// the first call after that clears it, tells PeopleManager and returns null.
	/// </summary>
	public SpecialOpinion GetSpecialOpinion()
	{
		if (_specialOpinion == null)
		{
			return null;
		}

		var percThroughGame = MonoSingleton<TimeManager>.instance.currentPercent;
		if (percThroughGame <= _specialOpinion.timeoutPerc)
		{
			return _specialOpinion;
		}
		else
		{
			_specialOpinion = null;
			MonoSingleton<PeopleManager>.instance.RemoveSpecialOpinion(this);
			return null;
		}
	}

	/// <summary>
	/// A name that is not a public field of Personality gives a null FieldInfo, and GetValue then
	/// throws.
	/// </summary>
	public int GetImportanceOfAttribute(string attribute)
	{
		FieldInfo fieldInfo = _systemType.GetField(attribute);
		return (int)fieldInfo.GetValue(this);
	}

	/// <summary>
	/// Scores each attribute whose importance is nonzero. The mayor attribute and any attribute
	/// whose engine is missing or unavailable are skipped and not counted. Each case yields a
	/// buildingPerc from 0 to 1, mapped to importance*(2*buildingPerc - 1), so 0 gives -importance,
	/// 0.5 gives 0 and 1 gives +importance. Scores are clamped to ±100, averaged, scaled by 0.01,
	/// offset by the general happiness and clamped to ±1. If nothing is scored it returns 0 and
	/// leaves happinessPerc unchanged.
	/// </summary>
	public float CalculateHappiness(string electionPromiseAttr)
	{
		CheckSpecialOpinionTimeout();
		float attrValueTotal = 0f;
		int numValidAttributes = 0;
		// This starts below any absolute score, so the first scored attribute always becomes the
		// most extreme one; later attributes replace it only when strictly larger, so ties keep
		// the earlier one.
		float extremeAttributePerc = -1f;
		for (int i = 0, ilen = _attributes.Count; i < ilen; i++)
		{
			string attribute = _attributes[i];
			FieldInfo fieldInfo = _systemType.GetField(attribute);
			int importance = (int)fieldInfo.GetValue(this);
			float buildingPerc = 0f;
			float valuePerc = 0f;
			if (importance == 0)
			{
				continue;
			}
			if (attribute == "mayorPerc")
			{
				continue;
			}
			else if (attribute == "svartArbeidPerc")
			{
				// Example: start 10 and offset 5 give a range of 5 to 15, width 10, so a
				// svartJobsPerc of 4 gives buildingPerc 1 - 4/10 = 0.6. A lower svartJobsPerc
				// scores higher, and flooring the minimum at 0 narrows the width.
				float stdSvartArbeidPerc = MonoSingleton<GameManager>.instance.svartArbeidStartPerc;
				float maxOffsetPerc = MonoSingleton<GameManager>.instance.svartArbeidMaxOffset;
				float maxPerc = stdSvartArbeidPerc + maxOffsetPerc;
				float minPerc = stdSvartArbeidPerc - maxOffsetPerc;
				if (minPerc < 0f)
				{
					minPerc = 0f;
				}
				float svartArbeidPerc = maxPerc - minPerc;
				buildingPerc = 1f - MonoSingleton<GameManager>.instance.svartJobsPerc / svartArbeidPerc;
			}
			else if (attribute == "ratioBusinessHousePerc")
			{
				BuildingEngine bEngine = MonoSingleton<BuildingConfig>.instance.businessEngine;
				// With no business built the score is a full 1; after that, zero business coverage
				// also gives 1, and zero house coverage gives 0.
				if (bEngine.isBuilt == false)
				{
					buildingPerc = 1f;
				}
				else
				{
					BuildingEngine hEngine = MonoSingleton<BuildingConfig>.instance.houseEngine;
					if (bEngine.coverPerc <= 0f)
					{
						buildingPerc = 1f;
					}
					else if (hEngine.coverPerc <= 0f)
					{
						buildingPerc = 0f;
					}
					else
					{
						// Equal coverage gives 0.5, more housing pushes the score toward 1 and
						// more business toward 0, and a gap of maxPercDiff or more saturates.
						// Example: business 0.2 and house 0.6 give 3 - 1 = 2, then (5 - 2)/5 =
						// 0.6, then 0.5 + 0.4*0.5 = 0.7; with the values swapped the result is 0.5
						// - 0.2 = 0.3.
						float diffPerc = bEngine.coverPerc / hEngine.coverPerc;
						int maxPercDiff = 5;
						if (diffPerc == 1f)
						{
							buildingPerc = 0.5f;
						}
						else if (diffPerc < 1f)
						{
							diffPerc = hEngine.coverPerc / bEngine.coverPerc - 1f;
							buildingPerc = (maxPercDiff - diffPerc) / maxPercDiff;
							if (buildingPerc < 0f)
							{
								buildingPerc = 0f;
							}
							else if (buildingPerc > 1f)
							{
								buildingPerc = 1f;
							}
							buildingPerc = 0.5f + (1f - buildingPerc) * 0.5f;
						}
						else if (diffPerc > 1f)
						{
							diffPerc -= 1f;
							buildingPerc = (maxPercDiff - diffPerc) / maxPercDiff;
							if (buildingPerc < 0f)
							{
								buildingPerc = 0f;
							}
							else if (buildingPerc > 1f)
							{
								buildingPerc = 1f;
							}
							buildingPerc = 0.5f - (1f - buildingPerc) * 0.5f;
						}
					}
				}
			}
			else
			{
				BuildingEngine engine = null;
				if (attribute == "businessPerc")
				{
					engine = MonoSingleton<BuildingConfig>.instance.businessEngine;
				}
				else if (attribute == "firePolicePerc")
				{
					engine = MonoSingleton<BuildingConfig>.instance.policeEngine;
				}
				else if (attribute == "hospitalPerc")
				{
					engine = MonoSingleton<BuildingConfig>.instance.hospitalEngine;
				}
				else if (attribute == "housingPerc")
				{
					engine = MonoSingleton<BuildingConfig>.instance.houseEngine;
				}
				else if (attribute == "navPerc")
				{
					engine = MonoSingleton<BuildingConfig>.instance.navEngine;
				}
				else if (attribute == "recyclePerc")
				{
					engine = MonoSingleton<BuildingConfig>.instance.recycleEngine;
				}
				else if (attribute == "schoolPerc")
				{
					engine = MonoSingleton<BuildingConfig>.instance.schoolEngine;
				}
				else if (attribute == "culturePerc")
				{
					// Culture follows whichever of the stadium and theatre engines has the higher
					// coverage, with the stadium winning ties; that engine's availability is then
					// checked like any other.
					engine = MonoSingleton<BuildingConfig>.instance.stadiumEngine;
					buildingPerc = MonoSingleton<BuildingConfig>.instance.stadiumEngine.coverPerc;
					if (MonoSingleton<BuildingConfig>.instance.theatreEngine.coverPerc > buildingPerc)
					{
						engine = MonoSingleton<BuildingConfig>.instance.theatreEngine;
					}
				}
				else if (attribute == "stadiumPerc")
				{
					engine = MonoSingleton<BuildingConfig>.instance.stadiumEngine;
				}
				else if (attribute == "theatrePerc")
				{
					engine = MonoSingleton<BuildingConfig>.instance.theatreEngine;
				}
				else
				{
					// Names with no branch here go to D.Err and are skipped without counting.
					D.Err("Attribute has not been programmed. Do it!!! '" + attribute + "'");
					continue;
				}
				
				if (engine == null || !engine.isAvailable)
				{
					continue;
				}
				buildingPerc = engine.coverPerc;
			}

			++numValidAttributes;
			
			// Example: importance 40 with coverage 0.75 gives 40*1.5 - 40 = 20; a negative
			// importance flips the sign, so full coverage then scores -40.
			valuePerc = importance * (buildingPerc + buildingPerc) - importance;
			
			// Only a favoured attribute that currently scores below zero is boosted. Example:
			// importance 50 with coverage 0.2 gives -30, times 4 is -120, which is clamped to
			// -100.
			if (attribute == electionPromiseAttr && valuePerc < 0f && importance > 0)
			{
				valuePerc *= 4f; // Election promises are important at election time
			}

			if (valuePerc < -100f)
			{
				valuePerc = -100f;
			}
			else if (valuePerc > 100f)
			{
				valuePerc = 100f;
			}

			attrValueTotal += valuePerc;
			
			_attributeValues[i] = valuePerc;
			fieldInfo = _systemType.GetField(attribute + "Happiness");
			fieldInfo.SetValue(this, valuePerc);

			if (Mathf.Abs(valuePerc) > extremeAttributePerc)
			{
				extremeAttributePerc = Mathf.Abs(valuePerc);
				_mostExtremeOpinion = attribute;
				_mostExtremeOpinionValue = valuePerc;
			}
		}
		if (numValidAttributes == 0)
		{
			return 0f;
		}
		
		// Example: scores of 20 and -60 average to -20, which scales to -0.2; with general
		// happiness at 0.9, the offset of -0.1 gives -0.3.
		happinessPerc = (attrValueTotal / numValidAttributes) * 0.01f;
		if (happinessPerc == 0f)
		{
			happinessPerc = _generalHappinessPerc - 1f;
		}
		else
		{
			happinessPerc += _generalHappinessPerc - 1f;
		}

		if (happinessPerc < -1f)
		{
			happinessPerc = -1f;
		}
		else if (happinessPerc > 1f)
		{
			happinessPerc = 1f;
		}

		return happinessPerc;
	}

	public void UpdateGeneralHappiness(float changePerc)
	{
		_generalHappinessPerc += changePerc;
	}

	/// <summary>
	/// Sets hasValues to whether any importance is nonzero, mayorPerc included; the scan runs from
	/// the last attribute back and stops at the first nonzero one.
	/// </summary>
	public void CheckImportanceValues()
	{
		for (int i = _attributes.Count, ilen = 0; i > ilen; i--)
		{
			string attribute = _attributes[i - 1];
			FieldInfo fieldInfo = _systemType.GetField(attribute);
			int importance = (int)fieldInfo.GetValue(this);
			if (importance != 0)
			{
				_hasValues = true;
				return;
			}
		}
		_hasValues = false;
	}

	private void CheckSpecialOpinionTimeout()
	{
		if (_specialOpinion == null)
		{
			return;
		}
		var percThroughGame = MonoSingleton<TimeManager>.instance.currentPercent;
		if (percThroughGame > _specialOpinion.timeoutPerc)
		{
			_specialOpinion = null;
			MonoSingleton<PeopleManager>.instance.RemoveSpecialOpinion(this);
		}
	}
}
