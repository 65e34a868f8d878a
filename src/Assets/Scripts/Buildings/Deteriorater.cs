/*
 * Lowers a building's condition percent from 100 as game time passes and calls the Building each
 * time the whole-number part drops. Speed comes from rate times _rateChangePerc. Timed modifiers
 * in _detObjList add to that multiplier and later take their amount back off, and they are
 * advanced once for each UpdateDeteriorateChange call. Save and Load write this state under
 * BuildingManager/Building/index/deteriorater.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class Deteriorater : MonoBehaviour {

	private Building _building;

	private float _percent = 100;

	private int _prevPercent = 100;

	public bool isPaused = false;

	public float rate = 1;

	/// <summary>
	/// This is a multiplier on rate that starts at 1. Modifiers add their changeValue to it and
	/// subtract it again when they expire.
	/// </summary>
	private float _rateChangePerc = 1;

	private List<ChangeObj> _detObjList = new List<ChangeObj>();

	void Start () {
		_building = GetComponent<Building>();
	}

	public float percent {
		get {return _percent;}
	}

    // save
	public void SaveGameValues (JSONNode node, int index) {
		
		node["BuildingManager"]["Building"][index]["deteriorater"]["percent"].AsFloat = _percent;
		node["BuildingManager"]["Building"][index]["deteriorater"]["prevPercent"].AsInt = _prevPercent;
		node["BuildingManager"]["Building"][index]["deteriorater"]["rateChangePerc"].AsFloat = _rateChangePerc;

		int num = _detObjList.Count;
		ChangeObj obj;
		for (int i = 0; i < num; i++) {
			obj = _detObjList [i];
			node["BuildingManager"]["Building"][index]["deteriorater"]["detObjList"][i]["changeValue"].AsFloat = obj.changeValue;
			node["BuildingManager"]["Building"][index]["deteriorater"]["detObjList"][i]["monthCounter"].AsInt = obj.monthCounter;
			node["BuildingManager"]["Building"][index]["deteriorater"]["detObjList"][i]["delayCounter"].AsInt = obj.delayCounter;
		}
	}

    // load
	public void LoadGameValues (JSONNode node, int index) {
		
		_percent = node["BuildingManager"]["Building"][index]["deteriorater"]["percent"].AsFloat;
		_prevPercent = node["BuildingManager"]["Building"][index]["deteriorater"]["prevPercent"].AsInt;
		_rateChangePerc = node["BuildingManager"]["Building"][index]["deteriorater"]["rateChangePerc"].AsFloat;

		// Loaded entries are appended to _detObjList, and anything already in the list stays.
		int num = node["BuildingManager"]["Building"][index]["deteriorater"]["detObjList"].Count;
		for (int i = 0; i < num; i++) {
			
			ChangeObj obj = new ChangeObj();
			obj.changeValue = node["BuildingManager"]["Building"][index]["deteriorater"]["detObjList"][i]["changeValue"].AsFloat;
			obj.monthCounter = node["BuildingManager"]["Building"][index]["deteriorater"]["detObjList"][i]["monthCounter"].AsInt;
			obj.delayCounter = node["BuildingManager"]["Building"][index]["deteriorater"]["detObjList"][i]["delayCounter"].AsInt;
			_detObjList.Add (obj);
		}
	}

	void Update () {

		if (!GameManager.instance.isPlaying)
			return;

		if (isPaused)
			return;
		
		// Example: rate 2 and multiplier 1 give 0.5 per scaled second. With deltaTime 0.02 at
		// speed 3, the percent drops by 0.03. A larger rate or multiplier slows decay.
		float increment = 1f / (rate * _rateChangePerc);
		float elapsed = (Time.deltaTime * TimeManager.instance.currentSpeed) * increment;

		_percent -= elapsed;
		// Below -1 the Building gets no more updates, though _percent keeps falling.
		if (_percent < -1)
			return;

		// The Building is told only when the floor changes. Going from 79.6 to 78.9 reports once,
		// as 79 becomes 78.
		int pInt = Mathf.FloorToInt (_percent);
		if (_prevPercent == pInt)
			return;

		_prevPercent = pInt;

		_building.UpgradeDeteriorationPercent (_percent);
	}

    // update
	public void UpdatePercent (float value) {
		// _prevPercent is synced so the next Update does not report the value that was just set.
		_percent = value;
		_prevPercent = Mathf.FloorToInt (_percent);
	}

    // reset
	public void Reset (float newRate, bool isRandomisingStartPerc = false) {
		rate = newRate;

		if (isRandomisingStartPerc) {
			// Integer Random.Range excludes its maximum, so this gives 80 to 99.
			_percent = Random.Range (80, 100);
		} else {
			_percent = 100;
		}
		_prevPercent = Mathf.FloorToInt (_percent);
	}

    // set rate
    public void SetRate(float newRate)
    {
        rate = newRate;
    }

    // set perc
    public void SetPercent(int perc)
    {
        // _prevPercent is not synced here, so the next Update reports as soon as the floor differs
        // from it.
        _percent = perc;
    }


    // set change to
    public void SetDeteriorateChange(float changePerc, int numMonths, int numMonthsDelay = 0)
    {
        // if have no delay apply immediately to _rateChangePerc
        if (numMonthsDelay == 0)
        {
            // With no delay the change applies at once. When numMonths is -1 it is never added to
            // the list, so it is never removed.
            _rateChangePerc += changePerc;
            // if -1, apply forever and leave
            if (numMonths == -1)
                return;
        }

        // otherwise track it in the list
        ChangeObj obj = new ChangeObj();
        obj.changeValue = changePerc;
        obj.monthCounter = numMonths;
        obj.delayCounter = numMonthsDelay;
		_detObjList.Add(obj);
    }

	public void UpdateDeteriorateChange () {
		
		// cycle each obj
		int num = _detObjList.Count;
		// Iterating backwards lets RemoveAt drop entries without skipping the one after.
		for (int i = num - 1; i >= 0; i--) {
			
			ChangeObj obj = _detObjList [i];

			// if has delay, decrase its value and check if it time to use it
			if (obj.delayCounter > 0) {
				// Example: a delay of 2 becomes 1 on the first call and 0 on the second, which
				// applies the change. Later calls count monthCounter down, and at 0 the change is
				// subtracted and the entry removed.
				obj.delayCounter--;

				if (obj.delayCounter == 0)
					_rateChangePerc += obj.changeValue;

			} else {
				// else reduce monthCounter, when 0 remove it completely
				obj.monthCounter--;
				if (obj.monthCounter == 0) {
					
					_rateChangePerc -= obj.changeValue;
					_detObjList.RemoveAt (i);
				}
			}
		}
	}
}
