// The mayor (female): wants a bit of everything and to be liked.
[System.Serializable]
public class MayorFemalePersonality : Personality
{
	public MayorFemalePersonality()
	{
		// Apart from id, type, gender and prefab path, every weight here matches the male mayor
		// line for line.
		id = "MAYOR_FEMALE";
		type = PERSONALITY_TYPE.MAYOR_FEMALE;
		gender = GENDER.FEMALE;
		characterPath = "Assets/Resources/Prefabs/Character/Mayor Female.prefab";
		characterData = new RandomCharacterData();
		characterHeight = 1f;

		businessPerc = 20;
		firePolicePerc = 20;
		hospitalPerc = 20;
		housingPerc = 20;
		navPerc = 20;
		recyclePerc = 20;
		schoolPerc = 20;
		culturePerc = 20;
		stadiumPerc = 0;
		theatrePerc = 0;
		svartArbeidPerc = 0;
		ratioBusinessHousePerc = 0;
		mayorPerc = 100;
	}
}
