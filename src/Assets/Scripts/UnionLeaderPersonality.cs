// The union leader: wants proper jobs with proper pay, and welfare for those without.
[System.Serializable]
public class UnionLeaderPersonality : Personality
{
	public UnionLeaderPersonality()
	{
		id = "UNION_LEADER";
		type = PERSONALITY_TYPE.UNION_LEADER;
		gender = GENDER.MALE;
		characterPath = "Assets/Resources/Prefabs/Character/Union Leader.prefab";
		characterData = new RandomCharacterData();
		characterHeight = 1.02f;

		businessPerc = 40;
		firePolicePerc = 0;
		hospitalPerc = 20;
		housingPerc = 40;
		navPerc = 60;
		recyclePerc = 0;
		schoolPerc = 0;
		culturePerc = 0;
		stadiumPerc = 0;
		theatrePerc = 0;
		svartArbeidPerc = 100;
		ratioBusinessHousePerc = 0;
		mayorPerc = 0;
	}
}
