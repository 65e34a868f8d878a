// The fireman: wants the fire and police station able to reach everyone.
[System.Serializable]
public class FiremanPersonality : Personality
{
	public FiremanPersonality()
	{
		id = "FIREMAN";
		type = PERSONALITY_TYPE.GENERIC_MAN;
		gender = GENDER.MALE;
		// Has his own prefab. The default character data leaves the hair sprite empty, which means
		// randomise.
		characterPath = "Assets/Resources/Prefabs/Character/Fireman.prefab";
		characterData = new RandomCharacterData();
		characterHeight = 1.05f;

		businessPerc = 0;
		// The policeman has the same firePolicePerc of 100, and the hospital weight of 40 is next.
		firePolicePerc = 100;
		hospitalPerc = 40;
		housingPerc = 20;
		navPerc = 0;
		recyclePerc = 0;
		schoolPerc = 0;
		culturePerc = 0;
		stadiumPerc = 20;
		theatrePerc = 0;
		svartArbeidPerc = 0;
		ratioBusinessHousePerc = 0;
		mayorPerc = 0;
	}
}
