// The honest labourer: wants undeclared work stopped, and jobs and homes.
[System.Serializable]
public class LabourerWhitePersonality : Personality
{
	public LabourerWhitePersonality()
	{
		id = "LABOURER_WHITE";
		type = PERSONALITY_TYPE.GENERIC_MAN;
		gender = GENDER.MALE;
		characterPath = "Assets/Resources/Prefabs/Character/Generic Male.prefab";
		// On the shared Generic Male prefab, the cap hair sprite marks this labourer apart.
		characterData = new RandomCharacterData { hairSpriteName = "Hair_Male_Cap" };
		characterHeight = 1.03f;

		businessPerc = 60;
		firePolicePerc = 0;
		hospitalPerc = 0;
		housingPerc = 40;
		navPerc = 20;
		recyclePerc = 0;
		schoolPerc = 0;
		culturePerc = 0;
		stadiumPerc = 30;
		theatrePerc = 0;
		// This is the exact opposite of the other labourer's -100. Both share housing 40, nav 20
		// and stadium 30.
		svartArbeidPerc = 100;
		ratioBusinessHousePerc = 0;
		mayorPerc = 0;
	}
}
