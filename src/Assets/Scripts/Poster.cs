/*
 * Fills a campaign poster when it starts, for either the player or the opponent. It picks that
 * side's light colour for the border and name, a picture sprite (the player's by chosen gender)
 * and the first word of the name in upper case. If that word would be wider than 195 units,
 * GuiTextManager's "ME" name is used instead.
 */
using UnityEngine;

public class Poster : MonoBehaviour
{
	public enum Types
	{
		Player,
		Opponent
	}
	public Types type;
	
	public void Start()
	{
		//Default
		Color colour = MonoSingleton<SettingsManager>.instance.playerLightColour;
		string pictureSprite = null;
		string name = string.Empty;
		
		//Overwrite default depending on type setting
		if(type == Types.Opponent)
		{
			colour = MonoSingleton<SettingsManager>.instance.opponentLightColour;
			pictureSprite = "Poster-Opponent";
			name = MonoSingleton<GuiTextManager>.instance.GetPersonName(PERSONALITY_TYPE.OPPONENT.ToString());
			// " "[0] is the space character; the name is cut at the first space, so a two-word
			// name keeps only its first word.
			name = name.Split(" "[0])[0];
		}
		else
		{
			if(MonoSingleton<SettingsManager>.instance.chosenGender == GENDER.MALE)
			{
				pictureSprite = "Poster-Mayor-Male";
			}
			else
			{
				pictureSprite = "Poster-Mayor-Female";
			}
			name = MonoSingleton<SettingsManager>.instance.chosenName.Split(" "[0])[0];
		}
		
		//Colour and sprite
		tk2dSprite border = transform.Find("Border").GetComponent<tk2dSprite>();
		border.color = colour;
		tk2dSprite picture = transform.Find("Picture").GetComponent<tk2dSprite>();
		picture.SetSprite(pictureSprite);
		
		//Name
		tk2dTextMesh textName = transform.Find("Text Name").GetComponent<tk2dTextMesh>();
		textName.color = colour;
		// The replacement name is not measured again, so it is shown whatever its width.
		if(textName.GetEstimatedMeshBoundsForString(name.ToUpper()).size.x > 195)
		{
			name = MonoSingleton<GuiTextManager>.instance.GetPersonName("ME");
		}
		textName.text = name.ToUpper();
		// maxChars is set to the length of the chosen name, so the text mesh holds the whole
		// string.
		textName.maxChars = name.Length;
	}
}
