using UnityEngine;

// Tweens the "Highlight" sprite to the hover colour and back to its base colour, which its owner may change.
public class UIButtoniTweenSpriteHighlight : MonoBehaviour 
{
	public Color hoverColour;

	private tk2dSprite _highlight;
	private Color _baseColour;

	private void Awake()
	{
		_highlight = transform.Find("Highlight").GetComponent<tk2dSprite>();
		_baseColour = _highlight.color;
	}

	public void UpdateBaseColour(Color colour)
	{
		_baseColour = colour;
	}

	private void OnHover(bool isOver)
	{
		iTween.Stop(_highlight.gameObject);
		iTween.ValueTo(_highlight.gameObject, iTween.Hash("from", _highlight.color, "to", isOver ? hoverColour : _baseColour, "time", 0.3f,
			"easetype", iTween.EaseType.easeOutQuad, "onupdate", "ColourUpdate", "onupdatetarget", gameObject));
	}

	private void ColourUpdate(Color colour)
	{
		_highlight.color = colour;
	}
}
