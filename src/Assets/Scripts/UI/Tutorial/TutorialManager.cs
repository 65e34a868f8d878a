/*
 * Drives the tutorial. For info popups marked as tutorial steps, it enables the game features a
 * step needs and animates a highlight box to the position and size in the step's XML. It also
 * records visited step ids so the player can go back. The highlight animation is a chain of iTween
 * callbacks: an optional shrink, then a move or grow, then an endless alpha pulse. _steps keeps
 * visit order, _stepsByID gives membership checks, and the two are changed together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : MonoSingleton<TutorialManager>
{
	private GameObject _highlight;
	private float _highlightStartAlpha;

	private List<string> _steps = new List<string>();
	private Dictionary<string, bool> _stepsByID = new Dictionary<string, bool>();

	public override void Init ()
	{
		_highlight = transform.FindChild("Highlight").gameObject;
		// The original tint alpha is the target for fade-ins and the peak of the pulse; the
		// highlight starts hidden at zero scale.
		_highlightStartAlpha = _highlight.GetComponent<Renderer>().material.GetColor("_TintColor").a;

		_highlight.SetActive(false);
		_highlight.transform.localScale = Vector3.zero;
	}

	public void Setup(XMLNode node, Popup panel)
	{
		string id = node.GetValue("id._text");

		if(!(panel is InfoPopup)) 
			return;

		// A missing isTutorial value means the step is not a tutorial; any text that bool.Parse
		// cannot read makes it throw.
		string isTutorialText = node.GetValue("isTutorial._text");
		bool isTutorial = false;
		if(isTutorialText != null)
			isTutorial = bool.Parse(isTutorialText);

		if(isTutorial)
		{
			//Highlight pos and scale
			XMLNode tutorialData = node.GetNode("tutorialData.0");
			// Highlight x and y come from the highlightPosition attributes; the highlightScale y
			// value later drives the z scale, because the highlight is scaled in x and z.
			Vector3 pos = Vector3.zero;
			pos.x = float.Parse(tutorialData.GetValue("highlightPosition.@x"));
			pos.y = float.Parse(tutorialData.GetValue("highlightPosition.@y"));
			Vector2 scale = Vector2.zero;
			scale.x = float.Parse(tutorialData.GetValue("highlightScale.@x"));
			scale.y = float.Parse(tutorialData.GetValue("highlightScale.@y"));

			bool isMoving = false;

			//Check if the step needs anything to change
			if(id == "TUT_STP_9")
				MonoSingleton<GuiManager>.instance.ActivateBudgetAdvisor();

			if(id == "TUT_STP_10")
				MonoSingleton<GuiManager>.instance.ActivatePRAdvisor();
			else if(id == "TUT_STP_11")
			{
				MonoSingleton<NightModeManager>.instance.TurnOffNightMode();

				MonoSingleton<BuildingManager>.instance.ActivateBusinessDistrict();
				NewBuilding.isInTutorialMode = true;
			}
			else if(id == "TUT_STP_14")
			{
				MonoSingleton<BuildingManager>.instance.ActivateMaintenanceButtonOnBusinessDistrict();
				MonoSingleton<GameManager>.instance.PauseTutorialMode();
			}
			else if(id == "TUT_STP_15")
			{
				MonoSingleton<BuildingManager>.instance.ActivateUpgradeButtonOnBusinessDistrict();
			}
			else if(id == "TUT_STP_16")
			{
				MonoSingleton<BuildingManager>.instance.ActivateDowngradeButtonOnBusinessDistrict();
			}

			isMoving = false;
			if(pos.x == _highlight.transform.localPosition.x || pos.y == _highlight.transform.localPosition.y)
			{
				//The highlight needs to be moved to a different position in the view, so check
				//if we need to hide it before moving
				if(_highlight.transform.localScale.x != 0)
					isMoving = true;
			}

			AnimateHighlight(pos, scale, isMoving);
		}
	}

	private void AnimateHighlight(Vector3 pos, Vector2 scale, bool isMoving)
	{
		// The highlight is activated and its running tweens are stopped first, so the previous
		// step's pulse or scale does not carry on.
		_highlight.SetActive(true);

		//Stop previous animations
		iTween.Stop(_highlight);

		//Fade in
		Color fromCol = _highlight.GetComponent<Renderer>().material.GetColor("_TintColor");
		// Fades from the current tint to the start alpha in 0.2 s; HighlightAnimUpdate applies
		// each produced value to _TintColor.
		Color toCol = fromCol;
		toCol.a = _highlightStartAlpha;

		Hashtable hashParams = new Hashtable();
		hashParams.Add("from", fromCol);
		hashParams.Add("to", toCol);
		hashParams.Add("time", 0.2f);
		hashParams.Add("easetype", iTween.EaseType.easeOutQuad);
		hashParams.Add("onupdate", "HighlightAnimUpdate");
		hashParams.Add("onupdatetarget", gameObject);

		iTween.ValueTo(_highlight, hashParams);

		//Scale highlight to full size

		float t = 0.6f;
		// Default plan: grow to the target size in t seconds, then start pulsing; the branches
		// below may replace this plan.
		Hashtable scaleParams = new Hashtable();
		scaleParams.Add("x", scale.x);
		scaleParams.Add("z", scale.y);
		scaleParams.Add("time", t);
		scaleParams.Add("easetype", iTween.EaseType.easeOutQuad);
		scaleParams.Add("oncomplete", "HighlightPulsing");
		scaleParams.Add("oncompletetarget", gameObject);

		// If moving, the highlight slides while it grows. If it is visible and not moving, it
		// shrinks to zero and resumes in HideHighlightComplete. If it is hidden, it jumps to the
		// new spot and grows.
		if(isMoving)
		{
			iTween.MoveTo(_highlight, iTween.Hash("x", pos.x, "y", pos.y, "time", t, "easetype", iTween.EaseType.easeInQuad));
		}
		else if(_highlight.transform.localScale.x != 0)
		{
			scaleParams = new Hashtable();
			scaleParams.Add("x", 0);
			scaleParams.Add("z", 0);
			scaleParams.Add("time", 0.2f);
			scaleParams.Add("easetype", iTween.EaseType.easeInQuad);
			scaleParams.Add("oncomplete", "HideHighlightComplete");
			scaleParams.Add("oncompletetarget", gameObject);
			
			List<object> parameters = new List<object>();
			parameters.Add(pos);
			parameters.Add(scale);
			parameters.Add(isMoving);
			// iTween passes this list to the oncomplete method, which unpacks it by index, so the
			// order pos, scale, isMoving must match.
			scaleParams.Add("oncompleteparams", parameters);
		}
		else
		{
			pos.z = _highlight.transform.localPosition.z;
			_highlight.transform.localPosition = pos;
		}

		iTween.ScaleTo(_highlight, scaleParams);
	}

	public void HideHighlight()
	{
		// Shrinks to zero scale in 0.3 s with no completion callback, so nothing grows the
		// highlight back afterwards.
		Hashtable hashParams = new Hashtable();
		hashParams.Add("scale", Vector3.zero);
		hashParams.Add("time", 0.3f);
		hashParams.Add("easetype", iTween.EaseType.easeOutQuad);

		iTween.ScaleTo(_highlight, hashParams);
	}

	public void Destroy()
	{
		if(_highlight != null)
		{
			iTween.Stop(_highlight);
		}

		DestroyImmediate(gameObject);
	}

	public bool CheckTrigger(string id)
	{
		// Returns true when the trigger's prerequisite step was visited; for the PR trigger it
		// also fires the incident itself.
		if(id == "BUDGET_TUT_COMPLETE")
		{
			if(_stepsByID.ContainsKey("TUT_STP_00_12_FINANCE"))
				return true;
		}
		else if(id == "TUT_STP_00_19_PR")
		{
			if(_stepsByID.ContainsKey("TUT_STP_00_15_PR"))
			{
				MonoSingleton<IncidentManager>.instance.TriggerIncident(id, null);
				return true;
			}
		}

		return false;
	}

	public void ResetTutorialSteps()
	{
		_stepsByID = new Dictionary<string, bool>();
		_steps = new List<string>();
	}

	public void AddTutorialStep(string id)
	{
		// The entry step is not recorded, and duplicate ids are ignored.
		if(id == "TUT_PLAY_TUTORIAL")
			return;

		if(_stepsByID.ContainsKey(id))
		   return;

		_steps.Add(id);
		_stepsByID.Add(id, true);
	}

	public void GotoPreviousStep()
	{
		int count = _steps.Count;
		// Going back re-enters the step before the last one; for example, with steps A, B, C,
		// targetInd is 1, so B and C are removed and B's incident fires again.
		int targetInd = count - 2;

		if(targetInd < 0)
			return;

		// At the first recorded step there is no earlier step, so the back button is hidden.
		if(targetInd == 0)
			MonoSingleton<GuiManager>.instance.HideTutorialBackButton(false);

		string targetID = _steps[targetInd];
		for(int i = count - 1; i >= targetInd; i--)
		{
			_stepsByID.Remove(_steps[i]);
			_steps.RemoveAt(i);
		}

		// Restores the GUI state the target step expects before its incident fires again.
		if(targetID == "TUT_STP_00_06_FINANCE")
		{
			MonoSingleton<GuiManager>.instance.ResetBudgetAdvisor();
		}
		else if(targetID == "TUT_STP_00_07_FINANCE")
		{
			MonoSingleton<GuiManager>.instance.CloseCurrentPage(0f);
		}
		else if(targetID == "TUT_STP_00_11_FINANCE")
		{
			MonoSingleton<GuiManager>.instance.DisableBudgetPage();
		}
		else if(targetID == "TUT_STP_00_12_FINANCE")
		{
			MonoSingleton<GuiManager>.instance.OpenBudgetPage(1, true, 0.3f);
		}
		else if(targetID == "TUT_STP_00_13_PR")
		{
			MonoSingleton<GuiManager>.instance.ResetPRAdvisor();
		}
		else if(targetID == "TUT_STP_00_14_PR")
		{
			MonoSingleton<GuiManager>.instance.MoveBackTutorialButtons(0.5f);
			MonoSingleton<GuiManager>.instance.CloseCurrentPage(0f);
		}
		else if(targetID == "TUT_STP_00_15_PR")
		{
			MonoSingleton<GuiManager>.instance.OpenLineupPage(0.3f, false);
		}

		MonoSingleton<IncidentManager>.instance.TriggerIncident(targetID, null);
	}

	private void HideHighlightComplete(List<object> parameters)
	{
		Vector3 pos = (Vector3)parameters[0];
		Vector2 scale = (Vector2)parameters[1];
		bool isMoving = (bool)parameters[2];

		// When the highlight isn't sliding, it jumps to the new spot while at zero scale, so the
		// jump is not seen.
		if(!isMoving)
		{
			//Move before scaling up
			pos.z = _highlight.transform.localPosition.z;
			_highlight.transform.localPosition = pos;
		}

		Hashtable scaleParams = new Hashtable();
		scaleParams.Add("x", scale.x);
		scaleParams.Add("z", scale.y);
		scaleParams.Add("time", 0.6f);
		scaleParams.Add("easetype", iTween.EaseType.easeOutQuad);
		scaleParams.Add("oncomplete", "HighlightPulsing");
		scaleParams.Add("oncompletetarget", gameObject);
		
		iTween.ScaleTo(_highlight, scaleParams);
	}

	private void HighlightPulsing()
	{
		// Stops the finished scale tween, then pulses alpha endlessly between the start value and
		// a tenth of it, 0.8 s each way; for example, 0.5 pulses down to 0.05.
		iTween.Stop(_highlight);

		float t = 0.8f;

		Color fromCol = _highlight.GetComponent<Renderer>().material.GetColor("_TintColor");
		fromCol.a = _highlightStartAlpha;
		Color toCol = fromCol;
		toCol.a = _highlightStartAlpha / 10.0f;

		Hashtable hashParams = new Hashtable();
		hashParams.Add("from", fromCol);
		hashParams.Add("to", toCol);
		hashParams.Add("time", t);
		hashParams.Add("easetype", iTween.EaseType.easeInOutQuad);
		hashParams.Add("looptype", iTween.LoopType.pingPong);
		hashParams.Add("onupdate", "HighlightAnimUpdate");
		hashParams.Add("onupdatetarget", gameObject);
		
		iTween.ValueTo(_highlight, hashParams);
	}

	private void HighlightAnimUpdate(Color colour)
	{
		_highlight.GetComponent<Renderer>().material.SetColor("_TintColor", colour);
	}
}
