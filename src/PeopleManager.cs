using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class PeopleManager : MonoSingleton<PeopleManager>
{
    public const float FIRST_PERIOD_OFFSET = 0.3f;
	public const float SECOND_PERIOD_OFFSET = 0.2f;
	public const float THIRD_PERIOD_OFFSET = 0.1f;

	// Public
	// NBNB This can NOT be editor serialized (unless you fork the PeopleList first).
	[Tooltip("NBNB Do NOT edit!! This list is exposed for editing via the Editor window 'PeopleList'.")]
	public List<Personality> archetypes = new List<Personality> 
	{ 
		new AnnePersonality(), 
		new BureaucratPersonality(), 
		new DoctorPersonality(), 
		new EnvironmentalistPersonality(), 
		new FiremanPersonality(), 
		new JournalistPersonality(), 
		new LabourerBlackPersonality(), 
		new LabourerWhitePersonality(), 
		new MerchantPersonality(), 
		new PolicemanPersonality(), 
		new PoshManPersonality(), 
		new PoshWomanPersonality(), 
		new TeacherPersonality(), 
		new VillainPersonality(),
		new UnionLeaderPersonality(), 
		new OpponentPersonality(), 
		new MayorMalePersonality(), 
		new MayorFemalePersonality(),
		new PRAdvisorPersonality(),
		new FinanceAdvisorPersonality()
	};

	// Public SERIALIZED
	public int numActivePeople;

	// Public HIDDEN
	public List<Personality> allPeople = new List<Personality>(); // This has all of the Personalities, including those marked as not being active.

	// Private
	private List<string> _electionPromises = new List<string>();

	private float        _currentHappiness;

	private Dictionary<Personality, float>             _sortedDict;
	private Dictionary<Personality, float>             _peopleHappiness       = new Dictionary<Personality, float>();

	private List<Personality>                          _activePeople          = new List<Personality>(); // This only has the Personalities who are actually 'active' (since only a sampling of Personalities are active per map).

	private List<Personality>                          _currentOpinionatedPeople;
	private Dictionary<PERSONALITY_TYPE, List<Personality>> _peopleByPersonalityType = new Dictionary<PERSONALITY_TYPE, List<Personality>>();
	private Dictionary<string, Personality>            _peopleByID            = new Dictionary<string, Personality>();
	private List<Personality>                          _specialOpinions       = new List<Personality>();

	private float                                      _lastCalculateHappinessTimePercent = -1f;

	private float                                      _quizFirstHappinessOffset;
	private float                                      _quizSecondHappinessOffset;
	private float                                      _quizThirdHappinessOffset;

	// Accessors
	#region ACCESSORS
	public float currentHappiness {
		get {
			return _currentHappiness;
		}
	}

	public string electionPromiseAttribute {
		set {
			_electionPromises.Add (value);
		}
	}
	#endregion

	#region INIT
	public override void Init()
	{
		_electionPromises.Add (null);

		if (MonoSingleton <SaveGameManager>.instance.isLoadingGame)
		{
			LoadGameValues (MonoSingleton <SaveGameManager>.instance.cityJSON);
		}
		else 
		{
			_activePeople = new List<Personality>();
			_activePeople.AddRange (archetypes);

			if (numActivePeople < 7) { // Minimum of 7 is needed because we have 7 person categories (engineer, mayor, etc...).
				numActivePeople = 7;
			}

			if (numActivePeople < allPeople.Count) {
				// Break down the people FILE into lists of PERSONALITY_TYPE. 
				// We need each category (engineer, mayor, etc...) represented. We can do this because we know what the PERSONALITY_TYPE are before hand.
				Dictionary <PERSONALITY_TYPE, List <int>> people = new Dictionary <PERSONALITY_TYPE, List <int>>();
				List <int> peopleLeft = new List <int>();

				int numTotalPeople = allPeople.Count;

				Personality personality;
				PERSONALITY_TYPE pt;
				for (int a = 0; a < numTotalPeople; a++)
				{
					personality = allPeople [a];

					if (personality.id == "FOOTBALL_SUPPORTER" || personality.id == "THEATER_FAN")
					{
						_activePeople.Add (personality);
					}
					else
					{
						pt = personality.type;
						List <int> p = null;
						if (!people.ContainsKey (pt)) {
							p = new List <int>();
						} else {
							p = people [pt];
						}
						p.Add (a);
						people [pt] = p;

						peopleLeft.Add (a);
					}
				}

				foreach (KeyValuePair <PERSONALITY_TYPE, List <int>> pair in people)
				{
					List <int> p = pair.Value;
					int randomIndexFromCategory = UnityEngine.Random.Range (0, p.Count);
					int randIndex = p [randomIndexFromCategory];
					_activePeople.Add (allPeople [randIndex]);

					peopleLeft.Remove (randIndex);
				}

				numTotalPeople = numActivePeople - people.Count - 2; // The 2 from 'FOOTBALL_SUPPORTER' and 'THEATER_FAN'.
				for (int a = 0; a < numTotalPeople; a++)
				{
					int randomIndex = UnityEngine.Random.Range (0, peopleLeft.Count);
					_activePeople.Add (allPeople [peopleLeft [randomIndex]]); 
					peopleLeft.RemoveAt (randomIndex);
				}
			}
			else 
			{
				int numTotalPeople = allPeople.Count;
				for (int a = 0; a < numTotalPeople; a++)
				{
					Personality personality = allPeople [a];
					_activePeople.Add (personality);
				}
			}
		}

		InitData ();
	}
	#endregion INIT

	private void InitData ()
	{
		// Break down the people into actual lists of PERSONALITY_TYPE. 
		PERSONALITY_TYPE[] values = (PERSONALITY_TYPE[])Enum.GetValues (typeof (PERSONALITY_TYPE));
		int length = values.Length;
		for (int a = 0; a < length; a++)
		{
			PERSONALITY_TYPE value = values [a];

			// Create a PERSONALITY_TYPE category in the 'personality by type' list.
			_peopleByPersonalityType [value] = new List <Personality> ();
		}

		int numActivePeople = _activePeople.Count;
		for (int a = 0; a < numActivePeople; a++)
		{
			Personality personality = _activePeople [a];
			personality.isActive = true;
			personality.CheckImportanceValues ();

			PERSONALITY_TYPE pt = personality.type;
			List <Personality> p = _peopleByPersonalityType [pt];
			p.Add (personality);

			_peopleByID [personality.id] = personality;
		}
	}

	public void AddSpecialOpinion (XMLNode node, int numDaysActive = 90) 
	{
		if (node == null) { return; }

		string opinionText = node.GetValue ("text._text");
		if (opinionText == null || opinionText.Length == 0) { return; }

		PERSONALITY_TYPE pt;
		string personality = node.GetValue ("personality._text");
		if (personality == "mayor") {
			if (MonoSingleton <SettingsManager>.instance.chosenGender == GENDER.MALE )
			{
				pt = PERSONALITY_TYPE.MAYOR_MALE;
			}
			else
			{
				pt = PERSONALITY_TYPE.MAYOR_FEMALE;
			}
		} else {
			pt = (PERSONALITY_TYPE)Enum.Parse (typeof (PERSONALITY_TYPE), personality.ToUpper ());
		}

		List <Personality> pc = _peopleByPersonalityType [pt];
		int num = pc.Count;
		if (num > 0)
		{
			int ind = 0;
			if (num > 1)
			{
				ind = UnityEngine.Random.Range (0, num);
			}
			Personality p = pc [ind];
			p.SetSpecialOpinion (opinionText, node.GetValue ("happiness._text"), numDaysActive);
			_specialOpinions.Add (p);
		}
		else
		{
			D.Warn ("Trying to add a special opinion to a personality that doesn't exist: '" + pt + "'.");
		}
	}

	public void RemoveSpecialOpinion (Personality personality)
	{
		int numSpecialOps = _specialOpinions.Count;
		for (int a = 0; a < numSpecialOps; a ++)
		{
			Personality p = _specialOpinions [a];
			if (p == personality) {
				_specialOpinions.RemoveAt (a);
				break;
			}
		}
	}

	public bool CheckIfHappinessUpdateIsNeeded ()
	{
		if (_lastCalculateHappinessTimePercent == MonoSingleton <TimeManager>.instance.currentPercent) {
			return false;
		}

		return true;
	}

	public void CalculateHappiness (bool isCalculatingCoverage = true, int currentPeriod = -1)
	{
		_lastCalculateHappinessTimePercent = MonoSingleton <TimeManager>.instance.currentPercent;

		if (isCalculatingCoverage) {
			MonoSingleton <BuildingConfig>.instance.CalculateBuildingCoverage (MonoSingleton <GameManager>.instance.population);
		}

		float numPeopleHappiness = 0f;
		int numPeople = 0;

		if (currentPeriod == -1) {
			currentPeriod = MonoSingleton <TimeManager>.instance.currentPeriod - 1;
		}

		// Loop over all the people.
		// We do not set people to null for those that are not supposed to be active this map (because we need those people in future loaded files once we have preferences or run to the end of the game).
		Personality personality;
		int numActivePeople = _activePeople.Count;
		for (int a = 0; a < numActivePeople; a++)
		{
			personality = _activePeople [a];
			if (!personality.hasValues) { 
				continue; 
			} // NBNB NOTE -- Temporary while I don't have opinions for each person.
			if (!personality.isActiveFromTheStart) { continue; }

			string electionPromisesText = null;
			if (currentPeriod < _electionPromises.Count)
			{
				electionPromisesText = _electionPromises [currentPeriod];
			}

			float personalityHappiness = personality.CalculateHappiness (electionPromisesText);
			numPeopleHappiness += personalityHappiness;
			numPeople++;

			if (_peopleHappiness.ContainsKey (personality)) {
				_peopleHappiness [personality] = personalityHappiness;
			}
			else {
				_peopleHappiness.Add (personality, personalityHappiness);
			}
		}
			
		_currentHappiness = numPeopleHappiness / numPeople;

		if (currentPeriod == 0) {
			_currentHappiness += FIRST_PERIOD_OFFSET;
		} else if (currentPeriod == 1) {
			_currentHappiness += SECOND_PERIOD_OFFSET;
		} else if (currentPeriod == 2) {
			_currentHappiness += THIRD_PERIOD_OFFSET;
		}

		if (currentPeriod == 0) {
			_currentHappiness += _quizFirstHappinessOffset;
		} else if (currentPeriod == 1) {
			_currentHappiness += _quizSecondHappinessOffset;
		} else if (currentPeriod == 2) {
			_currentHappiness += _quizThirdHappinessOffset;
		}

		MonoSingleton <GuiManager>.instance.UpdatePeopleHappiness (_currentHappiness);
		SortPeopleByHappiness ();
	}

	private void SortPeopleByHappiness ()
	{
		List <KeyValuePair <Personality, float>> peopleHappinessList = _peopleHappiness.ToList ();
		peopleHappinessList.Sort (delegate (KeyValuePair <Personality, float> firstPair, KeyValuePair <Personality, float> nextPair) {
			return firstPair.Value.CompareTo (nextPair.Value);
		});

		_sortedDict = peopleHappinessList.ToDictionary (keyItem => keyItem.Key, valueItem => valueItem.Value);	
	}

	public void CalculateOpinionatedPeopleHappiness (bool isDebugging = false)
	{
		List <Personality> opinionatedPeople = new List <Personality>();
		_currentOpinionatedPeople = opinionatedPeople; // Reset.
		
		CheckSpecialOpinionsForTimeout ();
		Dictionary <string, bool> peopleAdded = new Dictionary <string, bool>();

		// Run thru special people first.
		int numSpecialOps = _specialOpinions.Count;
		if (numSpecialOps > 0)
		{
			int startIndSpec = 0;
			if (numSpecialOps > 5)
			{
				startIndSpec = numSpecialOps - 5;
			}

			for (int a = startIndSpec; a < numSpecialOps; a ++)
			{
				Personality p = _specialOpinions [a];

				if (peopleAdded.ContainsKey (p.id) && peopleAdded [p.id]) { continue; }

				peopleAdded [p.id] = true;
				opinionatedPeople.Add (p);

				if (isDebugging) {
					D.Log ("id, happiness = " + p.id + ", " + p.happinessPerc);
				}
			}
		}

		if (isDebugging) {
			D.Log ("==============================");
		}

		int indHappy = 0;
		int indUnhappy = _sortedDict.Count () - 1;

		int numNonSpecialOps = 5 - numSpecialOps;
		for (int a = 0; a < numNonSpecialOps; a++)
		{ 
			KeyValuePair <Personality, float> keyValuePairHappy = _sortedDict.ElementAt (indHappy);
			KeyValuePair <Personality, float> keyValuePairUnhappy = _sortedDict.ElementAt (indUnhappy);
			Personality personalityHappy = keyValuePairHappy.Key;
			Personality personalityUnhappy = keyValuePairUnhappy.Key;

			if (isDebugging) {
				D.Log ("1. id = " + personalityHappy.id + ", " + personalityHappy.mostExtremeOpinion + ", " +  keyValuePairHappy.Value);
			}
			if (isDebugging) {
				D.Log ("2. id = " + personalityUnhappy.id + ", " + personalityUnhappy.mostExtremeOpinion + ", " + keyValuePairUnhappy.Value);
			}

			// Check for special opinions here.
			if (!personalityHappy.hasValues || !personalityHappy.isActiveFromTheStart || 
				(peopleAdded.ContainsKey (personalityHappy.id) && peopleAdded [personalityHappy.id])) // Don't allow duplicate people.
			{ 
				indHappy++;
				numNonSpecialOps++;
			}
			else if (!personalityHappy.hasValues || !personalityHappy.isActiveFromTheStart ||
					(peopleAdded.ContainsKey (personalityUnhappy.id) && peopleAdded [personalityUnhappy.id])) // Don't allow duplicate people.
			{ 
				indUnhappy--;
				numNonSpecialOps++;
			}
			else
			{
				bool isHappiestLovedThenHappy = false;

				if (Mathf.Abs (keyValuePairHappy.Value) == Mathf.Abs (keyValuePairUnhappy.Value))
				{
					int randIfHappiestLovedThenHappy = UnityEngine.Random.Range (0, 101);
					if (randIfHappiestLovedThenHappy < 50)
					{
						isHappiestLovedThenHappy = true;
					}
				}
				else if (keyValuePairHappy.Value < 0 && Mathf.Abs (keyValuePairHappy.Value) >= Mathf.Abs (keyValuePairUnhappy.Value))
				{
					isHappiestLovedThenHappy = true;
				}

				if (isHappiestLovedThenHappy)
				{
					peopleAdded [personalityHappy.id] = true;
					opinionatedPeople.Add (personalityHappy);

					indHappy++;

					if (isDebugging) {
						D.Log ("id, happiness = " + personalityHappy.id + ", " + personalityHappy.happinessPerc);
					}
				}	
				else
				{
					peopleAdded [personalityUnhappy.id] = true;
					opinionatedPeople.Add (personalityUnhappy);

					indUnhappy--;

					if (isDebugging) {
						D.Log ("id, happiness = " + personalityUnhappy.id + ", " + personalityUnhappy.happinessPerc);
					}
				}
			}
		}

		SetAdvisorPercent (opinionatedPeople);
	}

	public List <Personality> GetOpinionatedPeople (bool isDebugging = false)
	{
		CalculateOpinionatedPeopleHappiness (isDebugging);
		return _currentOpinionatedPeople;
	}


	public Dictionary <string, float> GetStrongestOpinionsList (bool isIgnoringRatioPercentages = false)
	{
		Dictionary <string, float> strongestOpinionsMap = new Dictionary<string, float>();

		Personality personality;
		int numPeople = _activePeople.Count;
		for (int a = 0; a < numPeople; a++)
		{
			personality = _activePeople [a];
			if (!personality.hasValues) { continue; } // NBNB NOTE -- Temporary while I don't have opinions for each person.
			if (!personality.isActiveFromTheStart) { continue; }

			int numValues = Personality.attributes.Count;
			for (int b = 0; b < numValues; b++)
			{
				string id = Personality.attributes [b];

				if (isIgnoringRatioPercentages && id == "ratioBusinessHousePerc") {
					continue;
				}

				FieldInfo field = Personality.systemType.GetField ((id + "Happiness"));
				float value = (float)field.GetValue (personality);
				if (value == -100f) { continue; }

				if (strongestOpinionsMap.ContainsKey (id)) {
					strongestOpinionsMap [id] += value;
				} else {
					strongestOpinionsMap.Add (id, value);
				}
			}
		}

		strongestOpinionsMap = Sort.SortDictionaryByValue (strongestOpinionsMap);

		return strongestOpinionsMap;
	}

	public void ActivatePerson (PERSONALITY_TYPE type)
	{
		if (_peopleByPersonalityType.ContainsKey (type)) {
			List <Personality> pc = _peopleByPersonalityType [type];
			Personality p = pc.FirstOrDefault ();
			if (p != null) {
				p.isActiveFromTheStart = true;
				return;
			}
		} 

		D.Warn ("Trying to activate a person that doesn't exist in the city: '" + type + "'.");
	}
	
	public void UpdatePersonGeneralHappiness (PERSONALITY_TYPE type, float changePerc)
	{
		if (!_peopleByPersonalityType.ContainsKey (type)) {
			return;
		}

		List <Personality> pc = _peopleByPersonalityType [type];
		Personality personality;
		int numPeople = pc.Count;
		for (int a = 0; a < numPeople; a++)
		{
			personality = pc [a];
			personality.UpdateGeneralHappiness (changePerc);
		}
	}

	public void UpdatePersonGeneralHappiness (string id, float changePerc)
	{
		if (!_peopleByID.ContainsKey (id)) {
			return;
		}

		Personality p = _peopleByID [id];
		p.UpdateGeneralHappiness (changePerc);
	}

	public void UpdateGeneralHappiness (float minChange, float maxChange, float chanceOfChangePerc, PERSONALITY_TYPE[] excludes = null, string[] excludeIDs = null)
	{
		Personality personality;
		int numPeople = _activePeople.Count;
		for (int a = 0; a < numPeople; a++)
		{
			personality = _activePeople [a];
			if (!personality.hasValues) { continue; } // NBNB NOTE -- Temporary while I don't have opinions for each person.
			if (!personality.isActiveFromTheStart) { continue; }

			float percChance = UnityEngine.Random.Range (0.0f, 1.0f);
			if (percChance > chanceOfChangePerc) {
				continue;
			}

			bool isExcluding = false;

			if (excludes != null) 
			{
				int numExcludes = excludes.Count ();
				for (int b = 0; b < numExcludes; b++) {
					PERSONALITY_TYPE type = excludes [b];

					if (personality.type == type) {
						isExcluding = true;
						break;
					}
				}
			}

			if (!isExcluding && excludeIDs != null) 
			{
				int numExcludes = excludeIDs.Count ();
				for (int b = 0; b < numExcludes; b++) {
					string id = excludeIDs [b];

					if (personality.id == id) {
						isExcluding = true;
						break;
					}
				}
			}

			if (!isExcluding) {
				personality.UpdateGeneralHappiness (UnityEngine.Random.Range (minChange, maxChange));
			}
		}
	}

	// This named 'GetPersonalityByID' instead of 'GetPersonById' so that we can grep it easier.
	public Personality GetPersonalityByID (string id)
	{
		Personality archetype = null;


		if (id == "MAYOR")
		{
			PERSONALITY_TYPE pt = PERSONALITY_TYPE.MAYOR_FEMALE;
			if( MonoSingleton <SettingsManager>.instance.chosenGender == GENDER.MALE ) {
				pt = PERSONALITY_TYPE.MAYOR_MALE;
			}

			int numArchetypes = archetypes.Count;
			for (int a = 0; a < numArchetypes; a++)
			{
				archetype = archetypes [a];
				if (archetype.type == pt) {
					return archetype;
				}
			}
		}

		int num = archetypes.Count;
		for (int a = 0; a < num; a++)
		{
			archetype = archetypes [a];
			if (archetype.id == id) {
				return archetype;
			}
		}
			
		num = allPeople.Count;
		for (int a = 0; a < num; a++)
		{
			archetype = allPeople [a];
			if (archetype.id == id) {
				return archetype;
			}
		}

		return null;
	}

	public void SetQuizHappinessOffset (bool hasWon)
	{
		int period = MonoSingleton <TimeManager>.instance.currentPeriod - 1;
		if (period == 0)
		{
			if (hasWon) 
			{
				_quizFirstHappinessOffset = 0.04f;
			}
			else
			{
				_quizFirstHappinessOffset = -0.04f;
			}
		}
		else if (period == 1)
		{
			if (hasWon) {
				_quizSecondHappinessOffset = 0.08f;
			}
			else {
				_quizSecondHappinessOffset = -0.08f;
			}
		}
		else if (period == 2)
		{
			if (hasWon) {
				_quizThirdHappinessOffset = 0.12f;
			}
			else {
				_quizThirdHappinessOffset = -0.12f;
			}
		}
	}

	#region SAVE LOAD

	public void SaveGameValues (SimpleJSON.JSONNode node)
	{
		node ["PeopleManager"] ["lastCalculateHappinessTimePercent"].AsFloat = _lastCalculateHappinessTimePercent;

		node ["PeopleManager"] ["quizFirstHappinessOffset"].AsFloat = _quizFirstHappinessOffset;
		node ["PeopleManager"] ["quizSecondHappinessOffset"].AsFloat = _quizSecondHappinessOffset;
		node ["PeopleManager"] ["quizThirdHappinessOffset"].AsFloat = _quizThirdHappinessOffset;

		// Promises (Note 'null' gets saved as 'null' inside the SimpleJson).
		int num = _electionPromises.Count;
		for (int a = 0; a < num; a++) {
			string promise = _electionPromises [a];
			if (promise == null) {
				promise = "null";
			}
			node ["PeopleManager"] ["electionPromises"] [a] = promise;
		}

		num = _activePeople.Count;
		for (int a = 0; a < num; a++) {
			node ["PeopleManager"] ["activePeople"] [a] = _activePeople [a].id;
		}
	}

	private void LoadGameValues (SimpleJSON.JSONNode node)
	{
		_lastCalculateHappinessTimePercent = node ["PeopleManager"] ["lastCalculateHappinessTimePercent"].AsFloat;

		_quizFirstHappinessOffset = node ["PeopleManager"] ["quizFirstHappinessOffset"].AsFloat;
		_quizSecondHappinessOffset = node ["PeopleManager"] ["quizSecondHappinessOffset"].AsFloat;
		_quizThirdHappinessOffset = node ["PeopleManager"] ["quizThirdHappinessOffset"].AsFloat;
	
		// Promises.
		int num = node ["PeopleManager"] ["electionPromises"].Count;
		for (int a = 0; a < num; a++) {
			string promise = node ["PeopleManager"] ["electionPromises"] [a];

			if (promise == "null") {
				promise = null;
			}

			if (a < _electionPromises.Count) {
				_electionPromises [a] = promise;
			}
			else {
				_electionPromises.Add (promise);
			}
		}

		_activePeople = new List <Personality> ();

		num = node ["PeopleManager"] ["activePeople"].Count;
		for (int a = 0; a < num; a++) {
			Personality p = GetPersonalityByID(node ["PeopleManager"] ["activePeople"] [a]);
			_activePeople.Add (p);
		}
	}
		
	#endregion
	

	// Private

	private void SetAdvisorPercent (List <Personality> people)
	{
		float perc = 0.0f;
		int numPeople = people.Count;
		for (int a = 0; a < numPeople; a++) 
		{
			Personality personality = people [a];
			SpecialOpinion specialOpinion = personality.GetSpecialOpinion ();
			if (specialOpinion != null)
			{
				perc += specialOpinion.happinessPerc;
			}
			else
			{
				perc += personality.mostExtremeOpinionValue * 0.01f;
			}
		}

		MonoSingleton <GuiManager>.instance.UpdatePopAdvisorHappiness (perc / numPeople);
	}

	private void CheckSpecialOpinionsForTimeout ()
	{
		int numSpecialOps = _specialOpinions.Count;
		for (int a = numSpecialOps - 1; a >= 0; a--)
		{
			Personality personality = _specialOpinions [a];
			personality.GetSpecialOpinion ();
		}
	}
}
