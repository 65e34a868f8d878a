/*
 * Base panel that grows in from zero scale on opening and shrinks to zero on closing, disabling
 * its colliders meanwhile. A static list tracks live panels: a new panel closes all the others on
 * start, then opens itself. _currentPanel records the last one opened for OpenCurrentPanel.
 * Subclasses override MoneyUpdate, which MoneyUpdateAllPanels sends to every panel, and
 * CloseComplete.
 */
using UnityEngine;
using System.Collections.Generic;

public class Panel : MonoBehaviour {
	
	// PUBLIC VARS
	public bool isClosing { get { return _isClosing; } }
	
	// PROTECTED VARS
	protected static Panel _currentPanel;
	protected bool _isClosing;
	protected Vector3 _startPosition;

    protected float animSpeedOpen = 0.8f;
    protected float animSpeedClose = 0.4f;

	// PRIVATE VARS
	private List<Collider> _colliders;
	private static List<Panel> _panels = new List<Panel>();
	
	// INITS
	protected virtual void Awake(){
		// Starting at zero scale lets Open grow the panel from nothing.
		transform.localScale = Vector3.zero;
	}

	protected virtual void Start(){
		_colliders = new List<Collider>();
		FindColliders(transform);
		
		// Runs before this panel joins the list, so only older panels close.
		CloseAllPanels();
		_panels.Add(this);
		Open(0.2f);
	}
	
	//PUBLIC STATICS
	public static void CloseAllPanels(){
		int max = _panels.Count;
		for (int i = 0; i < max; i++){
			Panel panel = _panels[i];
			panel.Close();
		}
	}
	
	public static void OpenCurrentPanel(){
		if (_currentPanel){
			_currentPanel.Open();
		}
	}
	
	public static void ResetCurrentPanel(){
		_currentPanel = null;
	}
	
	// CLEAN UP
	public static void CleanupRefences(){
		_currentPanel = null;
		// A new list replaces the old one rather than closing or destroying its panels.
		_panels = new List<Panel>();
	}
	
	// MONEY EVENTS
	public static void MoneyUpdateAllPanels(float money){
		int max = _panels.Count;
		for (int i = 0; i < max; i++){
			Panel panel = _panels[i];
			panel.MoneyUpdate(money);
		}
	}
	
	// PUBLIC
	public void Setup(Vector3 pos){
		_startPosition = pos;
		transform.localPosition = pos;
		gameObject.SetActive(true);
	}
	
	public virtual void Open(float delay = 0){
		_currentPanel = this;
		_isClosing = false; // a close tween stopped here never completes
		
		ToggleColliders(true);
		
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", animSpeedOpen,
			"delay", delay,
			"easetype", iTween.EaseType.easeOutExpo,
			"oncomplete", "OpenComplete"			
		));
	}
	
	public virtual void Close(float delay = 0){
		// Repeated Close calls are ignored until CloseComplete or Open resets the flag.
		if (_isClosing){ return; }
		
		_isClosing = true;
		
		ToggleColliders(false);
		
		// Stopping the open tween first keeps it from fighting the shrink.
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"time", animSpeedClose,
			"delay", delay,
			"easetype", iTween.EaseType.easeInQuad,
			"oncomplete", "CloseComplete"
		));
	}
	
	public virtual void MoneyUpdate(float money){
		
	}
	
	public virtual void Destroy(){
		int max = _panels.Count;
		for (int i = 0; i < max; i++){
			Panel panel = _panels[i];
			if (panel == this){
				_panels.Remove(panel);
				break;
			}
		}
		// The panel leaves the static list before its GameObject is destroyed, so later broadcasts
		// skip it.
		Destroy(this.gameObject);
	}
	
	// PROTECTED	
	protected virtual void OpenComplete(){
		
	}
	
	protected virtual void CloseComplete(){
		// The flag resets so a later Open and Close cycle works again.
		_isClosing = false;
		gameObject.SetActive(false);
	}
	
	// PRIVATE
	private void ToggleColliders(bool isEnabled){
		int max = _colliders.Count;
		for (int i = 0; i < max; i++){
			Collider collider = _colliders[i];

			BasicButton btn = collider.transform.GetComponent<BasicButton>();
			if (btn != null){
				// only touch the button if it's enabled
				if (btn.isEnabled){
					collider.enabled = isEnabled;
				}
			}else{
				collider.enabled = isEnabled;
			}
		}
	}
	
	/// <summary>
	/// Walks the whole hierarchy below the panel recursively and records every collider except the
	/// panel's own.
	/// </summary>
	private void FindColliders(Transform transform){
		foreach (Transform child in transform){
			// if you got one, save it
			if (child.GetComponent<Collider>()){
				_colliders.Add(child.GetComponent<Collider>());
			}
			
			// if you got any kids, loop
			if (child.childCount > 0){
				FindColliders(child);
			}
		}
	}
}
