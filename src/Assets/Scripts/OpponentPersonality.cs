// The opponent: wants jobs, safety and homes, and anyone but the mayor.
[System.Serializable]
public class OpponentPersonality : Personality
{
	public OpponentPersonality()
	{
		id = "OPPONENT";
		type = PERSONALITY_TYPE.OPPONENT;
		gender = GENDER.MALE;
		characterPath = "Assets/Resources/Prefabs/Character/Opponent.prefab";
		characterData = new RandomCharacterData();
		characterHeight = 1.02f;

		businessPerc = 40;
		firePolicePerc = 40;
		hospitalPerc = 0;
		housingPerc = 30;
		navPerc = 0;
		recyclePerc = 0;
		schoolPerc = 0;
		culturePerc = 0;
		stadiumPerc = 0;
		theatrePerc = 0;
		svartArbeidPerc = 0;
		ratioBusinessHousePerc = 0;
		// This is the exact opposite of both mayors' mayorPerc of +100.
		mayorPerc = -100;
	}
}
