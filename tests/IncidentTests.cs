/*
 * Starts the City scene, either steps through the tutorial or skips it, and raises incidents by ID
 * to check each popup type. The checks cover each popup's text, its buttons, its money effects,
 * the people's opinions and the news that follows. City leaves a running game after four Speed
 * clicks, so each wait is game time at that speed. Trigger calls IncidentManager.TriggerIncident
 * directly and gives the popup two seconds to open. Money is checked both in MoneyManager, floored
 * to whole units, and as the top bar formats it, so each effect is seen in the state and on
 * screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The incidents from the City's start: the tutorial, each popup type with its buttons and effects, and the schedule.
public class IncidentTests
{
	private const string GUI = "/Root/GUI/";

	// A city with the tutorial skipped, at ten times speed; the incident is opened as the game's own code does.
	private static void City()
	{
		Game.ToCity();
		Game.SkipTutorial();
		Game.Run("click /Root/GUI/TopBar/Button Speed", "click /Root/GUI/TopBar/Button Speed", "click /Root/GUI/TopBar/Button Speed",
			"click /Root/GUI/TopBar/Button Speed");
	}

	private static void Trigger(string id)
	{
		MonoSingleton<IncidentManager>.instance.TriggerIncident(id, null);
		Game.Run("wait 2");
	}

	private static int Money()
	{
		// Money is a float; flooring makes 1999.6 read as 1999, matching the whole units that the
		// top bar shows.
		return Mathf.FloorToInt(MonoSingleton<MoneyManager>.instance.money);
	}

	private static void AssertTopBarMoney(int money)
	{
		// The whole screen dump is the failure message, so a failed check shows what the top bar
		// had instead.
		Assert.True(Game.Screen().Contains("TopBar/Money/Text: " + MoneyManager.MoneyToString(money)), Game.Screen());
	}

	private static string Opinion(PERSONALITY_TYPE type)
	{
		PeopleManager people = MonoSingleton<PeopleManager>.instance;
		// Archetypes are searched before all people; the first person of the type with a special
		// opinion wins, and null means none has one.
		foreach (Personality p in people.archetypes.Concat(people.allPeople)) {
			if (p.type == type && p.GetSpecialOpinion() != null) {
				return p.GetSpecialOpinion().text;
			}
		}
		return null;
	}

	[Fact]
	public void TheTutorialStartsAfterTheAppointmentAndItsSkipButtonLetsTheCityPlay()
	{
		Game.ToCity();
		Assert.Equal("Spent på hva den nye ordføreren får til!", Opinion(PERSONALITY_TYPE.TEACHER));	// the silent START_OPINION_1
		Game.Run("wait 2");
		// The news of the appointment opens by itself within two seconds of entering the city.
		Assert.Contains("News Popup(Clone)/Text Title: KARI ER NY ORDFØRER!", Game.Screen());
		Game.Run("click /Root/GUI/News Popup(Clone)/Close Button", "wait 3");
		Assert.Contains("Dilemma Popup(Clone)/Text Title: Vil du ha en innføring?", Game.Screen());
		Game.Run("click /Root/GUI/Dilemma Popup(Clone)/Button Standard", "wait 3");
		Assert.Contains("Text Body: Velkommen, Kari!", Game.Screen());
		Game.Run("click /Root/GUI/Tutorial Popup(Clone)/Popup Holder/Button Standard", "wait 3");
		Assert.Contains("Text Body: For å bli gjenvalgt", Game.Screen());
		// The Back button returns to the previous tutorial step, so the welcome text is shown
		// again.
		Game.Run("click /Root/GUI/Tutorial Back Button", "wait 3");
		Assert.Contains("Text Body: Velkommen, Kari!", Game.Screen());
		Game.Run("click /Root/GUI/Tutorial Skip Button", "wait 2");
		// No popup of any kind is left on screen after the skip.
		Assert.DoesNotContain("Popup(Clone)", Game.Screen());
		Assert.True(MonoSingleton<GameManager>.instance.hasFinishedTutorial);
		Assert.True(MonoSingleton<GameManager>.instance.isPlaying);
	}

	// The whole tutorial: the advisors, then the business district built, worn down, maintained, upgraded and downgraded
	[Fact]
	public void TheTutorialsStepsEndInsideItsFirstMonthAndTheClockRunsOn()
	{
		// next advances a tutorial popup and ok confirms an info popup; both are reused for every
		// step below.
		string next = "click " + GUI + "Tutorial Popup(Clone)/Popup Holder/Button Standard", ok = "click " + GUI + "Info Popup(Clone)/Button Standard";
		string business = "/City/Buildings/Period 1/Building - 3.3 Business District 1/Collider", panel = "click " + GUI + "Building Panel(Clone)/Button ";
		Game.ToCity();
		Game.Run("wait 2", "click /Root/GUI/News Popup(Clone)/Close Button", "wait 3", "click /Root/GUI/Dilemma Popup(Clone)/Button Standard", "wait 3",
			next, "wait 2", next, "wait 2", "click /Root/GUI/Popularity Advisor Popup/Icon", "wait 3", "click /Root/GUI/Lineup Page(Clone)/Button Close Red",
			"wait 3", next, "wait 2", next, "wait 2", ok, "wait 2", ok, "wait 2", "click /City/Buildings/Period 1/New Building - 3.3 Business District 1/Collider",
			"wait 2", "click /Root/GUI/Choose Building Panel(Clone)/Button Item 1", "wait 2", "click " + business, "wait 2");
		Assert.Contains("Info Popup(Clone)/Button Standard/Text: Start tiden", Game.Screen());
		Game.Run(ok, "wait 8");
		Assert.Contains("Info Popup(Clone)/Text Title: Vedlikehold", Game.Screen());
		// Maintenance is clicked once per game second, up to ten times, until the tutorial moves
		// on to its upgrade step.
		for (int i = 0; i < 10 && !Game.Screen().Contains("Text Title: Oppgrader"); i++) {
			Game.Run(panel + "Maintenance", "wait 1");
		}
		Game.Run(panel + "Upgrade", "wait 2", panel + "Downgrade", "wait 4");
		Assert.Contains("Info Popup(Clone)/Text Title: Klar til start!", Game.Screen());
		// Every tutorial step has run while the date still reads January; the later wait 30 shows
		// the clock running on into February.
		Assert.Contains("TopBar/Text Date: januar 2015", Game.Screen());
		Game.Run(ok, "wait 10", next, "wait 2", next, "wait 30");
		Assert.False(MonoSingleton<GameManager>.instance.isTutorialMode);
		Assert.Contains("TopBar/Text Date: februar 2015", Game.Screen());
	}

	[Fact]
	public void SayingNoToTheTutorialStartsTheYear()
	{
		Game.ToCity();
		Game.Run("wait 2", "click /Root/GUI/News Popup(Clone)/Clicker", "wait 3", "click /Root/GUI/Dilemma Popup(Clone)/Button Standard Red", "wait 2");
		Assert.DoesNotContain("Popup(Clone)", Game.Screen());
		Assert.True(MonoSingleton<GameManager>.instance.isPlaying);
		Assert.False(MonoSingleton<GameManager>.instance.hasChosenTutorial);
	}

	// Time brings the first incident of the schedule; its choice sets it again for the next period.
	[Fact]
	public void TheFirstIncidentComesOnItsDayAsTimePasses()
	{
		City();
		// At 9 seconds the campaign ultimatum has not come, and by 11 it has, so its scheduled day
		// falls between the two.
		Game.Run("wait 9");
		Assert.DoesNotContain("Valgkampen", Game.Screen());
		Game.Run("wait 2");
		Assert.Contains("Ultimatum Popup(Clone)/Text Title: Valgkampen", Game.Screen());
		Assert.Contains("TopBar/Text Date: april 2015", Game.Screen());
		// An open incident pauses the game until it is answered.
		Assert.False(MonoSingleton<GameManager>.instance.isPlaying);
		// An option must be chosen before Button Standard confirms; closing the popup resumes
		// play.
		Game.Run("click /Root/GUI/Ultimatum Popup(Clone)/Options/Option 2", "wait 1", "click /Root/GUI/Ultimatum Popup(Clone)/Button Standard", "wait 2");
		Assert.DoesNotContain("Valgkampen", Game.Screen());
		Assert.True(MonoSingleton<GameManager>.instance.isPlaying);
	}

	[Fact]
	public void AnInfoCostsItsSumOnOKAndItsNewsFollowsAMonthLater()
	{
		City();
		int money = Money();
		Trigger("FLOOD");
		Assert.Contains("Info Popup(Clone)/Text Title: Flom!", Game.Screen());
		Assert.Contains("Info Popup(Clone)/Text Consequence: Opprydding koster - $ 2 000", Game.Screen());
		// The half-second wait shows that the cost reaches the top bar when OK is clicked.
		Game.Run("click /Root/GUI/Info Popup(Clone)/Button Standard", "wait 0.5");
		AssertTopBarMoney(money - 2000);
		Game.Run("wait 2");
		// Still no news 2.5 seconds after OK; it has arrived by 4.5 seconds.
		Assert.DoesNotContain("BYEN BYGGER OPP IGJEN", Game.Screen());
		Game.Run("wait 2");
		Assert.Contains("News Popup(Clone)/Text Title: BYEN BYGGER OPP IGJEN", Game.Screen());
		Game.Run("wait 2", "click /Root/GUI/News Popup(Clone)/Clicker", "wait 1");
		Assert.DoesNotContain("Popup(Clone)", Game.Screen());
	}

	[Fact]
	public void ADilemmaWaitsComesBackAndTakesYesOrNo()
	{
		City();
		int money = Money();
		Trigger("INTERNET_DOWN");
		Assert.Contains("Dilemma Popup(Clone)/Text Title: Nettet er nede!", Game.Screen());
		float taxOffset = MonoSingleton<MoneyManager>.instance.incomeTaxOffsetPerc;
		// The grey button puts the dilemma off: it closes, lowers incomeTaxOffsetPerc, and comes
		// back within four seconds.
		Game.Run("click /Root/GUI/Dilemma Popup(Clone)/Button Standard Grey", "wait 2");
		Assert.DoesNotContain("Nettet er nede!", Game.Screen());
		Assert.True(MonoSingleton<MoneyManager>.instance.incomeTaxOffsetPerc < taxOffset);
		Game.Run("wait 4");
		Assert.Contains("Nettet er nede!", Game.Screen());
		// Re-read, because money has changed while time ran.
		money = Money();
		// The red button says No, and the top bar is unchanged.
		Game.Run("click /Root/GUI/Dilemma Popup(Clone)/Button Standard Red", "wait 0.5");
		AssertTopBarMoney(money);

		Trigger("CELEBRITY_CONCERT");
		Game.Run("click /Root/GUI/Dilemma Popup(Clone)/Button Standard", "wait 0.5");
		// Yes on the concert costs 5000 and sets the teacher's special opinion.
		AssertTopBarMoney(money - 5000);
		Assert.Equal("Elevene gleder seg til konserten!", Opinion(PERSONALITY_TYPE.TEACHER));

		// a Yes that costs more than the city has can't be taken
		MonoSingleton<MoneyManager>.instance.Spend(Money() - 1000);
		Trigger("CELEBRITY_CONCERT");
		// A Yes the city can't pay leaves the popup open and the money untouched.
		Game.Run("click /Root/GUI/Dilemma Popup(Clone)/Button Standard", "wait 2");
		Assert.Contains("Dilemma Popup(Clone)/Text Title: Kjendiskonsert", Game.Screen());
		AssertTopBarMoney(1000);
	}

	[Fact]
	public void AnUltimatumWantsAnAffordableChoice()
	{
		City();
		int money = Money();
		Trigger("MUCH_TRASH");
		// Confirming with no option chosen keeps the ultimatum open.
		Game.Run("click /Root/GUI/Ultimatum Popup(Clone)/Button Standard", "wait 1");
		Assert.Contains("Ultimatum Popup(Clone)/Text Title: Mye søppel", Game.Screen());
		// Option 3 costs 4000 and closes the popup.
		Game.Run("click /Root/GUI/Ultimatum Popup(Clone)/Options/Option 3", "wait 1", "click /Root/GUI/Ultimatum Popup(Clone)/Button Standard", "wait 1");
		AssertTopBarMoney(money - 4000);
		Assert.DoesNotContain("Mye søppel", Game.Screen());

		// Brings money to exactly 3000, less than option 3's 4000, so the same choice is refused.
		MonoSingleton<MoneyManager>.instance.Earn(3000 - Money());
		Trigger("MUCH_TRASH");
		Game.Run("click /Root/GUI/Ultimatum Popup(Clone)/Options/Option 3", "wait 1", "click /Root/GUI/Ultimatum Popup(Clone)/Button Standard", "wait 1");
		Assert.Contains("Mye søppel", Game.Screen());
		Assert.Equal(3000, Money());
	}

	[Fact]
	public void AnAdjustSumSpendsWhatItsSliderShows()
	{
		City();
		int money = Money();
		Trigger("INNOVATION_CONTEST");
		Assert.Contains("Adjust Sum Popup(Clone)/Text Sum: $ 15 000", Game.Screen());
		// Dragging the slider 300 to the right raises the sum from 15 000 to 30 000, and OK spends
		// the sum shown.
		Game.Run("drag /Root/GUI/Adjust Sum Popup(Clone)/Slider 300 0", "wait 1");
		Assert.Contains("Adjust Sum Popup(Clone)/Text Sum: $ 30 000", Game.Screen());
		Game.Run("click /Root/GUI/Adjust Sum Popup(Clone)/Button Standard", "wait 0.5");
		AssertTopBarMoney(money - 30000);
		Assert.Equal("For en premie! Gründerne strømmer til.", Opinion(PERSONALITY_TYPE.POSH_MAN));
		// The contest's news arrives about seven game seconds later.
		Game.Run("wait 7");
		Assert.Contains("News Popup(Clone)/Text Title: VINNEREN SKAPER NYE JOBBER", Game.Screen());
	}

	[Fact]
	public void AQuizAsksItsQuestionsAndShowsTheResult()
	{
		City();
		Trigger("QUIZ_1");
		Assert.Contains("Quiz Popup(Clone)/Text Body: Du og motkandidaten møtes til debatt.", Game.Screen());
		Game.Run("click /Root/GUI/Quiz Popup(Clone)/Button Standard", "wait 3");
		Assert.Contains("Quiz Popup(Clone)/Text Body: Hva betaler du inntektsskatt av?", Game.Screen());
		Game.Run("click /Root/GUI/Quiz Popup(Clone)/Button Standard", "wait 1");
		// The quiz counts its questions, starting at 1 of 3.
		Assert.Contains("Image/Text Question Count: 1/3", Game.Screen());
		// Option1 is chosen for each of the three questions.
		for (int question = 1; question <= 3; question++) {
			Game.Run("click /Root/GUI/Quiz Popup(Clone)/Options/Option1", "wait 1", "click /Root/GUI/Quiz Popup(Clone)/Button Standard", "wait 4");
		}
		string screen = Game.Screen();
		Assert.Contains("Quiz Popup(Clone)/Button Standard/Text: Ferdig", screen);
		// The player's 3 against the opponent's 0 to 3, so the result is either a win or a draw.
		Assert.Matches("Text Score: 3 - [0-3]", screen);
		Assert.True(screen.Contains("Du vant debatten!") || screen.Contains("Debatten endte uavgjort."));
		Game.Run("click /Root/GUI/Quiz Popup(Clone)/Button Standard", "wait 1");
		Assert.DoesNotContain("Popup(Clone)", Game.Screen());
	}
}
