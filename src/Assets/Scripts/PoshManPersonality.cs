// The rich man: moves in later; wants business and the theatre, not welfare.
[System.Serializable]
public class PoshManPersonality : Personality
{
	public PoshManPersonality()
	{
		id = "POSH_MAN";
		type = PERSONALITY_TYPE.POSH_MAN;
		gender = GENDER.MALE;
		characterPath = "Assets/Resources/Prefabs/Character/Posh Man.prefab";
		characterData = new RandomCharacterData();
		characterHeight = 1.05f;
		isActiveFromTheStart = false; // Moves in with the incident RICH_GUY_MOVES_IN

		businessPerc = 60;
		firePolicePerc = 40;
		hospitalPerc = 0;
		housingPerc = 40;
		navPerc = -60;
		recyclePerc = 0;
		schoolPerc = 0;
		culturePerc = 0;
		stadiumPerc = 0;
		theatrePerc = 60;
		svartArbeidPerc = 0;
		ratioBusinessHousePerc = -20;
		mayorPerc = 0;
	}
}
