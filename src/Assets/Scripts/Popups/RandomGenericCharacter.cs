using UnityEngine;

// A generic person whose hair is picked per personality, or at random for people without character data.
public class RandomGenericCharacter : Character
{
	public string[] hairSpriteNames = new string[0];

	private tk2dSprite _hair;

	public void Setup(bool isKeepingHair)
	{
		_hair = transform.Find("Hair").GetComponent<tk2dSprite>();

		if (!isKeepingHair && hairSpriteNames.Length > 0)
		{
			_hair.SetSprite(hairSpriteNames[Random.Range(0, hairSpriteNames.Length)]);
		}
	}

	public void Setup(RandomCharacterData data)
	{
		// Passing true only caches the hair sprite and skips the random pick, because the sprite
		// from the data replaces it straight after.
		Setup(true);
		_hair.SetSprite(data.hairSpriteName);
	}
}
