/*
 * Registers the help and settings page prefabs that the top bar opens, each built by its own parts
 * method. Buttons send named messages to their page, and texts take localisation paths. The
 * sliders come from SliderParts, which the lineup page also uses.
 */
using UnityEngine;

// The help and settings pages that the top bar opens: their prefabs' buttons, tabs, sliders and input.
public static partial class Scenes
{
	static partial void CityPages(GameObject managers, Transform gui)
	{
		Prefab("Prefabs/Help Page", typeof(HelpPage), HelpPageParts);
		Prefab("Prefabs/Settings Page", typeof(SettingsPage), SettingsPageParts);
	}

	private static void HelpPageParts(GameObject page)
	{
		Button(page.transform, "Button Close Red", page, "CloseClick");
		for (int tab = 1; tab <= 3; tab++) {
			// Each tab's label and body come from the entry with that id. For tab 2, the button
			// sends Tab2Click, its text reads "help.tab.(@id==2).label" and the content reads
			// "help.tab.(@id==2).body".
			string path = "help.tab.(@id==" + tab + ")";
			Button(page.transform, "Button Tab " + tab, page, "Tab" + tab + "Click").AddComponent<UIButtoniTweenPlaneColour>();
			Text(page.transform, "Button Tab " + tab + "/Text", path + ".label");
			Child(page.transform, "Scroll Content/Content Tab " + tab).AddComponent<Tab>().pathID = path + ".body";
		}
		// The help page has one vertical slider that scrolls the content, and it reports each move
		// to the page's UpdateSlider.
		Slider slider = SliderParts<Slider>(page.transform, "Slider", SliderThumb.Direction.Y, new Vector3(30, 1, 1000));
		slider.startPercent = 0;
		slider.callbackTarget = page;
		slider.callbackFunction = "UpdateSlider";
	}

	private static void SettingsPageParts(GameObject page)
	{
		Button(page.transform, "Button Close Red", page, "CloseClick");
		Text(page.transform, "Title", "settings.title");

		Text(page.transform, "Edit Name/Title", "choose.headline_name");
		GameObject input = Child(page.transform, "Edit Name/Input");
		Child(input.transform, "NGUI Label").AddComponent<UILabel>();
		input.AddComponent<UIInput>();
		Text(input.transform, "Label", "choose.input_name");
		input.AddComponent<InputField>();

		Text(page.transform, "Edit Music Volume/Title", "settings.music");
		SliderParts<Slider>(page.transform, "Edit Music Volume/Slider", SliderThumb.Direction.X, new Vector3(400, 1, 30));
		Text(page.transform, "Edit Effects Volume/Title", "settings.effects");
		SliderParts<Slider>(page.transform, "Edit Effects Volume/Slider", SliderThumb.Direction.X, new Vector3(400, 1, 30));

		Text(page.transform, "Edit Language/Title", "choose.headline_language");
		// Both the button names and their messages are built from the language code: "No" gives
		// "Button Lang No", NoLanguageClick and "choose.language_no".
		foreach (string lang in new[] { "No", "Nyno" }) {
			Button(page.transform, "Edit Language/Button Lang " + lang, page, lang + "LanguageClick").AddComponent<UIButtoniTweenPlaneColour>();
			Text(page.transform, "Edit Language/Button Lang " + lang + "/Text", "choose.language_" + lang.ToLower());
		}

		Text(Button(page.transform, "Button Save", page, "SaveClick").transform, "Text", "settings.save");
		Text(Button(page.transform, "Reset Game/Button Reset", page, "ResetClick").transform, "Text", "settings.reset");
		Text(page.transform, "Reset Game/Confirm/Title", "settings.reset_confirm");
		Text(Button(page.transform, "Reset Game/Confirm/Deny Button", page, "ConfirmDenyClick").transform, "Text", "general.quit.button.(@id==no).label");
		// Confirming sends NewGame to the SaveGameManager's object, the same message the game
		// complete page's Replay button sends.
		Button(page.transform, "Reset Game/Confirm/Confirm Button", MonoSingleton<SaveGameManager>.instance.gameObject, "NewGame");
		Text(page.transform, "Reset Game/Confirm/Confirm Button/Text", "general.quit.button.(@id==yes).label");
	}

	// A slider: its track (the thumb's bounds, scale = size) and the thumb a player drags.
	private static T SliderParts<T>(Transform parent, string path, SliderThumb.Direction direction, Vector3 size) where T : Slider
	{
		// The method is generic so that callers get back their own slider type, as the lineup page
		// does with LineupSlider.
		T slider = Child(parent, path).AddComponent<T>();
		// The track is the existing "Background" child, found by name, and its scale is set to the
		// size given.
		Transform track = slider.transform.Find("Background");
		track.localScale = size;
		GameObject thumb = Child(slider.transform, "Thumb");
		thumb.AddComponent<BoxCollider>();
		SliderThumb sliderThumb = thumb.AddComponent<SliderThumb>();
		sliderThumb.direction = direction;
		// The thumb's bounds are the track, so it moves within the track's scaled size along the
		// given direction.
		sliderThumb.boundsObject = track;
		return slider;
	}
}
