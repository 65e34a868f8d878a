/*
 * Fills one highscore row from an XML entry and animates it into place. The row background is
 * green for the player's own entry, dark on odd indices and light otherwise. The row sits startY
 * minus index times height, and scales in 0.05 s later per index. Example: startY 280, height 40,
 * index 11 → y -160 and a 0.55 s delay.
 */
using UnityEngine;

public class HighscoreEntry : MonoBehaviour
{
	public Material highscoreBgLight;
	public Material highscoreBgDark;
	public Material highscoreBgGreen;

	private static float _height = -1;
	public float height
	{
		get
		{
			// Returns _height unless it is -1, otherwise the Background child's z scale.
			if(_height != -1)
			{
				return _height;
			}
			else
			{
				return transform.Find("Background").localScale.z;
			}
		}
	}

	public void Setup(XMLNode node, int index, float startY)
	{
		string rank = node.GetValue("position._text");
		string name = node.GetValue("name._text");
		string points = node.GetValue("points._text");
		// bool.Parse needs "True" or "False" in any case, or it throws a FormatException.
		bool isHuman = bool.Parse(node.GetValue("me._text"));

		int score = 0;
		// A missing or empty points value shows as a score of 0.
		if(points != null && points.Length > 0)
		{
			score = int.Parse(points);
		}

		Material material = highscoreBgLight;
		if(isHuman)
		{
			material = highscoreBgGreen;
		}
		else if(index % 2 == 1)
		{
			material = highscoreBgDark;
		}

		Transform bg = transform.Find("Background");
		bg.GetComponent<Renderer>().material = material;

		tk2dTextMesh textMesh = transform.Find("Text Rank").GetComponent<tk2dTextMesh>();
		textMesh.text = rank + ".";
		textMesh.maxChars = textMesh.text.Length;

		textMesh = transform.Find("Text Name").GetComponent<tk2dTextMesh>();
		textMesh.text = name;
		textMesh.maxChars = textMesh.text.Length;

		textMesh = transform.Find("Text Score").GetComponent<tk2dTextMesh>();
		textMesh.text = BudgetGraphBar.IntegerToString(score);
		textMesh.maxChars = textMesh.text.Length;

		Vector3 pos = Vector3.zero;
		pos.y = startY - index * height;
		transform.localPosition = pos;

		transform.localScale = Vector3.zero;
		float delay = index * 0.05f;

		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.8f, "delay", delay, "easetype", iTween.EaseType.easeOutElastic));
	}
}
