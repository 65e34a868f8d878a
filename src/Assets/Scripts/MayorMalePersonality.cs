// The mayor (male): wants a bit of everything and to be liked.
[System.Serializable]
public class MayorMalePersonality : Personality
{
	public MayorMalePersonality()
	{
		// When chosenGender is MALE, AnnePersonality.GetCharacterPath returns this prefab path;
		// otherwise it returns the female mayor's.
		id = "MAYOR_MALE";
		type = PERSONALITY_TYPE.MAYOR_MALE;
		gender = GENDER.MALE;
		characterPath = "Assets/Resources/Prefabs/Character/Mayor Male.prefab";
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
