/*
 * Opens the help and settings pages from the top bar of a city with the tutorial skipped. The
 * checks cover their effect on play, on the bars, on the audio and on the saved settings. Opening
 * a page pauses the game and closing it resumes play. The name and language chosen in settings
 * outlast Game.Restart, while a confirmed reset goes back to the choose page and drops the old
 * city. Objects are found by path with Engine.FindPath, and text is read from Game.Screen.
 */
using UnityEngine;
using Xunit;

// The help and settings pages, opened from the top bar.
public class PageTests
{
	private const string HELP = "/Root/GUI/Help Page(Clone)";
	private const string SETTINGS = "/Root/GUI/Settings Page(Clone)";

	[Fact]
	public void TheHelpPageSwitchesTabsScrollsAndResumesPlayOnClose()
	{
		Game.ToCity();
		Game.SkipTutorial();
		Game.Run("click /Root/GUI/TopBar/Button Help", "wait 2");
		Assert.False(GameManager.instance.isPlaying);
		Assert.Contains(HELP + "/Scroll Content/Content Tab 1/Text: Du er ordfører", Game.Screen());

		// Dragging the thumb 200 down scrolls tab 2's content, so its y rises above zero.
		Game.Run("click " + HELP + "/Button Tab 2", "wait 1", "drag " + HELP + "/Slider/Thumb 0 200", "wait 2");
		Transform tab2 = Engine.FindPath(HELP + "/Scroll Content/Content Tab 2").transform;
		Assert.False(Engine.FindPath(HELP + "/Scroll Content/Content Tab 1").activeSelf);
		Assert.Contains(HELP + "/Scroll Content/Content Tab 2/Text: Klikk på en ledig tomt", Game.Screen());
		Assert.True(tab2.localPosition.y > 0);

		// another tab starts at its top: the slider's progress bar goes back to zero with its thumb
		Game.Run("click " + HELP + "/Button Tab 1", "wait 1");
		// The progress bar's x scale is its fill, so zero means the new tab is shown from its top.
		Assert.Equal(0, Engine.FindPath(HELP + "/Slider/Progress").transform.localScale.x);

		Game.Run("click " + HELP + "/Button Close Red", "wait 2");
		Assert.Null(Engine.FindPath(HELP));
		Assert.True(GameManager.instance.isPlaying);
	}

	[Fact]
	public void TheBarsHideAndComeBackToTheirPlacesUnderAGuiOffTheOrigin()
	{
		Game.ToCity();
		Game.SkipTutorial();
		Transform top = Engine.FindPath("/Root/GUI/TopBar").transform;
		Transform bottom = Engine.FindPath("/Root/GUI/BottomBar").transform;
		float topY = top.localPosition.y, bottomY = bottom.localPosition.y;
		// The GUI root is moved to y 300, so the bars must move relative to their own places
		// rather than to the origin.
		Engine.FindPath("/Root/GUI").transform.localPosition = new Vector3(0, 300, 0);

		Game.Run("click /Root/GUI/TopBar/Button Help", "wait 2");
		// The top bar rises by 100 and the bottom bar sinks by 100 while the page is open,
		// compared to one decimal place.
		Assert.Equal(topY + 100, top.localPosition.y, 1);
		Assert.Equal(bottomY - 100, bottom.localPosition.y, 1);
		Game.Run("click " + HELP + "/Button Close Red", "wait 2");
		Assert.Equal(topY, top.localPosition.y, 1);
		Assert.Equal(bottomY, bottom.localPosition.y, 1);
	}

	[Fact]
	public void TheSettingsPageSetsVolumesAndKeepsANewNameAndLanguage()
	{
		Game.ToCity();
		Game.SkipTutorial();
		// The name is typed in lower case; after the restart it reads with a capital first letter.
		Game.Run("click /Root/GUI/TopBar/Button Settings", "wait 2", "type " + SETTINGS + "/Edit Name/Input ola",
			"drag " + SETTINGS + "/Edit Music Volume/Slider/Thumb -400 0", "drag " + SETTINGS + "/Edit Effects Volume/Slider/Thumb -200 0", "wait 1");
		// The music thumb dragged fully left gives volume 0, and the top bar then shows Button
		// Music.
		Assert.Equal(0, MusicController.instance.masterVolume);
		Assert.True(Engine.FindPath("/Root/GUI/TopBar/Button Music").activeSelf);
		// A smaller drag on the effects thumb lands between 0.3 and 0.6.
		Assert.InRange(SoundEffectsController.instance.masterVolume, 0.3f, 0.6f);

		Game.Run("click " + SETTINGS + "/Reset Game/Button Reset", "wait 1");
		Assert.Contains(SETTINGS + "/Reset Game/Confirm/Title: Er du sikker?", Game.Screen());
		// Deny hides the confirmation and leaves the city as it was.
		Game.Run("click " + SETTINGS + "/Reset Game/Confirm/Deny Button", "wait 1");
		Assert.False(Engine.FindPath(SETTINGS + "/Reset Game/Confirm/Title").activeSelf);

		Game.Run("click " + SETTINGS + "/Edit Language/Button Lang Nyno", "click " + SETTINGS + "/Button Save", "wait 2");
		Assert.Null(Engine.FindPath(SETTINGS));
		Assert.True(GameManager.instance.isPlaying);
		// The population postfix changes to the new language as soon as the page is saved.
		Assert.Contains("/Root/GUI/TopBar/Text Population: 5", Game.Screen());
		Assert.Contains("innbyggjarar", Game.Screen());

		Game.Restart();
		Game.Run("wait 10");
		Assert.Equal("Ola", SettingsManager.instance.chosenName);
		Assert.Equal(SettingsManager.Language.nyno, SettingsManager.instance.language);
		Assert.Equal("innbyggjarar", GuiTextManager.instance.GetPopulationPostfix());
	}

	[Fact]
	public void MutedMusicStopsOnPauseAndTheNextTrackStartsMuted()
	{
		Game.ToCity();
		Game.SkipTutorial();
		// With the music muted and play paused, the music controller stops playing.
		Game.Run("click /Root/GUI/TopBar/Button Music Mute", "click /Root/GUI/TopBar/Button Pause", "wait 2");
		Assert.False(MusicController.instance.isPlaying);

		// the reset's choose page plays its own track
		Game.Run("click /Root/GUI/TopBar/Button Settings", "wait 2", "click " + SETTINGS + "/Reset Game/Button Reset", "wait 1",
			"click " + SETTINGS + "/Reset Game/Confirm/Confirm Button", "wait 8");
		Assert.Contains("/Root/GUI/Choose Page/0 Title: Velg din ordfører", Game.Screen());
		// After the reset, the choose page plays its own track, and every music source stays at
		// volume 0.
		Assert.All(AudioSourceController.Music, source => Assert.Equal(0, source.volume));
	}

	[Fact]
	public void ResetStartsANewCityFromTheChoosePageAndARestartDoesNotResumeTheOldOne()
	{
		Game.ToCity();
		Game.SkipTutorial();
		// the old city, at top speed until the campaign's ultimatum in april, which saves it as it closes
		string speed = "click /Root/GUI/TopBar/Button Speed";
		// Forty game seconds at top speed reach April's campaign ultimatum, whose closing saves
		// the old city.
		Game.Run(speed, speed, speed, speed, "wait 15", "click /Root/GUI/Ultimatum Popup(Clone)/Options/Option 1", "wait 1",
			"click /Root/GUI/Ultimatum Popup(Clone)/Button Standard", "wait 2");
		Assert.Contains("/Root/GUI/TopBar/Text Date: april 2015", Game.Screen());

		Game.Run("click /Root/GUI/TopBar/Button Settings", "wait 2", "click " + SETTINGS + "/Reset Game/Button Reset", "wait 1",
			"click " + SETTINGS + "/Reset Game/Confirm/Confirm Button", "wait 8");
		Assert.Contains("/Root/GUI/Choose Page/0 Title: Velg din ordfører", Game.Screen());

		// a new city; the player quits during its first news, before it is saved, and the next start is not the old city
		Game.ToCity("Ola", false);
		// The restart comes before the new city is saved, so the old April save must not come
		// back.
		Game.Restart();
		Game.Run("wait 8");
		Game.SkipTutorial();
		Assert.Contains("/Root/GUI/TopBar/Text Date: januar 2015", Game.Screen());
		// January and the starting sum show a new city, not the old one.
		Assert.Contains("/Root/GUI/TopBar/Money/Text: $ 250 000", Game.Screen());
	}

	[Fact]
	public void AnEmptyNameKeepsTheOldOne()
	{
		Game.ToCity();
		Game.SkipTutorial();
		// The type command with no text leaves the input empty, and saving keeps the name the city
		// already had.
		Game.Run("click /Root/GUI/TopBar/Button Settings", "wait 2", "type " + SETTINGS + "/Edit Name/Input", "click " + SETTINGS + "/Button Save", "wait 2");
		Assert.Null(Engine.FindPath(SETTINGS));
		Assert.Equal("Kari", SettingsManager.instance.chosenName);
	}
}
