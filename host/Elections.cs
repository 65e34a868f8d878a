using UnityEngine;

// The elections' part of the City: the pages a period's end opens (the election, its result, the game's end) and the
// highscore list, with their buttons, input and the inspector values of their parts (the rest the lenient engine makes).
public static partial class Scenes
{
	static partial void CityElections(GameObject managers, Transform gui)
	{
		Prefab("Prefabs/Election Page", typeof(ElectionPage), ElectionPageParts);
		Prefab("Prefabs/Election Result Page", typeof(ElectionResultPage), ElectionResultPageParts);
		Prefab("Prefabs/Game Complete Page", typeof(GameCompletePage), GameCompletePageParts);
		Prefab("Prefabs/Highscore Page", typeof(HighscorePage), page => {
			Button(page.transform, "Button Close Red", page, "ClickClose");
			page.GetComponent<HighscorePage>().highscoreEntry = HighscoreEntryPrefab();
		});
	}

	// The two candidates: their bars grow from the bottom of a background as tall as a whole vote.
	private static void ElectionPageParts(GameObject page)
	{
		foreach (string side in new[] { "1 Player", "2 Opponent" }) {
			Transform bar = Child(page.transform, side + "/Bar").transform;
			bar.Find("Background").localScale = new Vector3(100, 1, 400);
			DynamicAnchor anchor = Child(bar, "Progress").AddComponent<DynamicAnchor>();
			anchor.AnchorPoint = DynamicAnchor.AnchorPoints.Bottom;
			anchor.container = bar.Find("Background");
		}
		Sprite(page.transform, "2 Opponent/Person/Character/Character", "Opponent");
	}

	private static void ElectionResultPageParts(GameObject page)
	{
		Button(page.transform, "Button Standard", page, "NextClick");
		CharacterParts(Child(page.transform, "Advisor Budget/Character").AddComponent<Character>(), "Finance Advisor");
		CharacterParts(Child(page.transform, "Advisor PR/Character").AddComponent<Character>(), "PR Advisor");
	}

	private static void GameCompletePageParts(GameObject page)
	{
		Transform root = page.transform;
		Text(root, "Text Score Title", "game_complete.score_title");
		Text(root, "Text Input", "game_complete.input_name");
		Text(Button(root, "Button Submit", page, "SubmitClick").transform, "Text", "game_complete.button_submit");
		Text(Button(root, "Button Input", page, "InputSubmitClick").transform, "Text", "game_complete.button_submit");
		Button(root, "Button Replay", MonoSingleton<SaveGameManager>.instance.gameObject, "NewGame");
		Text(root, "Button Replay/Text", "game_complete.button_replay");

		GameObject input = Child(root, "Input");
		Child(input.transform, "NGUI Label").AddComponent<UILabel>();
		input.AddComponent<UIInput>();
		Text(input.transform, "Label", "choose.input_name");
		input.AddComponent<InputField>();

		CharacterParts(Child(root, "Advisor Budget/Character").AddComponent<Character>(), "Finance Advisor");
		CharacterParts(Child(root, "Advisor PR/Character").AddComponent<Character>(), "PR Advisor");
		page.GetComponent<GameCompletePage>().highscoreEntry = HighscoreEntryPrefab();
	}

	// A row of the list: rank, name and points on a background as tall as a row.
	private static GameObject HighscoreEntryPrefab()
	{
		return Prefab("Prefabs/Highscore Entry", typeof(HighscoreEntry), entry => {
			entry.transform.Find("Background").localScale = new Vector3(600, 1, 50);
		});
	}
}
