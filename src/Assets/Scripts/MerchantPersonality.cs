// The merchant: wants business, customers and orderly trade.
[System.Serializable]
public class MerchantPersonality : Personality
{
	public MerchantPersonality()
	{
		id = "MERCHANT";
		type = PERSONALITY_TYPE.GENERIC_MAN;
		gender = GENDER.FEMALE;
		characterPath = "Assets/Resources/Prefabs/Character/Generic Female.prefab";
		// Drawn with the shared Generic Female prefab; the bun hair sprite sets her look.
		characterData = new RandomCharacterData { hairSpriteName = "Hair_Female_Bun" };
		characterHeight = 1f;

		businessPerc = 100;
		firePolicePerc = 30;
		hospitalPerc = 0;
		housingPerc = 0;
		navPerc = 0;
		recyclePerc = 0;
		schoolPerc = 0;
		culturePerc = 0;
		stadiumPerc = 0;
		theatrePerc = 0;
		svartArbeidPerc = 40;
		// Lower than the finance advisor's -40. At 100, businessPerc is her strongest weight.
		ratioBusinessHousePerc = -60;
		mayorPerc = 0;
	}
}
