// The finance advisor: wants business and taxes paid, and stands by the mayor.
[System.Serializable]
public class FinanceAdvisorPersonality : Personality
{
	public FinanceAdvisorPersonality()
	{
		id = "FINANCE_ADVISOR";
		type = PERSONALITY_TYPE.GENERIC_MAN;
		gender = GENDER.MALE;
		characterPath = "Assets/Resources/Prefabs/Character/Finance Advisor.prefab";
		characterData = new RandomCharacterData();
		characterHeight = 1.02f;

		businessPerc = 80;
		firePolicePerc = 0;
		hospitalPerc = 0;
		housingPerc = 0;
		navPerc = 0;
		recyclePerc = 0;
		schoolPerc = 0;
		culturePerc = 0;
		stadiumPerc = 0;
		theatrePerc = 0;
		svartArbeidPerc = 60;
		ratioBusinessHousePerc = -40;
		mayorPerc = 50;
	}
}
