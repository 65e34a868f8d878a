// The PR advisor: wants things people love to talk about, and stands by the mayor.
[System.Serializable]
public class PRAdvisorPersonality : Personality
{
	public PRAdvisorPersonality()
	{
		id = "PR_ADVISOR";
		type = PERSONALITY_TYPE.GENERIC_MAN;
		gender = GENDER.FEMALE;
		characterPath = "Assets/Resources/Prefabs/Character/PR Advisor.prefab";
		characterData = new RandomCharacterData();
		characterHeight = 0.98f;

		businessPerc = 0;
		firePolicePerc = 0;
		hospitalPerc = 0;
		housingPerc = 0;
		navPerc = 0;
		recyclePerc = 0;
		schoolPerc = 30;
		culturePerc = 60;
		stadiumPerc = 40;
		theatrePerc = 40;
		svartArbeidPerc = 0;
		ratioBusinessHousePerc = 0;
		mayorPerc = 50;
	}
}
