/*
 * Adds two faces to the opinion pole. Start keeps the player character matching the chosen gender
 * and deletes the other, and each pole update sets both faces' moods from the same value.
 */
using UnityEngine;

public class LineupOpinionPole : OpinionPole
{
	private Character _player;
	private Character _opponent;
	
	
	protected override void Start ()
	{
		if (_hasStarted)
		{
			return;
		}
		
		base.Start ();
		
		Transform male = transform.FindChild ("Character You/Male");
		Transform female = transform.FindChild ("Character You/Female");
		
		if (SettingsManager.instance.chosenGender == GENDER.MALE)
		{
			male.gameObject.SetActive(true);
			// DestroyImmediate removes the unused gender's object at once rather than at frame
			// end.
			GameObject.DestroyImmediate(female.gameObject);
			
			_player = male.GetComponent<Character> ();
		}
		else
		{
			female.gameObject.SetActive(true);
			GameObject.DestroyImmediate(male.gameObject);
			
			_player = female.GetComponent<Character> ();
		}
		
		_opponent = transform.FindChild ("Character Opponent/Character A Opponent Man").GetComponent<Character> ();

		_player.Setup ();
		_opponent.Setup ();
	}

	public override void UpdateOpinionPole(float perc)
	{
		base.UpdateOpinionPole (perc);
		
		// Within ±0.1 both faces look worried. For example, 0.3 makes the player pleased and the
		// opponent disgruntled, and -0.3 does the reverse.
		if (Mathf.Abs(perc) < 0.1f)
		{
			_player.SetHappiness ("Worried");
			_opponent.SetHappiness ("Worried");
		}
		else if (perc >= 0.1f)
		{
			_player.SetHappiness ("Pleased");
			_opponent.SetHappiness ("Disgruntled");
		}
		else if (perc <= -0.1f)
		{
			_player.SetHappiness ("Disgruntled");
			_opponent.SetHappiness ("Pleased");
		}
	}
}
