// The policeman: wants the fire and police station up to the job, and undeclared work stopped.
[System.Serializable]
public class PolicemanPersonality : Personality
{
	public PolicemanPersonality()
	{
		id = "POLICEMAN";
		type = PERSONALITY_TYPE.GENERIC_MAN;
		gender = GENDER.MALE;
		characterPath = "Assets/Resources/Prefabs/Character/Policeman.prefab";
		characterData = new RandomCharacterData();
		characterHeight = 1.04f;

		businessPerc = 0;
		firePolicePerc = 100;
		hospitalPerc = 0;
		housingPerc = 20;
		navPerc = 30;
		recyclePerc = 0;
		schoolPerc = 0;
		culturePerc = 0;
		stadiumPerc = 0;
		theatrePerc = 0;
		svartArbeidPerc = 60;
		ratioBusinessHousePerc = 0;
		mayorPerc = 0;
	}
}
