// The labourer who works off the books: likes undeclared work and a busy building trade.
[System.Serializable]
public class LabourerBlackPersonality : Personality
{
	public LabourerBlackPersonality()
	{
		id = "LABOURER_BLACK";
		type = PERSONALITY_TYPE.GENERIC_MAN;
		gender = GENDER.MALE;
		characterPath = "Assets/Resources/Prefabs/Character/Generic Male.prefab";
		characterData = new RandomCharacterData { hairSpriteName = "Hair_Male_Short" };
		characterHeight = 0.97f;

		businessPerc = 40;
		firePolicePerc = -30;
		hospitalPerc = 0;
		housingPerc = 40;
		navPerc = 20;
		recyclePerc = 0;
		schoolPerc = 0;
		culturePerc = 0;
		stadiumPerc = 30;
		theatrePerc = 0;
		svartArbeidPerc = -100;
		ratioBusinessHousePerc = 0;
		mayorPerc = 0;
	}
}
