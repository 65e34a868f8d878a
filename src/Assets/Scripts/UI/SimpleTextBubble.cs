using UnityEngine;

/// <summary>
/// Popup whose background panel height follows the height of its text.
/// </summary>
public class SimpleTextBubble : MonoBehaviour
{
	private tk2dTextMesh _body;
	private Transform _bg;
	private Transform _bgShadow;
	private Transform _arrow;
	private Transform _arrowShadow;
	
	private bool _hasStarted = false;
	/// <summary>
	/// This starts true so that the first Close or Hide actually runs. Open is ignored while this
	/// is true.
	/// </summary>
	private bool _isOpen = true;
	
	public bool isOpen { get { return _isOpen; }}


	private void Start()
	{
		if(_hasStarted)
		{
			return;
		}
		
		_body = transform.FindChild("Text Body").GetComponent<tk2dTextMesh>();
		// The mesh is built first so bounds measured later match the text.
		_body.ForceBuild(); //Make sure we're refering to the correct height before doing calculations
		_bg = transform.FindChild("Background/Panel");
		_bgShadow = transform.FindChild("Background/Panel Shadow");
		_arrow = transform.FindChild("Background/Arrow");
		_arrowShadow = transform.FindChild("Background/Arrow Shadow");
	}
	
	public void Setup(string bodyText, int textToBgBuffer = -1)
	{
		if(!_hasStarted)
		{
			Start();
		}
		
		//Player name
		bodyText = bodyText.Replace("#NAME#", MonoSingleton<SettingsManager>.instance.chosenName);
		
		//Body (do this first to know the height)
		_body.text = bodyText;
		
		//Resize
		SetBgPanelHeight(textToBgBuffer);
	}
	public void Hide()
	{
		_isOpen = false;
		gameObject.SetActive(false);
		// Zero scale makes Open grow the bubble from nothing.
		transform.localScale = Vector3.zero;
	}
	
	public void Open(float delay = 0)
	{
		// The guard keeps repeated Open calls, such as hover events, from restarting the tween.
		if(_isOpen)
		{//Already open
			return;
		}
		_isOpen = true;
		
		gameObject.SetActive(true);
		iTween.Stop(this.gameObject);
		iTween.ScaleTo(this.gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", 0.6f,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutExpo,
			"oncomplete", "OpenComplete"
		));
	}
	public void Close(float delay = 0)
	{
		if(!_isOpen)
		{//Already closed
			return;
		}
		_isOpen = false;
		
		// Stopping cancels an open still in progress, so shrinking starts from the current scale.
		iTween.Stop(this.gameObject);
		iTween.ScaleTo(this.gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"time", 0.4f,
			"delay", delay,
			"easetype", iTween.EaseType.easeInQuad,
			"oncomplete", "CloseComplete"
		));
	}
	
	/// <summary>
	/// This mirrors the arrow and the bubble across x. Calling it twice restores the original
	/// layout.
	/// </summary>
	public void Flip()
	{
		//Sprites
		Vector3 scaleValue = _arrow.localScale;
		scaleValue.y *= -1;
		_arrow.localScale = scaleValue;
		
		scaleValue = _arrowShadow.localScale;
		scaleValue.y *= -1;
		_arrowShadow.localScale = scaleValue;
		
		//X pos for arrow
		Vector3 posValue = _arrow.localPosition;
		posValue.x *= -1;
		_arrow.localPosition = posValue;
		
		posValue = _arrowShadow.localPosition;
		posValue.x *= -1;
		_arrowShadow.localPosition = posValue;
		
		//X pos for whole bubble (use center in calc - it should give the same distance to edge)
		posValue = transform.localPosition;
		posValue.x *= -1;
		transform.localPosition = posValue;
	}
	
	private void CloseComplete()
	{
		// The object is deactivated only after the shrink finishes, so the close stays visible.
		gameObject.SetActive(false);
	}
	
	private void SetBgPanelHeight(int textToBgBuffer)
	{
		if(textToBgBuffer == -1)
		{
			// -1 means use the default padding of 120.
			textToBgBuffer = 120;
		}
		
		float size = 0;
		
		//Text
		string text = _body.text;
		_body.maxChars = text.Length;
		Bounds bounds = _body.GetEstimatedMeshBoundsForString(text);
		// The height is rounded up. For example, text 37.2 tall with padding 120 gives a panel of
		// 158 and a shadow of 168.
		float height = Mathf.CeilToInt(bounds.size.y);
		size += height + textToBgBuffer; //textToBgBuffer is 120 to make room for the image etc.
		
		//Set size and keep the shadow 10 units bigger than the background
		Vector3 localScale = _bg.localScale;
		localScale.z = size;
		_bg.localScale = localScale;
		if(_bgShadow != null)
		{
			localScale = _bgShadow.localScale;
			localScale.z = size + 10f;
			_bgShadow.localScale = localScale;
		}
	}
}
