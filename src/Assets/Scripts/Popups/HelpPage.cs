/*
 * Runs a three-tab help popup. Start caches the tab buttons and contents, hides tab buttons whose
 * label comes out empty, reads each tab's content height from a hidden "Size" child, and leaves
 * tab 1 showing. The tab click handlers swap which content transform and height are current, and
 * UpdateSlider scrolls that current transform by the slider fraction. Opening pauses the game and
 * hides the main GUI; CloseComplete resumes play.
 */
using UnityEngine;

public class HelpPage : Page
{
	private UIButtoniTweenPlaneColour _btnTab1;
	private UIButtoniTweenPlaneColour _btnTab2;
	private UIButtoniTweenPlaneColour _btnTab3;

	private Transform _contentTab1;
	private Transform _contentTab2;
	private Transform _contentTab3;
	
	private Slider _slider;
	
	private Transform _currentTabTarget;
	private float _currentTabHeight;
	
	private float _tab1ContentHeight;
	private float _tab2ContentHeight;
	private float _tab3ContentHeight;
	
	/// <summary>
	/// Visible height of the scroll area. A tab taller than this gets a slider, and the amount it
	/// exceeds this height is its scroll range.
	/// </summary>
	private float _totalContentHeight = 1160;

	protected override void Start ()
	{
		if (_hasStarted)
		{
			return;
		}
		
		base.Start ();
		
		_btnTab1 = transform.Find("Button Tab 1").GetComponent<UIButtoniTweenPlaneColour>();
		_btnTab2 = transform.Find("Button Tab 2").GetComponent<UIButtoniTweenPlaneColour>();
		_btnTab3 = transform.Find("Button Tab 3").GetComponent<UIButtoniTweenPlaneColour>();

		// The label's Start is called directly so its text is in place before the empty check
		// below, instead of waiting for Unity's own Start call.
		tk2dTextMesh labelMesh = _btnTab2.transform.Find("Text").GetComponent<tk2dTextMesh>();
		GUITextFromXML label = labelMesh.transform.GetComponent<GUITextFromXML>();
		label.Start();
		
		// An empty label hides the whole tab button, so that tab cannot be reached.
		if (labelMesh.text == string.Empty)
		{
			_btnTab2.gameObject.SetActive(false);
		}
		
		labelMesh = _btnTab3.transform.Find("Text").GetComponent<tk2dTextMesh>();
		label = labelMesh.transform.GetComponent<GUITextFromXML>();
		label.Start();
		
		if (labelMesh.text == string.Empty)
		{
			_btnTab3.gameObject.SetActive(false);
		}
		
		
		_contentTab1 = transform.Find("Scroll Content/Content Tab 1");
		_contentTab2 = transform.Find("Scroll Content/Content Tab 2");
		_contentTab3 = transform.Find("Scroll Content/Content Tab 3");
		
		Tab tab1 = _contentTab1.GetComponent<Tab>();
		tab1.Init();
		
		Transform size = _contentTab1.Find("Size");
		// Each tab's content height comes from the z scale of its Size child, which is then hidden
		// so it does not render.
		_tab1ContentHeight = size.localScale.z;
		size.gameObject.SetActive(false);
		
		Tab tab2 = _contentTab2.GetComponent<Tab>();
		tab2.Init();
		
		size = _contentTab2.Find("Size");
		_tab2ContentHeight = size.localScale.z;
		size.gameObject.SetActive(false);
		// Only tab 1's content stays active after Start.
		_contentTab2.gameObject.SetActive(false);
		
		Tab tab3 = _contentTab3.GetComponent<Tab>();
		tab3.Init();
		
		size = _contentTab3.Find("Size");
		_tab3ContentHeight = size.localScale.z;
		size.gameObject.SetActive(false);
		_contentTab3.gameObject.SetActive(false);
		
		
		_slider = transform.Find("Slider").GetComponent<Slider>();
		_slider.Setup(100, true);
		
		
		// Tab 1 starts as current so UpdateSlider has a target before any tab is clicked.
		_currentTabTarget = _contentTab1;
		_currentTabHeight = _tab1ContentHeight;
		
		_btnTab1.Disable (false);
	}

	public override void Open (float delay = 0)
	{
		GameManager.instance.Pause(false);
		GuiManager.instance.HideGUIElements();
		
		base.Open (delay);
	}

	public override void Close (float delay = 0.2f)
	{
		GuiManager.instance.ShowGUIElements(0.2f);
		// The close-button coroutine gets the same delay that is passed to base Close.
		StartCoroutine(HideCloseButton(delay));
		
		base.Close (delay);
	}

	public void UpdateSlider(float perc)
	{
		// The scroll range is how far the content is taller than the view. For example, content of
		// 1560 gives a range of 400, and perc 0.5 sets the content to y 200.
		float range = _currentTabHeight - _totalContentHeight;
		
		Vector3 p = _currentTabTarget.localPosition;
		p.y = range * perc;
		_currentTabTarget.localPosition = p;
	}

	protected override void CloseComplete ()
	{
		GameManager.instance.Play();
		
		base.CloseComplete ();
	}

	private void Tab1Click()
	{
		// The clicked tab's button is disabled and the others are enabled, which marks the current
		// tab.
		_btnTab1.Disable(true);
		_btnTab2.Enable(true);
		_btnTab3.Enable(true);
		
		_currentTabTarget = _contentTab1;
		_currentTabHeight = _tab1ContentHeight;
		
		// Only the chosen content stays active; the other two are hidden.
		_currentTabTarget.gameObject.SetActive(true);
		_contentTab2.gameObject.SetActive(false);
		_contentTab3.gameObject.SetActive(false);
		
		// The slider goes back to its start because the newly shown tab scrolls from the top.
		_slider.Reset();
		
		// A tab shorter than 1160 has nothing to scroll, so the slider is hidden. For example,
		// height 900 hides it and 1500 shows it.
		if (_currentTabHeight < _totalContentHeight)
		{
			_slider.gameObject.SetActive(false);
		}
		else
		{
			_slider.gameObject.SetActive(true);
		}
		
		// Setting y to 0 clears any scroll offset this content kept from an earlier visit.
		Vector3 p = _currentTabTarget.localPosition;
		p.y = 0;
		_currentTabTarget.localPosition = p;
	}

	/// <summary>
	/// Same steps as Tab1Click, applied to tab 2's button, content and height.
	/// </summary>
	private void Tab2Click()
	{
		_btnTab1.Enable(true);
		_btnTab2.Disable(true);
		_btnTab3.Enable(true);
		
		_currentTabTarget = _contentTab2;
		_currentTabHeight = _tab2ContentHeight;
		
		_currentTabTarget.gameObject.SetActive(true);
		_contentTab1.gameObject.SetActive(false);
		_contentTab3.gameObject.SetActive(false);
		
		_slider.Reset();
		
		if (_currentTabHeight < _totalContentHeight)
		{
			_slider.gameObject.SetActive(false);
		}
		else
		{
			_slider.gameObject.SetActive(true);
		}
		
		Vector3 p = _currentTabTarget.localPosition;
		p.y = 0;
		_currentTabTarget.localPosition = p;
	}

	/// <summary>
	/// Same steps as Tab1Click, applied to tab 3's button, content and height.
	/// </summary>
	private void Tab3Click()
	{
		_btnTab1.Enable(true);
		_btnTab2.Enable(true);
		_btnTab3.Disable(true);
		
		_currentTabTarget = _contentTab3;
		_currentTabHeight = _tab3ContentHeight;
		
		_currentTabTarget.gameObject.SetActive(true);
		_contentTab1.gameObject.SetActive(false);
		_contentTab2.gameObject.SetActive(false);
		
		_slider.Reset();
		
		if (_currentTabHeight < _totalContentHeight)
		{
			_slider.gameObject.SetActive(false);
		}
		else
		{
			_slider.gameObject.SetActive(true);
		}
		
		Vector3 p = _currentTabTarget.localPosition;
		p.y = 0;
		_currentTabTarget.localPosition = p;
	}
}
