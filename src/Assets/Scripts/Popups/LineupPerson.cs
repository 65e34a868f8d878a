/*
 * Drives one person card in the lineup. Setup loads the character prefab for a personality, sizes
 * and mirrors it, and fills in name and title. It then picks speech text, a face and a smiley from
 * a special opinion, the mayor line or the person's most extreme opinion. Each card adds itself to
 * the static currentLineup list, and hovering opens and closes its speech bubble. Start must run
 * before Setup, which Setup itself ensures.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineupPerson : MonoBehaviour
{
	/// <summary>
	/// Horizontal spacing of cards, which LineupPage uses to lay out the row.
	/// </summary>
	public const int BG_WIDTH = 400;

	protected Transform _holder;
	protected SimpleTextBubble _bubble;
	protected tk2dTextMesh _name;
	protected tk2dTextMesh _title;
	protected tk2dSprite _smileyExpression;
	protected tk2dSprite _smileyBg;
	
	public Material smileyBgGreen;
	public Material smileyBgYellow;
	public Material smileyBgRed;

	protected bool _hasStarted;
	protected Personality _personality;
	protected Character _char;
	
	/// <summary>
	/// Shared by all cards; LineupPage replaces it before building a new lineup.
	/// </summary>
	static public List<LineupPerson> currentLineup = new List<LineupPerson>();


	protected void Start ()
	{
		if (_hasStarted)
		{
			return;
		}
		
		_hasStarted = true;
		
		_holder = transform.FindChild ("Character Holder");
		_bubble = transform.FindChild ("Text Bubble").GetComponent<SimpleTextBubble> ();
		_name = transform.FindChild ("Text/Name").GetComponent<tk2dTextMesh> ();
		_title = transform.FindChild ("Text/Title").GetComponent<tk2dTextMesh> ();
		_smileyExpression = transform.FindChild ("Smiley/Expression").GetComponent<tk2dSprite> ();
		_smileyBg = transform.FindChild ("Smiley/Background").GetComponent<tk2dSprite> ();
		
		// The bubble starts hidden and opens only on hover.
		_bubble.Hide ();
	}

	public void Setup (Personality p, bool isFlipping)
	{
		if (!_hasStarted)
		{
			Start();
		}
		
		currentLineup.Add (this);
		
		_personality = p;
		
		string path = p.characterPath;
		
		//Override mayor - don't use CSV data
		if (p.type == PERSONALITY_TYPE.MAYOR_MALE)
		{
			path = AnnePersonality.GetCharacterPath ();
		}
		
		// use this as Resources.load requires... such as "Prefabs/Character/Generic Male"
		string[] split = path.Split (new string[] {"Resources/"}, System.StringSplitOptions.None);
		// The path must contain "Resources/", or split[1] is out of range.
		path = split [1];
		split = path.Split (new string[] {".prefab"}, System.StringSplitOptions.None);
		path = split [0];
		
		GameObject o = (GameObject) GameObject.Instantiate (Resources.Load (path));
		o.transform.parent = _holder;
		
		_char = o.GetComponent<Character> ();
		_char.transform.localPosition = Vector3.zero;
		
		Vector3 s = Vector3.one;
		if (isFlipping)
		{
			// A negative x scale mirrors the character.
			s.x = -1;
		}
		// The y scale sets the person's height.
		s.y = p.characterHeight;
		_char.transform.localScale = s;
		

		//Adjust the position of the speech bubble
		Vector3 pos = _bubble.transform.localPosition;
		// The bubble rises by the mouth offset scaled by height. For example, an offset of 100 at
		// height 0.9 moves it up 90.
		pos.y += _char.lineupMouthOffsetY * p.characterHeight;
		_bubble.transform.localPosition = pos;
		
		
		//Setup RandomGeneric
		if (_char is RandomGenericCharacter)
		{
			RandomGenericCharacter rg = (RandomGenericCharacter) _char;
			
			// With no hair sprite name, the character is set up without stored data; otherwise the
			// personality's stored looks are applied.
			if (_personality.characterData.hairSpriteName == string.Empty)
			{
				rg.Setup (false);
			}
			else
			{
				rg.Setup (_personality.characterData);
			}
		}

		
		//Setup name/title
		SetName ();
		SetTitle ();
		
		
		_char.Setup ();
		SetOpinionText ();
		
		_char.gameObject.SetActive (true);

		// Cards right of centre get a flipped bubble. This relies on LineupPage setting the
		// position before calling Setup.
		if (this.transform.localPosition.x > 0)
		{
			_bubble.Flip(); //for alignment when flipped
		}
	}
	
	public void Destroy()
	{
		_holder = null;
		
		// Unity's Destroy removes the object after the current frame's update, not immediately.
		GameObject.Destroy(this.gameObject);
	}
	
	private void SetName()
	{
		string n = GuiTextManager.instance.GetPersonName (_personality.id);
		
		// A missing name logs a warning and shows blank, whereas SetTitle blanks a missing title
		// silently.
		if (n == null)
		{
			D.Warn ("Missing entry in GUIStaticText.xml->data.general.people.person for the given ID '"+_personality.id+"'.");
			n = string.Empty;
		}
		
		_name.text = n;
	}
	
	private void SetTitle()
	{
		string t = GuiTextManager.instance.GetPersonTitle (_personality.id);
		
		if (t == null)
		{
			t = string.Empty;
		}
		
		_title.text = t;
	}
	
	private void SetOpinionText()
	{
		SpecialOpinion so = _personality.GetSpecialOpinion();
		
		// A special opinion, when present, overrides every other source of text and mood.
		if (so != null)
		{
			_bubble.Setup (so.text);
			_char.SetHappiness (so.faceState);
			SetSmileyPerc (so.happinessPerc);
		}
		else if (_personality.type == PERSONALITY_TYPE.MAYOR_MALE || _personality.type == PERSONALITY_TYPE.MAYOR_FEMALE)
		{
			// note - this does not get considered an uppinion for the lineup, so ignore it
			XMLNode n = GuiTextManager.instance.GetOpinionNode ("mayor");
			_bubble.Setup (GuiTextManager.instance.GetRandomNodeEntry (n, "body_lineup"));
			_char.SetHappiness ("Disgruntled");
			// -0.5 maps to 0.25 in SetSmileyPerc, which gives a red, sad smiley.
			SetSmileyPerc (-0.5f);
		}
		else
		{
			string key = _personality.mostExtremeOpinion;
			float perc = _personality.mostExtremeOpinionValue;
			int importance = _personality.GetImportanceOfAttribute (key);

			XMLNode n = null;

            BuildingEngine be = BuildingConfig.instance.GetEngine (key);
		
			// For a building attribute, an unbuilt building gets new-building text and a built one
			// needing an upgrade gets upgrade text. Any other case falls back to the general
			// opinion node.
			if (be != null)
			{
				if (!be.isBuilt)
				{
					n = GuiTextManager.instance.GetOpinionNodeNewBuilding (key, perc, importance);
				}
				else if (be.isNeedingUpgrade)
				{
					n = GuiTextManager.instance.GetOpinionNodeUpgrade (key, perc, importance);
				}
			}
			
			if (n == null)
			{
				n = GuiTextManager.instance.GetOpinionNode (key, perc, importance);
			}
            
			// The node's perc attribute is appended to the key to pick the body text.
			string op = n.GetValue ("@perc");
            
			string text = GuiTextManager.instance.GetLineupOptionBody(n, key + op);
			
			//recalculate the perc to show in the speech bubble
			float percToSet = perc * 0.01f;
			
			//oppsosite for ratioBusinessHouse
			if (key == "ratioBusinessHousePerc")
			{
				// For ratioBusinessHousePerc the sign follows importance: above zero forces a
				// negative value, otherwise a positive one. For example, 0.3 with importance 2
				// becomes -0.3.
				if (importance > 0)
				{
					if (percToSet > 0)
					{
						percToSet *= -1f;
					}
				}
				else
				{
					if (percToSet < 0)
					{
						percToSet *= -1f;
					}
				}
			}
			
			// percToSet is the opinion percentage divided by 100, so 60 becomes 0.6, and it drives
			// both the face and the smiley.
			_bubble.Setup (text);
			_char.SetHappiness (percToSet);
			SetSmileyPerc (percToSet);
		}
	}

	private void SetSmileyPerc(float perc)
	{
		// Maps -1..1 to 0..1. Below 0.4 (input under -0.2) is red and sad, above 0.6 (input over
		// 0.2) is green and happy, and anything else is yellow and neutral. For example, 0.6 gives
		// 0.8, which is happy.
		perc = (1f + perc) / 2;
		
		Color c = smileyBgYellow.color;
		string name = "Lineup_Smiley-Neutral";
		
		if (perc < 0.4f)
		{
			c = smileyBgRed.color;
			name = "Lineup_Smiley-Sad";
		}
		else if (perc > 0.6f)
		{
			c = smileyBgGreen.color;
			name = "Lineup_Smiley-Happy";
		}
		
		_smileyBg.color = c;
		_smileyExpression.SetSprite (name);
	}
	
	// Events
	
	private void OnHover(bool isOver)
	{
		if (isOver)
		{
			// Entering plays the hover sound and opens the bubble with 0.6; leaving closes it with
			// 0.
			SoundEffectsController.instance.Play ("Effects/Mouse_over");
			_bubble.Open (0.6f);
		}
		else
		{
			_bubble.Close (0);
		}
	}
}
