// The journalist: wants culture and schools, and keeps an eye on the mayor.
[System.Serializable]
public class JournalistPersonality : Personality
{
	public JournalistPersonality()
	{
		id = "JOURNALIST";
		type = PERSONALITY_TYPE.GENERIC_MAN;
		gender = GENDER.MALE;
		characterPath = "Assets/Resources/Prefabs/Character/Generic Male.prefab";
		// A messy hair sprite on the shared Generic Male prefab.
		characterData = new RandomCharacterData { hairSpriteName = "Hair_Male_Messy" };
		characterHeight = 1f;

		businessPerc = 0;
		firePolicePerc = 0;
		hospitalPerc = 0;
		housingPerc = 0;
		navPerc = 20;
		recyclePerc = 0;
		schoolPerc = 30;
		culturePerc = 60;
		stadiumPerc = 0;
		theatrePerc = 40;
		svartArbeidPerc = 0;
		ratioBusinessHousePerc = 0;
		// His only negative weight: he leans against the mayor, though far less than the
		// opponent's -100.
		mayorPerc = -20;
	}
}
