/*
 * Runs a setup screen in three steps after the player clicks one of two person figures: enter a
 * name, pick a colour, then pick a language, then move on to the next scene. Each step slides its
 * widgets in and out with iTween. Tween callbacks, named by string, set the flags that NextClick
 * reads to decide which step a click finishes. The name, character and gender go into
 * SettingsManager as the steps go by. The language choice is held here until the last Next click
 * saves it and loads nextScene.
 */
using UnityEngine;

public class ChoosePage : Page {
	private Transform _personFemale;
	private Transform _personMale;
	private ColourPicker _picker;
	private Transform _btnNext;
	private tk2dTextMesh _titleText;
	private tk2dTextMesh _title2Text;
	private InputField _input;
	private UIButtoniTweenPlaneColour _btnLangNo;
	private UIButtoniTweenPlaneColour _btnLangNyno;
	
	/// <summary>
	/// Passed to SimplePreloader.LoadScene on the final Next click; nothing in this class assigns
	/// it.
	/// </summary>
	public string nextScene;
	
	/// <summary>
	/// World position captured in Start, before any tween runs, so Person2Click can slide the male
	/// figure onto the spot where the female figure began.
	/// </summary>
	private Vector3 _personFemaleStartPos;
	
	/// <summary>
	/// True when the female figure was clicked; decides which figure the picker edits and which
	/// character and gender get saved.
	/// </summary>
	private bool _isPlayer1Chosen;
	private bool _isNextButtonShowing;
	/// <summary>
	/// _isPickingColour and _isPickingLanguage are set by tween onstart callbacks rather than when
	/// a step is requested, so NextClick keeps acting on the earlier step until the slide-in
	/// actually begins.
	/// </summary>
	private bool _isPickingColour;
	private bool _isPickingLanguage;
	/// <summary>
	/// Once set, InputChange stops showing or hiding Next, so input changes during the hide tween
	/// cannot bring the button back.
	/// </summary>
	private bool _isSubmitting;
	
	/// <summary>
	/// Language picked on screen but not yet applied; compared with SettingsManager on the final
	/// Next so SetLanguage runs only on a real change.
	/// </summary>
	private SettingsManager.Language _chosenLang;
	
	
	protected override void Start() {
		base.Start();
		
		// Get elements
		_personFemale = transform.FindChild("Person Female");
		_personFemale.gameObject.SetActive(true);
		
		_personMale = transform.FindChild("Person Male");
		_personMale.gameObject.SetActive(true);
		
		_personFemaleStartPos = _personFemale.position;
		
		_picker = transform.FindChild("Color Picker").GetComponent<ColourPicker>();
		_picker.gameObject.SetActive(false);
		
		// Set to default position
		Vector3 temp = transform.localPosition;
		// _destinationY comes from the base Page; only y is overwritten, and x and z keep their
		// scene values.
		temp.y = _destinationY;
		transform.localPosition = temp;
		
		// Get elements
		_btnNext = transform.FindChild("Button Next");
		_btnNext.gameObject.SetActive(false);
		
		// The hidden Next button starts at scale 0.3, so the first ShowNextButton grows it
		// elastically from there to one.
		Vector3 scale = _btnNext.localScale;
		scale.x = scale.y = scale.z = 0.3f;
		_btnNext.localScale = scale;
		
		_titleText = transform.FindChild("0 Title").GetComponent<tk2dTextMesh>();
		_titleText.gameObject.SetActive(true);
		
		_title2Text = transform.FindChild("1 Title").GetComponent<tk2dTextMesh>();
		_title2Text.gameObject.SetActive(false);
		
		_input = transform.FindChild("Input").GetComponent<InputField>();
		_input.gameObject.SetActive(false);
		// NGUI calls these by method name on this component, so InputSubmit and InputChange must
		// keep these exact names.
		_input.nguiInput.onSubmit.Add(new EventDelegate(this, "InputSubmit"));
		_input.nguiInput.onChange.Add(new EventDelegate(this, "InputChange"));
		
		_btnLangNo = transform.Find("Edit Language/Button Lang No").GetComponent<UIButtoniTweenPlaneColour>();
		_btnLangNyno = transform.Find("Edit Language/Button Lang Nyno").GetComponent<UIButtoniTweenPlaneColour>();
		// Starts from the saved language, so leaving both buttons untouched keeps it.
		_chosenLang = MonoSingleton<SettingsManager>.instance.language;
		
		// The button for the current language shows as disabled with its collider off, leaving
		// only the other one clickable. Any other language value touches neither button.
		if(MonoSingleton<SettingsManager>.instance.language == SettingsManager.Language.no) {
			_btnLangNo.Disable(true);
			_btnLangNyno.Enable(true);
			
			_btnLangNo.GetComponent<Collider>().enabled = false;
		} else if(MonoSingleton<SettingsManager>.instance.language == SettingsManager.Language.nyno) {
			_btnLangNo.Enable(true);
			_btnLangNyno.Disable(true);
			
			_btnLangNyno.GetComponent<Collider>().enabled = false;
		}
		// Both stay hidden until ShowLanguageButtons activates them.
		_btnLangNo.gameObject.SetActive(false);
		_btnLangNyno.gameObject.SetActive(false);
	}
	
	public void ShowNextButton() {
		// Guard so repeated calls from InputChange do not restart the elastic tween on every
		// change.
		if(_isNextButtonShowing) {
			return;
		}
		
		_isNextButtonShowing = true;
		_btnNext.gameObject.SetActive(true);
		iTween.ScaleTo(_btnNext.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.8f, "easetype", iTween.EaseType.easeOutElastic));
	}
	
	public override void Destroy() {
		base.Destroy();
	}
	
	#region Input Page
	
	private void HideNextButton() {
		if(!_isNextButtonShowing) {
			return;
		}
		
		_isNextButtonShowing = false;
		// Only shrinks to zero and never deactivates, so the flag alone tracks visibility and
		// ShowNextButton can grow it again.
		iTween.ScaleTo(_btnNext.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad));
	}
	
	/// <summary>
	/// Lifts title 1 by 350 units at once, while title 2 and the input slide in after the delay.
	/// MoveFrom animates them from 1400 units to the right back to their own place. Focus waits for
	/// ShowInputComplete at the end of the input tween.
	/// </summary>
	private void ShowInput(float speed = 1.4f, float delay = 0) {
		// Move title 1 up
		iTween.MoveTo(_titleText.gameObject, iTween.Hash("y", _titleText.transform.localPosition.y+350, "time", speed, "easetype", iTween.EaseType.easeInOutExpo));
		
		int xPos = 1400;
		
		// Show title 2
		_title2Text.text = MonoSingleton<GuiTextManager>.instance.GetChooseNameHeadline();
		_title2Text.gameObject.SetActive(true);
		iTween.MoveFrom(_title2Text.gameObject, iTween.Hash("x", _title2Text.transform.localPosition.x+xPos, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeInOutExpo));
		
		// Show input
		_input.gameObject.SetActive(true);
		iTween.MoveFrom(_input.gameObject, iTween.Hash("x", _input.transform.localPosition.x + xPos, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeInOutExpo, "oncomplete", "ShowInputComplete", "oncompletetarget", gameObject));
	}

	private void ShowInputComplete() {
		// Select input
		UICamera.selectedObject = _input.gameObject;
	}
	
	private void HideInput(float speed = 0.8f, float delay = 0) {
		int xPos = 1400;
		
		// Hide title 2
		_title2Text.gameObject.SetActive(true);
		// Moves title 2 and the input 1400 units to the right, the same offset ShowInput slides
		// them in from.
		iTween.MoveTo(_title2Text.gameObject, iTween.Hash("x", _title2Text.transform.localPosition.x + xPos, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeInOutExpo));
		
		// Hide input
		_input.gameObject.SetActive(true);
		iTween.MoveTo(_input.gameObject, iTween.Hash("x", _input.transform.localPosition.x + xPos, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeInOutExpo));
	}
	
	#endregion
	
	#region Picker
	private void ShowPicker(float delay = 0) {
		// Picker values
		_picker.gameObject.SetActive(true);
		// The picker is pointed at the chosen figure before it slides in.
		if(_isPlayer1Chosen) {
			_picker.you = _personFemale;
		} else {
			_picker.you = _personMale;
		}
		_picker.parent = this;
		
		int to = 360;
		int xPos = 1400;
		
		// Show title 2
		iTween.MoveTo(_title2Text.gameObject, iTween.Hash("x", to, "time", 0.8f, "delay", delay, "easetype", iTween.EaseType.easeInOutExpo));
		
		// Move picker into place
		iTween.MoveFrom(_picker.gameObject, iTween.Hash("x", _picker.transform.localPosition.x + xPos, "time", 0.8f, "delay", delay, "easetype", iTween.EaseType.easeInOutExpo, "onstart", "ShowPickerStart", "onstarttarget", gameObject, "oncomplete", "ShowPickerComplete", "oncompletetarget", gameObject));
	}
	
	private void ShowPickerStart() {
		_isPickingColour = true;
		_title2Text.text = MonoSingleton<GuiTextManager>.instance.GetChooseColourHeadline();
	}
	
	/// <summary>
	/// Hides the figure that was not chosen. The character is saved as the name of the sprite
	/// showing on the chosen figure at this moment.
	/// </summary>
	private void ShowPickerComplete() {
		if(_isPlayer1Chosen) {
			_personMale.gameObject.SetActive(false);
			MonoSingleton<SettingsManager>.instance.chosenCharacter = _personFemale.FindChild("Character/Character").GetComponent<tk2dSprite>().CurrentSprite.name;
			MonoSingleton<SettingsManager>.instance.chosenGender = GENDER.FEMALE;
		} else {
			_personFemale.gameObject.SetActive(false);
			MonoSingleton<SettingsManager>.instance.chosenCharacter = _personMale.FindChild("Character/Character").GetComponent<tk2dSprite>().CurrentSprite.name;
			MonoSingleton<SettingsManager>.instance.chosenGender = GENDER.MALE;
		}
	}
	#endregion
	
	#region Input Events
	
	private void InputSubmit() {
		string name = _input.label;
		if(name.Length > 0) {
			// Only the first character is uppercased and the rest is kept as typed: "xyz" becomes
			// "Xyz".
			MonoSingleton<SettingsManager>.instance.chosenName = char.ToUpper(name[0]) + name.Substring(1);
			_isSubmitting = true;
			// The hide tweens last 0.8 s and the picker waits 0.8 s, so the picker enters only
			// after the input has left.
			HideInput(0.8f, 0f);
			HideNextButton();
			ShowPicker(0.8f);
		} else {
			HideNextButton();
		}
	}

	private void InputChange() {
		if(_isSubmitting) {
			return;
		}
		
		// An empty label hides Next and any text shows it.
		string name = _input.label;
		if(name.Length > 0) {
			ShowNextButton();
		} else {
			HideNextButton();
		}
	}
	#endregion

	private void HidePicker(float speed = 0.8f, float delay = 0) {
		int xPos = 1400;
		
		// Hide title 2
		_title2Text.gameObject.SetActive(true);
		iTween.MoveTo(_title2Text.gameObject, iTween.Hash("x", _title2Text.transform.localPosition.x + xPos, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeInOutExpo));
		
		// Hide picker
		_picker.gameObject.SetActive(true);
		// Same 1400-unit slide to the right as HideInput, used when leaving the colour step.
		iTween.MoveTo(_picker.gameObject, iTween.Hash("x", _picker.transform.localPosition.x + xPos, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeInOutExpo));
	}
	
	private void ShowLanguageButtons(float delay = 0) {
		// Clears the colour step at once; _isPickingLanguage is set only once the slide-in starts,
		// in ShowLanguageStart.
		_isPickingColour = false;
		
		// Show language buttons
		_btnLangNo.gameObject.SetActive(true);
		_btnLangNyno.gameObject.SetActive(true);
		
		// As in ShowPicker, title 2 returns to the fixed x of 360 while the buttons enter from
		// 1400 units to the right.
		int to = 360;
		int xPos = 1400;
		
		// Show title 2
		iTween.MoveTo(_title2Text.gameObject, iTween.Hash("x", to, "time", 0.8f, "delay", delay, "easetype", iTween.EaseType.easeInOutExpo));
		
		// Move language buttons into place
		iTween.MoveFrom(_btnLangNo.gameObject, iTween.Hash("x", _btnLangNo.transform.localPosition.x+xPos, "time", 0.8f, "delay", delay, "easetype", iTween.EaseType.easeInOutExpo));
		iTween.MoveFrom(_btnLangNyno.gameObject, iTween.Hash("x", _btnLangNyno.transform.localPosition.x+xPos, "time", 0.8f, "delay", delay, "easetype", iTween.EaseType.easeInOutExpo, "onstart", "ShowLanguageStart", "onstarttarget", gameObject, "oncomplete", "ShowLanguageComplete", "oncompletetarget", gameObject));
	}
	
	private void ShowLanguageStart() {
		_isPickingLanguage = true;
		_title2Text.text = MonoSingleton<GuiTextManager>.instance.GetChooseLanguageHeadline();
	}
	
	private void ShowLanguageComplete() {
		// Next reappears only once the language buttons have finished arriving.
		ShowNextButton();
	}
	
	#region Character select events
	
	private void Person1Click() {
		// Select person 1 (female)
		_isPlayer1Chosen = true;
		
		// Both colliders go off so no second figure click can start another selection.
		_personFemale.GetComponent<Collider>().enabled = false;
		_personMale.GetComponent<Collider>().enabled = false;
		
		// The female figure stays put while the male leaves 1200 units to the right; the input
		// follows after 0.5 s.
		iTween.MoveTo(_personMale.gameObject, iTween.Hash("x", _personMale.transform.localPosition.x+1200, "time", 0.8f, "easetype", iTween.EaseType.easeInOutExpo));
		
		// Show input
		ShowInput(0.8f, 0.5f);
	}
	
	private void Person2Click() {
		// Select person 2 (male)
		_isPlayer1Chosen = false;
		
		_personFemale.GetComponent<Collider>().enabled = false;
		_personMale.GetComponent<Collider>().enabled = false;
		
		// The female leaves 1200 units to the left. The male starts moving onto her start x at 0.1
		// s, and the input starts at 0.2 s.
		iTween.MoveTo(_personFemale.gameObject, iTween.Hash("x", _personFemale.transform.localPosition.x-1200, "time", 0.8f, "easetype", iTween.EaseType.easeInOutExpo));
		
		float delay = 0.1f;
		iTween.MoveTo(_personMale.gameObject, iTween.Hash("x", _personFemaleStartPos.x, "time", 0.8f, "delay", delay, "easetype", iTween.EaseType.easeInOutExpo, "oncomplete", "TurnPerson2", "oncompletetarget", gameObject));
		delay += 0.1f;
		ShowInput(0.8f, delay);
	}
	
	private void TurnPerson2() {
		Transform character = _personMale.FindChild("Character");
		Vector3 tempScale = character.transform.localScale;
		// A negative x scale mirrors the sprite; flipping the sign makes it positive and leaves an
		// already positive scale alone.
		if(tempScale.x < 0) {
			tempScale.x *= -1f;
		}
		character.transform.localScale = tempScale;
	}
	
	#endregion

	private void NextClick() {
		// Steps are checked in priority order: language, then colour, otherwise the name step,
		// which runs just like submitting the input.
		if(_isPickingLanguage) {
			// Save language
			if(_chosenLang != MonoSingleton<SettingsManager>.instance.language) {
				MonoSingleton<SettingsManager>.instance.SetLanguage(_chosenLang);
			}
			
			// Settings are saved whether or not the language changed.
			MonoSingleton<SaveGameManager>.instance.SaveSettings();
			
			// Proceed to first page
			SimplePreloader.LoadScene(nextScene);
		} else if(_isPickingColour) {
			HidePicker(0.8f, 0f);
			HideNextButton();
			ShowLanguageButtons(0.8f);
		} else {
			InputSubmit();
		}
	}
	
	private void NoLanguageClick() {
		// NynoLanguageClick is the mirror of this: the picked button turns disabled with its
		// collider off and the other is re-enabled, so one button stays clickable.
		_btnLangNo.Disable(true);
		_btnLangNyno.Enable(true);
		
		_btnLangNo.GetComponent<Collider>().enabled = false;
		_btnLangNyno.GetComponent<Collider>().enabled = true;
		
		_chosenLang = SettingsManager.Language.no;
	}
	
	private void NynoLanguageClick() {
		_btnLangNo.Enable(true);
		_btnLangNyno.Disable(true);
		
		_btnLangNo.GetComponent<Collider>().enabled = true;
		_btnLangNyno.GetComponent<Collider>().enabled = false;
		
		_chosenLang = SettingsManager.Language.nyno;
	}
}
