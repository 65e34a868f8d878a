/*
 * Builds the lineup popup. Setup fills a centred row of LineupPerson prefabs from the opinionated
 * people. It then either voices the advisor's opinion or, in the non-gameplay tutorial, hides the
 * advisor and fires a tutorial incident. Open pushes the current happiness into the opinion pole.
 * Open, Close and CloseComplete handle pausing, GUI and tutorial steps differently in normal play,
 * gameplay tutorial and the other tutorial mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineupPage : Page
{
	private Transform _panel;
	private Character _char;
	private tk2dSprite _charBg;
	private tk2dSprite _charBg2;
	private SimpleTextBubble _bubble;
	
	/// <summary>
	/// Ramp colours that UpdateColour uses to tint the advisor backdrop.
	/// </summary>
	public Material charBgGreen;
	public Material charBgYellow;
	public Material charBgRed;

	private List<Personality> _personalities;
	

	protected override void Start ()
	{
		if (_hasStarted) return; // Setup may have started it already
		base.Start ();
		
		_panel = transform.FindChild ("Panel");
		// Removes any lineup people already under the panel before new ones are added.
		CleanupPanel ();
		
		_char = transform.FindChild ("Character/Character").GetComponent<Character> ();
		_charBg = transform.FindChild ("Character/Bg Inner").GetComponent<tk2dSprite> ();
		_charBg2 = transform.FindChild ("Character/Bg Outer").GetComponent<tk2dSprite> ();
		_bubble = transform.FindChild ("Character/Text Bubble").GetComponent<SimpleTextBubble> ();
		
		_char.Setup ();
	}

	public void Setup(XMLNode dynamicXML)
	{
		if (!_hasStarted)
		{
			Start();
		}
		
		// The shared lineup list is replaced on each Setup; each LineupPerson adds itself during
		// its own Setup.
		LineupPerson.currentLineup = new List<LineupPerson>();
        _personalities = PeopleManager.instance.GetOpinionatedPeople(false);


        int totalPeople = _personalities.Count;
        
        int count = totalPeople, index = 0;
        // Centres the row. With 5 people and a width of 400 the start x is -800, which places
        // people at -800, -400, 0, 400 and 800.
        float grid_x = LineupPerson.BG_WIDTH * (totalPeople - 1) * -0.5f;
        
        GuiTextManager.instance.ResetLineupCounters();
        
		int population = Mathf.FloorToInt(GameManager.instance.population);
        
        // In a town of five or fewer, only that many people are shown and the first slot becomes
        // the mayor. The row start is recomputed for the smaller count.
        if (population <= 5)
        {
			//Replace the first person with the mayor
			count = population;
			grid_x = LineupPerson.BG_WIDTH * (count - 1) * -0.5f;
			_personalities[0] = PeopleManager.instance.GetPersonalityByID ("MAYOR");
        }
        
        for (int i=0; i<count; i++)
        {
            Personality p = _personalities[i];

            GameObject o = (GameObject) GameObject.Instantiate (Resources.Load ("Prefabs/Lineup Page/Person"));
            o.transform.parent = _panel;
            
            LineupPerson lineup = o.GetComponent<LineupPerson>();
            
            Vector3 pos = Vector3.zero;
            // Position is set before Setup because LineupPerson reads its own x there to decide
            // whether to flip its bubble.
            pos.x = grid_x + index * LineupPerson.BG_WIDTH;
            lineup.transform.localPosition = pos;
            // Every second person, at odd indices, is mirrored.
            lineup.Setup (p, i % 2 == 1);
            
            index++;
        }
        
        
        GameManager gm = GameManager.instance;
        // Only the non-gameplay tutorial hides the advisor; normal play and gameplay tutorial show
        // the opinion.
        if (gm.isTutorialMode && !gm.isGamePlayTutorialMode)
        {
            //tutorial - don't show opinion
			_char.gameObject.SetActive(false);
			_charBg.gameObject.SetActive(false);
			_charBg2.gameObject.SetActive(false);
			_bubble.gameObject.SetActive(false);
			
			IncidentManager.instance.TriggerIncident("TUT_STP_00_15_PR");
        }
        else
        {
            
			XMLNode staticXML = GuiTextManager.instance.GetLineupAdvisorXML ();
            SetOpinionText(staticXML, dynamicXML);
        }
	}

	public override void Destroy ()
	{
		base.Destroy ();
	}

	public override void Open (float delay = 0)
	{
		if (!GameManager.instance.isTutorialMode)
		{
			GameManager.instance.Pause(false);
			GuiManager.instance.HideGUIElements();
		}
		else if (GameManager.instance.isGamePlayTutorialMode)
		{
			// In gameplay tutorial, the current popup is closed at once instead of pausing the
			// game.
			GuiManager.instance.CloseCurrentPopup(0);
		}
		
		// The pole is updated before base Open so it shows the current happiness when the page
		// appears.
		OpinionPole pole = transform.FindChild ("Opinion Pole").GetComponent<OpinionPole> ();
		pole.UpdateOpinionPole (PeopleManager.instance.currentHappiness);

		base.Open (delay);
	}

	public override void Close (float delay = 0.2f)
	{
		if (!GameManager.instance.isTutorialMode)
		{
			GuiManager.instance.ShowGUIElements(0.2f);
		}
		
		base.Close (delay);
		
		StartCoroutine(HideCloseButton(delay));
	}
	
	public void DisablePage()
	{
		StartCoroutine(HideCloseButton(0));
	}

	protected override void CloseComplete ()
	{
		// Outside the tutorial, the game resumes and the top bar returns. In the non-gameplay
		// tutorial, the next step's trigger is checked instead.
		if (!GameManager.instance.isTutorialMode)
		{
			GameManager.instance.Play();
			GuiManager.instance.topbar.Show(0);
		}
		else if (!GameManager.instance.isGamePlayTutorialMode)
		{
			TutorialManager.instance.CheckTrigger("TUT_STP_00_19_PR");
		}
		
		base.CloseComplete ();
	}
	
	private void CleanupPanel()
	{
		foreach (Transform t in _panel)
		{
			// Children without a LineupPerson component are left in place.
			LineupPerson p = t.GetComponent<LineupPerson> ();
			
			if (p != null)
			{
				p.Destroy();
			}
		}
	}
	
	private void SetOpinionText(XMLNode staticXML, XMLNode dynamicXML)
	{
		// XML passed into Setup takes priority: its face state drives the text, the face and the
		// backdrop colour.
		if (dynamicXML != null)
		{
			string happiness = dynamicXML.GetValue("happiness._text");
			
			_bubble.Setup (dynamicXML.GetValue("body._text"));
			_char.SetHappiness (happiness);
			
			UpdateColour(Character.CalculateHappinessFromFaceState(happiness));
		}
		else
		{
			SetAdvisorOpinion(staticXML);
			
			// happinessPerc is mapped from -1..1 to 0..1 for the colour. For example, -0.2 gives
			// 0.4, a reddish yellow.
			float perc = GuiManager.instance.advisorPopularity.happinessPerc;
			_char.SetHappiness (perc);
			UpdateColour((perc + 1) * 0.5f);
		}
	}
	
	private void SetAdvisorOpinion(XMLNode staticXML)
	{
		float perc = GuiManager.instance.advisorPopularity.happinessPerc;
		// Scaled to a percentage for the opinion node lookup, so 0.35 becomes 35.
		perc *= 100;
		XMLNode node = GuiTextManager.instance.GetLineupOpinionNode(perc);
		
		string text = GuiTextManager.instance.GetRandomNodeEntry(node, "body");
		
		_bubble.Setup (text);
	}
	
	private void UpdateColour(float perc)
	{
		Color start = charBgRed.color;
		Color end = charBgYellow.color;
		// Below 0.5 the colour runs from red to yellow, so 0.4 gives t 0.8. From 0.5 up it runs
		// from yellow to green, so 0.75 gives t 0.5.
		float t = perc / 0.5f;
		
		if (perc >= 0.5f)
		{
			start = charBgYellow.color;
			end = charBgGreen.color;
			float startPerc = 0.5f;
			t = (perc-startPerc) / (1f-startPerc);
		}
		
		Color c = Color.Lerp(start, end, t);
		
		// Only RGB is replaced, so the sprite keeps its existing alpha.
		Color bgColour = _charBg.color;
		bgColour.r = c.r;
		bgColour.g = c.g;
		bgColour.b = c.b;
		
		_charBg.color = bgColour;
	}
}
