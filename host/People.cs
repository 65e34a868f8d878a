/*
 * Builds the character prefabs for PeopleManager's archetypes and the lineup page with its person
 * prefab, and colours the advisor popups. A character's sprites are named after the character,
 * with spaces removed. Colours sets the same three colours on each material it is given.
 */
using UnityEngine;

// The people's part of the City: the character prefabs the personalities name, the lineup page and its person, and the
// advisors' and pages' colours (materials whose colour the scene sets).
public static partial class Scenes
{
	/// <summary>
	/// These are the hair sprite names that generic characters are given.
	/// </summary>
	private static readonly string[] HAIRS = { "Hair_Male_Short", "Hair_Male_Bald", "Hair_Male_Messy", "Hair_Male_Cap", "Hair_Male_Slick",
		"Hair_Female_Bun", "Hair_Female_Long" };

	static partial void CityPeople(GameObject managers, Transform gui)
	{
		foreach (Personality p in managers.GetComponent<PeopleManager>().archetypes) {
			// This keeps what follows "Resources/" and drops ".prefab". A path like
			// "Assets/Resources/People/Worker.prefab" becomes "People/Worker", a path relative to
			// Resources without its extension.
			CharacterPrefab(p.characterPath.Split("Resources/")[1].Replace(".prefab", ""));
		}
		foreach (string advisor in new[] { "Budget Advisor Popup", "Popularity Advisor Popup" }) {
			AdvisorPopup popup = gui.Find(advisor).GetComponent<AdvisorPopup>();
			// The popups are the ones BuildCityGui made, found by the same names.
			Colours(popup.bgGreen, popup.bgYellow, popup.bgRed);
		}

		Prefab("Prefabs/Lineup Page/Person", typeof(LineupPerson), person => {
			LineupPerson lineup = person.GetComponent<LineupPerson>();
			Colours(lineup.smileyBgGreen, lineup.smileyBgYellow, lineup.smileyBgRed);
		});
		Prefab("Prefabs/Lineup Page", typeof(LineupPage), page => {
			LineupPage lineup = page.GetComponent<LineupPage>();
			Colours(lineup.charBgGreen, lineup.charBgYellow, lineup.charBgRed);
			Button(page.transform, "Button Close Red", page, "CloseClick");
			CharacterParts(Child(page.transform, "Character/Character").AddComponent<Character>(), "PR Advisor");
			GameObject pole = Child(page.transform, "Opinion Pole");
			pole.AddComponent<LineupOpinionPole>();
			CharacterParts(Child(pole.transform, "Character You/Male").AddComponent<Character>(), "Mayor Male");
			CharacterParts(Child(pole.transform, "Character You/Female").AddComponent<Character>(), "Mayor Female");
			CharacterParts(Child(pole.transform, "Character Opponent/Character A Opponent Man").AddComponent<Character>(), "Opponent");
			// The lineup slider starts at 50 percent, and its panel is the page's "Panel" child.
			LineupSlider slider = SliderParts<LineupSlider>(page.transform, "Slider", SliderThumb.Direction.X, new Vector3(400, 1, 30));
			slider.panel = page.transform.Find("Panel");
			slider.startPercent = 50;
		});
	}

	// A person's prefab: a body sprite named after the prefab and a face over it; the generic ones get their hair per person.
	private static void CharacterPrefab(string path)
	{
		// A character counts as generic only if "Generic" appears in its path, and then it gets
		// RandomGenericCharacter. The cast below works because that component also answers to
		// GetComponent<Character>.
		bool generic = path.Contains("Generic");
		Prefab(path, generic ? typeof(RandomGenericCharacter) : typeof(Character), go => {
			// The last path segment names the sprites: "People/Worker" gives "Worker".
			CharacterParts(go.GetComponent<Character>(), path.Substring(path.LastIndexOf('/') + 1));
			if (generic) {
				((RandomGenericCharacter)go.GetComponent<Character>()).hairSpriteNames = HAIRS;
				Child(go.transform, "Hair").AddComponent<tk2dSprite>();
			}
		});
	}

	private static void CharacterParts(Character character, string name)
	{
		// "Finance Advisor" becomes the sprites "FinanceAdvisor" and
		// "FinanceAdvisor_Face_Neutral".
		Sprite(character.transform, "Character", name.Replace(" ", ""));
		Sprite(character.transform, "Face", name.Replace(" ", "") + "_Face_Neutral");
	}

	private static void Colours(Material green, Material yellow, Material red)
	{
		// The materials come from the pages and popups, so these colours show wherever those
		// materials are used.
		green.color = new Color(0.45f, 0.75f, 0.2f);
		yellow.color = new Color(0.95f, 0.8f, 0.2f);
		red.color = new Color(0.85f, 0.25f, 0.2f);
	}
}
