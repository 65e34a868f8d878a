// The teacher: wants good schools, and culture for the pupils.
[System.Serializable]
public class TeacherPersonality : Personality
{
	public TeacherPersonality()
	{
		id = "TEACHER";
		type = PERSONALITY_TYPE.TEACHER;
		gender = GENDER.FEMALE;
		characterPath = "Assets/Resources/Prefabs/Character/Teacher.prefab";
		// No fields of RandomCharacterData are set, where the villain fixes its hair sprite.
		characterData = new RandomCharacterData();
		characterHeight = 0.98f;

		businessPerc = 0;
		firePolicePerc = 0;
		hospitalPerc = 0;
		housingPerc = 0;
		// navPerc, schoolPerc and culturePerc are the only non-zero weights, with schoolPerc at
		// the full 100.
		navPerc = 20;
		recyclePerc = 0;
		schoolPerc = 100;
		culturePerc = 40;
		stadiumPerc = 0;
		theatrePerc = 0;
		svartArbeidPerc = 0;
		ratioBusinessHousePerc = 0;
		mayorPerc = 0;
	}
}
