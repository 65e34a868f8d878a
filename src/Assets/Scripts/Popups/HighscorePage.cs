/*
 * Shows a top-ten highscore list. When the open animation ends, it shows a preloader, registers
 * for the list reply and requests it. On the reply it builds one row per XML entry and then
 * shrinks the preloader away. The reply handler is removed on receipt, on close and from the close
 * button, so a reply arriving after closing builds nothing.
 */
using UnityEngine;

public class HighscorePage : Page
{
	public GameObject highscoreEntry;
	
	private Transform _preloader;


	protected override void Start ()
	{
		if (_hasStarted)
		{
			return;
		}
		
		base.Start ();
		
		_preloader = transform.Find("Preloader");
		_preloader.transform.localScale = Vector3.zero;
		_preloader.gameObject.SetActive(false);
	}

	public override void Open (float delay = 0.2f)
	{
		base.Open (delay);
	}

	public override void Close (float delay = 0)
	{
		base.Close (delay);
	}

	protected override void OpenComplete ()
	{
		base.OpenComplete ();
		
		_preloader.gameObject.SetActive(true);
		_preloader.transform.localScale = Vector3.one;
		
		// Subscribing before the request means the handler is in place whenever the reply comes.
		ScriptManager.instance.getListCallback += SetupHighscoreList;
		ScriptManager.instance.GetHighscore();
	}

	protected override void CloseComplete ()
	{
		ScriptManager.instance.getListCallback -= SetupHighscoreList;
		
		base.CloseComplete ();
	}

	private void SetupHighscoreList(string text)
	{
		ScriptManager.instance.getListCallback -= SetupHighscoreList;
		
		XMLParser parser = new XMLParser();
		XMLNode root = parser.Parse(text);
		
		XMLNodeList highscoreEntries = root.GetNodeList ("highscores.top10.entry");
		
		// A missing entry path yields a null list, which is treated as zero entries.
		int count = highscoreEntries == null ? 0 : highscoreEntries.Count;
		int totalEntries = count;
		
		Transform h = transform.Find("Highscore");
		
		// One row is created before the loop so its height can be read; the loop reuses it for the
		// first entry.
		GameObject entry = (GameObject) GameObject.Instantiate (highscoreEntry);
		entry.transform.parent = h;
		
		HighscoreEntry item = entry.GetComponent<HighscoreEntry> ();
		// For example, 10 entries of height 40 give 220. Every row receives this same posY
		// together with its index.
		float posY = (totalEntries + 1) * item.height * 0.5f;
		
		for (int i = 0; i < count; i++)
		{
			XMLNode node = (XMLNode) highscoreEntries [i];
			
			if (i != 0)
			{
				entry = (GameObject) GameObject.Instantiate (highscoreEntry);
				entry.transform.parent = h;
				
				item = entry.GetComponent<HighscoreEntry> ();
			}
			
			item.Setup (node, i, posY);
		}
		
		// With no entries, the row that was made only to read the height is removed.
		if (count == 0)
		{
			Destroy (entry);
		}
		
		h.gameObject.SetActive(true);
		
		ShowHighscoreElements(totalEntries);
	}

	private void ShowHighscoreElements(int totalEntries)
	{
		_preloader.gameObject.SetActive(true);
		// Scaling to zero over 0.3 seconds hides the preloader.
		iTween.ScaleTo (_preloader.gameObject, iTween.Hash ("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad));
	}

	
	public void ClickClose()
	{
		ScriptManager.instance.getListCallback -= SetupHighscoreList;
		Close (0.2f);
	}
}
