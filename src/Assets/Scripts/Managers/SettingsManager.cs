/*
 * Keeps the player's settings in public fields with defaults, overwrites them in Init from
 * SaveGameManager's settings node when there is one, and writes them back in SaveGameValues under
 * the same keys LoadGameValues reads.
 */
using UnityEngine;
using SimpleJSON;

// The player's choices: language, name, character, gender and colours (kept by SaveGameManager).
public class SettingsManager : MonoSingleton<SettingsManager>
{
	/// <summary>
	/// These member names are the stored codes, returned by languageCode and parsed back on load.
	/// </summary>
	public enum Language { no, nyno }

	public string chosenName = string.Empty;
	public string chosenCharacter = string.Empty;	// sprite name; its faces are "<chosenCharacter>_Face_<state>"
	public GENDER chosenGender;

	public Color playerLightColour = new Color(0.45f, 0.7f, 1f);
	public Color playerDarkColour = new Color(0.15f, 0.4f, 0.8f);
	public Color opponentLightColour = new Color(1f, 0.5f, 0.45f);
	public Color opponentDarkColour = new Color(0.8f, 0.2f, 0.15f);

	private Language _language = Language.no;

	public Language language { get { return _language; } }
	public string languageCode { get { return _language.ToString(); } }

	/// <summary>
	/// With no settings node, the defaults above stay.
	/// </summary>
	public override void Init() {
		JSONNode node = MonoSingleton<SaveGameManager>.instance.settingsJSON;
		if (node != null) {
			LoadGameValues(node);
		}
	}

	/// <summary>
	/// The field is set before the managers are told, so anything they read through language or
	/// languageCode is already new; incidents update only in the city scene.
	/// </summary>
	public void SetLanguage(Language language) {
		_language = language;
		MonoSingleton<GuiTextManager>.instance.UpdateLanguage();
		if (MonoSingleton<GuiManager>.instance.isCityScene) {
			MonoSingleton<IncidentManager>.instance.UpdateLanguage();
		}
	}

	public void SaveGameValues(JSONNode node) {
		node["language"] = languageCode;
		node["chosenName"] = chosenName;
		node["chosenCharacter"] = chosenCharacter;
		node["chosenGender"] = chosenGender.ToString();
		SaveColour(node, "playerLightColour", playerLightColour);
		SaveColour(node, "playerDarkColour", playerDarkColour);
		SaveColour(node, "opponentLightColour", opponentLightColour);
		SaveColour(node, "opponentDarkColour", opponentDarkColour);
	}

	private void LoadGameValues(JSONNode node) {
		// Enum.Parse throws on an empty or unknown name, so a node without a valid language or
		// chosenGender stops the load at that field.
		_language = (Language)System.Enum.Parse(typeof(Language), node["language"].Value);
		chosenName = node["chosenName"].Value;
		chosenCharacter = node["chosenCharacter"].Value;
		chosenGender = (GENDER)System.Enum.Parse(typeof(GENDER), node["chosenGender"].Value);
		playerLightColour = LoadColour(node["playerLightColour"]);
		playerDarkColour = LoadColour(node["playerDarkColour"]);
		opponentLightColour = LoadColour(node["opponentLightColour"]);
		opponentDarkColour = LoadColour(node["opponentDarkColour"]);
	}

	/// <summary>
	/// Each colour becomes a child with r, g, b and a; playerLightColour is stored as 0.45, 0.7, 1
	/// and 1, the alpha coming from the three-argument Color constructor.
	/// </summary>
	private static void SaveColour(JSONNode node, string key, Color colour) {
		node[key]["r"].AsFloat = colour.r;
		node[key]["g"].AsFloat = colour.g;
		node[key]["b"].AsFloat = colour.b;
		node[key]["a"].AsFloat = colour.a;
	}

	private static Color LoadColour(JSONNode node) {
		return new Color(node["r"].AsFloat, node["g"].AsFloat, node["b"].AsFloat, node["a"].AsFloat);
	}
}
