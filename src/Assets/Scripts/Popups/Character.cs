using System.Collections.Generic;
using UnityEngine;

// A person drawn as a body sprite ("Character") with a face sprite ("Face") over it.
// Face sprites are named after the body: "<body>_Face_<state>", e.g. "Doctor_Face_Pleased".
public class Character : MonoBehaviour
{
	// Sad -> happy
	public static List<string> FACIAL_EXPRESSIONS = new List<string> { "Angry", "Disgruntled", "Worried", "Neutral", "Pleased", "Happy" };

	public float lineupMouthOffsetY; // Where the mouth is above the feet, for the lineup's speech bubble

	private tk2dSprite _body;
	private tk2dSprite _face;

	public void Setup()
	{
		_body = transform.Find("Character").GetComponent<tk2dSprite>();
		_face = transform.Find("Face").GetComponent<tk2dSprite>();
	}

	public void SetHappiness(string faceState)
	{
		if (_face == null)
		{
			Setup();
		}
		// The face sprite is looked up by a name built from the current body sprite.
		_face.SetSprite(_body.CurrentSprite.name + "_Face_" + faceState);
	}

	// -1 (angry) to 1 (happy), in steps of 0.4 as the advisors' faces
	public void SetHappiness(float perc)
	{
		int last = FACIAL_EXPRESSIONS.Count - 1;
		// e.g. 0 gives floor(2.5) = 2, Worried; 1 gives 5, Happy; Clamp covers values outside
		// -1..1.
		int index = Mathf.FloorToInt((perc + 1f) * 0.5f * last);
		SetHappiness(FACIAL_EXPRESSIONS[Mathf.Clamp(index, 0, last)]);
	}

	// Angry gives min, Happy gives max, the faces between are spread evenly.
	public static float CalculateHappinessFromFaceState(string faceState, float min = 0f, float max = 1f)
	{
		// An unknown state has index -1 and gives a value below min, e.g. -0.2 for 0..1.
		return min + (max - min) * FACIAL_EXPRESSIONS.IndexOf(faceState) / (FACIAL_EXPRESSIONS.Count - 1);
	}
}
