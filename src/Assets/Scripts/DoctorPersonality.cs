// The doctor: wants a hospital that copes, decent homes, and the services that keep people well.
[System.Serializable]
public class DoctorPersonality : Personality
{
	public DoctorPersonality()
	{
		id = "DOCTOR";
		type = PERSONALITY_TYPE.DOCTOR;
		gender = GENDER.FEMALE;
		characterPath = "Assets/Resources/Prefabs/Character/Doctor.prefab";
		characterData = new RandomCharacterData();
		characterHeight = 1f;

		businessPerc = 0;
		firePolicePerc = 30;
		hospitalPerc = 100;
		housingPerc = 20;
		navPerc = 20;
		recyclePerc = 20;
		schoolPerc = 0;
		culturePerc = 0;
		stadiumPerc = 20;
		theatrePerc = 0;
		svartArbeidPerc = 0;
		ratioBusinessHousePerc = 0;
		mayorPerc = 0;
	}
}
