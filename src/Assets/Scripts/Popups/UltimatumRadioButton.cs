using UnityEngine;

/// <summary>
/// Class is used because each radio button has a consequence - we need to display this straightway, not the usual rollover
/// description. 
/// </summary>
public class UltimatumRadioButton : RadioButton
{
	
	private const int BUFFER = 10;
	
	
	
	// Ref variables
	private tk2dTextMesh					_consequence;
	private tk2dTextMesh					_consequenceShadow;
		
	// Size variables
	private int								_buttonHeight;
	
	// Number of lines it take to display the main tile. Default to -1
	private int								_numLines = -1;
	
	
	
	// Class constructor
	public UltimatumRadioButton() : base()
	{
		
	}
	
	
	
	
	
	// Getters and setters
	public int							labelNumLines { get { return _numLines; } }
	public int							buttonHeight { get { return _buttonHeight; } }
	
	
	
	
	
	protected override void Start ()
	{
		// Assigned before base.Start() so the base setup already sees the ultimatum collection.
		collectionID = "ultimatum";
		base.Start ();
		
		_consequence = transform.FindChild("Text Consequence").GetComponent<tk2dTextMesh>();
		_consequenceShadow = transform.FindChild("Text Consequence Shadow").GetComponent<tk2dTextMesh>();
	}
	
	public void SetData(XMLNode node, Color negativeTitleColor, Color positiveTitleColor)
	{
		// Setup title ---------------------
		SetData(node.GetValue("label._text"), false);
		
		// Set position of elements
		string str = node.GetValue("label._text");
		Bounds b;
		int labelHeight;
		b = _label.GetEstimatedMeshBoundsForString(str);
		labelHeight = Mathf.CeilToInt(b.size.y);
		// Centres the selection sprite and bg on the label, 3 units lower: a 20-unit label gives
		// -13.
		float posY = -3 - labelHeight * 0.5f;
		
		// Set selected bg and sprite positions
		Vector3 p = _selectedSprite.transform.localPosition;
		p.y = posY;
		_selectedSprite.transform.localPosition = p;
		
		p = _selectedBg.transform.localPosition;
		p.y = posY;
		_selectedBg.transform.localPosition = p;
		
		// Setup consequence ------------
		int consequenceHeight = 0;
		// Parsed even when there is no consequence text, so a missing or non-numeric costIncome
		// throws here.
		int cost = int.Parse (node.GetValue("costIncome._text"));
		str = node.GetValue("consequence._text");
		
		if (str != null && str.Length > 0)
		{
			// Parse strings
			str = str.Replace("#PRICE#", MoneyManager.MoneyToString(cost));
			
			// Set it into textmesh and shadow text mesh
			_consequence.text = str;
			// The limit matches the text length so no characters of the consequence are cut off.
			_consequence.maxChars = str.Length;
			
			// Set colour
			Color col = positiveTitleColor;
			string mood = node.GetValue("consequence.@mood");
			// Only "-" picks the negative colour; any other or missing mood gets the positive one.
			if (mood == "-") col = negativeTitleColor;
			_consequence.color = col;
 			
			// Set position
			p = _consequence.transform.localPosition;
			p.y = _label.transform.localPosition.y - labelHeight;
			_consequence.transform.localPosition = p;
			
			// Setup shadow
			_consequenceShadow.text = str;
			_consequenceShadow.maxChars = str.Length;
			
			p = _consequenceShadow.transform.localPosition;
			p.y = _consequence.transform.localPosition.y - 1;
			_consequenceShadow.transform.localPosition = p;
			
			// Get new height 
			b = _consequence.GetEstimatedMeshBoundsForString(str);
			consequenceHeight = Mathf.CeilToInt(b.size.y);
			
			_consequence.gameObject.SetActive (true);
			_consequenceShadow.gameObject.SetActive(true);
		}
		else
		{
			_consequence.gameObject.SetActive (false);
			_consequenceShadow.gameObject.SetActive(false);
		}
		
		// Setup bg elements -------------
		_buttonHeight = labelHeight + consequenceHeight + BUFFER;
		
		Transform panel = transform.Find("Bg");
		Vector3 s = panel.localScale;
		s.z = labelHeight + consequenceHeight + BUFFER;
		panel.localScale = s;
		p = panel.transform.localPosition;
		// Same centre as the collider: -5 - (20 + 14) / 2 = -22.
		p.y = -5 - ((labelHeight + consequenceHeight) * 0.5f);
		panel.transform.localPosition = p;
		
		// Set collider
		BoxCollider coll = GetComponent<Collider>() as BoxCollider;
		
		s = coll.size;
		s.y = _buttonHeight;
		coll.size = s;
		
		Vector3 c = coll.center;
		c.y = -5 - ((labelHeight + consequenceHeight) * 0.5f);
		coll.center = c;
		
		if (cost < 0)
		{
			// A cost that would take money below zero disables the option and dims it to 30%
			// alpha.
			if (MoneyManager.instance.money + cost < 0)
			{
				coll.enabled = false;
				
				_selectedBg.color = new Color(1, 1, 1, 0.3f);
				Color col = _label.color;
				col.a = 0.3f;
				_label.color = col;
			}
		}
	}
}
