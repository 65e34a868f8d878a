// Anne, a pupil: wants a good school, things to do after it and a clean town to grow up in.
// She also stands in for the player: where a scene shows the player, it shows the mayor the player chose.
[System.Serializable]
public class AnnePersonality : Personality
{
	public AnnePersonality()
	{
		id = "ANNE";
		type = PERSONALITY_TYPE.ANNE;
		gender = GENDER.FEMALE;
		characterPath = "Assets/Resources/Prefabs/Character/Anne.prefab";
		characterData = new RandomCharacterData();
		characterHeight = 0.95f;

		businessPerc = 0;
		firePolicePerc = 0;
		hospitalPerc = 0;
		housingPerc = 20;
		navPerc = 0;
		recyclePerc = 40;
		schoolPerc = 80;
		culturePerc = 30;
		stadiumPerc = 40;
		theatrePerc = 0;
		svartArbeidPerc = 0;
		ratioBusinessHousePerc = 0;
		mayorPerc = 0;
	}

	// The prefab of the player's mayor.
	public static string GetCharacterPath()
	{
		if (GetPersonalityType() == PERSONALITY_TYPE.MAYOR_MALE)
		{
			return new MayorMalePersonality().characterPath;
		}
		return new MayorFemalePersonality().characterPath;
	}

	public static PERSONALITY_TYPE GetPersonalityType()
	{
		if (MonoSingleton<SettingsManager>.instance.chosenGender == GENDER.MALE)
		{
			return PERSONALITY_TYPE.MAYOR_MALE;
		}
		return PERSONALITY_TYPE.MAYOR_FEMALE;
	}

	// Anne's title from GUIStaticText, which may name the player as the person names do.
	public static string GetTitle(string title)
	{
		return title.Replace("#NAME#", MonoSingleton<SettingsManager>.instance.chosenName);
	}
}
