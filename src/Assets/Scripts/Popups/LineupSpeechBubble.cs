/*
 * Sizes a speech bubble to its text. Setup measures the label, adds an optional button and tints
 * the happiness line. It then resizes the background pieces and moves the bubble so the box's
 * bottom edge stays put, and finally lays out the label and button from the top down.
 */
using UnityEngine;

public class LineupSpeechBubble : MonoBehaviour
{
	private const int BODY_HEIGHT_PER_LINE = 44;
	private const int BODY_BUTTON_BUFFER = 36;
	private const int BG_TOP_BTM_BUFFER = 34;
	
	protected const int BTN_HEIGHT = 72;

	protected Transform _btn;
	protected tk2dTextMesh _label;
	protected Transform _bgBox;
	protected Transform _bgHappinessLine;
	
	public Material happinessGreen;
	public Material happinessYellow;
	public Material happinessRed;

	private int _labelHeight;
	private int _btnHeight;


	public void Setup (string bodyText, float happinessPerc, string buttonLabel = null)
	{
		_btn = transform.FindChild ("Button Standard");
		_label = transform.FindChild ("Label").GetComponent<tk2dTextMesh> ();
		_bgBox = transform.FindChild ("Background/Box");
		_bgHappinessLine = transform.FindChild ("Background/Happiness Line");
		
		_label.text = bodyText;
		// The label height comes from the estimated mesh bounds, rounded up.
		Bounds b = _label.GetEstimatedMeshBoundsForString(bodyText);
		_labelHeight = Mathf.CeilToInt(b.size.y);
		
		// A null or empty button label hides the button and adds no button height.
		if (buttonLabel != null && buttonLabel.Length > 0)
		{
			_btnHeight = BTN_HEIGHT;
			SetButtonLabel(_btn, buttonLabel);
		}
		else
		{
			_btn.gameObject.SetActive (false);
			_btnHeight = 0;
		}
		
		SetHappinessColour (happinessPerc);
		
		float panelHeight = SetBgPanelHeight();
		SetItemsPositions(panelHeight);
	}

	private float SetBgPanelHeight()
	{
		// Height is buffer + label + optional (button 72 + gap 36) + buffer. For example, a label
		// of 88 with a button gives 264.
		float panelHeight = BG_TOP_BTM_BUFFER;
		panelHeight += _labelHeight;
		
		if (_btnHeight > 0)
		{
			panelHeight += _btnHeight + BODY_BUTTON_BUFFER;
		}
		
		panelHeight += BG_TOP_BTM_BUFFER;
		
		
		Vector3 s = _bgBox.localScale;
		// The box's previous z scale is the old height, used to shift the other pieces by the
		// change.
		float currentHeight = s.z;
		s.z = panelHeight;
		_bgBox.localScale = s;
		
		Vector3 p = _bgHappinessLine.transform.localPosition;
		// Keeps the happiness line flush with the top edge of the box.
		p.y = (panelHeight * 0.5f) - (_bgHappinessLine.localScale.z * 0.5f);
		_bgHappinessLine.transform.localPosition = p;
		
		tk2dTiledSprite shadowLeft = transform.FindChild ("Background/Shadow Left").GetComponent<tk2dTiledSprite> ();
		tk2dTiledSprite shadowRight = transform.FindChild ("Background/Shadow Right").GetComponent<tk2dTiledSprite> ();
		
		float h = shadowLeft.dimensions.y;
		Vector2 dims = shadowLeft.dimensions;
		// The shadows keep the same height difference from the box as before.
		dims.y = panelHeight - (currentHeight - h);
		shadowLeft.dimensions = dims;
		shadowRight.dimensions = dims;
		
		
		Transform top = transform.FindChild ("Background/Top");
		Transform bottom = transform.FindChild ("Background/Bottom");
		
		// For example, old 200 and new 264 give -64, so the top moves to y 32 and the bottom to
		// -32.
		float scaleDiff = currentHeight - panelHeight;
		
		p = top.transform.localPosition;
		p.y = -scaleDiff * 0.5f;
		top.transform.localPosition = p;
		
		p = bottom.transform.localPosition;
		p.y = scaleDiff * 0.5f;
		bottom.transform.localPosition = p;
		
		p = transform.localPosition;
		// Moving the bubble up by half the growth keeps the box's bottom edge where it was.
		p.y = p.y - (currentHeight - panelHeight) * 0.5f;
		transform.localPosition = p;
		
		return panelHeight;
	}

	private void SetItemsPositions(float panelHeight)
	{
		// Layout walks down from the top edge. For a panel of 264, the label sits at 98, 10
		// remains after the label, and the button centre lands at -62.
		float h = panelHeight * 0.5f;
		
		h -= BG_TOP_BTM_BUFFER;
		
		Vector3 p = _label.transform.localPosition;
		p.y = h;
		_label.transform.localPosition = p;
		
		h -= _labelHeight;
		
		if (_btnHeight > 0)
		{
			h -= BODY_BUTTON_BUFFER;
			h -= _btnHeight * 0.5f;
			
			p = _btn.transform.localPosition;
			p.y = h;
			_btn.transform.localPosition = p;
		}
	}

	private int SetupText(tk2dTextMesh mesh, string text, int lineHeight)
	{
		// Counts lines by splitting on newline, so three lines at 44 give 132.
		string[] split = text.Split("\n"[0]);
		int lines = split.Length;
		
		mesh.text = text;
		
		return lines * lineHeight;
	}

	private void SetButtonLabel(Transform btn, string label)
	{
		tk2dTextMesh text = btn.FindChild ("Text").GetComponent<tk2dTextMesh> ();
		tk2dTextMesh shadow = btn.FindChild ("Shadow").GetComponent<tk2dTextMesh> ();
		
		text.text = shadow.text = label;
	}

	private void SetHappinessColour(float perc)
	{
		// Maps -1..1 to 0..1 and clamps, then blends red to yellow below 0.5 and yellow to green
		// from 0.5 up.
		perc = (perc + 1) * 0.5f;
		
		if (perc < 0)
		{
			perc = 0;
		}
		else if (perc > 1)
		{
			perc = 1;
		}
		
		Color start = happinessRed.color;
		Color end = happinessYellow.color;
		float t = perc / 0.5f;
		
		if (perc >= 0.5f)
		{
			start = happinessYellow.color;
			end = happinessGreen.color;
			t = (perc - 0.5f) / (1f-0.5f);
		}
		
		
		Color c = Color.Lerp(start, end, t);
		// Renderer.material gives this renderer its own material instance, so only this bubble's
		// line changes colour.
		_bgHappinessLine.GetComponent<Renderer>().material.color = c;
	}
}
