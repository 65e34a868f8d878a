/*
 * Decides whether a scripted incident, found by its string id, may be shown, and applies the
 * effects of the option the player picks. CheckIncidentPlayable runs first. It can rewrite the
 * incident's XML text (budget figures, prices, election option labels) and can start side effects
 * such as fires, crimes or tutorial GUI steps before it returns yes or no. Manipulate runs after a
 * choice is made, pushes random changes into the money, people, building and game singletons, and
 * then asks for one happiness recalculation. Three static flags link incidents to each other
 * across calls, and the election option list links the check to the later choice, so for that
 * incident the check must run before Manipulate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class IncidentManipulationManager
{
	/// <summary>
	/// Set by Manipulate when RICH_GUY_THREAT_2 is applied. Once it is true, CheckIncidentPlayable
	/// refuses RICH_GUY_SUPPORT. Cleared by Reset and kept across save and load.
	/// </summary>
	private static bool _hasRichGuyThreat2Triggered;
	/// <summary>
	/// Set by Manipulate for SAFER_ROADS_1. Once it is true, SAFER_ROADS no longer passes
	/// CheckIncidentPlayable.
	/// </summary>
	private static bool _hasSaferRoads1Triggered;
	/// <summary>
	/// Set when TUT_STP_13 passes CheckIncidentPlayable, not when it is applied. From then on
	/// TUT_STP_12 is refused, so the two steps can only come in one order.
	/// </summary>
	private static bool _hasTutStep13Triggered;
	/// <summary>
	/// Opinion keys behind the election incident's options, in option order, so index 0 backs
	/// option 1. ManipulateElectionMainIssueNode fills it and Manipulate reads it with optionIndex
	/// - 1.
	/// </summary>
	private static List<string> _electionPromiseList = new List<string>();

	/// <summary>
	/// Returns whether the incident in node may be played now. The check has side effects: several
	/// ids rewrite the node's text, and FIRE_SOMEWHERE and CRIME_SOMEWHERE start their event even
	/// though they always return true. Any id that matches neither switch falls through to the
	/// final return true.
	/// </summary>
	public static bool CheckIncidentPlayable(XMLNode node)
	{
		string id = node.GetValue("id._text");

		//
		// Manipulation
		//

		switch (id)
		{
		// The follow-up concert incident only appears once a recycling building exists.
		case "ARRANGE_AID_CONCERT_1":
			return MonoSingleton<BuildingManager>.instance.CheckBuildingBuilt(BUILDING_TYPE.RECYCLE);
		case "BUDGET_BETTER":
		case "BUDGET_WORSE":
			// bodyOriginal keeps the untouched template with its #BUDGET# placeholders. On first
			// use it is copied from body, and later calls start from that copy. They cannot start
			// from body, because its placeholders have already been replaced and there would be
			// nothing left to fill.
			string body = node.GetValue("bodyOriginal._text");
			if (body == null)
			{
				body = node.GetValue("body._text");
				node.SetTextValue("bodyOriginal", body);
			}
		
			float currentBudget = BudgetPage.currentBudget;
			float prevBudget = BudgetPage.prevBudget;		

			// Percentage change rounded to two decimals. For example, a current budget of 115.5
			// and a previous one of 110 give (1.05 - 1) * 100 = 5, which is shown as "5 %".
			double percentageChange = Math.Round((currentBudget / prevBudget - 1) * 100f, 2);

			// The budget is floored before formatting, so 1234.9 is passed to MoneyToString as
			// 1234.
			body = body.Replace("#BUDGET#", MoneyManager.MoneyToString(Mathf.FloorToInt(currentBudget)));
			body = body.Replace("#BUDGET_CHANGE#", percentageChange + " %");
			// The filled text goes into body, while bodyOriginal keeps the template for the next
			// call.
			node.SetTextValue("body", body);		

			return true;
		case "BUSINESS_BUILD":
			// Writes the current business price into the node as a negative cost, so a price of
			// 500 becomes "-500". The incident is offered only while no business building exists.
			node.SetTextValue("costIncome", "-" + MonoSingleton<BuildingConfig>.instance.businessEngine.newPrice);
			return !MonoSingleton<BuildingManager>.instance.CheckBuildingBuilt(BUILDING_TYPE.BUSINESS);
		case "CRIME_SOMEWHERE":
			// Picks a building from BuildingConfig and starts a crime there as a side effect of
			// the check. When no building is returned nothing starts, but the incident still
			// plays.
			Building criminalBuilding = MonoSingleton<BuildingConfig>.instance.GetBestStateBuilding();
			if (criminalBuilding)
			{
				criminalBuilding.StartCrime();
			}

			return true;
		case "ELECTION_MAIN_ISSUE":
			// Rewrites the option labels and refreshes _electionPromiseList, which Manipulate
			// later indexes with the chosen option.
			ManipulateElectionMainIssueNode(node);
			return true;
		case "EXTRA_CULTURE_SUPPORT":
			// Always refused, and a warning naming the id is logged each time it is checked.
			D.Warn("The incident will never be triggered since the system does not allow for building a stadium and a theatre: '" + id + "'.");
			return false;
		case "FIRE_SOMEWHERE":
			Building fireBuilding = MonoSingleton<BuildingConfig>.instance.GetBestStateBuilding();
			// Same pattern as CRIME_SOMEWHERE: a fire starts during the check if a building is
			// returned, and the incident plays either way.
			if (fireBuilding)
				fireBuilding.StartFire(false);
			return true;
		case "FLOOD":
			return true;
		case "RECYCLE":
			// Same price-and-absence rule as BUSINESS_BUILD, here for the recycling building.
			node.SetTextValue("costIncome", "-" + MonoSingleton<BuildingConfig>.instance.recycleEngine.newPrice);	
			return !MonoSingleton<BuildingManager>.instance.CheckBuildingBuilt(BUILDING_TYPE.RECYCLE);
		case "RICH_GUY_SUPPORT":
			// Blocked for good once RICH_GUY_THREAT_2 has been applied in Manipulate.
			return !_hasRichGuyThreat2Triggered;
		case "RICH_GUY_THREAT":
			// Only offered while income tax is above 35. Option 1 of this incident lowers the tax
			// by 5, so a rate of 40 drops to 35 and the incident stops qualifying.
			return MonoSingleton<MoneyManager>.instance.incomeTax > 35;
		case "SAFER_ROADS":
			// Blocked once SAFER_ROADS_1 has been applied.
			return !_hasSaferRoads1Triggered;
		case "SCHOOL_BUILD":
		case "SCHOOL_BUILD_FORCED":
			// Both school incidents share the same price text and the same rule: they are offered
			// only while no school has been built.
			node.SetTextValue("costIncome", "-" + MonoSingleton<BuildingConfig>.instance.schoolEngine.newPrice);
			return !MonoSingleton<BuildingManager>.instance.CheckBuildingBuilt(BUILDING_TYPE.SCHOOL);
		case "WANT_STADION":
			// Needs a theatre built and no stadium yet. Option 1 of this incident builds the
			// stadium, which then blocks it.
			return !MonoSingleton<BuildingManager>.instance.CheckBuildingBuilt(BUILDING_TYPE.CULTURE_STADIUM) && MonoSingleton<BuildingManager>.instance.CheckBuildingBuilt(BUILDING_TYPE.CULTURE_THEATRE);
		default:
			break;
		}

		//
		// Tutorial (ugh, should not be here...)
		//

		if (id.Contains("TUT_"))
		{
			// Any id containing TUT_ anywhere reaches this block. The step is recorded with
			// TutorialManager only in tutorial mode, but the switch below runs either way.
			if (MonoSingleton<GameManager>.instance.isTutorialMode)
			{
				MonoSingleton<TutorialManager>.instance.AddTutorialStep(id);
			}

			// TUT_ ids without a case here leave the block and are playable.
			switch (id)
			{
			case "TUT_STP_00_03_WELCOME":
				MonoSingleton<GuiManager>.instance.ShowTutorialBackButton(0f);
				return true;
			case "TUT_STP_14":
				// Only shown while tutorial mode is on.
				return MonoSingleton<GameManager>.instance.isTutorialMode;
			case "TUT_STP_17":
				MonoSingleton<GameManager>.instance.Pause(false, false);
				return true;
			
			case "TUT_STP_00_06_FINANCE":
				MonoSingleton<GuiManager>.instance.ShowTutorialSkipButton(0f);
				MonoSingleton<GuiManager>.instance.MoveTutorialButtons(0f);
				return true;
			case "TUT_STP_00_07_FINANCE":
				MonoSingleton<GuiManager>.instance.ShowTutorialBackButton(0f);
				MonoSingleton<GuiManager>.instance.ActivateBudgetAdvisor();
				return true;
			case "TUT_STP_00_09_FINANCE":
				MonoSingleton<GuiManager>.instance.ResetBudgetAdvisor();
				return true;
			case "TUT_STP_00_12_FINANCE":
				MonoSingleton<GuiManager>.instance.ShowCurrentPageCloseButton(0.3f);
				return true;
			case "TUT_STP_00_13_PR":
				MonoSingleton<GuiManager>.instance.MoveBackTutorialButtons(0.5f);
				return true;
			case "TUT_STP_00_14_PR":
				MonoSingleton<GuiManager>.instance.ActivatePRAdvisor();
				return true;
			case "TUT_STP_00_15_PR":
				MonoSingleton<GuiManager>.instance.ResetPRAdvisor();
				MonoSingleton<GuiManager>.instance.MoveTutorialButtons(0f);
				MonoSingleton<GuiManager>.instance.ShowCurrentPageCloseButton(0.8f);
				return true;
			case "TUT_STP_00_19_PR":
				MonoSingleton<GuiManager>.instance.MoveBackTutorialButtons(0.5f);
				return true;
			case "TUT_STP_12":
				// Refused once TUT_STP_13 has passed this check; see _hasTutStep13Triggered.
				return !_hasTutStep13Triggered;
			case "TUT_STP_13":
				// The flag is set inside the check, so TUT_STP_12 is blocked even if TUT_STP_13 is
				// never applied.
				_hasTutStep13Triggered = true;
				return true;
			case "TUT_BUDGET_1":
				return true;		
			case "TUT_NEW_BUDGET":
				// Only for players who did not choose the tutorial. Those who did get false here,
				// so the bubble is not enabled for them.
				if (MonoSingleton<GameManager>.instance.hasChosenTutorial)
				{
					return false;
				}
				
				MonoSingleton<GuiManager>.instance.EnableBudgetAdvisorBubble();
				
				return true;
			case "TUT_GENERATE_MONEY":
				// The reverse of TUT_NEW_BUDGET: only for players who chose the tutorial. It also
				// pauses tutorial mode and hides the GUI before it is played.
				if (!MonoSingleton<GameManager>.instance.hasChosenTutorial)
				{
					return false;
				}
				
				MonoSingleton<GameManager>.instance.PauseTutorialMode();
				MonoSingleton<GuiManager>.instance.HideGUIElements();
				
				return true;
			}
		}

		return true;
	}

	/// <summary>
	/// Applies the effects of a resolved incident. optionIndex is the 1-based option chosen. The
	/// default -1 matches no option branch, so incidents with per-option effects then apply none
	/// but still request the recalculation. Each random amount is drawn fresh on every call, and
	/// the += and -= offset edits build up across incidents instead of being set. Every call,
	/// whatever the id, sends an analytics event.
	/// </summary>
	public static void Manipulate(string id, int optionIndex = -1)
	{
		// Set by almost every incident branch so that happiness is recalculated once at the end.
		// The tutorial ids, YALLA, unmatched ids and the unchosen options of HAIR_DRESSER and
		// PHONE_LAUNCH leave it false.
		bool updatedHappiness = false;

		//
		// Manipulation
		//

		if (id == "ARRANGE_AID_CONCERT")
		{
			// A new random amount between the two bounds is drawn each time, so repeating the same
			// incident gives different results.
			MonoSingleton<HappinessManager>.instance.SetGeneralHappiness(UnityEngine.Random.Range(0.05f, 0.1f), -1);
			updatedHappiness = true;
		}
		else if (id == "ARRANGE_AID_CONCERT_1")
		{
			MonoSingleton<BuildingConfig>.instance.SetDeteriorateChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(-0.4f, -0.6f), -1);
			updatedHappiness = true;
		}
		else if (id == "ARRANGE_AID_CONCERT_2")
		{
			MonoSingleton<HappinessManager>.instance.SetGeneralHappiness(UnityEngine.Random.Range(-0.05f, -0.1f), -1);
			updatedHappiness = true;
		}
		else if (id == "ARRANGE_AID_CONCERT_3")
		{
			MonoSingleton<HappinessManager>.instance.SetGeneralHappiness(UnityEngine.Random.Range(-0.1f, -0.15f), 12);
			updatedHappiness = true;
		}
		else if (id == "BAD_GRADES")
		{
			// The integer Range excludes its upper bound, so this draws 0 to 100, which is 101
			// values. Option 1 succeeds on 0 to 50 (51 of 101, about half), option 2 on 0 to 20
			// (21 of 101) and option 3 on 0 to 80 (81 of 101). Other options, or a failed roll,
			// change nothing.
			int random = UnityEngine.Random.Range(0, 101);
			// && binds tighter than ||, so this reads as (option 1 and roll <= 50) or (option 2
			// and roll <= 20).
			if (optionIndex == 1 && random <= 50 || optionIndex == 2 && random <= 20)
			{
				MonoSingleton<MoneyManager>.instance.SetAvgWage(UnityEngine.Random.Range(0.03f, 0.06f), 24, 36);
			}
			else if (optionIndex == 3 && random <= 80)
			{
				MonoSingleton<MoneyManager>.instance.SetAvgWage(UnityEngine.Random.Range(-0.03f, -0.06f), 24, 36);
			}

			updatedHappiness = true;
		}
		else if (id == "BUILD_BRIDGE")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<BuildingConfig>.instance.SetDeteriorateChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(-0.4f, -0.6f), -1);
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.ENVIRONMENTALIST, UnityEngine.Random.Range(-0.05f, -0.15f));
				// Environmentalists get their own amount on the line above and are also passed in
				// this array to the general update. The same pairing recurs below wherever a
				// personality is given its own amount.
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(0.03f, 0.08f, 0.8f, new PERSONALITY_TYPE[] { PERSONALITY_TYPE.ENVIRONMENTALIST });
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.BUSINESS, UnityEngine.Random.Range(0.03f, 0.06f));
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.HOUSE_SQUARE, UnityEngine.Random.Range(0.03f, 0.06f));
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(0.03f, 0.08f, 0.8f);
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.BUSINESS, UnityEngine.Random.Range(0.03f, 0.06f));
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.HOUSE_SQUARE, UnityEngine.Random.Range(0.03f, 0.06f));
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.ENVIRONMENTALIST, UnityEngine.Random.Range(0.1f, 0.15f));
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.08f, -0.15f, 0.8f, new PERSONALITY_TYPE[] { PERSONALITY_TYPE.ENVIRONMENTALIST });
			}

			updatedHappiness = true;
		}
		else if (id == "BUILD_BRIDGE_2")
		{
			MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.01f, -0.05f, 0.6f, new PERSONALITY_TYPE[] { PERSONALITY_TYPE.ENVIRONMENTALIST });
			updatedHappiness = true;
		}
		else if (id == "BUSINESS_BUILD")
		{
			// Builds a business directly. After this, BUSINESS_BUILD fails its check because a
			// business exists.
			MonoSingleton<BuildingManager>.instance.AutoBuildBuilding(BUILDING_TYPE.BUSINESS);
			updatedHappiness = true;
		}
		else if (id == "CAMPAING_PHOTO")
		{
			MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(0.02f, 0.05f, 0.85f);
			MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(0.01f, 0.03f), -1);
			updatedHappiness = true;
		}
		else if (id == "CAMPAING_PHOTO_1")
		{
			MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.02f, -0.05f, 0.85f);
			MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(0.01f, 0.03f), -1);
			updatedHappiness = true;
		}
		else if (id == "CELEBRITY_CONCERT")
		{
			if (optionIndex == 1)
			{
				// mvaTaxOffsetPerc is changed in place with +=, so the value accumulates over
				// repeated incidents.
				MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc += UnityEngine.Random.Range(0.01f, 0.05f);
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.KID, UnityEngine.Random.Range(0.1f, 0.2f));
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.YOUTH, UnityEngine.Random.Range(0.1f, 0.2f));
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.KID, UnityEngine.Random.Range(-0.1f, -0.2f));
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.YOUTH, UnityEngine.Random.Range(-0.1f, -0.2f));
			}

			updatedHappiness = true;
		}
		else if (id == "CEREAL_CONTEST")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.01f, -0.06f, 0.8f);
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.HOSPITAL, UnityEngine.Random.Range(0.02f, 0.07f));
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.HOSPITAL, UnityEngine.Random.Range(0.02f, 0.07f));
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.HOSPITAL, UnityEngine.Random.Range(-0.02f, -0.07f));
			}

			updatedHappiness = true;
		}
		else if (id == "COLD_SCHOOL")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.SCHOOL, UnityEngine.Random.Range(-0.02f, -0.07f));
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.HOSPITAL, UnityEngine.Random.Range(-0.02f, -0.07f));
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.07f, -0.15f, 0.85f);
			}

			updatedHappiness = true;
		}
		else if (id == "COMPET_NO_PAY_VAT")
		{
			// Options 1 and 2 share the same effect.
			if (optionIndex == 1 || optionIndex == 2)
			{
				MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(-0.02f, -0.06f), -1);
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(0.02f, 0.06f), -1);
			}

			updatedHappiness = true;
		}
		else if (id == "COMPET_NO_PAY_VAT_1")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.01f, -0.04f, 0.5f);
				MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(-0.02f, -0.06f), -1);
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(0.07f, 0.15f), -1);
			}

			updatedHappiness = true;
		}
		else if (id == "CONTROL_UNDECLEARED" )
		{
			if (optionIndex == 1)
			{
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.01f, -0.04f, 0.5f);
				MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(-0.08f, -0.2f), -1);
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(-0.03f, -0.07f), -1);
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(0.1f, 0.2f), -1);
			}

			updatedHappiness = true;
		}
		else if (id == "DEVELOP_GAME")
		{
			if (optionIndex == 1)
			{
				// The range starts at -0f, so a draw here can mean no change at all.
				MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(-0f, -0.02f), -1);
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(-0.03f, -0.06f), -1);
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(-0.07f, -0.1f), -1);
			}

			updatedHappiness = true;
		}
		else if (id == "ELECTION_MAIN_ISSUE")
		{			
			// optionIndex is 1-based and _electionPromiseList is 0-based, so option 2 picks the
			// key stored at index 1. The list must have been filled by CheckIncidentPlayable for
			// this incident before the choice is applied.
			MonoSingleton<PeopleManager>.instance.electionPromiseAttribute = _electionPromiseList[optionIndex - 1];

			// Before period 3 the incident is rescheduled into the next period instead of being
			// removed; for example, period 1 gives "15/1/1/2". From period 3 on it is taken out of
			// the active incidents. IsRemovingIncident returns false for this id to match.
			if (MonoSingleton<TimeManager>.instance.currentPeriod < 3)
			{
				MonoSingleton<IncidentManager>.instance.UpdateIncidentTimeFromID(id, "15/1/1/" + (MonoSingleton<TimeManager>.instance.currentPeriod + 1));
			}
			else
			{
				MonoSingleton<IncidentManager>.instance.RemoveIncindentFromActive(id);
			}

			updatedHappiness = true;
		}
		else if (id == "ENVIROPLAST")
		{
			if (optionIndex == 2)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(-0.07f, -0.12f));
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.BUSINESS, UnityEngine.Random.Range(-0.03f, -0.06f));
			}

			updatedHappiness = true;
		}
		else if (id == "ENVIROPLAST_1")
		{
			MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.01f, -0.04f, 0.6f);
			updatedHappiness = true;
		}
		else if (id == "FACTORY_BANKRUPT")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc -= UnityEngine.Random.Range(0.03f, 0.05f);
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.BUSINESS, UnityEngine.Random.Range(-0.005f, -0.02f));
			}

			updatedHappiness = true;
		}
		else if (id == "FLOOD_2")
		{
			MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc += UnityEngine.Random.Range(0.01f, 0.05f);
			updatedHappiness = true;
		}
		else if (id == "FOOD_DUTY")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc += UnityEngine.Random.Range(0.01f, 0.03f);
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.04f, -0.09f, 0.75f);
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc -= UnityEngine.Random.Range(0.03f, 0.05f);
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.01f, -0.04f, 0.6f);
			}

			updatedHappiness = true;
		}
		else if (id == "FUNDING_PROTESTS")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.03f, -0.07f, 0.66f);
			}

			updatedHappiness = true;
		}
		else if (id == "GREAT_HOSPITAL")
		{
			MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.HOSPITAL, UnityEngine.Random.Range(0.06f, 0.12f));
			MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(0.07f, 0.12f, 0.5f);
			updatedHappiness = true;
		}
		else if (id == "HAIR_DRESSER")
		{
			if (optionIndex == 2)
			{
				// Only option 2 has an effect, and only that option requests the happiness
				// recalculation.
				MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(-0.07f, -0.1f), -1);
				updatedHappiness = true;
			}
		}
		else if (id == "HAIR_DRESSER_1")
		{
			// Unlike most svart jobs changes, this one passes 12 rather than -1 as its second
			// argument.
			MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(0.06f, 0.14f), 12);
			updatedHappiness = true;
		}
		else if (id == "HELP_NEW_BUSINESS")
		{
			if (optionIndex == 1)
			{
				// Option 1 raises both tax offsets and option 2 lowers both, each by its own
				// random draw.
				MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc += UnityEngine.Random.Range(0.005f, 0.01f);
				MonoSingleton<MoneyManager>.instance.incomeTaxOffsetPerc += UnityEngine.Random.Range(0.005f, 0.01f);
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc -= UnityEngine.Random.Range(0.01f, 0.04f);
				MonoSingleton<MoneyManager>.instance.incomeTaxOffsetPerc -= UnityEngine.Random.Range(0.01f, 0.04f);
			}

			updatedHappiness = true;
		}
		else if (id == "HOMELESS_1")
		{
			MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.FIRE_POLICE, UnityEngine.Random.Range(-0.06f, -0.12f));
			MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.04f, -0.08f, 0.6f);
			updatedHappiness = true;
		}
		else if (id == "HOSPITAL_CAPACITY")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.DOCTOR, UnityEngine.Random.Range(-0.1f, -0.15f));
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.UNION_LEADER, UnityEngine.Random.Range(-0.1f, -0.15f));
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.HOSPITAL, UnityEngine.Random.Range(0.06f, 0.12f));
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.HOSPITAL, UnityEngine.Random.Range(0.06f, 0.12f));
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.04f, -0.08f, 0.9f);
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.HOSPITAL, UnityEngine.Random.Range(-0.06f, -0.12f));
			}

			updatedHappiness = true;
		}
		else if (id == "INNOVATION_CONTEST")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc -= UnityEngine.Random.Range(0.01f, 0.03f);
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.BUSINESS, UnityEngine.Random.Range(0.01f, 0.03f));
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc -= UnityEngine.Random.Range(0.03f, 0.08f);
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.BUSINESS, UnityEngine.Random.Range(0.03f, 0.08f));
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc -= UnityEngine.Random.Range(0.08f, 0.14f);
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.BUSINESS, UnityEngine.Random.Range(0.08f, 0.14f));
			}

			updatedHappiness = true;
		}
		else if (id == "INNOVATION_CONTEST_1")
		{
			MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc -= UnityEngine.Random.Range(0.03f, 0.05f);
			MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.BUSINESS, UnityEngine.Random.Range(0.03f, 0.05f));
			updatedHappiness = true;
		}
		else if (id == "INTERNET_DOWN")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(0.1f, 0.17f, 0.7f);
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.1f, -0.15f, 0.7f);
				MonoSingleton<MoneyManager>.instance.incomeTaxOffsetPerc -= UnityEngine.Random.Range(0.02f, 0.05f);
				MonoSingleton<MoneyManager>.instance.businessTaxOffsetPerc -= UnityEngine.Random.Range(0.02f, 0.05f);
				// Option 3 lowers three separate tax offsets, each with its own random draw, on
				// top of the happiness loss.
				MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc -= UnityEngine.Random.Range(0.02f, 0.05f);
			}

			updatedHappiness = true;
		}
		else if (id == "LARGE_CONFERENCE")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc += UnityEngine.Random.Range(0.02f, 0.05f);
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.YOUTH, UnityEngine.Random.Range(-0.1f, -0.2f));
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.04f, -0.08f, 0.6f, new PERSONALITY_TYPE[] { PERSONALITY_TYPE.YOUTH });
			}

			updatedHappiness = true;
		}
		else if (id == "LARGE_CONFERENCE_1")
		{
			if (optionIndex == 2)
			{
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(0.02f, 0.04f, 0.6f);
			}

			updatedHappiness = true;
		}
		else if (id == "MANY_SENIORS")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.01f, -0.03f, 0.75f);
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.PENSIONEER, UnityEngine.Random.Range(-0.1f, -0.2f));
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.TEACHER, UnityEngine.Random.Range(-0.1f, -0.2f));
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.1f, -0.2f, 0.1f, new PERSONALITY_TYPE[] { PERSONALITY_TYPE.TEACHER });
			}

			updatedHappiness = true;
		}
		else if (id == "MANY_SENIORS_2")
		{
			MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.01f, -0.03f, 0.75f);
			updatedHappiness = true;
		}
		else if (id == "MUCH_CRIME")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.FIRE_POLICE, UnityEngine.Random.Range(0.05f, 0.08f));
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(0.03f, 0.09f, 0.75f);
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.BUSINESS, UnityEngine.Random.Range(0.03f, 0.05f));
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.FIRE_POLICE, UnityEngine.Random.Range(0.05f, 0.08f));
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.BUSINESS, UnityEngine.Random.Range(0.03f, 0.05f));
			}
			else if (optionIndex == 3)
			{
				// Option 3 is a coin flip. The values 51 to 100 are 50 of the 101 possible draws,
				// so the coverage gain happens just under half the time.
				if (UnityEngine.Random.Range(0, 101) > 50)
				{
					MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.FIRE_POLICE, UnityEngine.Random.Range(0.05f, 0.08f));
				}
			}
			else if (optionIndex == 4)
			{
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.1f, -0.2f, 0.75f);
			}

			updatedHappiness = true;
		}
		else if (id == "MUCH_TRASH")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(-0.03f, -0.09f));
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(-0.005f, -0.03f));
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(0.01f, 0.6f));
			}

			updatedHappiness = true;
		}
		else if (id == "PAINT_NAV_2")
		{
			MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.03f, -0.09f, 0.5f);
			MonoSingleton<GameManager>.instance.SetSvartJobsChange(UnityEngine.Random.Range(0.04f, 0.08f), -1);
			updatedHappiness = true;
		}
		else if (id == "PHONE_LAUNCH")
		{
			if (optionIndex == 1 )
			{
				MonoSingleton<MoneyManager>.instance.mvaTaxOffsetPerc += UnityEngine.Random.Range(0.06f, 0.12f);
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.HOUSE_SQUARE, UnityEngine.Random.Range(0.03f, 0.06f));
				// Only option 1 requests the recalculation; other options change nothing.
				updatedHappiness = true;
			}
		}
		else if (id == "PHONE_LAUNCH_1")
		{
			MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.1f, -0.2f, 0.75f);
			updatedHappiness = true;
		}	
		else if (id == "PUBLIC_TRANS_PRICES")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.PENSIONEER, UnityEngine.Random.Range(0.05f, 0.1f));
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.YOUTH, UnityEngine.Random.Range(0.05f, 0.1f));
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.PENSIONEER, UnityEngine.Random.Range(-0.05f, -0.1f));
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.YOUTH, UnityEngine.Random.Range(0.05f, 0.1f));
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.PENSIONEER, UnityEngine.Random.Range(0.05f, 0.1f));
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.YOUTH, UnityEngine.Random.Range(-0.05f, -0.1f));
			}
			else if (optionIndex == 4)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.PENSIONEER, UnityEngine.Random.Range(-0.05f, -0.1f));
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.YOUTH, UnityEngine.Random.Range(-0.05f, -0.1f));
			}

			updatedHappiness = true;
		}
		else if (id == "RECYCLE")
		{
			if (optionIndex == 1)
			{
				// Options 1 and 2 both build a recycling building and raise its coverage. Only
				// option 1 also raises general happiness.
				MonoSingleton<BuildingManager>.instance.AutoBuildBuilding(BUILDING_TYPE.RECYCLE);
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(0.03f, 0.06f));
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(0.05f, 0.1f, 0.75f);
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<BuildingManager>.instance.AutoBuildBuilding(BUILDING_TYPE.RECYCLE);
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(0.03f, 0.06f));
			}
			else if (optionIndex == 3 || optionIndex == 4)
			{
				// Options 3 and 4 share one negative effect, and RECYCLE_3 and RECYCLE_4 below
				// apply the same pair of calls.
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(-0.03f, -0.06f));
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.03f, -0.5f, 0.5f);
			}

			updatedHappiness = true;
		}
		else if (id == "RECYCLE_3")
		{
			MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.03f, -0.5f, 0.5f);
			MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(-0.03f, -0.06f));
			updatedHappiness = true;
		}
		else if (id == "RECYCLE_4")
		{
			MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.03f, -0.5f, 0.5f);
			MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(-0.03f, -0.06f));
			updatedHappiness = true;
		}
		else if (id == "RETIREMENT_HOME")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.PENSIONEER, UnityEngine.Random.Range(0.05f, 0.1f));
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.DOCTOR, UnityEngine.Random.Range(0.05f, 0.1f));
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.PENSIONEER, UnityEngine.Random.Range(0.05f, 0.1f));
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.DOCTOR, UnityEngine.Random.Range(0.05f, 0.1f));

				// The option's cost comes from the incident's own XML rather than from a constant.
				// The option list is indexed with optionIndex - 1, so option 2 reads the second
				// option node.
				XMLNode node = MonoSingleton<IncidentManager>.instance.GetIncidentNode(id);
				XMLNodeList optionNodes = node.GetNodeList("options.option");
				node = (XMLNode)optionNodes[optionIndex - 1];
				string costIncome = node.GetValue("costIncome._text");
				
				// An option without a costIncome element skips the money change. A value that is
				// present is parsed as a whole number, so "-300" gives -300, and passed with 3 to
				// AddOtherCostIncome.
				if (costIncome != null)
				{
					MonoSingleton<MoneyManager>.instance.AddOtherCostIncome(int.Parse(costIncome), 3);
				}
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.PENSIONEER, UnityEngine.Random.Range(-0.05f, -0.1f));
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.DOCTOR, UnityEngine.Random.Range(-0.05f, -0.1f));
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.HOUSE_SQUARE, UnityEngine.Random.Range(-0.03f, -0.06f));
			}

			updatedHappiness = true;
		}
		else if (id == "RICH_GUY_CONTROL")
		{
			if (optionIndex == 2)
			{
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.05f, -0.1f, 0.6f, new PERSONALITY_TYPE[] { PERSONALITY_TYPE.POSH_MAN });
			}

			updatedHappiness = true;
		}
		else if (id == "RICH_GUY_MOVES_IN")
		{
			// Activates the POSH_MAN person and raises totalIncomeOffsetPerc by a fixed 0.1.
			// RICH_GUY_THREAT_2 later lowers the same value by 0.15.
			MonoSingleton<PeopleManager>.instance.ActivatePerson(PERSONALITY_TYPE.POSH_MAN);
			MonoSingleton<MoneyManager>.instance.totalIncomeOffsetPerc += 0.1f;
			updatedHappiness = true;
		}
		else if (id == "RICH_GUY_SUPPORT")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(0.02f, 0.04f, 0.6f);
			}

			updatedHappiness = true;
		}
		else if (id == "RICH_GUY_THREAT")
		{
			if (optionIndex == 1)
			{
				// A fixed cut of 5 to the income tax that RICH_GUY_THREAT compares against 35.
				MonoSingleton<MoneyManager>.instance.incomeTax -= 5;
			}

			updatedHappiness = true;
		}
		else if (id == "RICH_GUY_THREAT_2")
		{
			// Setting the flag here blocks RICH_GUY_SUPPORT in CheckIncidentPlayable from now on.
			_hasRichGuyThreat2Triggered = true;
			MonoSingleton<MoneyManager>.instance.totalIncomeOffsetPerc -= 0.15f;
			MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.BUSINESS, UnityEngine.Random.Range(-0.03f, -0.06f));
			updatedHappiness = true;
		}
		else if (id == "SAFER_ROADS_1")
		{
			// Keeps SAFER_ROADS from being offered again.
			_hasSaferRoads1Triggered = true;
			MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.1f, -0.2f, 0.8f);
			updatedHappiness = true;
		}
		else if (id == "SCHOOL_BUILD")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<BuildingManager>.instance.AutoBuildBuilding(BUILDING_TYPE.SCHOOL);
			}

			updatedHappiness = true;
		}
		else if (id == "SCHOOL_BUILD_FORCED")
		{
			// Builds a school whatever the option. After this, neither school incident passes its
			// check.
			MonoSingleton<BuildingManager>.instance.AutoBuildBuilding(BUILDING_TYPE.SCHOOL);
			updatedHappiness = true;
		}
		else if (id == "SCHOOL_IMPROVEMENT")
		{
			// Options 1 to 3 raise school coverage and option 4 lowers it.
			if (optionIndex == 1 || optionIndex == 2 || optionIndex == 3)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.SCHOOL, UnityEngine.Random.Range(0.02f, 0.07f));
			}
			else if (optionIndex == 4)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.SCHOOL, UnityEngine.Random.Range(-0.02f, -0.07f));
			}

			updatedHappiness = true;
		}
		else if (id == "SCHOOL_OR_STADION")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.KID, UnityEngine.Random.Range(0.03f, 0.06f));
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(0.03f, 0.06f, 0.4f, new PERSONALITY_TYPE[] { PERSONALITY_TYPE.KID });
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.KID, UnityEngine.Random.Range(0.03f, 0.06f));
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.YOUTH, UnityEngine.Random.Range(0.03f, 0.06f));
				// This person is named by a string rather than a PERSONALITY_TYPE value, and the
				// general update below lists it in its own string array next to the three types.
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness("FOOTBALL_SUPPORTER", UnityEngine.Random.Range(0.03f, 0.06f));
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.TEACHER, UnityEngine.Random.Range(-0.03f, -0.06f));
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.02f, -0.04f, 0.4f, new PERSONALITY_TYPE[] { PERSONALITY_TYPE.KID, PERSONALITY_TYPE.YOUTH, PERSONALITY_TYPE.TEACHER }, new string[] { "FOOTBALL_SUPPORTER"});
			}

			updatedHappiness = true;
		}
		else if (id == "STRIKE")
		{
			// A temporary MVA change with 12 as its second argument, unlike the direct edits to
			// mvaTaxOffsetPerc above.
			MonoSingleton<MoneyManager>.instance.SetTemporaryMvaChange(UnityEngine.Random.Range(0.02f, 0.05f), 12);
			updatedHappiness = true;
		}
		else if (id == "SUBWAY")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.HOUSE_SQUARE, UnityEngine.Random.Range(0.02f, 0.07f));
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(0.02f, 0.07f));
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(0.02f, 0.06f, 0.85f);
			}
			else if (optionIndex == 3)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(-0.02f, -0.07f));
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.02f, -0.06f, 0.85f);
			}

			updatedHappiness = true;
		}
		else if (id == "UPGRADE_FIRESTATION")
		{
			if (optionIndex == 1 || optionIndex == 2)
			{
				// Changes the static PoliceEngine.targetPerc rather than a singleton: options 1
				// and 2 lower it and option 3 raises it.
				PoliceEngine.targetPerc -= UnityEngine.Random.Range(0.1f, 0.15f);
			}
			else if (optionIndex == 3)
			{
				PoliceEngine.targetPerc += UnityEngine.Random.Range(0.04f, 0.1f);
			}

			updatedHappiness = true;
		}
		else if (id == "WANT_STADION")
		{
			if (optionIndex == 1)
			{
				// Building the stadium makes WANT_STADION fail its check from now on.
				MonoSingleton<BuildingManager>.instance.AutoBuildBuilding(BUILDING_TYPE.CULTURE_STADIUM);
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.KID, UnityEngine.Random.Range(-0.08f, -0.15f));
				MonoSingleton<PeopleManager>.instance.UpdatePersonGeneralHappiness(PERSONALITY_TYPE.YOUTH, UnityEngine.Random.Range(-0.08f, -0.15f));
				MonoSingleton<PeopleManager>.instance.UpdateGeneralHappiness(-0.08f, -0.15f, 0.4f, new PERSONALITY_TYPE[] { PERSONALITY_TYPE.KID, PERSONALITY_TYPE.YOUTH });
			}

			updatedHappiness = true;
		}
		else if (id == "WATER_POLLUTION")
		{
			if (optionIndex == 1)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(-0.02f, -0.07f));
			}
			else if (optionIndex == 2)
			{
				MonoSingleton<BuildingConfig>.instance.SetCoverageChange(BUILDING_TYPE.RECYCLE, UnityEngine.Random.Range(0.02f, 0.07f));
			}

			updatedHappiness = true;
		}
		else if (id == "WORLD_CONFLICTS")
		{
			MonoSingleton<MoneyManager>.instance.SetTemporaryMvaChange(UnityEngine.Random.Range(0.08f, 0.12f), 12);
			updatedHappiness = true;
		}

		//
		// Tutorial (ugh, should not be here...)
		//

		else if (id == "YALLA")
		{
			// Do nothing.
		}
		else if (id.Contains("TUT_"))
		{
			// Only the tutorial ids listed here do anything. Other TUT_ ids pass straight on to
			// the analytics call.
			if (id == "TUT_PLAY_TUTORIAL")
			{
				if (optionIndex == 1)
				{
					// Choosing the tutorial sets both isTutorialMode and hasChosenTutorial.
					// hasChosenTutorial is the flag that TUT_NEW_BUDGET and TUT_GENERATE_MONEY
					// test in CheckIncidentPlayable.
					MonoSingleton<GameManager>.instance.isTutorialMode = true;
					MonoSingleton<GameManager>.instance.hasChosenTutorial = true;
					MonoSingleton<BuildingManager>.instance.SetTutorialMode(true);
					MonoSingleton<GuiManager>.instance.ShowTutorialSkipButton(0.6f);
					MonoSingleton<GuiManager>.instance.UpdatePopAdvisorHappiness(1f);
				}
				else if (optionIndex == 2)
				{
					// Declining stops the intro and destroys the TutorialManager.
					MonoSingleton<GameManager>.instance.StopTutorialIntro(true);
					MonoSingleton<TutorialManager>.instance.Destroy();
				}
			}
			else if (id == "TUT_STP_00_21_OPPONENT")
			{
				MonoSingleton<GuiManager>.instance.UpdateBudgetAdvisorHappiness(0.01f, false);
				MonoSingleton<GuiManager>.instance.MoveTutorialButtons(0f);
				MonoSingleton<GuiManager>.instance.ShowGUIElements(0.2f);
				MonoSingleton<GameManager>.instance.isGamePlayTutorialMode = true;
				MonoSingleton<GameManager>.instance.Pause(false, false);
			}
			else if (id == "TUT_STP_13")
			{
				// TUT_STP_13 has already set _hasTutStep13Triggered when it passed
				// CheckIncidentPlayable; this branch only resumes tutorial play.
				MonoSingleton<GameManager>.instance.PlayTutorialMode();
			}
			else if (id == "TUT_STP_17")
			{
				MonoSingleton<GameManager>.instance.StopTutorialIntro(true);
			}
			else if (id == "TUT_STP_9")
			{
				MonoSingleton<GuiManager>.instance.HideTutorialBackButton(false);
			}
			else if (id == "TUT_BUDGET_END")
			{
				MonoSingleton<GuiManager>.instance.ReEnableBudgetPage();
			}
			else if (id == "TUT_NEW_BUDGET")
			{
				MonoSingleton<GuiManager>.instance.ResetBudgetAdvisorBubble();
			}
			else if (id == "TUT_GENERATE_MONEY_3")
			{
				MonoSingleton<GuiManager>.instance.ShowGUIElements(0.2f);
				MonoSingleton<GameManager>.instance.Play();
			}
		}

		//
		// Analytics tracking
		//

		Analytics.gua.sendEventHit("Incident", "Completed", id, optionIndex);

		// Runs once after the analytics event and only when a branch asked for it, so all the
		// changes above feed into one recalculation: CalculateHappiness first, then
		// CalculateOpinionatedPeopleHappiness.
		if (updatedHappiness)
		{
			MonoSingleton<PeopleManager>.instance.CalculateHappiness(true, -1);
			MonoSingleton<PeopleManager>.instance.CalculateOpinionatedPeopleHappiness(false);
		}
	}

	/// <summary>
	/// Tells the caller whether a handled incident should be dropped. It returns true for every id
	/// except ELECTION_MAIN_ISSUE, which Manipulate itself reschedules or removes depending on the
	/// period.
	/// </summary>
	public static bool IsRemovingIncident(string id)
	{
		if (id == "ELECTION_MAIN_ISSUE")
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Clears the three cross-incident flags so that RICH_GUY_SUPPORT, SAFER_ROADS and TUT_STP_12
	/// become available again. Any new flag needs adding here and to both save methods.
	/// </summary>
	public static void Reset()
	{
		_hasRichGuyThreat2Triggered = false;
		_hasSaferRoads1Triggered = false;
		_hasTutStep13Triggered = false;
	}

	/// <summary>
	/// Writes the flags under an IncidentManipulationManager object in the save JSON. The key names
	/// must match the ones read in LoadGameValues.
	/// </summary>
	public static void SaveGameValues(SimpleJSON.JSONNode node)
	{
		node["IncidentManipulationManager"]["hasRichGuyThreat2Triggered"].AsBool = _hasRichGuyThreat2Triggered;
		node["IncidentManipulationManager"]["hasSaferRoads1Triggered"].AsBool = _hasSaferRoads1Triggered;
		node["IncidentManipulationManager"]["hasTutStep13Triggered"].AsBool = _hasTutStep13Triggered;
	}

	/// <summary>
	/// Reads back the same three keys that SaveGameValues writes, overwriting the current flags.
	/// </summary>
	public static void LoadGameValues(SimpleJSON.JSONNode node)
	{
		_hasRichGuyThreat2Triggered = node["IncidentManipulationManager"]["hasRichGuyThreat2Triggered"].AsBool;
		_hasSaferRoads1Triggered = node["IncidentManipulationManager"]["hasSaferRoads1Triggered"].AsBool;
		_hasTutStep13Triggered = node["IncidentManipulationManager"]["hasTutStep13Triggered"].AsBool;
	}
	
	/// <summary>
	/// Fills the first three option nodes of the election incident with labels for the strongest
	/// opinions, and records each opinion key in _electionPromiseList at the same position. Entries
	/// whose key is svartArbeidPerc are skipped and the loop bound grows by one, so three options
	/// are still filled. Example: keys A, svartArbeidPerc, B, C go i = 0 to A in slot 0, i = 1
	/// skipped with the bound raised to 4, i = 2 to B in slot 1, i = 3 to C in slot 2.
	/// </summary>
	private static void ManipulateElectionMainIssueNode(XMLNode node)
	{
		Dictionary<string, float> electionIssues = MonoSingleton<PeopleManager>.instance.GetStrongestOpinionsList(true);

		int totalOptions = 3;
		int optionCount = 0;

		for (int i = 0; i < totalOptions; i++)
		{
			// ElementAt walks the dictionary from the start on each pass, so the order
			// GetStrongestOpinionsList produces decides which issues are offered. It throws if the
			// dictionary runs out of entries before three options are filled.
			KeyValuePair<string, float> kvp = electionIssues.ElementAt(i);

			// The undeclared work issue is never offered; look one entry further instead.
			if (kvp.Key == "svartArbeidPerc")
			{
				totalOptions++;
				continue;
			}

			XMLNodeList optionNodes = node.GetNodeList("options.option");
			// optionCount, not i, indexes the option nodes, so a skipped entry leaves no gap. The
			// node needs at least three option children.
			XMLNode optionNode = (XMLNode)optionNodes[optionCount];
			
			string electionFocusArea = MonoSingleton<GuiTextManager>.instance.GetElectionFocusArea(kvp.Key);
			// The label shown to the player comes from GuiTextManager for the opinion key, while
			// the raw key itself goes into the list below.
			optionNode.SetTextValue("label", electionFocusArea);

			// An existing slot is overwritten in place and the list grows only on first use, so it
			// never holds more than three keys and slot order always matches option order.
			if (_electionPromiseList.Count > optionCount)
			{
				_electionPromiseList[optionCount] = kvp.Key;
			}
			else
			{
				_electionPromiseList.Add(kvp.Key);
			}

			optionCount++;
		}
	}
}
