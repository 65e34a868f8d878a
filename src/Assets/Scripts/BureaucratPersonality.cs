// The bureaucrat: wants the public offices working and the rules kept.
[System.Serializable]
public class BureaucratPersonality : Personality
{
	public BureaucratPersonality()
	{
		id = "BUREAUCRAT";
		type = PERSONALITY_TYPE.GENERIC_MAN;
		gender = GENDER.MALE;
		characterPath = "Assets/Resources/Prefabs/Character/Generic Male.prefab";
		// Shares the Generic Male prefab with the journalist and both labourers. He and the
		// journalist also share a height of 1, so this hair sprite is what tells their looks
		// apart.
		characterData = new RandomCharacterData { hairSpriteName = "Hair_Male_Bald" };
		characterHeight = 1f;

		businessPerc = 20;
		firePolicePerc = 20;
		hospitalPerc = 0;
		housingPerc = 20;
		// At 60, navPerc is his largest weight.
		navPerc = 60;
		recyclePerc = 0;
		schoolPerc = 20;
		culturePerc = 0;
		stadiumPerc = 0;
		theatrePerc = 0;
		svartArbeidPerc = 50;
		ratioBusinessHousePerc = 0;
		mayorPerc = 0;
	}
}
