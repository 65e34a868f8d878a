/*
 * Runs the end-of-game screen: it shows the title, the body and a score computed from averaged
 * budgets, populations and happiness, then drives a highscore flow. SubmitClick waits briefly,
 * then HideSubmitElements swaps the body for the name input. Typing toggles the input button, and
 * submitting sends name and score through ScriptManager. AddEntryComplete stores the returned
 * entry id, and HideInputElements animates the page away. When that animation ends, the list is
 * requested, and SetupHighscoreList builds its rows before the replay button returns. Several
 * steps are wired to iTween and NGUI callbacks by method-name strings, so renaming those methods
 * breaks the chain.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GameCompletePage : Page
{
	public GameObject highscoreEntry;

	private tk2dTextMesh _scoreTitleMesh;
	private tk2dTextMesh _scoreMesh;
	private tk2dTextMesh _scoreShadowMesh;
	private tk2dTextMesh _bodyMesh;
	private tk2dTextMesh _inputMesh;

	private Transform _btnSubmit;
	private Transform _btnInput;
	private Transform _btnReplay;
	private Transform _highscoreHolder;
	private Transform _advisorPR;
	private Transform _advisorBudget;
	private Transform _bgGround;

	private InputField _input;
	private Transform _preloader;

	public Color winColour;
	public Color lossColour;

	/// <summary>
	/// Once set, stops InputChange from showing or hiding the input button during a submission.
	/// </summary>
	private bool _isSubmitting;
	/// <summary>
	/// Makes ShowInputButton and HideInputButton no-ops when the button is already in the requested
	/// state.
	/// </summary>
	private bool _isInputButtonShowing;
	private int _score;
	/// <summary>
	/// Id returned by the server for the submitted entry, passed to GetHighscore to fetch the list.
	/// </summary>
	private string _currentEntryID;

	protected override void Start()
	{
		// Setup calls Start every time, so this guard makes later calls return early once
		// _hasStarted is true.
		if(_hasStarted)
			return;

		base.Start();

		// Setup Score
		_scoreTitleMesh = transform.Find("Text Score Title").GetComponent<tk2dTextMesh>();
		_scoreMesh = transform.Find("Text Score").GetComponent<tk2dTextMesh>();
		_scoreShadowMesh = transform.Find("Text Score Shadow").GetComponent<tk2dTextMesh>();

		// Text Body
		_bodyMesh = transform.Find("Text Body").GetComponent<tk2dTextMesh>();

		// Input
		_inputMesh = transform.Find("Text Input").GetComponent<tk2dTextMesh>();

		// Find buttons
		_btnSubmit = transform.Find("Button Submit");
		_btnInput = transform.Find("Button Input");
		_btnReplay = transform.Find("Button Replay");

		_highscoreHolder = transform.Find("Highscore");

		_advisorPR = transform.Find("Advisor PR");
		_advisorBudget = transform.Find("Advisor Budget");
		_bgGround = transform.Find("Background Ground");

		_input = transform.Find("Input").GetComponent<InputField>();
		_preloader = transform.Find("Preloader");

		// Don't show elements before they are needed
		_btnInput.localScale = Vector3.zero;
		_btnInput.gameObject.SetActive(false);
		_highscoreHolder.gameObject.SetActive(false);
		_inputMesh.color = new Color(_inputMesh.color.r, _inputMesh.color.g, _inputMesh.color.b, 0);
		_inputMesh.gameObject.SetActive(false);
		_input.transform.localScale = Vector3.zero;
		_input.gameObject.SetActive(false);

		// Add listeners
		_input.SetLabel(SettingsManager.instance.chosenName);
		// The delegates name InputSubmit and InputChange by string.
		_input.nguiInput.onSubmit.Add(new EventDelegate(this, "InputSubmit"));
		_input.nguiInput.onChange.Add(new EventDelegate(this, "InputChange"));

		// Highscore
		_preloader.transform.localScale = Vector3.zero;
		_preloader.gameObject.SetActive(false);
		_bodyMesh.gameObject.SetActive(true);
		_btnReplay.gameObject.SetActive(true);
	}

	public void Setup(bool hasWon)
	{
		Start();

		// Title
		tk2dTextMesh title = transform.Find("Title/Text Title").GetComponent<tk2dTextMesh>();
		title.text = GuiTextManager.instance.GetGameCompleteTitle(hasWon);

		Color colour = winColour;
		if(!hasWon)
			colour = lossColour;

		Transform bg = transform.Find("Title/Background");
		bg.GetComponent<Renderer>().material.color = colour;


		// Body
		string body = string.Empty;
		// The connection check picks the body text and whether the submit button is offered at
		// all.
		if(ScriptManager.instance.IsInternetConnected())
		{
			body = GuiTextManager.instance.GetGameCompleteBody(hasWon, true);
			_btnSubmit.gameObject.SetActive(true);
		}
		else
		{
			body = GuiTextManager.instance.GetGameCompleteBody(hasWon, false);
			_btnSubmit.gameObject.SetActive(false);
		}

		_bodyMesh.text = body;
		_bodyMesh.maxChars = body.Length;

		// Score
		CalculateScore(hasWon);

		_scoreShadowMesh.text = _scoreMesh.text = BudgetGraphBar.IntegerToString(_score);
		_scoreShadowMesh.maxChars = _scoreMesh.maxChars = _scoreMesh.text.Length;
		_scoreMesh.color = colour;

		// Emote happiness dependant on outcome
		string happiness = "Happy";
		if(!hasWon)
		{
			happiness = "Disgruntled";
		}
		transform.Find("Advisor Budget/Character").GetComponent<Character>().SetHappiness(happiness);
		transform.Find("Advisor PR/Character").GetComponent<Character>().SetHappiness(happiness);
	}

	/// <summary>
	/// Averages each yearly list (each list needs at least one entry), then weights the sum by
	/// happiness. Example: average budget 1000, average population 600 and happiness 0.3 →
	/// normalHappy 0.65 → score round(1600 × 0.65 × 0.5) = 520.
	/// </summary>
	private void CalculateScore(bool hasWon)
	{
		// Budget
		List<int> allBudgets = MoneyManager.instance.yearlyBudgets;
		float totalBudget = 0;
		int total = allBudgets.Count;
		for(int i = 0; i < total; i++)
		{
			totalBudget += allBudgets[i];
		}

		totalBudget = totalBudget / total; // Average progress throughout scenario

		// Population
		List<int> allPopulations = GameManager.instance.yearlyPopulation;
		float totalPopulation = 0;
		total = allPopulations.Count;
		for(int i = 0; i < total; i++)
		{
			totalPopulation += allPopulations[i];
		}

		totalPopulation = totalPopulation / total; // Average progress throughout scenario

		// Happiness
		float happy = PeopleManager.instance.currentHappiness;
		// Maps happiness from -1..1 to 0..1 and rounds it to two decimals, e.g. 0.3 → 65 → 0.65.
		float normalHappy = Mathf.RoundToInt((happy + 1) * 0.5f * 100) * 0.01f;
		// A slightly positive value such as 0.005 rounds to 0.5 and is nudged to 0.51 (0.49 when
		// negative), so a non-zero mood never reads as exactly neutral.
		if(happy > 0 && normalHappy == 0.5f)
			normalHappy = 0.51f;
		else if(happy < 0 && normalHappy == 0.5f)
			normalHappy = 0.49f;

		// If you lost.. punish average happiness
		if(!hasWon && normalHappy > 0)
			normalHappy = UnityEngine.Random.Range(0.15f, 0.25f);

		_score = Mathf.RoundToInt((totalBudget + totalPopulation) * normalHappy * 0.5f);
	}

	/// <summary>
	/// Hides the submit elements and shows the name input
	/// </summary>
	private void HideSubmitElements()
	{
		// The body fades over 0.4 s; the submit button shrinks after 0.1 s; the input elements
		// start at 0.4 s (delay + 0.3).
		float speed = 0.4f;
		float delay = 0f;

		// Tween mesh body
		iTween.Stop(_bodyMesh.gameObject);
		// onupdate names UpdateBodyAlpha, which iTween calls with each tweened alpha.
		iTween.ValueTo(_bodyMesh.gameObject, iTween.Hash("from", _bodyMesh.color.a, "to", 0, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateBodyAlpha", "onupdatetarget", gameObject));
		delay += 0.1f;

		// Tween button
		speed = 0.2f;
		iTween.Stop(_btnSubmit.gameObject);
		iTween.ScaleTo(_btnSubmit.gameObject, iTween.Hash("scale", Vector3.zero, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutQuad));

		// Show score input fields
		ShowInputElements(delay + 0.3f);
	}

	/// <summary>
	/// The input text fades in at delay; the field pops in 0.2 s later and the input button 0.4 s
	/// later.
	/// </summary>
	private void ShowInputElements(float delay)
	{
		float speed = 0.6f;

		// Show input title
		iTween.Stop(_inputMesh.gameObject);
		_inputMesh.gameObject.SetActive(true);
		iTween.ValueTo(_inputMesh.gameObject, iTween.Hash("from", _inputMesh.color.a, "to", 1, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateInputAlpha", "onupdatetarget", gameObject));
		delay += 0.2f;

		// Tween input
		iTween.Stop(_input.gameObject);
		_input.gameObject.SetActive(true);
		iTween.ScaleTo(_input.gameObject, iTween.Hash("scale", Vector3.one, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutElastic));
		delay += 0.2f;

		// Tween button
		ShowInputButton(speed, delay);
	}

	private void InputSubmit()
	{
		string inputValue = _input.label;

		// Submitting an empty name only hides the input button.
		if(inputValue.Length > 0)
		{
			_isSubmitting = true;
			InputSubmitClick();
		}
		else
		{
			HideInputButton(0.3f, 0);
		}
	}

	private void InputChange()
	{
		if(_isSubmitting)
			return;

		string inputValue = _input.label;
		if(inputValue.Length > 0)
		{
			ShowInputButton();
		}
		else
		{
			HideInputButton(0.3f, 0);
		}
	}

	private void ShowInputButton(float speed = 0.6f, float delay = 0)
	{
		// Returns early when the button is already showing.
		if(_isInputButtonShowing)
			return;

		_isInputButtonShowing = true;

		iTween.Stop(_btnInput.gameObject);
		_btnInput.gameObject.SetActive(true);
		// The collider stays off until the scale-in finishes, when ShowInputButtonComplete enables
		// it, so the button can't be clicked mid-animation.
		_btnInput.GetComponent<Collider>().enabled = false;
		iTween.ScaleTo(_btnInput.gameObject, iTween.Hash("scale", Vector3.one, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", "ShowInputButtonComplete", "oncompletetarget", gameObject));
	}

	private void HideInputButton(float speed = 0.3f, float delay = 0)
	{
		if(!_isInputButtonShowing)
			return;

		_isInputButtonShowing = false;

		iTween.Stop(_btnInput.gameObject);
		_btnInput.GetComponent<Collider>().enabled = false;
		iTween.ScaleTo(_btnInput.gameObject, iTween.Hash("scale", Vector3.zero, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeInQuad));
	}

	private void HideInputElements()
	{
		// Replay is disabled so it can't be clicked while the page empties.
		_btnReplay.GetComponent<Collider>().enabled = false;
		float speed = 0.4f;
		float delay = 0f;

		// Tween score title
		iTween.Stop(_scoreTitleMesh.gameObject);
		iTween.ValueTo(_scoreTitleMesh.gameObject, iTween.Hash("from", _scoreTitleMesh.color.a, "to", 0, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateScoreTitleAlpha", "onupdatetarget", gameObject));

		// Tween score
		iTween.Stop(_scoreMesh.gameObject);
		iTween.ValueTo(_scoreMesh.gameObject, iTween.Hash("from", _scoreMesh.color.a, "to", 0, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateScoreAlpha", "onupdatetarget", gameObject));
		iTween.Stop(_scoreShadowMesh.gameObject);
		iTween.ValueTo(_scoreShadowMesh.gameObject, iTween.Hash("from", _scoreShadowMesh.color.a, "to", 0, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateScoreShadowAlpha", "onupdatetarget", gameObject));

		// Tween input title
		iTween.Stop(_inputMesh.gameObject);
		iTween.ValueTo(_inputMesh.gameObject, iTween.Hash("from", _inputMesh.color.a, "to", 0, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateInputAlpha", "onupdatetarget", gameObject));

		// Tween input & button
		iTween.Stop(_input.gameObject);
		iTween.ScaleTo(_input.gameObject, iTween.Hash("scale", Vector3.zero, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutQuad));

		// Tween advisors
		iTween.Stop(_advisorBudget.gameObject);
		// Every tween here shares the same speed and delay, so they finish together; the ground
		// tween alone carries the oncomplete.
		iTween.MoveTo(_advisorBudget.gameObject, iTween.Hash("x", 1700, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutQuad));
		iTween.Stop(_advisorPR.gameObject);
		iTween.MoveTo(_advisorPR.gameObject, iTween.Hash("x", -1700, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutQuad));
		iTween.Stop(_bgGround.gameObject);
		// Its oncomplete runs HideInputElementsComplete, which fetches the highscore list.
		iTween.MoveTo(_bgGround.gameObject, iTween.Hash("y", -850, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "HideInputElementsComplete", "oncompletetarget", gameObject));

		// Tween button replay
		iTween.Stop(_btnReplay.gameObject);
		iTween.ScaleTo(_btnReplay.gameObject, iTween.Hash("scale", Vector3.zero, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutQuad));

		// Hide input button
		HideInputButton(speed, delay);
	}

	private void ShowInputButtonComplete()
	{
		_btnInput.GetComponent<Collider>().enabled = true;
	}

	private void HideInputElementsComplete()
	{
		_preloader.gameObject.SetActive(true);
		_preloader.transform.localScale = Vector3.one;
		// The callback is subscribed before the request so the reply reaches SetupHighscoreList.
		ScriptManager.instance.getListCallback += SetupHighscoreList;
		ScriptManager.instance.GetHighscore(_currentEntryID);
	}

	private void SetupHighscoreList(string text)
	{
		// Unsubscribes first so a later list request does not run this method again.
		ScriptManager.instance.getListCallback -= SetupHighscoreList;

		// Parse XML
		XMLParser parser = new XMLParser();
		XMLNode rootNode = parser.Parse(text);

		XMLNodeList topTen = rootNode.GetNodeList("highscores.top10.entry");
		int total = topTen.Count;
		XMLNodeList privateEntries = rootNode.GetNodeList("highscores.positions.entry");
		int privateTotal = 0;
		// The player's own positions block may be absent, leaving privateTotal at 0.
		if(privateEntries != null)
		{
			privateTotal = privateEntries.Count;
		}
		int entries = total + privateTotal;

		Transform holder = transform.Find("Highscore");
		// One row is created before the loop so entry.height is known for startY; that row is
		// reused for index 0.
		GameObject obj = Instantiate(highscoreEntry) as GameObject;
		obj.transform.parent = holder;
		HighscoreEntry entry = obj.GetComponent<HighscoreEntry>();
		// Centres the rows plus one spare slot. Example: 10 top rows and 3 own rows with height 40
		// give (14 × 40) / 2 = 280.
		float startY = ((entries + 1) * entry.height) * 0.5f;
		for(int i = 0; i < total; i++)
		{
			XMLNode node = (XMLNode)topTen[i];

			if(i != 0)
			{
				obj = Instantiate(highscoreEntry) as GameObject;
				obj.transform.parent = holder;
				entry = obj.GetComponent<HighscoreEntry>();
			}

			entry.Setup(node, i, startY);
		}

		int extra = 0;
		for(int i = 0; i < privateTotal; i++)
		{
			XMLNode node = (XMLNode)privateEntries[i];

			if(i == 0)
			{
				int pos = int.Parse(node.GetValue("position._text"));

				// Add a gap between the top ten & the player's positions
				if(pos != 11)
				{
					extra = 1;
				}
			}

			obj = Instantiate(highscoreEntry) as GameObject;
			obj.transform.parent = holder;
			entry = obj.GetComponent<HighscoreEntry>();

			int index = total + i + extra;
			entry.Setup(node, index, startY);
		}

		holder.gameObject.SetActive(true);
		ShowHighscoreElements(entries);
	}

	private void ShowHighscoreElements(int totalEntries)
	{
		_preloader.gameObject.SetActive(true);
		iTween.ScaleTo(_preloader.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad));

		float speed = 0.5f;
		// The delay matches HighscoreEntry's 0.05 s per-index stagger, so replay appears after the
		// last row starts; 13 entries give 0.7 s.
		float delay = (totalEntries + 1) * 0.05f;
		iTween.Stop(_btnReplay.gameObject);
		_btnReplay.gameObject.SetActive(true);
		_btnReplay.GetComponent<Collider>().enabled = false;
		iTween.ScaleTo(_btnReplay.gameObject, iTween.Hash("scale", Vector3.one, "time", speed, "delay", delay, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", "ShowReplayButtonComplete", "oncompletetarget", gameObject));
	}

	private void ShowReplayButtonComplete()
	{
		_btnReplay.GetComponent<Collider>().enabled = true;
	}

	#region Tween callbacks
	/// <summary>
	/// Called by iTween through the onupdate names with each frame's alpha; renaming any of these
	/// breaks the fades.
	/// </summary>
	private void UpdateBodyAlpha(float value)
	{
		_bodyMesh.SetTextMeshAlpha(value);
	}

	private void UpdateInputAlpha(float value)
	{
		_inputMesh.SetTextMeshAlpha(value);
	}

	private void UpdateScoreTitleAlpha(float value)
	{
		_scoreTitleMesh.SetTextMeshAlpha(value);
	}

	private void UpdateScoreAlpha(float value)
	{
		_scoreMesh.SetTextMeshAlpha(value);
	}

	private void UpdateScoreShadowAlpha(float value)
	{
		_scoreShadowMesh.SetTextMeshAlpha(value);
	}
	#endregion

	#region Listeners
	private void SubmitClick()
	{
		_btnSubmit.GetComponent<Collider>().enabled = false;
		// A zero-time ScaleTo acts as a 0.15 s timer whose oncomplete runs HideSubmitElements;
		// Stop cancels any pending one first.
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash("time", 0, "delay", 0.15f, "oncomplete", "HideSubmitElements", "oncompletetarget", gameObject));
	}

	private void InputSubmitClick()
	{
		_btnInput.GetComponent<Collider>().enabled = false;
		// Subscribes before sending so AddEntryComplete receives the reply; the button's collider
		// is already off to block a second send.
		ScriptManager.instance.addEntryCallback += AddEntryComplete;
		ScriptManager.instance.AddHighscoreEntry(_input.label, _score);
		_preloader.gameObject.SetActive(true);
		_preloader.transform.localScale = Vector3.one;
	}

	private void AddEntryComplete(string text)
	{
		ScriptManager.instance.addEntryCallback -= AddEntryComplete;

		// On an error reply the message is shown and the input button is enabled again, so the
		// player can retry.
		if(text.Contains("<error>"))
		{
			_input.SetErrorLabel(GuiTextManager.instance.GetGameCompleteError());
			_btnInput.GetComponent<Collider>().enabled = true;
		}
		else
		{
			// Parse XML
			XMLParser parser = new XMLParser();
			XMLNode rootNode = parser.Parse(text);
			// The stored id is passed to GetHighscore once the hide animation completes.
			_currentEntryID = rootNode.GetValue("hash.id._text");

			HideInputElements();
		}
	}
	#endregion
}
