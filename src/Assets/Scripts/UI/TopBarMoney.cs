/*
 * Shows the money amount as text with a shadow, stretches the background to the text width and
 * tints it from red through yellow to green. While the parent is active, UpdateMoney counts to a
 * new value in seven short steps; otherwise it sets the value at once. Start runs once behind a
 * flag, and UpdateText calls it so the parts are found even before Unity runs Start.
 */
using UnityEngine;
using System.Collections;

public class TopBarMoney : MonoBehaviour 
{	
	private tk2dTextMesh _moneyText;

	private tk2dTextMesh _moneyTextShadow;

	private Transform _background;

	private tk2dSprite _backgroundShadow;

	public Material TopBarGreen;

	public Material TopBarYellow;

	public Material TopBarRed;


	private bool _hasStarted;
	private Vector3 _textOrgScale;
	private Vector3 _bgOrgScale;
	private int _currentValue;

	private void Start()
	{
		if(_hasStarted)
			return;

		_hasStarted = true;

		_moneyText = transform.FindChild("Text").GetComponent<tk2dTextMesh>();

		_moneyTextShadow = transform.FindChild("Text Shadow").GetComponent<tk2dTextMesh>();

		_background = transform.FindChild("Background");

		_backgroundShadow = transform.FindChild("Background Shadow").GetComponent<tk2dSprite>();

		Bounds bounds = _moneyText.GetEstimatedMeshBoundsForString(_moneyText.text);
		_textOrgScale = bounds.size;
		_bgOrgScale = _background.localScale;
	}

	public void UpdateText(string value)
	{
		Start();

		_moneyText.text = value;

		_moneyTextShadow.text = value;

		Bounds bounds = _moneyText.GetEstimatedMeshBoundsForString(_moneyText.text);
		// Example: if the first text was 50 wide and the new one is 75, the background becomes 1.5
		// times its original x scale.
		float multiplier = bounds.size.x / _textOrgScale.x; 
		Vector3 newScale = _bgOrgScale;
		newScale.x *= multiplier;
		_background.localScale = newScale;

		_backgroundShadow.transform.localScale = new Vector3(multiplier, 1, 1);
	}

	public void UpdateMoney(int value)
	{
		if(!transform.parent.gameObject.activeSelf)
		{
			_currentValue = value;
			UpdateText(MoneyManager.MoneyToString(value));
			return;
		}

		if(_currentValue == value)
			return;

		// Cancels any count still running; the new count starts from the previous target, not from
		// the digits on screen.
		StopAllCoroutines();

		StartCoroutine(MoneyChanges(_currentValue, value));

		_currentValue = value;
	}

	public void UpdateColour(float perc)
	{
		if(perc < 0)
			perc = 0;
		else if(perc > 1)
			perc = 1;

		Color fromCol = TopBarRed.color;
		Color toCol = TopBarYellow.color;
		// Maps 0 to 0.5 onto red to yellow and 0.5 to 1 onto yellow to green; for example, 0.75
		// gives the colour halfway between yellow and green.
		float newPerc = perc / 0.5f;
		if(perc >= 0.5f)
		{
			fromCol = TopBarYellow.color;
			toCol = TopBarGreen.color;
			newPerc = (perc - 0.5f) / 0.5f;
		}

		Color newCol = Color.Lerp(fromCol, toCol, newPerc);

		_background.GetComponent<Renderer>().material.color = newCol;
		_backgroundShadow.color = newCol;
	}

	private IEnumerator MoneyChanges(int currentValue, int targetValue)
	{
		int len = 7;
		float step = (targetValue - currentValue) / (float)len;

		for(int i = 1; i <= len; i++)
		{
			yield return new WaitForSeconds(0.05f);

			int value = targetValue;

			if(i != len)
			{
				value = Mathf.FloorToInt(currentValue + step * i);
			}

			UpdateText(MoneyManager.MoneyToString(value));
		}
	}
}
