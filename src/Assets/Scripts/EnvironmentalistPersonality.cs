// The environmentalist: wants recycling, and homes before more business.
[System.Serializable]
public class EnvironmentalistPersonality : Personality
{
	public EnvironmentalistPersonality()
	{
		id = "ENVIRONMENTALIST";
		type = PERSONALITY_TYPE.ENVIRONMENTALIST;
		gender = GENDER.FEMALE;
		characterPath = "Assets/Resources/Prefabs/Character/Environmentalist.prefab";
		characterData = new RandomCharacterData();
		characterHeight = 0.98f;

		// Business weighs against her. The ratio weight below is +40, whereas the finance advisor
		// and the merchant hold it negative.
		businessPerc = -40;
		firePolicePerc = 0;
		hospitalPerc = 0;
		housingPerc = 0;
		navPerc = 0;
		recyclePerc = 100;
		schoolPerc = 20;
		culturePerc = 20;
		stadiumPerc = 0;
		theatrePerc = 0;
		svartArbeidPerc = 0;
		ratioBusinessHousePerc = 40;
		mayorPerc = 0;
	}
}
