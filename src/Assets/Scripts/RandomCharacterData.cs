// How a personality looks when drawn with a generic (RandomGenericCharacter) prefab. No hair sprite: randomise.
[System.Serializable]
public class RandomCharacterData
{
	public string hairSpriteName = string.Empty;
}
