/*
 * Opens the lineup page from the popularity advisor's icon and checks how the people's happiness
 * follows buildings and time. Each test starts a city with the tutorial skipped, and the opinion
 * tests click Speed four times so that short waits cover game months. Faces are read as sprite
 * names from tk2dSprite, and happiness from PeopleManager and from each Personality.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PeopleTests
{
	private const string LINEUP = "/Root/GUI/Lineup Page(Clone)";

	[Fact]
	public void ThePopularityAdvisorsIconOpensTheLineupWhereEachPersonSpeaksTheirMind()
	{
		Game.ToCity();
		Game.SkipTutorial();
		Game.Run("click /Root/GUI/Popularity Advisor Popup/Icon", "wait 2");

		// Five people stand in the lineup.
		Assert.Equal(5, LineupPerson.currentLineup.Count);
		Assert.Contains(LINEUP + "/Panel/Person(Clone)/Text/Name: Tone Tavle", Game.Screen());
		Assert.Contains(LINEUP + "/Panel/Person(Clone)/Text/Title: Lærer", Game.Screen());
		// the teacher's opinion from the city's start (START_OPINION_1) comes first; a hover opens a person's speech
		Game.Run("click " + LINEUP + "/Panel/Person(Clone)", "wait 1");
		Assert.Contains(LINEUP + "/Panel/Person(Clone)/Text Bubble/Text Body: Spent på hva den nye ordføreren får til!", Game.Screen());
		// Each of the other people is clicked in turn; only one speech bubble may be on screen at
		// a time, so each new one replaces the last.
		foreach (LineupPerson person in LineupPerson.currentLineup.Skip(1)) {
			UICamera.Click(person.gameObject);
			Game.Run("wait 1");
			Assert.Single(Game.Screen().Split('\n'), line => line.Contains("Person(Clone)/Text Bubble/Text Body: "));
			// The face sprite's name must end in one of the six moods.
			Assert.Matches("_Face_(Angry|Disgruntled|Worried|Neutral|Pleased|Happy)$", person.GetComponentInChildren<Character>().transform.Find("Face").GetComponent<tk2dSprite>().CurrentSprite.name);
		}
		// the opinion pole shows the people's average on the player's face
		string face = PeopleManager.instance.currentHappiness >= 0.1f ? "Pleased" : PeopleManager.instance.currentHappiness <= -0.1f ? "Disgruntled" : "Worried";
		Assert.Equal("MayorFemale_Face_" + face, Engine.FindPath(LINEUP + "/Opinion Pole/Character You/Female/Face").GetComponent<tk2dSprite>().CurrentSprite.name);

		Game.Run("click " + LINEUP + "/Button Close Red", "wait 2");
		Assert.Null(Engine.FindPath(LINEUP));
		Assert.True(GameManager.instance.isPlaying);
	}

	[Fact]
	public void BuildingASchoolCheersThePeopleAndTheAdvisorsFaceFollows()
	{
		Game.ToCity();
		Game.SkipTutorial();
		for (int i = 0; i < 4; i++) {
			Game.Run("click /Root/GUI/TopBar/Button Speed");
		}
		Game.Run("wait 4");	// a month at x10: the advisor's face follows the people from now on
		Personality teacher = PeopleManager.instance.GetPersonalityByID("TEACHER");
		float teacherBefore = teacher.happinessPerc, before = PeopleManager.instance.currentHappiness;
		// The face before the school is built, for comparison with the face after.
		string face = AdvisorFace();

		Game.Run("click /City/Buildings/Period 1/New Building - 1.1 School/Collider", "wait 2",
			"click /Root/GUI/Choose Building Panel(Clone)/Button Item 1", "wait 5");

		// The messages show the before and after values if a check fails.
		Assert.True(teacher.happinessPerc > teacherBefore, teacherBefore + " -> " + teacher.happinessPerc);
		Assert.True(PeopleManager.instance.currentHappiness > before, before + " -> " + PeopleManager.instance.currentHappiness);
		Assert.NotEqual(face, AdvisorFace());
		// the bottom bar's opinion pole leans to the player's side when the people are content
		Assert.True(Engine.FindPath("/Root/GUI/BottomBar/Opinion Pole/Arrow").transform.eulerAngles.z < 0);
	}

	[Fact]
	public void AnIncidentsOpinionLastsItsDays()
	{
		Game.ToCity();
		Game.SkipTutorial();
		for (int i = 0; i < 4; i++) {
			Game.Run("click /Root/GUI/TopBar/Button Speed");
		}
		Personality teacher = PeopleManager.instance.GetPersonalityByID("TEACHER");
		Game.Run("wait 8");	// some 80 days at x10 of START_OPINION_1's 90
		Assert.Equal("Spent på hva den nye ordføreren får til!", teacher.GetSpecialOpinion().text);
		Game.Run("wait 2");
		// With currentPercent past 0.25, the start opinion's time has run out and the teacher has
		// no special opinion left.
		Assert.True(TimeManager.instance.currentPercent > 0.25f);
		Assert.Null(teacher.GetSpecialOpinion());
	}

	private static string AdvisorFace()
	{
		// The advisor icon's face sprite name, compared before and after a change.
		return Engine.FindPath("/Root/GUI/Popularity Advisor Popup/Icon/Character Face").GetComponent<tk2dSprite>().CurrentSprite.name;
	}
}
