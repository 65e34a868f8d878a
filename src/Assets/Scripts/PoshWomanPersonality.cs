// The rich woman: wants the theatre and a good hospital, taxes paid by all, not welfare.
[System.Serializable]
public class PoshWomanPersonality : Personality
{
	public PoshWomanPersonality()
	{
		id = "POSH_WOMAN";
		type = PERSONALITY_TYPE.GENERIC_MAN;
		gender = GENDER.FEMALE;
		characterPath = "Assets/Resources/Prefabs/Character/Generic Female.prefab";
		characterData = new RandomCharacterData { hairSpriteName = "Hair_Female_Long" };
		characterHeight = 1f;

		businessPerc = 0;
		firePolicePerc = 0;
		hospitalPerc = 40;
		housingPerc = 0;
		navPerc = -40;
		recyclePerc = 30;
		schoolPerc = 0;
		culturePerc = 40;
		stadiumPerc = 0;
		theatrePerc = 80;
		svartArbeidPerc = 30;
		ratioBusinessHousePerc = 0;
		mayorPerc = 0;
	}
}
