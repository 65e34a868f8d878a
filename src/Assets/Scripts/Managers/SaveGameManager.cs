using UnityEngine;
using SimpleJSON;

// Keeps the city, the settings and the current scene in PlayerPrefs,
// and at start goes on from the scene the player was in.
public class SaveGameManager : MonoSingleton<SaveGameManager>
{
	public const string CITY_SCENE = "City";

	private const string KEY_CITY = "city";
	private const string KEY_SETTINGS = "settings";
	private const string KEY_SCENE = "currentScene";

	[Tooltip("The scene to start with when no scene has been saved.")]
	public string firstScene = string.Empty;

	public bool isLoadingGame;
	public JSONNode cityJSON;
	public JSONNode settingsJSON;

	private string _currentScene;

	public override void Init() {
		_currentScene = PlayerPrefs.GetString(KEY_SCENE, string.Empty);
		// "{}" by default, so cityJSON is never null and a first run reads zeros, leaving
		// isLoadingGame false.
		cityJSON = JSON.Parse(PlayerPrefs.GetString(KEY_CITY, "{}"));
		if (PlayerPrefs.HasKey(KEY_SETTINGS)) {
			// settingsJSON stays null until settings have been saved once.
			settingsJSON = JSON.Parse(PlayerPrefs.GetString(KEY_SETTINGS));
		}

		// A city is only loaded once its clock has started (see GameManager.Start).
		isLoadingGame = _currentScene == CITY_SCENE && cityJSON["TimeManager"]["currentPercent"].AsFloat > 0;
		// the managers read their part as they start; the incidents' manipulations are kept in static fields
		if (isLoadingGame)	IncidentManipulationManager.LoadGameValues(cityJSON);
	}

	private void Start() {
		// With no firstScene set, no scene is loaded from here.
		if (firstScene.Length > 0) {
			// after the other persistent objects have started
			Invoke("LoadStartScene", 0);
		}
	}

	private void LoadStartScene() {
		// A saved scene wins over firstScene.
		SimplePreloader.LoadScene(_currentScene.Length > 0 ? _currentScene : firstScene);
	}

	public void SetCurrentScene(string scene) {
		_currentScene = scene;
		PlayerPrefs.SetString(KEY_SCENE, scene);
		PlayerPrefs.Save();
	}

	// Reset on the settings page and Replay at the game's end: the city and its scene are forgotten, the first scene loads.
	public void NewGame() {
		// Emptying the city and the scene makes the next Init treat the game as new.
		PlayerPrefs.SetString(KEY_CITY, "{}");
		SetCurrentScene(string.Empty);
		SimplePreloader.LoadScene(firstScene);
	}

	public void LoadGameComplete() {
		isLoadingGame = false;
	}

	public void SaveCity() {
		JSONNode node = JSON.Parse("{}");
		MonoSingleton<TimeManager>.instance.SaveGameValues(node);
		MonoSingleton<GameManager>.instance.SaveGameValues(node);
		MonoSingleton<MoneyManager>.instance.SaveGameValues(node);
		MonoSingleton<HappinessManager>.instance.SaveGameValues(node);
		MonoSingleton<PeopleManager>.instance.SaveGameValues(node);
		MonoSingleton<IncidentManager>.instance.SaveGameValues(node);
		IncidentManipulationManager.SaveGameValues(node);
		MonoSingleton<BuildingManager>.instance.SaveGameValues(node);
		MonoSingleton<BuildingConfig>.instance.SaveGameValues(node);
		MonoSingleton<GuiManager>.instance.SaveGameValues(node);
		// Keeps the in-memory copy equal to what is stored.
		cityJSON = node;

		PlayerPrefs.SetString(KEY_CITY, node.ToString());
		// SaveSettings ends with PlayerPrefs.Save, which also writes out the city string set
		// above.
		SaveSettings();
	}

	public void SaveSettings() {
		settingsJSON = JSON.Parse("{}");
		MonoSingleton<SettingsManager>.instance.SaveGameValues(settingsJSON);

		PlayerPrefs.SetString(KEY_SETTINGS, settingsJSON.ToString());
		PlayerPrefs.Save();
	}
}
