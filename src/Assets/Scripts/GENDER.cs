/// <summary>
/// Two genders. SettingsManager.chosenGender picks which mayor stands in for the player.
/// </summary>
public enum GENDER
{
	MALE,
	FEMALE
}
