/*
 * A bar that starts hidden 100 units below its placed position, slides up in Show and back down in
 * Hide with a 0.8 s iTween move on local y, and passes the opinion pole its state and values. Each
 * public method except Hide calls Start first.
 */
using UnityEngine;
using System.Collections;

public class BottomBar : MonoBehaviour 
{	
	private const int SHOW_MOVE_Y = 100;
	
	private OpinionPole _opinionPole;

	private float _startPosY;
	private bool _isShowing;
	private bool _hasStarted;

	private void Start()
	{
		// A later call, including Unity's own Start, returns here.
		if(_hasStarted)
			return;

		_hasStarted = true;

		_opinionPole = transform.Find("Opinion Pole").GetComponent<OpinionPole>();

		_startPosY = transform.localPosition.y;
		Vector3 pos = transform.localPosition;
		pos.y -= SHOW_MOVE_Y;
		transform.localPosition = pos;
		// So the first call of Show, SetEnabled or UpdatePeopleHappiness also deactivates the bar;
		// Show then activates it again.
		gameObject.SetActive(false);
	}
	
	public void Show(float delay = 0)
	{
		Start();

		if(_isShowing)
		{
			return;
		}
		
		_isShowing = true;
		gameObject.SetActive(true);
		
		Hashtable hashParams = new Hashtable();
		hashParams.Add("y", _startPosY);
		hashParams.Add("time", 0.8f);
		hashParams.Add("delay", delay);
		hashParams.Add("easetype", iTween.EaseType.easeInOutExpo);
		hashParams.Add("islocal", true);
		
		iTween.MoveTo(gameObject, hashParams);
	}
	
	/// <summary>
	/// Hide leaves the object active; _isShowing makes a repeated Show or Hide do nothing.
	/// </summary>
	public void Hide(float delay = 0)
	{
		if(!_isShowing)
		{
			return;
		}
		
		_isShowing = false;
		
		Hashtable hashParams = new Hashtable();
		hashParams.Add("y", _startPosY - SHOW_MOVE_Y);
		hashParams.Add("time", 0.8f);
		hashParams.Add("delay", delay);
		hashParams.Add("easetype", iTween.EaseType.easeInOutExpo);
		hashParams.Add("islocal", true);
		
		iTween.MoveTo(gameObject, hashParams);
	}
	
	public void SetEnabled(bool isEnabled)
	{
		Start();
		_opinionPole.SetEnabled(isEnabled);
	}

	// The citizens' happiness, -1 to 1, turns the opinion pole's arrow
	public void UpdatePeopleHappiness(float perc)
	{
		Start();
		_opinionPole.UpdateOpinionPole(perc);
	}
}
