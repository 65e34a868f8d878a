/*
 * Builds the election result screen from one win or loss flag: Setup colours and fills the title,
 * writes a remark into each advisor's bubble, hides the stars not earned and labels the button.
 * Every text comes from GuiTextManager, keyed by the "win" or "loose" keyword. On a loss the
 * remarks draw on unbuilt required buildings; otherwise they draw on the people's strongest
 * opinions. Setup stores _hasWon, which the helpers and CloseComplete read, so Setup must run
 * before the page closes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ElectionResultPage : Page
{
	private const string KEYWORD_WIN = "win";
	/// <summary>
	/// Used as the loss keyword exactly as spelled, since it is the key handed to the text lookups.
	/// </summary>
	private const string KEYWORD_LOOSE = "loose";

	public Color titleBgColourWin;
	public Color titleBgColourLoose;

	/// <summary>
	/// Set by Setup and read by SetupAdvisorOpinions, SetupCharactersHappiness, SetupStars and
	/// CloseComplete.
	/// </summary>
	private bool _hasWon;

	protected override void Start()
	{
		base.Start();
	}

	public void Setup(bool hasWon)
	{
		if(!_hasStarted)
			Start();

		_hasWon = hasWon;
		string keyword = KEYWORD_WIN;

		if(!_hasWon)
			keyword = KEYWORD_LOOSE;

		// Titles
		Transform bg = transform.Find("Title/Background");
		bg.GetComponent<Renderer>().material.color = titleBgColourWin;
		if(!_hasWon)
			bg.GetComponent<Renderer>().material.color = titleBgColourLoose;

		tk2dTextMesh title = transform.Find("Title/Text Title").GetComponent<tk2dTextMesh>();
		title.text = GuiTextManager.instance.GetElectionResultTitle(keyword);
		// maxChars is sized to the text so the mesh can hold the whole string.
		title.maxChars = title.text.Length;

		// Advisors Text Bubbles
		SetupAdvisorOpinions(keyword);
		SetupStars(keyword);

		// Button
		tk2dTextMesh btn = transform.Find("Button Standard/Text").GetComponent<tk2dTextMesh>();
		tk2dTextMesh btnShadow = transform.Find("Button Standard/Shadow").GetComponent<tk2dTextMesh>();
		btnShadow.text = btn.text = GuiTextManager.instance.GetElectionResultButtonLabel(keyword);
		btnShadow.maxChars = btn.maxChars = btn.text.Length;
	}

	protected override void CloseComplete()
	{
		// A win continues to the budget page for the current period; a loss opens the game
		// complete page with hasWon false.
		if(_hasWon)
		{
			// Continue with game at next level
			GuiManager.instance.OpenBudgetPage(TimeManager.instance.currentPeriod, false);
		}
		else
		{
			// Retry
			GuiManager.instance.OpenGameCompletePage(false);
		}

		base.CloseComplete();
	}

	/// <summary>
	/// Fills both advisor bubbles. On a loss with exactly one unbuilt required building, one
	/// advisor names that building and the other gives an opinion remark from below. With two or
	/// more missing, both name a different building and the method returns early. After a win, or a
	/// loss with nothing missing, both remarks come from opinion attributes.
	/// </summary>
	private void SetupAdvisorOpinions(string keyword)
	{
		// Calculate requirements
		bool needsBudget = false;
		bool needsPR = false;
		if(!_hasWon)
		{
			List<BUILDING_TYPE> missingRequirements = CheckRequirements();
			int total = missingRequirements.Count;
			if(total == 1)
			{
				bool isBudget = false;
				needsBudget = true;

				int outcome = Random.Range(0, 101);
				// Random.Range with ints excludes the upper bound, so outcome is 0..100 and
				// 51..100 (50 of 101 values) lands here. With outcome 70 the building remark goes
				// to the Budget advisor and needsPR gives the PR advisor the opinion remark; with
				// 30 it is the other way round.
				if(outcome > 50)
				{
					needsBudget = false;
					needsPR = true;
					isBudget = true;
				}
				BUILDING_TYPE needsBuilding = missingRequirements[0];
				string reason = GuiTextManager.instance.GetElectionResultReasonMissingBuilding(keyword, needsBuilding.ToString(), isBudget);
				SetupCharacterBubble(reason, isBudget);
			}
			else if(total > 1)
			{
				// The first two entries of this list index missingRequirements, and flipping
				// isBudget sends the second remark to the other advisor.
				List<int> uniqueRandomList = Development.Random.UniqueRandomList(0, total - 1);
				bool isBudget = false;

				int outcome = Random.Range(0, 101);
				if(outcome > 50)
					isBudget = true;

				BUILDING_TYPE needsBuilding = missingRequirements[uniqueRandomList[0]];
				string reason = GuiTextManager.instance.GetElectionResultReasonMissingBuilding(keyword, needsBuilding.ToString(), isBudget);
				SetupCharacterBubble(reason, isBudget);

				isBudget = !isBudget;
				needsBuilding = missingRequirements[uniqueRandomList[1]];
				reason = GuiTextManager.instance.GetElectionResultReasonMissingBuilding(keyword, needsBuilding.ToString(), isBudget);
				SetupCharacterBubble(reason, isBudget);

				SetupCharactersHappiness();
				// Returns here because both bubbles already hold building remarks, and the opinion
				// section would overwrite one.
				return;
			}
		}

		// Keys are taken by position in the dictionary's enumeration order; the last branch reads
		// two keys, so it needs at least two.
		Dictionary<string, float> sorted = PeopleManager.instance.GetStrongestOpinionsList(true);
		int opinionTotal = sorted.Keys.Count;
		if(needsBudget)
		{
			string reason = GuiTextManager.instance.GetElectionResultReasonFromAttribute(keyword, sorted.ElementAt(0).Key, true);
			SetupCharacterBubble(reason, true);
		}
		else if(needsPR)
		{
			string reason = GuiTextManager.instance.GetElectionResultReasonFromAttribute(keyword, sorted.ElementAt(0).Key, false);
			SetupCharacterBubble(reason, false);
		}
		else
		{
			// Select positive or negative examples from list
			string reasonProp = sorted.ElementAt(0).Key;
			string reasonWeak = sorted.ElementAt(1).Key;
			// A loss uses the first two keys, a win the last two; with five keys a win reads
			// indices 4 and 3.
			if(_hasWon)
			{
				// Pick from end instead
				reasonProp = sorted.ElementAt(opinionTotal - 1).Key;
				reasonWeak = sorted.ElementAt(opinionTotal - 2).Key;
			}

			bool isBudget = false;
			int outcome = Random.Range(0, 101);
			if(outcome > 50)
				isBudget = true;

			// Setup props
			string reason = GuiTextManager.instance.GetElectionResultReasonFromAttribute(keyword, reasonProp, isBudget);
			SetupCharacterBubble(reason, isBudget);

			// Setup faults
			isBudget = !isBudget;
			reason = GuiTextManager.instance.GetElectionResultReasonFromAttribute(keyword, reasonWeak, isBudget);
			SetupCharacterBubble(reason, isBudget);
		}

		SetupCharactersHappiness();
	}

	/// <summary>
	/// Lists, in array order, the required buildings of the level just played that are not built.
	/// currentPeriod minus one picks the array: 2 selects level 2, 3 selects level 3 and any other
	/// value level 1.
	/// </summary>
	private List<BUILDING_TYPE> CheckRequirements()
	{
		List<BUILDING_TYPE> missing = new List<BUILDING_TYPE>();
		int period = TimeManager.instance.currentPeriod - 1;
		BUILDING_TYPE[] requirements = BuildingManager.instance.requiredBuildingsLevel1;
		if(period == 2)
		{
			requirements = BuildingManager.instance.requiredBuildingsLevel2;
		}
		else if(period == 3)
		{
			requirements = BuildingManager.instance.requiredBuildingsLevel3;
		}

		int size = requirements.Length;
		for(int i = 0; i < size; i++)
		{
			BUILDING_TYPE requirement = requirements[i];
			bool isBuilt = BuildingManager.instance.CheckBuildingBuilt(requirement);
			if(!isBuilt)
			{
				missing.Add(requirement);
			}
		}

		return missing;
	}

	private void SetupCharacterBubble(string text, bool isBudget)
	{
		SimpleTextBubble bubble = null;
		// isBudget true targets the Budget advisor's bubble, false the PR advisor's.
		if(isBudget)
			bubble = transform.Find("Advisor Budget/Text Bubble").GetComponent<SimpleTextBubble>();
		else
			bubble = transform.Find("Advisor PR/Text Bubble").GetComponent<SimpleTextBubble>();

		bubble.Setup(text);
	}

	private void SetupCharactersHappiness()
	{
		Character character = transform.Find("Advisor Budget/Character").GetComponent<Character>();
		character.Setup();
		if(_hasWon)
			character.SetHappiness("Happy");
		else
			character.SetHappiness("Disgruntled");

		character = transform.Find("Advisor PR/Character").GetComponent<Character>();
		character.Setup();
		if(_hasWon)
			character.SetHappiness("Happy");
		else
			character.SetHappiness("Disgruntled");
	}

	/// <summary>
	/// With currentPeriod 3 the count is 2 and the ordinal "second". After a loss it drops to 1, so
	/// Star 2 and Star 3 are hidden and #CURRENT_PERIOD# reads 1.
	/// </summary>
	private void SetupStars(string keyword)
	{
		// Setup levels / stars
		int currentPeriod = TimeManager.instance.currentPeriod - 1;
		if(currentPeriod < 0) currentPeriod = 0;
		string levelOrdinal = "first";
		if(currentPeriod == 2)
		{
			levelOrdinal = "second";
		}
		else if(currentPeriod == 3)
		{
			levelOrdinal = "third";
		}

		if(!_hasWon)
			currentPeriod--;

		// Clamped again because a loss at the first period would otherwise give -1.
		if(currentPeriod < 0) currentPeriod = 0;
		for(int i = (currentPeriod + 1); i <= 3; i++)
		{
			Transform star = transform.Find("Star Banner/Star " + i);
			star.gameObject.SetActive(false);
		}

		string subtitle = GuiTextManager.instance.GetElectionResultStarsSubtitle(keyword, levelOrdinal);
		subtitle = subtitle.Replace("#CURRENT_PERIOD#", currentPeriod.ToString());
		subtitle = subtitle.Replace("#NUM_PERIODS#", 3.ToString());

		tk2dTextMesh levelMesh = transform.Find("Star Banner/Text Subtitle").GetComponent<tk2dTextMesh>();
		levelMesh.text = subtitle;
		levelMesh.maxChars = subtitle.Length;
	}

	private void NextClick()
	{
		Close();
	}
}
