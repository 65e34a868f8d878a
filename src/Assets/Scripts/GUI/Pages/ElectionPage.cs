/*
 * Plays out an election between the player and an opponent as two vote bars that climb in turns
 * and then settle on the real result. Setup must run before Open. It sets title, colours and
 * faces, and turns people's happiness into the player's final share, cutting it when required
 * buildings are missing. Open picks win or lose music from that share, and OpenComplete starts the
 * bar tweens. Each completion callback starts the next round until MAX_ROUNDS, when the faces show
 * the outcome and the page closes. CloseComplete opens a result or game-complete page, sends an
 * analytics event and saves the city.
 */
using UnityEngine;

public class ElectionPage : Page {
	private const string MUSIC_WIN = "Election_win";
	private const string MUSIC_LOOSE = "Election_lose";
	private const float MUSIC_WIN_LOOPTIME = 13.25f;    // The WIN music file length, not taking in account the intro.
	private const float MUSIC_LOOSE_LOOPTIME = 25.33f;  // The LOOSE music file length, not taking in account the intro.
	
	private const string PLAYER_GO_NAME = "1 Player";
	private const string OPPONENT_GO_NAME = "2 Opponent";
	/// <summary>
	/// Gap in units between a bar's top edge and its percentage label; used in UpdateBarValue.
	/// </summary>
	private const int BAR_TEXT_BUFFER = 35;
	/// <summary>
	/// Rounds 0 to 5 are staged climbs that alternate between the bars; round 6 animates both bars
	/// to the real result.
	/// </summary>
	private const int MAX_ROUNDS = 7;
	
	/// <summary>
	/// Static, so its value outlives page instances. It starts true and CloseComplete sets it true
	/// again; this class never sets it false.
	/// </summary>
	private static bool _hasElectionCompleted = true;
	public static bool hasElectionCompleted {
		get { return _hasElectionCompleted; }
		set { _hasElectionCompleted = value; }
	}
	
	// Vars
	private tk2dTextMesh _victoryText;
	
	private Transform _playerBar;
	private tk2dTextMesh _playerBarText;
	
	private Transform _opponentBar;
	private tk2dTextMesh _opponentBarText;
	
	private SettingsManager _stngMng;
	
	/// <summary>
	/// -1 means not yet read; SetupBar caches the background's z scale here on first use, and every
	/// bar height is scaled against it.
	/// </summary>
	private int BAR_MAX_HEIGHT = -1;
	
	private int _round;
	/// <summary>
	/// Last values reported by the tween update callbacks, so each new round starts from where that
	/// bar stopped.
	/// </summary>
	private float _currentPlayerAnimPerc;
	private float _currentOpponentAnimPerc;
	/// <summary>
	/// The player's final share from 0 to 1; the opponent gets 1 minus this. Anything above 0.5
	/// counts as a win throughout this page.
	/// </summary>
	private float _playerTargetPerc;
	
	protected override void Start() {
		base.Start();
		
		_stngMng = MonoSingleton<SettingsManager>.instance;
	}
	
	/**
	 * Setup the board
	 */
	public void Setup(int yearIndex) {
		// _stngMng is assigned in Start and needed below, so Start is run here if the page has not
		// started yet.
		if(!_hasStarted) {
			Start();
		}
		
		// Setup title
		tk2dTextMesh title = transform.FindChild("0 Title").GetComponent<tk2dTextMesh>();
		string headline = MonoSingleton<GuiTextManager>.instance.GetElectionHeadline();
		// #YEAR# becomes startYear plus yearIndex, e.g. a startYear of 10 with index 4 gives "14".
		headline = headline.Replace("#YEAR#", (MonoSingleton<TimeManager>.instance.startYear + yearIndex) + string.Empty);
		title.text = headline;
		
		_victoryText = transform.FindChild("0 Victory").GetComponent<tk2dTextMesh>();
		_victoryText.gameObject.SetActive(false);
		
		// Setup Player (Blue)
		Transform target = transform.FindChild(PLAYER_GO_NAME);
		SetColours(target, _stngMng.playerLightColour, _stngMng.playerDarkColour, _stngMng.chosenCharacter);
		
		// Setup opponent (Red)
		target = transform.FindChild(OPPONENT_GO_NAME);
		SetColours(target, _stngMng.opponentLightColour, _stngMng.opponentDarkColour);
		
		MonoSingleton<PeopleManager>.instance.CalculateHappiness(true, MonoSingleton<TimeManager>.instance.currentPeriod-2);
		
		float happiness = MonoSingleton<PeopleManager>.instance.currentHappiness;
		// Maps happiness from -1..1 to 0..1, rounded to whole percent: 0.3 gives 65 and 0.65, and
		// -1 gives 0.
		_playerTargetPerc = Mathf.RoundToInt((happiness+1) * 0.5f * 100) * 0.01f;
		// When the rounded share equals 0.5 but happiness is nonzero, the sign of happiness picks
		// 0.51 or 0.49.
		if(happiness > 0 && _playerTargetPerc == 0.5f) {
			_playerTargetPerc = 0.51f;
		} else if(happiness < 0 && _playerTargetPerc == 0.5f) {
			_playerTargetPerc = 0.49f;
		}
		
		SetStartFaces();
		
		bool requirementsFulfilled = CheckRequirements();
		// Missing buildings turn a positive happiness into a random loss between 0.4 and 0.49;
		// zero or negative happiness is left alone.
		if(!requirementsFulfilled && happiness > 0) {
			_playerTargetPerc = UnityEngine.Random.Range(0.4f, 0.49f);
		}
	}
	
	public override void Open(float delay = 0) {
		MonoSingleton<GameManager>.instance.Pause(false, false);
		MonoSingleton<GuiManager>.instance.HideGUIElements();
		// Reads _playerTargetPerc, so Setup must have run before Open.
		if(_playerTargetPerc > 0.5f) {
			MonoSingleton<MusicController>.instance.Play(MUSIC_WIN, 3, MUSIC_WIN_LOOPTIME);
		} else {
			MonoSingleton<MusicController>.instance.Play(MUSIC_LOOSE, 3, MUSIC_LOOSE_LOOPTIME);
		}
		base.Open(delay);
	}
	
	public override void Destroy() {
		_stngMng = null;
		
		base.Destroy();
	}
	
	protected override void OpenComplete() {
		_round = 0;
		// Resets the round count and starts the first bar step after 0.2 s.
		StartBarAnimation(0.2f);
	}
	
	/**
	 * Close callback
	 */
	protected override void CloseComplete() {
		// Up to period 3, a result of either kind opens the election result page. Later, only a
		// win opens the game-complete page, and a loss still opens the result page.
		if(MonoSingleton<TimeManager>.instance.currentPeriod <= 3) {
			if(_playerTargetPerc > 0.5f) {
				MonoSingleton<GuiManager>.instance.OpenElectionResultPage(true, 0.2f);
			} else {
				MonoSingleton<GuiManager>.instance.OpenElectionResultPage(false, 0.2f);
			}
		} else {
			if(_playerTargetPerc > 0.5f) {
				MonoSingleton<GuiManager>.instance.OpenGameCompletePage(true, 0.2f);
			} else {
				MonoSingleton<GuiManager>.instance.OpenElectionResultPage(false, 0.2f);
			}
		}
		
		// Analytics
		Analytics.gua.sendEventHit("Election", "Result", (MonoSingleton<TimeManager>.instance.currentPeriod-1)+"", Mathf.RoundToInt(_playerTargetPerc * 100));
		
		hasElectionCompleted = true;
		
		// Save
		MonoSingleton<SaveGameManager>.instance.SaveCity();
		
		base.CloseComplete();
	}

	#region Requirements

	private bool CheckRequirements() {
		// Level 2 and 3 pick their own lists and any other level falls back to the level 1 list.
		// The loop returns false at the first unbuilt type, so an empty list passes.
		int level = MonoSingleton<TimeManager>.instance.currentPeriod - 1;
		BUILDING_TYPE[] buildingArr = MonoSingleton<BuildingManager>.instance.requiredBuildingsLevel1;
		if(level == 2) {
			buildingArr = MonoSingleton<BuildingManager>.instance.requiredBuildingsLevel2;
		} else if(level == 3) {
			buildingArr = MonoSingleton<BuildingManager>.instance.requiredBuildingsLevel3;
		}
		
		int buildingArrLength = buildingArr.Length;
		for(int i=0; i < buildingArrLength; i++) {
			BUILDING_TYPE type = buildingArr[i];
			bool status = MonoSingleton<BuildingManager>.instance.CheckBuildingBuilt(type);
			if(!status) {
				return false;
			}
		}
		
		return true;
	}
	#endregion

	#region Bar animation

	private void StartBarAnimation(float delay = 0) {
		float time = 0.9f;
		if(_round == MAX_ROUNDS-1) {
			// ANIMATE TO RESULT, NO FAKING
			// Animate progress
			iTween.Stop(_playerBar.gameObject);
			iTween.ValueTo(
				_playerBar.gameObject,
				iTween.Hash("from", _currentPlayerAnimPerc, "to", _playerTargetPerc, "time", time, "delay", delay, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "UpdatePlayerBarAnimation", "onupdatetarget", gameObject, "oncomplete", "BarAnimationComplete", "oncompletetarget", gameObject)
			);
			
			// The opponent starts 0.2 s later and has no completion callback, so only the player's
			// tween calls BarAnimationComplete.
			delay += 0.2f;
			
			// Animate progress
			iTween.Stop(_opponentBar.gameObject);
			iTween.ValueTo(
				_opponentBar.gameObject,
				iTween.Hash("from", _currentOpponentAnimPerc, "to", 1 - _playerTargetPerc, "time", time, "delay", delay, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "UpdateOpponentBarAnimation", "onupdatetarget", gameObject)
			);
		} else {
			if(_round == MAX_ROUNDS-3) {
				SetExcitedFaces();
			}
			
			Transform target = _playerBar;
			// Even rounds move the player bar and odd rounds the opponent's. The target is
			// (round+1)/12 plus up to half a step of jitter, so round 0 aims near 0.083 and round
			// 5 near 0.5. Round 4 switches both faces to Worried first.
			float endNode = _round+1;
			float step = 1 / 12f;
			float currentPerc = _currentPlayerAnimPerc;
			string cb = "UpdatePlayerBarAnimation";
			if(_round%2 == 1) {
				target = _opponentBar;
				currentPerc = _currentOpponentAnimPerc;
				cb = "UpdateOpponentBarAnimation";
			}
			
			float to = endNode * step + Random.Range(-step * 0.5f, step * 0.5f);
			
			// Animate progress
			iTween.Stop(target.gameObject);
			iTween.ValueTo(
				target.gameObject,
				iTween.Hash("from", currentPerc, "to", to, "time", time, "delay", delay, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", cb, "onupdatetarget", gameObject, "oncomplete", "BarAnimationComplete", "oncompletetarget", gameObject)
			);
		}
		
		// Counted after scheduling, so when the final tween ends BarAnimationComplete sees
		// MAX_ROUNDS.
		_round ++;
	}
	
	private void UpdatePlayerBarAnimation(float perc) {
		// Stored so the next round for this bar tweens from the current value instead of jumping.
		_currentPlayerAnimPerc = perc;
		UpdateBarValue(perc, _playerBar, _playerBarText);
	}
	
	private void UpdateOpponentBarAnimation(float perc) {
		_currentOpponentAnimPerc = perc;
		UpdateBarValue(perc, _opponentBar, _opponentBarText);
	}
	
	private void BarAnimationComplete() {
		if(_round == MAX_ROUNDS) {
			SetResultFaces();
			// A win closes after 4.5 s and a loss after 5.5 s.
			if(_playerTargetPerc > 0.5f) {
				Close(4.5f);
			} else {
				Close(5.5f);	// Loose celeb
			}
		} else {
			StartBarAnimation(0f);
		}
	}

	#endregion
	#region Faces
	
	// Set faces to start
	private void SetStartFaces() {
		// Face sprites are named base + "_Face_" + mood. The player's base is the saved
		// chosenCharacter; the opponent's is read from its currently shown character sprite. The
		// two methods below build their names the same way.
		string player = "Neutral";
		string opponent = "Neutral";
		
		Transform personTrans = transform.FindChild("1 Player/Person");
		tk2dSprite face = personTrans.FindChild("Character/Face").GetComponent<tk2dSprite>();
		face.SetSprite(_stngMng.chosenCharacter + "_Face_" + player);
		
		personTrans = transform.FindChild("2 Opponent/Person");
		tk2dSprite character = personTrans.FindChild("Character/Character").GetComponent<tk2dSprite>();
		face = personTrans.FindChild("Character/Face").GetComponent<tk2dSprite>();
		face.SetSprite(character.CurrentSprite.name + "_Face_" + opponent);
	}
	
	// Set faces to excited
	private void SetExcitedFaces() {
		string player = "Worried";
		string opponent = "Worried";
		
		Transform personTrans = transform.FindChild("1 Player/Person");
		tk2dSprite face = personTrans.FindChild("Character/Face").GetComponent<tk2dSprite>();
		face.SetSprite(_stngMng.chosenCharacter + "_Face_" + player);
		
		personTrans = transform.FindChild("2 Opponent/Person");
		tk2dSprite character = personTrans.FindChild("Character/Character").GetComponent<tk2dSprite>();
		face = personTrans.FindChild("Character/Face").GetComponent<tk2dSprite>();
		face.SetSprite(character.CurrentSprite.name + "_Face_" + opponent);
	}
	
	// Set end results
	private void SetResultFaces() {
		string player = "Disgruntled";
		string opponent = "Happy";
		// An exact 0.5 leaves the player Disgruntled, since only a share above 0.5 counts as a
		// win.
		if(_playerTargetPerc > 0.5f) {
			player = "Happy";
			opponent = "Disgruntled";
		}
		
		Transform personTrans = transform.FindChild("1 Player/Person");
		tk2dSprite face = personTrans.FindChild("Character/Face").GetComponent<tk2dSprite>();
		face.SetSprite(_stngMng.chosenCharacter + "_Face_" + player);
		
		personTrans = transform.FindChild("2 Opponent/Person");
		tk2dSprite character = personTrans.FindChild("Character/Character").GetComponent<tk2dSprite>();
		face = personTrans.FindChild("Character/Face").GetComponent<tk2dSprite>();
		face.SetSprite(character.CurrentSprite.name + "_Face_" + opponent);
	}

	#endregion
	#region Colours

	/// <summary>
	/// Dark tints the inner background; light tints the outer background, bar, promise box, arrow
	/// and opinion title. Only the player call passes charSpriteName, which sets the chosen
	/// character with a Worried face that SetStartFaces later replaces. The promise box, opinion
	/// title and opinion rows start hidden.
	/// </summary>
	private void SetColours(Transform target, Color light, Color dark, string charSpriteName = null) {
		Transform tempTrans = target.FindChild("Person");
		
		tk2dSprite bgInner = tempTrans.FindChild("Bg Inner").GetComponent<tk2dSprite>();
		tk2dSprite bgOuter = tempTrans.FindChild("Bg Outer").GetComponent<tk2dSprite>();
		
		bgInner.color = dark;
		bgOuter.color = light;
		
		if(charSpriteName != null) {
			tk2dSprite character = tempTrans.FindChild("Character/Character").GetComponent<tk2dSprite>();
			character.SetSprite(charSpriteName);
			
			tk2dSprite face = tempTrans.FindChild("Character/Face").GetComponent<tk2dSprite>();
			face.SetSprite(charSpriteName + "_Face_" + "Worried");
		}
		
		// Setup bar
		SetupBar(target, light);
		
		Transform promiseTrans = target.FindChild("Promise");
		promiseTrans.gameObject.SetActive(false);
		
		GameObject textBox = promiseTrans.FindChild("TextBox").gameObject;
		textBox.GetComponent<Renderer>().material.color = light;
		tk2dSprite textBoxArrow = promiseTrans.FindChild("TextBoxArrow").GetComponent<tk2dSprite>();
		textBoxArrow.color = light;
		tk2dTextMesh opinionTitle = target.FindChild("Title Opinion").GetComponent<tk2dTextMesh>();
		opinionTitle.color = light;
		opinionTitle.gameObject.SetActive(false);
		
		//set up the 3 opinions
		if(target.name == PLAYER_GO_NAME) {
			for(int i = 1; i <= 3; i++) {
				Transform opinionTrans = target.FindChild("Opinion " + i);
				opinionTrans.gameObject.SetActive(false);
			}
		} else {
			for(int i = 1; i <= 3; i++) {
				Transform opinionTrans = target.FindChild("Opinion " + i);
				opinionTrans.gameObject.SetActive(false);
			}
		}
	}
	
	private void SetPlayerOpinions(Transform target) {
		//Gets all opinionated people (positively and negatively)
		System.Collections.Generic.List<Personality> opinionatedPeople = MonoSingleton<PeopleManager>.instance.GetOpinionatedPeople(false);
		
		//Get 3 random unique people
		System.Collections.Generic.List<int> uniqueList = Development.Random.UniqueRandomList(0, opinionatedPeople.Count - 1);
		
		//populate the three opinions
		for(int i = 0; i < 3; i++) {
			int index = uniqueList[i];
			Personality person = opinionatedPeople[index];
			
			Transform opinionTrans = target.FindChild("Opinion " + (i + 1));
			opinionTrans.gameObject.SetActive(true);
			
			//Sets thumbs up or down
			string iconSprite = "Election-";
			string message = string.Empty;
			if(index == opinionatedPeople.Count - 1) {
				iconSprite += "positive";
			} else {
				iconSprite += "negative";
			}
			
			tk2dSprite iconSpr = opinionTrans.FindChild("Icon").GetComponent<tk2dSprite>();
			iconSpr.SetSprite(iconSprite);
			
			tk2dTextMesh textTm = opinionTrans.FindChild("Text").GetComponent<tk2dTextMesh>();
			
			SpecialOpinion specOpinion = person.GetSpecialOpinion();
			if(specOpinion != null) {
				message = "Unknown";
			} else {
				XMLNode node = MonoSingleton<GuiTextManager>.instance.GetOpinionNode(person.mostExtremeOpinion, person.mostExtremeOpinionValue, person.GetImportanceOfAttribute(person.mostExtremeOpinion));
				message = MonoSingleton<GuiTextManager>.instance.GetElectionOpinionBody(node);
			}
			
			textTm.text = message;
		}
	}
	
	#endregion
	
	#region Bar
	/// <summary>
	/// The target's name decides whether the found bar and label are stored as the player's or the
	/// opponent's pair; each bar starts at 0%.
	/// </summary>
	private void SetupBar(Transform target, Color light) {
		Transform barRoot = target.FindChild("Bar");
		Transform bg = target.FindChild("Bar/Background");
		Transform progress = barRoot.FindChild("Progress");
		
		//cache this value once, we will be using it all the time
		if(BAR_MAX_HEIGHT == -1) {
			BAR_MAX_HEIGHT = (int) bg.localScale.z;
		}
		
		bg.gameObject.SetActive(false);
		progress.GetComponent<Renderer>().material.color = light;
		tk2dTextMesh textTm = barRoot.FindChild("Percentage").GetComponent<tk2dTextMesh>();
		
		if(target.name == PLAYER_GO_NAME) {
			_playerBar = progress;
			_playerBarText = textTm;
		} else {
			_opponentBar = progress;
			_opponentBarText = textTm;
		}
		
		UpdateBarValue(0, progress, textTm);
	}
	
	private void UpdateBarValue(float perc, Transform targetBar, tk2dTextMesh targetText) {
		Vector3 scale = targetBar.localScale;
		// Height is BAR_MAX_HEIGHT times perc. The label sits BAR_TEXT_BUFFER above the top, with
		// the bar's y taken as its centre: a max of 400 at 0.5 gives height 200 and the label at
		// bar y + 100 + 35.
		scale.z = BAR_MAX_HEIGHT * perc;
		targetBar.localScale = scale;
		
		DynamicAnchor da = targetBar.GetComponent<DynamicAnchor>();
		da.Position();
		
		int value = Mathf.RoundToInt(perc * 100);
		targetText.text = value + "%";
		
		Vector3 textPos = targetText.transform.localPosition;
		textPos.y = targetBar.localPosition.y + scale.z * 0.5f + BAR_TEXT_BUFFER;
		targetText.transform.localPosition = textPos;
	}
	#endregion
	#region Main Page Events
		
	// Override need for button close
	protected override void CloseClick() {
		// Closes after 0.2 s, which leads on to CloseComplete's page routing and save.
		Close(0.2f);
	}
	#endregion
}
