/*
 * Yes/no quit-confirmation popup whose content sits under an "Elements" child. That child is
 * assigned before base Start so that the base lookups run there. The root is kept at full scale
 * while Elements is the part that animates in and out. After the base fills the text, it labels
 * both buttons from the node, sizes the background panel from the measured image, title and body
 * heights, and stacks the items downward from the panel's top edge. Yes quits the application, and
 * No closes without removing an incident.
 */
using UnityEngine;
using UnityExtensions;

public class QuitPopup : Popup
{
	private const int BODY_BUTTON_BUFFER = 60;
	private const int BUTTONS_BUTTON_BUFFER = 22;
	
	[HideInInspector] private Transform _btnNo = null;
	[HideInInspector] private Transform _btnYes = null;
	
	protected override void Start()
	{
		// find elements for extended popup classes that have different entry points
		_elements = transform.Find("Elements");
		// The red button is the "no" button and the plain one is "yes".
		_btnNo = _elements.Find("Button Standard Red");
		_btnYes = _elements.Find("Button Standard");
		
		// setup
		transform.localScale = Vector3.one;
		_elements.localScale = Vector3.zero;
		
		base.Start();
		
		// these are extra animation objects
		Vector3 pos = transform.position;
		// Overrides the depth that base Start set.
		pos.z = -2700f;
		transform.position = pos;
	}

	/// <summary>
	/// Unlike the base, this does not pause the game. oncompletetarget makes iTween call
	/// OpenComplete on this popup even though the tween runs on Elements.
	/// </summary>
	public override void Open(float delay = OPEN_DELAY)
	{
		DisableButtons();
		_isClosed = false;

		iTween.Stop(_elements.gameObject);
		iTween.ScaleTo(_elements.gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", animSpeedOpen,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutExpo,
			"oncomplete", "OpenComplete",
			"oncompletetarget", gameObject
		));
	}

	public override void Close(float delay = CLOSE_DELAY, bool isRemovingIncident = true, bool isRemoving=true)
	{
		base.Close(delay, isRemovingIncident, isRemoving);

		// Stops the root tween that base Close just started, so the root stays at full scale and
		// CloseComplete arrives through the Elements tween instead.
		iTween.Stop(gameObject);
		iTween.Stop(_elements.gameObject);
		iTween.ScaleTo(_elements.gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"time", animSpeedClose,
			"delay", delay,
			"easetype", iTween.EaseType.easeInQuad,
			"oncomplete", "CloseComplete",
			"oncompletetarget", gameObject,
			"oncompleteparams", isRemoving
		));
	}

	protected override void SetupInternal(XMLNode node)
	{
		base.SetupInternal(node);
		
		SetButtonLabel(_btnNo, node.GetValue("button.(@id==no).label._text"));
		SetButtonLabel(_btnYes, node.GetValue("button.(@id==yes).label._text"));
		
		float height = SetBgPanelHeight();
		
		SetItemsPositions(height);
	}

	private void SetButtonLabel(Transform btn, string label)
	{
		var text = btn.Find("Text").GetComponent<tk2dTextMesh>();
		var shadow = btn.Find("Shadow").GetComponent<tk2dTextMesh>();
		
		text.text = shadow.text = label;
	}
	
	/// <summary>
	/// Example: image 100 gives 100+8+50 = 158; title 50 gives 50+40 = 90; body 80 gives 80+60 =
	/// 140; adding the fixed 132 makes a panel height of 520.
	/// </summary>
	private float SetBgPanelHeight()
	{
		float height = 0;
		
		if (_imageHeight > 0)
		{
			height += _imageHeight + BG_IMAGE_BUFFER + IMAGE_TITLE_BUFFER;
		}
		else 
		{
			height += BG_TOP_BTM_BUFFER;
		}
		
		height += _titleHeight + TITLE_BODY_BUFFER;
		height += _bodyHeight + BODY_BUTTON_BUFFER;
		height += 132;
		
		
		Vector3 scale = _bgPanel.localScale;
		// The panel's height is carried on its z scale.
		scale.z = height;
		_bgPanel.localScale = scale;
		
		return height;
	}
	
	private void SetItemsPositions(float panelHeight)
	{
		// Positions are relative to the panel centre, so the top edge is at half the height.
		float top = panelHeight * 0.5f;
		float y = top;
		
		Vector3 pos;
		
		if (_imageHeight > 0)
		{
			// Moves down by the gap plus half the image height, because the image is placed by its
			// centre.
			y -= BG_IMAGE_BUFFER + (_imageHeight * 0.5f);
			pos = _image.transform.localPosition;
			pos.y = y;
			_image.transform.localPosition = pos;
			
			y -= IMAGE_TITLE_BUFFER + (_imageHeight * 0.5f);
		} 
		else 
		{
			y -= BG_TOP_BTM_BUFFER;	
		}
		
		// set title
		pos = _title.transform.localPosition;
		pos.y = y;
		_title.transform.localPosition = pos;
		pos = _titleShadow.transform.localPosition;
		// The shadow sits one unit below the title.
		pos.y = y-1;
		_titleShadow.transform.localPosition = pos;
		
		y -= _titleHeight;
		y -= TITLE_BODY_BUFFER;
		
		// set body
		pos = _body.transform.localPosition;
		pos.y = y;
		_body.transform.localPosition = pos;
		
		y -= _bodyHeight;
		
		y -= BODY_BUTTON_BUFFER;
		y -= 36;
		
		// set buttons - just set the y, same x
		pos = _btnNo.transform.localPosition;
		pos.y = y;
		_btnNo.transform.localPosition = pos;
		pos = _btnYes.transform.localPosition;
		pos.y = y;
		_btnYes.transform.localPosition = pos;		
	}
	
	private void UpdateButtonEnabled(Transform button, bool isEnabled)
	{
		var textButton = button.Find("Text");
		var bg = button.Find("Background");
		var line = button.Find("Background Line");
		
		float alpha;
		
		if (isEnabled)
		{
			alpha = 1;
			// Besides switching the collider and the text alpha (1 or 0.3), each call darkens the
			// background and line colours by 0.2, whichever state is chosen.
			button.GetComponent<Collider>().enabled = true;
		}
		else
		{
			alpha = 0.3f;
			button.GetComponent<Collider>().enabled = false;
		}
		
		Color col = bg.GetComponent<Renderer>().material.color;
		col.r -= 0.2f;
		col.g -= 0.2f;
		col.b -= 0.2f;
		bg.GetComponent<Renderer>().material.color = col;
		
		col = line.GetComponent<Renderer>().material.color;
		col.r -= 0.2f;
		col.g -= 0.2f;
		col.b -= 0.2f;
		line.GetComponent<Renderer>().material.color = col;
		
		textButton.GetComponent<tk2dTextMesh>().SetTextMeshAlpha(alpha);
	}
	
	private void YesClick()
	{
		Application.Quit();
	}
	
	private void NoClick()
	{
		// Passes false for isRemovingIncident, so the active incident list is left unchanged.
		Close(CLOSE_DELAY, false);
	}
}
