// The villain: wants the police far away and money under the table.
[System.Serializable]
public class VillainPersonality : Personality
{
	public VillainPersonality()
	{
		id = "VILLAIN";
		// The type and prefab are the generic man's, not a type of its own; only the fixed hair
		// sprite in characterData marks it out.
		type = PERSONALITY_TYPE.GENERIC_MAN;
		gender = GENDER.MALE;
		characterPath = "Assets/Resources/Prefabs/Character/Generic Male.prefab";
		characterData = new RandomCharacterData { hairSpriteName = "Hair_Male_Slick" };
		characterHeight = 0.96f;

		businessPerc = 20;
		// firePolicePerc at -100 and svartArbeidPerc at -60 are the only weights below zero here.
		firePolicePerc = -100;
		hospitalPerc = 0;
		housingPerc = 0;
		navPerc = 40;
		recyclePerc = 0;
		schoolPerc = 0;
		culturePerc = 0;
		stadiumPerc = 0;
		theatrePerc = 0;
		svartArbeidPerc = -60;
		ratioBusinessHousePerc = 0;
		mayorPerc = 0;
	}
}
