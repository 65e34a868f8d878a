/*
 * Runs a quiz popup in which the player's mayor and an opponent character answer the same
 * questions while a score is kept. Setup reads the counts, texts and questions from an XML node. A
 * pool of radio buttons built in Start is reused for the answers of every question. One button
 * drives three steps held in _currentStep (intro, questions, result), and each answer click starts
 * a chain of iTween callbacks: ShowOpponentAnswer, ShowCorrectAnswer, HideElements, HideComplete,
 * ResizeComplete, ShowComplete. The background panel's height is stored in its z scale, and items
 * are laid out downward from half that height, so the height sums and the layout passes must
 * subtract the same offsets in the same order.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;

/// <summary>
/// Relies on members of Popup such as _image, _title, _titleShadow, _body, _bgPanel, the measured
/// heights and the shared buffer constants.
/// </summary>
public class QuizPopup : Popup 
{
	// popup measurements
	const int BODY_RB_BUFFER				= 40;
	const int RB_BUTTON_BUFFER				= 60;
	
	// radio buttons measurements
	const int RB_LAST_TWO_LINE_REDUCE_BUFFER	= -15;
	const int RB_ONE_TWO_LINE_BUFFER		= 10;	// the buffer between the first two lines, when there is more then one line
	const int RB_BUTTON_BETWEEN_BUFFER		= 10;
	
	/// <summary>
	/// Size of the radio button pool; a question with more answers than this shows only its first
	/// five.
	/// </summary>
	const int MAX_OPTIONS 					= 5;
	
	// ui elements
	public GameObject radioBtnPrefab;
	private Transform _btn;
	private Transform _options;
	private Character _mayorChar, _opponentChar;
	private tk2dTextMesh _progress, _score;
	public Color negativeTitleColor, positiveTitleColor;
	private XMLNode _xml;

	/// <summary>
	/// _currentStep is 0 for the intro, 1 while questions run and 2 once the result is shown;
	/// _currentQuestionIndex counts answered questions and decides which question HideComplete
	/// loads next.
	/// </summary>
	private int _currentStep, _currentQuestionIndex, _numFixedQuestions, _totalQuestions, _scoreOpponent, _scoreMayor;
	/// <summary>
	/// Question indexes consumed from the front, used only once the fixed questions are used up.
	/// </summary>
	private List<int> _questionIndexes;
	private List<QuizRadioButton> _optionsList;
	/// <summary>
	/// Pool buttons in use for the current question, in answer order; HideComplete replaces it with
	/// an empty list before each question.
	/// </summary>
	private List<QuizRadioButton> _activeOptions;
	private int _currentQuestionID;
		
	public QuizPopup() : base()
	{

	}
			
	protected override void Start()
	{
		// Returns early when _hasStarted is already set, so a repeated Start does not build a
		// second pool of buttons.
		if(_hasStarted) return;

		// get the btn
		_btn = transform.FindChild("Button Standard");
		UIButtonMessageSound btnMessage = _btn.GetComponent<UIButtonMessageSound>();
		btnMessage.isPlayingSound = false;

		// get the options
		_options = transform.FindChild("Options");
		_optionsList = new List<QuizRadioButton>();
		// Builds the pool once, inactive and at the Options origin, until a question assigns data
		// to a button and shows it.
		for(int i = 0; i < MAX_OPTIONS; i++)
		{
			GameObject newOption = (GameObject)Instantiate(radioBtnPrefab);
			newOption.transform.parent = _options;
			newOption.transform.localPosition = Vector3.zero;
			newOption.transform.localScale = Vector3.one;
			newOption.name = "Option" + (i + 1);
			newOption.SetActive(false);
			_optionsList.Add(newOption.GetComponent<QuizRadioButton>());
		}
		
		// call start on base
		base.Start();
	}

	// util
	public override void Destroy()
	{
		// Expects Start to have filled _optionsList with MAX_OPTIONS entries.
		for(int i = 0; i < MAX_OPTIONS; i++)
		{
			QuizRadioButton rb = _optionsList[i];
			rb.Destroy();
		}
		
		// call destroy on base
		base.Destroy();
	}

	/// <summary>
	/// Prepares the intro screen: characters, title, intro text and score labels, then sizes the
	/// panel and places every item.
	/// </summary>
	protected override void SetupInternal(XMLNode node)
	{
		_xml = node;

		// setup the image
		SetImage();

		// setup some initial text
		SetTitleText();
		SetBodyText(_xml.GetValue("textIntro._text"));
		SetButtonLabel(_btn, node.GetValue("button.(@id==next)._text"));

		// int.Parse throws if either count is missing or not a whole number.
		_numFixedQuestions = int.Parse(_xml.GetValue("numFixedQuestions._text"));
		_totalQuestions = int.Parse(_xml.GetValue("numTotalQuestions._text"));

		_progress = _image.transform.Find("Text Question Count").GetComponent<tk2dTextMesh>();
		_score = _image.transform.Find("Text Score").GetComponent<tk2dTextMesh>();

		_progress.text = "0/" + _totalQuestions;
		_score.text = "0 - 0";

		// Left empty so the intro's height and layout reserve no room for radio buttons.
		_activeOptions = new List<QuizRadioButton>();

		// select the questions
		int numQuestions = _xml.GetNodeList("questions.question").Count;
		// HideComplete takes questions past the fixed ones from the front of this list; the fixed
		// ones are taken by position, so they always come first and in XML order.
		_questionIndexes = Development.Random.UniqueRandomList(_numFixedQuestions, numQuestions - 1);
		
		// set the size of the bg
		float panelHeight = SetBgPanelHeight();
		SetItemsPositions(panelHeight);
	}
	/// <summary>
	/// Adds up the vertical space from top to bottom and writes it to the panel's z scale. Example:
	/// no image, one body line and no options gives DEFAULT_TOP_HEIGHT + title + BODY_TITLE_BUFFER
	/// + body + 40 + 60 + button height and its bottom buffer.
	/// </summary>
	private float SetBgPanelHeight()
	{
		// declare some vars
		float height = 0;
		
		// add up the image (if it exists)
		if(_imageHeight > 0)
			height += (_imageHeight + IMAGE_TITLE_BUFFER + IMAGE_BUFFER_BOTTOM);
		// no image, add the default top buffer :
		else
			height += DEFAULT_TOP_HEIGHT;
		
		// add the title
		height += _titleHeight + BODY_TITLE_BUFFER;
		
		// add the body
		height += _bodyHeight + BODY_RB_BUFFER;
		
		// add the radio buttons
		int buffer = 0;
		// Each option adds its own height plus the RB_ONE_TWO_LINE_BUFFER gap that the layout
		// subtracts just before placing it.
		for(int i = 0, listCount = _activeOptions.Count; i < listCount; i++)
		{
			QuizRadioButton rb = _activeOptions[i];
			height += rb.buttonHeight;
			height += RB_ONE_TWO_LINE_BUFFER;
		}
		height += buffer;
		
		// add the buffer
		height += RB_BUTTON_BUFFER;
		
		// add the button
		height += BUTTON_HEIGHT + BUTTON_BUTTOM_BUFFER;

		// update the background
		Vector3 scale = _bgPanel.localScale;
		// The panel is scaled on z for its height, leaving x and y as they were.
		scale.z = height;
		_bgPanel.localScale = scale;
		
		return height;
	}
	/// <summary>
	/// Walks a cursor down from the panel's top edge, placing each item and then subtracting its
	/// height and the gap below it.
	/// </summary>
	private void SetItemsPositions(float panelHeight)
	{
		float topY = panelHeight * 0.5f;
		
		// image
		float curY = topY;
		if(_imageHeight > 0)
		{
			// The image is centred on its y, so half its height is subtracted before placing it
			// and the other half after.
			curY -= (IMAGE_TITLE_BUFFER + _imageHeight * 0.5f);
			
			Vector3 trans = _image.transform.localPosition;
			trans.y = curY;
			_image.transform.localPosition = trans;
			
			curY -= (IMAGE_BUFFER_BOTTOM + _imageHeight * 0.5f);
		}
		else
		{
			curY -= DEFAULT_TOP_HEIGHT;
		}
		
		// title
		Vector3 translation = _title.transform.localPosition;
		translation.y = curY;
		_title.transform.localPosition = translation;
		
		translation = _titleShadow.transform.localPosition;
		// The shadow sits one unit below the title.
		translation.y = curY - 1;
		_titleShadow.transform.localPosition = translation;
		
		curY -= _titleHeight;
		curY -= BODY_TITLE_BUFFER;
		
			// body
			translation = _body.transform.localPosition;
			translation.y = curY;
			_body.transform.localPosition = translation;
			
			curY -= _bodyHeight;
			curY -= BODY_RB_BUFFER;
		
		// radio buttons
		int buffer = 0;
		for(int i = 0, listCount = _activeOptions.Count; i < listCount; i++)
		{
			// get this rb
			QuizRadioButton rb = _activeOptions[i];
			
			// increment the y position
			curY -= RB_ONE_TWO_LINE_BUFFER;
			
			// set the y value
			translation = rb.transform.localPosition;
			translation.y = curY;
			rb.transform.localPosition = translation;
			
				// increase the y position
				curY -= rb.buttonHeight;
		}
		curY -= buffer;

		// add the buffer
		curY -= RB_BUTTON_BUFFER;

		// button
		curY -= 36;
		// The button is placed 72 units below the end of RB_BUTTON_BUFFER, in two steps of 36.
		curY -= 36;

		translation = _btn.transform.localPosition;
		translation.y = curY;
		_btn.transform.localPosition = translation;
		
		curY -= 36;
	}

	// Setters
	private void SetImage()
	{
		// get the male and female gameobjects
		GameObject femaleMayorObj = _image.transform.Find("Character Mayor/Female").gameObject;
		GameObject maleMayorObj = _image.transform.Find("Character Mayor/Male").gameObject;
		// Shows only the mayor matching the chosen gender and keeps its Character for later
		// happiness changes.
		if(SettingsManager.instance.chosenGender == GENDER.FEMALE)
		{
			_mayorChar = femaleMayorObj.GetComponent<Character>();
			femaleMayorObj.gameObject.SetActive(true);
			maleMayorObj.gameObject.SetActive(false);
		}
		else 
		{
			_mayorChar = maleMayorObj.GetComponent<Character>();
			femaleMayorObj.gameObject.SetActive(false);
			maleMayorObj.gameObject.SetActive(true);
		}

		// update bg colors
		Transform mayorBg = _image.transform.Find("Background Mayor");
		mayorBg.GetComponent<Renderer>().material.color = SettingsManager.instance.playerLightColour;

		// turn the mayor on
		_mayorChar.Setup();
		_mayorChar.SetHappiness("Pleased");

		// get the opponent
		Transform opponentBg = _image.transform.Find("Background Opponent");
		opponentBg.GetComponent<Renderer>().material.color = SettingsManager.instance.opponentLightColour;
		_opponentChar = _image.transform.Find("Character Opponent").GetComponent<Character>();
		_opponentChar.Setup();
		_opponentChar.SetHappiness("Pleased");

		// done
		_imageHeight = (int)_image.GetUntrimmedBounds().size.y;
		_image.gameObject.SetActive(true);
	}
	private void SetTitleText()
	{
		string text = _xml.GetValue("title._text");

		// set the main test
		_title.text = text;
		// maxChars is set to the text's length so the whole string can show; the height is the
		// estimated bounds rounded up.
		_title.maxChars = text.Length;
		Bounds textBounds = _title.GetEstimatedMeshBoundsForString(text);
		_titleHeight = Mathf.CeilToInt(textBounds.size.y);
		
		// set the main test
		_titleShadow.text = text;
		_titleShadow.maxChars = text.Length;
	}
	private void SetBodyText(string text)
	{
		// set the main text
		_body.text = text;
		_body.maxChars = text.Length;
		Bounds textBounds = _body.GetEstimatedMeshBoundsForString(text);
		_bodyHeight = Mathf.CeilToInt(textBounds.size.y);
	}
	private void SetButtonLabel(Transform btn, string label)
	{
		tk2dTextMesh main = btn.FindChild("Text").GetComponent<tk2dTextMesh>();
		tk2dTextMesh shadow = btn.FindChild("Shadow").GetComponent<tk2dTextMesh>();

		// The label is written to both the text and its shadow so they stay the same.
		main.text = shadow.text = label;
	}

	// animation
	private void HideOptions(int startIndex = 0, float speed = 0, float delay = 0)
	{
		// Hides pool buttons from startIndex to the end; HideComplete passes the active count so
		// only unused buttons are hidden.
		for(int i = startIndex; i < MAX_OPTIONS; i++)
		{
			QuizRadioButton rb = _optionsList[i];
			rb.Hide(speed, delay);
		}
	}
	/// <summary>
	/// Plays the opponent's turn: disables and shrinks the button, rolls whether the opponent is
	/// right, marks the option it picked, then schedules ShowCorrectAnswer.
	/// </summary>
	private void ShowOpponentAnswer()
	{
		// check options
		bool correct = false;
		float speed = .4f;

		HideButtonStep1(speed);

		int chance = int.Parse(_xml.GetValue("opponentLikelihood._text"));
		// The int overload of Random.Range excludes its maximum, so roll is 0 to 100. With a
		// likelihood of 70, rolls 0 to 70 (71 of 101) count as correct; a likelihood of 0 still
		// counts roll 0 as correct.
		int roll = Random.Range(0, 101);
		// correct
		if(roll <= chance)
		{
			correct = true;
			_scoreOpponent++;
		}

		int optionCount = _activeOptions.Count;
		// if correct, set the correct answer
		if(correct)
		{
			for(int i = 0; i < optionCount; i++)
			{
				QuizRadioButton rb = _activeOptions[i];
				if(rb.isCorrect)
				{
					rb.ShowOpponentChoice(speed, 0);
				}
			}
		}
		// if two options, choose the wrong one
		else if(optionCount == 2)
		{
			// With two options, a wrong opponent picks every option not marked correct, which is
			// the other one when exactly one is correct.
			for(int i = 0; i < optionCount; i++)
			{
				QuizRadioButton rb = _activeOptions[i];
				if(!rb.isCorrect)
					rb.ShowOpponentChoice(speed, 0);
			}
		}
		// multiple options, get all the incorrect and choose a random one
		else if(optionCount > 2)
		{
			List<int> wrongChoices = new List<int>();

			// get the wrong choices
			for(int i = 0; i < optionCount; i++)
			{
				QuizRadioButton rb = _activeOptions[i];
				if(!rb.isCorrect)
					wrongChoices.Add(i);
			}
			// randomly choose a wrong one
			int random = Random.Range(0, optionCount - 1);
			QuizRadioButton wrongChoice = _activeOptions[wrongChoices[random]];
			wrongChoice.ShowOpponentChoice(speed, 0);
		}

		// next round
		iTween.Stop(gameObject);
		// A zero-time scale tween works as a timer: after speed seconds iTween calls
		// ShowCorrectAnswer on this object. Stopping first drops any earlier pending callback on
		// the popup.
		iTween.ScaleTo(gameObject, iTween.Hash("time", 0, 
		                                       "delay", speed, 
		                                       "oncomplete", "ShowCorrectAnswer", 
		                                       "oncompletetarget", gameObject));
	}
	private void ShowCorrectAnswer()
	{
		float speed = .4f;

		int count = _activeOptions.Count;
		for(int i = 0; i < count; i++)
		{
			QuizRadioButton rb = _activeOptions[i];
			rb.HighlightCorrect(speed, 0);
		}

		// wait
		iTween.Stop(gameObject);
		// Leaves the highlight visible for 1.2 seconds beyond the animation before HideElements
		// starts the next question.
		iTween.ScaleTo(gameObject, iTween.Hash("time", 0, 
		                                       "delay", speed + 1.2f, 
		                                       "oncomplete", "HideElements", 
		                                       "oncompletetarget", gameObject));

		// update the score
		_score.text = _scoreMayor + " - " + _scoreOpponent;
		
		// Equal scores leave both characters pleased; otherwise the leader is pleased and the
		// other disgruntled.
		if(_scoreMayor == _scoreOpponent)
		{
			_mayorChar.SetHappiness("Pleased");
			_opponentChar.SetHappiness("Pleased");
		}
		else if(_scoreMayor > _scoreOpponent)
		{
			_mayorChar.SetHappiness("Pleased");
			_opponentChar.SetHappiness("Disgruntled");
		}
		else if(_scoreMayor < _scoreOpponent)
		{
			_mayorChar.SetHappiness("Disgruntled");
			_opponentChar.SetHappiness("Pleased");
		}
	}
	/// <summary>
	/// Fades the body out, shrinks the button and hides every option; the fade's completion calls
	/// HideComplete, which continues the flow.
	/// </summary>
	private void HideElements()
	{
		// declare some vars
		float speed = .4f;
		float delay = 0.0f;

		HideButtonStep1(speed);

		iTween.Stop(_body.gameObject);
		iTween.ValueTo(_body.gameObject, iTween.Hash("from", _body.color.a,
					"to", 0, 
					"time", speed, 
					"delay", delay, 
					"easetype", iTween.EaseType.easeOutQuad, 
					"onupdate", "BodyAlphaUpdate", 
					"onupdatetarget", gameObject, 
					"oncomplete", "HideComplete", 
					"oncompletetarget", gameObject));

		HideOptions(0, speed, delay);
	}
	/// <summary>
	/// The collider is disabled at once so OK cannot fire again mid-transition. After CLOSE_DELAY,
	/// step 2 shrinks the button over speed - CLOSE_DELAY, so the hide ends after speed seconds.
	/// </summary>
	private void HideButtonStep1(float speed)
	{
		_btn.GetComponent<Collider>().enabled = false;

		// tween
		iTween.Stop(_btn.gameObject);
		iTween.ScaleTo(_btn.gameObject, iTween.Hash("time", 0, 
		                                            "delay", CLOSE_DELAY, 
		                                            "oncomplete", "HideButtonStep2", 
		                                            "oncompletetarget", gameObject, 
		                                            "oncompleteparams", speed - CLOSE_DELAY));
	}
	private void HideButtonStep2(float speed)
	{
		iTween.Stop(_btn.gameObject);
		iTween.ScaleTo(_btn.gameObject, iTween.Hash("scale", Vector3.zero, 
		                                            "time", speed, 
		                                            "easetype", iTween.EaseType.easeOutQuad));
	}
	/// <summary>
	/// While everything is hidden, loads the next question or the result text, then tweens the
	/// panel to its new height.
	/// </summary>
	private void HideComplete()
	{
		_activeOptions = new List<QuizRadioButton>();

		// set question details
		if(_currentQuestionIndex < _totalQuestions)
		{
			XMLNodeList list = _xml.GetNodeList("questions.question");

			int index = _currentQuestionIndex;
			// The first _numFixedQuestions questions are taken by position; with 2 fixed,
			// questions 0 and 1 load first, and from the third onward the front of
			// _questionIndexes is used.
			if(_currentQuestionIndex + 1 > _numFixedQuestions)
			{
				index = _questionIndexes[0];
				_questionIndexes.RemoveAt(0);
			}

			_currentQuestionID = index;
			
			XMLNode thisNode = (XMLNode)list[index];
			SetBodyText(thisNode.GetValue("label._text"));

			// radio buttons
			XMLNodeList answers = thisNode.GetNodeList("answer");
			int count = answers.Count;
			// Answers beyond the pool size are ignored.
			if(count > MAX_OPTIONS) count = MAX_OPTIONS;
			for(int i = 0; i < count; i++)
			{
				// get this node
				XMLNode answer = (XMLNode)answers[i];
				
				// get this option
				QuizRadioButton option = _optionsList[i];
				
				// set the data
				option.SetData(answer);
				
				// store
				_activeOptions.Add(option);
			}
		}
		else
		{
			// show the result
			_currentQuestionIndex--;
			// With the index stepped back by one above, ShowComplete shows the total over itself,
			// such as 5/5, and not 6/5; the step goes from 1 to 2 so the next OK click closes.
			_currentStep++;

			// score
			if(_scoreMayor == _scoreOpponent)
				SetBodyText(_xml.GetValue("textResultDraw._text"));
			else if(_scoreMayor > _scoreOpponent)
				SetBodyText(_xml.GetValue("textResultWin._text"));
			else if(_scoreMayor < _scoreOpponent)
				SetBodyText(_xml.GetValue("textResultLoss._text"));

			// happiness
			if(_scoreMayor == _scoreOpponent)
			{
				_mayorChar.SetHappiness("Pleased");
				_opponentChar.SetHappiness("Pleased");
			}
			else if(_scoreMayor > _scoreOpponent)
			{
				PeopleManager peopleManager = PeopleManager.instance;
				// PeopleManager is told of a win or a loss only; a draw sends it nothing.
				peopleManager.SetQuizHappinessOffset(true);

				_mayorChar.SetHappiness("Happy");
				_opponentChar.SetHappiness("Angry");
			}
			else if(_scoreMayor < _scoreOpponent)
			{
				PeopleManager peopleManager = PeopleManager.instance;
				peopleManager.SetQuizHappinessOffset(false);

				_mayorChar.SetHappiness("Angry");
				_opponentChar.SetHappiness("Happy");
			}

			// The button's label changes for the final close.
			SetButtonLabel(_btn, _xml.GetValue("button.(@id==complete)._text"));
		}

		float newHeight = CalculateNewHeight();
		float speed = 0.6f;

		// background panel
		Vector3 scale = _bgPanel.localScale;
		// The panel is centred, so changing its height by d moves its top edge by d/2, and moving
		// the image and title by the same amount keeps their distance from the top. Example: 600
		// to 500 gives 50, the top edge drops from 300 to 250 and each item moves down 50; growth
		// gives a negative value.
		float translation = (scale.z - newHeight) * 0.5f;

		scale.z = newHeight;
		iTween.Stop(_bgPanel.gameObject);
		iTween.ScaleTo(_bgPanel.gameObject, iTween.Hash("scale", scale, 
														"time", speed, 
														"easetype", iTween.EaseType.easeOutQuad, 
														"oncomplete", "ResizeComplete", 
														"oncompletetarget", gameObject));

		iTween.Stop(_image.gameObject);
		iTween.MoveTo(_image.gameObject, iTween.Hash("y", _image.transform.localPosition.y - translation,
		                                             "time", speed,
		                                             "easetype", iTween.EaseType.easeOutQuad));

		iTween.Stop(_title.gameObject);
		iTween.MoveTo(_title.gameObject, iTween.Hash("y", _title.transform.localPosition.y - translation,
													"time", speed, 
													"easetype", iTween.EaseType.easeOutQuad));

		iTween.Stop(_titleShadow.gameObject);
		iTween.MoveTo(_titleShadow.gameObject, iTween.Hash("y", _titleShadow.transform.localPosition.y - translation,
			"time", speed,
			"easetype", iTween.EaseType.easeOutQuad));

		// hide the options
		HideOptions(_activeOptions.Count);
	}
	/// <summary>
	/// Runs after the panel resize: places the body, options and button for the new height, then
	/// fades and scales them back in.
	/// </summary>
	private void ResizeComplete()
	{
		// move the elements into the correct spot
		SetItemsPositionsSimple();

		float speed = 0.4f;
		float delay = 0;

		// show the body
		iTween.Stop(_body.gameObject);
		iTween.ValueTo(_body.gameObject, iTween.Hash("from", _body.color.a,
		                                             "to", 1, 
		                                             "time", speed, 
		                                             "delay", delay, 
		                                             "easetype", iTween.EaseType.easeOutQuad, 
		                                             "onupdate", "BodyAlphaUpdate", 
		                                             "onupdatetarget", gameObject));
		// Each item after the body starts 0.05 seconds later, so the options appear one after
		// another.
		delay += 0.05f;
		
		// show the options
		int count = _activeOptions.Count;
		for(int i = 0; i < count; i++)
		{
			QuizRadioButton option = _activeOptions[i];
			option.Show(speed, delay);
			delay += .05f;
		}

		// show the button
		iTween.Stop(_btn.gameObject);
		// The button grows back to full size, and its completion calls ShowComplete.
		iTween.ScaleTo(_btn.gameObject, iTween.Hash("scale", Vector3.one, 
													"time", speed, 
													"easetype", iTween.EaseType.easeOutQuad, 
													"oncomplete", "ShowComplete", 
													"oncompletetarget", gameObject));
	}
	private void ShowComplete()
	{
		// Clicks are allowed again only once the show finishes, undoing HideButtonStep1.
		_btn.GetComponent<Collider>().enabled = true;
		// The progress shows the question on screen as one-based, such as 1/5 for the first.
		_progress.text = (_currentQuestionIndex + 1) + "/" + _totalQuestions;
	}
	/// <summary>
	/// Called by the body's alpha tween on each update.
	/// </summary>
	private void BodyAlphaUpdate(float value)
	{
		_body.SetTextMeshAlpha(value);
	}
	/// <summary>
	/// Same sum as SetBgPanelHeight but only returned, so HideComplete can tween the panel toward
	/// it.
	/// </summary>
	private float CalculateNewHeight()
	{
		float height = 0;
		
		// add up the image (if it exists)
		if(_imageHeight > 0)
			height += (_imageHeight + IMAGE_TITLE_BUFFER + IMAGE_BUFFER_BOTTOM);
		// no image, add the default top buffer :
		else
			height += DEFAULT_TOP_HEIGHT;
		
		// add the title
		height += _titleHeight + BODY_TITLE_BUFFER;
		
		// add the body
		height += _bodyHeight + BODY_RB_BUFFER;
		
		// add the radio buttons
		int buffer = 0;
		for(int i = 0, listCount = _activeOptions.Count; i < listCount; i++)
		{
			QuizRadioButton rb = _activeOptions[i];
			height += rb.buttonHeight;
			height += RB_ONE_TWO_LINE_BUFFER;
		}
		height += buffer;
		
		// add the buffer
		height += RB_BUTTON_BUFFER;
		
		// add the button
		height += BUTTON_HEIGHT + BUTTON_BUTTOM_BUFFER;

		return height;
	}
	private void SetItemsPositionsSimple()
	{
		// Uses the panel's z scale after the resize tween has finished.
		float panelHeight = _bgPanel.localScale.z;
		float topY = panelHeight * 0.5f;

		// image
		float curY = topY;
		// Always subtracts the image block, and moves only the body, options and button, because
		// HideComplete has already tweened the image and title.
		curY -= (IMAGE_TITLE_BUFFER + _imageHeight * 0.5f);
		
		curY -= (IMAGE_BUFFER_BOTTOM + _imageHeight * 0.5f);
		
		// title
		curY -= _titleHeight;
		curY -= BODY_TITLE_BUFFER;
		
		// body
		Vector3 translation = _body.transform.localPosition;
		translation.y = curY;
		_body.transform.localPosition = translation;
		
		curY -= _bodyHeight;
		curY -= BODY_RB_BUFFER;
		
		// radio buttons
		int buffer = 0;
		for(int i = 0, listCount = _activeOptions.Count; i < listCount; i++)
		{
			// get this rb
			QuizRadioButton rb = _activeOptions[i];
			
			// increment the y position
			curY -= RB_ONE_TWO_LINE_BUFFER;
			
			// set the y value
			translation = rb.transform.localPosition;
			translation.y = curY;
			rb.transform.localPosition = translation;
			
			// increase the y position
			curY -= rb.buttonHeight;
		}
		curY -= buffer;
		
		// add the buffer
		curY -= RB_BUTTON_BUFFER;
		
		// button
		curY -= 36;
		// Same two steps of 36 as SetItemsPositions, so the button lands in the same spot.
		curY -= 36;
		
		translation = _btn.transform.localPosition;
		translation.y = curY;
		_btn.transform.localPosition = translation;
		
		curY -= 36;
	}

	// clicks
	private bool CheckForAnswer()
	{
		// search for a flag value
		int optionIndex = -1;
		// Returns true when any active option is selected; otherwise highlights every option,
		// plays a deny sound and returns false, so OKClick does nothing more.
		int count = _activeOptions.Count;
		for(int i = 0; i < count; i++)
		{
			QuizRadioButton rb = _activeOptions[i];
			if(rb.isSelected)
			{
				optionIndex = i;
				break;
			}	
		}

		// if there was a flag value, return
		if(optionIndex != -1)
			return true;

		// high light the incorrect
		for(int i = 0; i < count; i++)
		{
			// get this one
			QuizRadioButton rb = _activeOptions[i];
			
			// high light
			rb.Highlight();
		}
		
		SoundEffectsController.instance.Play("Effects/Mouse_click_deny");
		
		return false;
	}
	private bool CheckForCorrectAnswer()
	{
		// True only if a selected option is correct; an unselected correct option does not count.
		for(int i = 0, count = _activeOptions.Count; i < count; i++)
		{
			QuizRadioButton rb = _activeOptions[i];
			if(rb.isSelected)
			{
				if(rb.isCorrect)
					return true;
			}	
		}

		return false;
	}
	private void OKClick()
	{
		// was was the click for?
		// -> intro click
		if(_currentStep == 0)
		{
			// The intro click hides the intro, and HideComplete then loads the first question; the
			// step is set to 1 right away, before the tween chain finishes.
			HideElements();
			_currentStep = 1;
		}
		// -> result click
		else if(_currentStep == 2)
		{
			Close(CLOSE_DELAY);
		}
		// -> normal click
		else
		{
			// check for an answer
			bool alright = CheckForAnswer();
			// With nothing selected the click ends here and the question stays.
			if(alright)
			{
				// find out if they have scored
				int correct = 0;
				if(CheckForCorrectAnswer())
				{
					correct = 1;
					_scoreMayor++;
				}

				// find the index of the answer they chose
				int answerIndex = -1;
				// No break, so the last selected option wins; the index stays -1 if none is
				// selected.
				for(int i = 0, c = _activeOptions.Count; i < c; i++) if(_activeOptions[i].isSelected) answerIndex = i;
				
				// send analytics events
				int period = TimeManager.instance.currentPeriod + 1;
				// Two events, each with value 1 for a correct answer and 0 otherwise: one keyed by
				// period and question, one by question and chosen answer index.
				Analytics.gua.sendEventHit("Quiz", "" + "Period " + period, "" + "Question " + _currentQuestionID, correct);
				Analytics.gua.sendEventHit("Quiz", "Question " + _currentQuestionID, "Answer " + answerIndex, correct);
				
				// Advanced before the opponent's turn; once it reaches _totalQuestions,
				// HideComplete shows the result in place of a new question.
				_currentQuestionIndex++;

				// show the opponents answer
				ShowOpponentAnswer();
			}
		}
	}
}
