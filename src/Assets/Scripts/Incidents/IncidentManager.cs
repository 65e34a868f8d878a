/*
 * Schedules and fires scripted incidents read from a per-language XML resource, on a time scale
 * where one unit is one year, four units make a period, and a day is 1/360 of a unit. Init turns
 * each incident's timecode plus random jitter into a time in _percByIndexDict (incident index to
 * time), or restores those times from the save JSON, then builds the time-ordered _sortedDict.
 * UpdateTimePercent is fed the game time and, at most once per game day, compares it with the
 * entry at the cursor _currentDictIndex; once that time is reached it triggers the incident and
 * CalculateCurrentIndex moves the cursor on. Rescheduling methods rewrite one entry's time, then
 * call SortIncidents and CalculateCurrentIndex, because the cursor is a position in _sortedDict
 * and goes stale whenever the times change. A time of -1 marks an incident as inactive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using SimpleJSON;

public class IncidentManager : MonoSingleton<IncidentManager>
{
    //constants
    public const string NEW_BUILDING			= "NEW_BUILDING";

    private const float PERCENT_PER_PERIOD      = 4.0f; //1 time period = 4 years
    private const float PERCENT_PER_YEAR        = 1.0f;
    /// <summary>
    /// Twelve months make one unit and 360 days make one unit, so every month counts as 30 days.
    /// </summary>
    public const float PERCENT_PER_MONTH        = 1 / 12.0f;
    public const float PERCENT_PER_DAY          = 1 / 360.0f;

    //editor properties
    public string debugWindowID;

    //content
    private XMLNode _xml;
    /// <summary>
    /// Positions in this list are the incident indices used as keys in both dictionaries, so they
    /// must match between language files.
    /// </summary>
    private XMLNodeList _incidents;

    /// <summary>
    /// Incident index to scheduled time in units; -1 means unscheduled or removed.
    /// </summary>
    private Dictionary<int, float> _percByIndexDict = new Dictionary<int, float>();
    /// <summary>
    /// Incident id to index; Dictionary.Add throws on a duplicate id in the XML.
    /// </summary>
    private Dictionary<string, int> _incidentWithID = new Dictionary<string, int>();

    /// <summary>
    /// Copy of _percByIndexDict rebuilt by SortIncidents and read by position through ElementAt.
    /// </summary>
    private Dictionary<int, float> _sortedDict;
    /// <summary>
    /// Position in _sortedDict of the next incident to fire; set to the entry count once nothing is
    /// left.
    /// </summary>
    private int _currentDictIndex;
    /// <summary>
    /// Once true, UpdateTimePercent only records the time and CheckForIncidentAtTimePercent returns
    /// false.
    /// </summary>
    private bool _hasReachedEnd;
    /// <summary>
    /// Last game time passed in, snapped down to a whole day; -1 before the first update.
    /// </summary>
    private float _currentTimePerc = -1;
    /// <summary>
    /// Time of the last daily check; it grows by exactly one day per check, not to the current
    /// time.
    /// </summary>
    private float _percSinceUpdate;

    //"tutorial" tracking
    private float _firstFirePercent = 0;
    /// <summary>
    /// One-shot tutorial flags; each is cleared when its hint is shown and is saved and loaded with
    /// the game.
    /// </summary>
    private bool _isFirstBuildingIncident = true;
    private bool _isFirstBuildingCoverageDrop = true;
    private bool _isFirstBuildingCoverageUpgrade = true;

    //methods
    public override void Init()
    {
        // Loads _xml, which the node list lookup depends on.
        UpdateLanguage();
        _incidents = _xml.GetNodeList("incident");

        // When loading, times come from the save, so the random jitter is not drawn again; only
        // the id map is rebuilt from the XML.
        if (MonoSingleton<SaveGameManager>.instance.isLoadingGame)
        {
            // Fills and sorts _percByIndexDict and restores the cursor before the id map exists,
            // so nothing in that call may look up ids.
            LoadGameValues(MonoSingleton<SaveGameManager>.instance.cityJSON);

            for (int i = 0, count = _incidents.Count; i < count; i++)
            {
                XMLNode node = (XMLNode)_incidents[i];

                string incidentID = node.GetValue("id._text");
                _incidentWithID.Add(incidentID, i);
            }
        }
        else
        {
            //parse XML
            for (int i = 0, count = _incidents.Count; i < count; i++)
            {
                XMLNode node = (XMLNode)_incidents[i];

                string incidentID = node.GetValue("id._text");
                float timePerc = -1;

                string useTimecodeString = node.GetValue("useTimecode._text");
                // A missing useTimecode element means the incident is scheduled; Boolean.Parse
                // throws on text other than true or false.
                bool useTimecode = true;
                if (useTimecodeString != null)
                    useTimecode = Boolean.Parse(useTimecodeString);

                if (!useTimecode)
                {
                    // Untimed incidents keep -1, and the starting cursor moves one step for each
                    // of them.
                    _currentDictIndex++;
                }
                else
                {
                    //caluclate new timecode value
                    timePerc = TimecodeToPercent(node.GetValue("timecode._text"));
                    // Jitter can push the time below zero or past the end, which the cap below
                    // undoes.
                    timePerc += CalculateRandomness(node.GetValue("randomness._text"));

                    //cap value
                    int MAX_YEAR = 3 * (int)PERCENT_PER_PERIOD;

                    // Keeps times in 0..12, the three periods of four units that MAX_YEAR spans.
                    if (timePerc < 0)
                        timePerc = 0;
                    else if (timePerc > MAX_YEAR)
                        timePerc = MAX_YEAR;
                }

                _percByIndexDict.Add(i, timePerc);
                _incidentWithID.Add(incidentID, i);

                // Nudges a time that falls on the first day of a unit one day forward.
                CheckForNewYearsTime(incidentID);

                //"tutorial" tracking: first fire
                if (incidentID == "FIRE_FIRST")
                    _firstFirePercent = timePerc + 0.25f;
            }

            //now sort the array so incidents will display 
            // in the right order when the time percentage moves forward
            SortIncidents();
        }
    }

    /// <summary>
    /// Outside play mode the fallback language code is the enum name of
    /// SettingsManager.Language.no; in play mode the settings code wins.
    /// </summary>
    public void UpdateLanguage()
    {
        string langCode = SettingsManager.Language.no.ToString();

        if (Application.isPlaying)
            langCode = MonoSingleton<SettingsManager>.instance.languageCode;
                
        string incidentsPath = "Languages/" + langCode + "/Incidents";        
        // Resources.Load returns null for a missing path, so a language without an Incidents file
        // throws on the next lines.
        TextAsset xmlAsset = (TextAsset)Resources.Load(incidentsPath);
        XMLParser xmlParser = new XMLParser();
        XMLNode rootNode = xmlParser.Parse(xmlAsset.ToString());
        
        // Only the first data node is used; its incident children become _incidents.
        _xml = rootNode.GetNode("data.0");
        _incidents = _xml.GetNodeList("incident");
    }

    /// <summary>
    /// Called with the running game time; isForcingUpdate runs the check without waiting for a full
    /// day to pass.
    /// </summary>
    public void UpdateTimePercent(float currentPercent, bool isForcingUpdate = false)
    {        
        // Snaps down to a day boundary, e.g. 1.2060 becomes 434/360, about 1.20556.
        _currentTimePerc = currentPercent - currentPercent % PERCENT_PER_DAY;
       
        if (_hasReachedEnd)
            return;

        // Because _percSinceUpdate moves one day per check, after a jump in time this stays at
        // least one day on later calls, so checks run on each call until it catches up.
        float percsSinceLast = _currentTimePerc - _percSinceUpdate;

        //only check for incidents once a day, since the checks take a while to do
        if (isForcingUpdate || percsSinceLast >= PERCENT_PER_DAY)
        {
            // Only the incident at the cursor is tested, so at most one incident fires per check.
            KeyValuePair<int, float> kvp = _sortedDict.ElementAt(_currentDictIndex);

            // In debug mode a due incident is not fired, but the cursor still moves past it.
            if (_currentTimePerc >= kvp.Value)
            {
                // - only call triggering when not debugging to avoid issues with the tuts
                if (!MonoSingleton<GameManager>.instance.isDebugMode)
                    TriggerIncidentInternal(kvp.Key);
                    
                //now calculate the new index
                CalculateCurrentIndex();
            }

            // Advances even on a forced check.
            _percSinceUpdate += PERCENT_PER_DAY;
        }
    }

    /// <summary>
    /// Reports whether the cursor's incident is due at the given time, without firing it or moving
    /// the cursor.
    /// </summary>
    public bool CheckForIncidentAtTimePercent(float currentPercent)
    {
        if (_hasReachedEnd)
            return false;

        KeyValuePair<int, float> kvp = _sortedDict.ElementAt(_currentDictIndex);

        if (currentPercent >= kvp.Value)
            return true;

        return false;
    }

    //Updates the incident with the ID's time to be daysToAdd days ahead of current day
    public void UpdateIncidentTimeFromID(string id, int daysToAdd)
    {
        // Unknown ids are logged and ignored, leaving the schedule unchanged.
        if (!_incidentWithID.ContainsKey(id))
        {
            D.Warn("Trying to trigger an incident, but there are no incidents with the given ID: '" + id + "'.");
            return;
        }

        int index = _incidentWithID[id];        
        // The offset is counted from the snapped current day, e.g. 1 day at time 2.0 gives 2.0 +
        // 1/360.
        _percByIndexDict[index] = _currentTimePerc + (daysToAdd * PERCENT_PER_DAY);

        CheckForNewYearsTime(id);

        // recalculate stuff
        SortIncidents();
        // The new time may lie before or after the cursor, so its position is found again.
        CalculateCurrentIndex();
    }

    /// <summary>
    /// Moves the incident to an absolute timecode, with no jitter and no cap to the game's range.
    /// </summary>
    public void UpdateIncidentTimeFromID(string id, string newTimeCode)
    {
        if (!_incidentWithID.ContainsKey(id))
        {
            D.Warn("Trying to trigger an incident, but there are no incidents with the given ID: '" + id + "'.");
            return;
        }

        int index = _incidentWithID[id];        
        float timePerc = IncidentManager.TimecodeToPercent(newTimeCode);
        _percByIndexDict[index] = timePerc;
        
        CheckForNewYearsTime(id);

        // recalculate stuff
        SortIncidents();
        CalculateCurrentIndex();
    }

    /// <summary>
    /// Without a delay the incident is rolled and shown at once; with one it is rescheduled
    /// relative to the current day.
    /// </summary>
    public void TriggerIncident(string id, string delayTimecode = null)
    {
        if (id == null || id.Length == 0)
            return;

        if (!_incidentWithID.ContainsKey(id))
        {
            D.Warn("Trying to trigger an incident, but there are no incidents with the given ID: '" + id + "'.");
            return;
        }

        int index = _incidentWithID[id];
        float secondsUntilTrigger = 0;

        if(delayTimecode != null)
        {
            // The delay is a zero-based count in units, so "0/0/0/0" means fire now.
            secondsUntilTrigger = TimecodeDelayToPercent(delayTimecode);
        }

        if (secondsUntilTrigger == 0)
            TriggerIncidentInternal(index);
        else
        {
            // A delay is never less than one day, so it lands on a later daily check.
            if (secondsUntilTrigger < PERCENT_PER_DAY)
                secondsUntilTrigger = PERCENT_PER_DAY;
            
            _percByIndexDict[index] = _currentTimePerc + secondsUntilTrigger;

            CheckForNewYearsTime(id);

            // recalculate stuff
            SortIncidents();
            CalculateCurrentIndex();
        }
    }

    /// <summary>
    /// Hands the incident's XML node to the given event's Init directly, with no scheduling or
    /// likelihood roll.
    /// </summary>
    public void TriggerSpecialEvent(string id, IncidentEvent incident)
    {
        int index;
        _incidentWithID.TryGetValue(id, out index);
        incident.Init((XMLNode) _incidents[index]);
    }

    //NPNote, HACK: should probably not indicate that this function exists, so I don't call it everywhere
    public void RemoveIncindentFromActive(string id)
    {
        if (!_incidentWithID.ContainsKey(id))
        {
            D.Warn("Trying to remove an incident, but there are no incidents with the given ID: '" + id + "'.");
            return;
        }

        int index = _incidentWithID[id];        
        _percByIndexDict[index] = -1;
        
        // recalculate stuff
        SortIncidents();
        CalculateCurrentIndex();
    }

    //static helpers
    public static float TimecodeToPercent(string timecode)
    {
        float result = 0;

        // Indexing the string yields the '/' character; fewer than four fields throws on the
        // indexing below.
        string[] st = timecode.Split("/"[0]);

        int year    = int.Parse(st[3]); 
        int period  = int.Parse(st[2]); 
        int month   = int.Parse(st[1]); 
        int day     = int.Parse(st[0]); 

        if(period > 4)
            period = 4;

        if(month > 12)
            month = 12;

        if(day > 30)
            day = 30;

        result = (year - 1) * PERCENT_PER_PERIOD;
        result += (period - 1) * PERCENT_PER_YEAR;
        result += (month - 1) * PERCENT_PER_MONTH;
        result += (day - 1) * PERCENT_PER_DAY;
              

        return result;        
    }

    /// <summary>
    /// Same field order as TimecodeToPercent but zero-based, so "10/0/0/0" is 10/360 and "0/6/1/0"
    /// is 1.5.
    /// </summary>
    public static float TimecodeDelayToPercent(string timecode)
    {
        float result = 0;

        string[] st = timecode.Split("/"[0]);

        int year    = int.Parse(st[3]); 
        int period  = int.Parse(st[2]); 
        int month   = int.Parse(st[1]); 
        int day     = int.Parse(st[0]); 

        if(year > 3)
            year = 3;

        if(period > 4)
            period = 4;

        if(month > 12)
            month = 12;

        if(day > 30)
            day = 30;

        result = year * PERCENT_PER_PERIOD;
        result += period * PERCENT_PER_YEAR;
        result += month * PERCENT_PER_MONTH;
        result += day * PERCENT_PER_DAY;
              
        return result;        
    }

    /// <summary>
    /// Shows the first building hint once, pointing an arrow at the building, and schedules its
    /// incident one day ahead; a missing TUT_FIRST_BUILDING_EVENT id throws from the indexer.
    /// </summary>
    public void CheckForFirstBuildingIncident(Building building)
    {
        if (!_isFirstBuildingIncident)
            return;

        _isFirstBuildingIncident = false;

        int index = _incidentWithID["TUT_FIRST_BUILDING_EVENT"];
        XMLNode node = (XMLNode)_incidents[index];

        //hack: signpost position
        Vector2 pos = building.transform.localPosition;
        pos.x += building.signPosition.x;
        // The extra 40 lifts this arrow higher than the coverage hints.
        pos.y += building.signPosition.y + 40;
            
        InfoPopup.AddArrowData(node, pos, building.menuOffsetPosition);
        UpdateIncidentTimeFromID("TUT_FIRST_BUILDING_EVENT", 1);
    }

    /// <summary>
    /// Skipped in tutorial mode and until a quarter unit after the first fire's time; the flag
    /// stays set in those cases, so a later call can still show the hint.
    /// </summary>
    public void CheckForFirstBuildingCoverageDrop(Building building)
    {
        if (!_isFirstBuildingCoverageDrop)
            return;

        if (MonoSingleton<GameManager>.instance.isTutorialMode)
            return;

        if (MonoSingleton<TimeManager>.instance.currentPercent <= _firstFirePercent)
            return;

        _isFirstBuildingCoverageDrop = false;

        int index = _incidentWithID["TUT_FIRST_COVERAGE"];
        XMLNode node = (XMLNode)_incidents[index];

        //hack: signpost position
        Vector2 pos = building.transform.localPosition;
        pos.x += building.signPosition.x;
        pos.y += building.signPosition.y;

        InfoPopup.AddArrowData(node, pos, building.menuOffsetPosition);
        UpdateIncidentTimeFromID("TUT_FIRST_COVERAGE", 1);
    }

    /// <summary>
    /// Like the coverage drop hint but with no wait for the first fire.
    /// </summary>
    public void CheckForFirstBuildingCoverageUpgrade(Building building)
    {
        if (!_isFirstBuildingCoverageUpgrade)
            return;

        if (MonoSingleton<GameManager>.instance.isTutorialMode)
            return;

        _isFirstBuildingCoverageUpgrade = false;

        int index = _incidentWithID["TUT_FIRST_COVERAGE_UPGRADE"];
        XMLNode node = (XMLNode)_incidents[index];
        
        //hack: signpost position
        Vector2 pos = building.transform.localPosition;
        pos.x += building.signPosition.x;
        pos.y += building.signPosition.y;

        InfoPopup.AddArrowData(node, pos, building.menuOffsetPosition);

        UpdateIncidentTimeFromID("TUT_FIRST_COVERAGE_UPGRADE", 1);
    }

    /// <summary>
    /// Returns null for an empty or unknown id, logging the unknown case.
    /// </summary>
    public XMLNode GetIncidentNode(string id)
    {
        if (id == null || id.Length == 0)
            return null;

        if (!_incidentWithID.ContainsKey(id))
        {
            D.Warn("Trying to trigger an incident, but there are no incidents with the given ID: '" + id + "'.");
            return null;
        }

        return (XMLNode)_incidents[ _incidentWithID[id] ];
    }

    /* SAVE / LOAD TO SIMPLE JSON */
    public void SaveGameValues(JSONNode node)
    {
        node["IncidentManager"]["currentDictIndex"].AsInt = _currentDictIndex;
        node["IncidentManager"]["hasReachedEnd"].AsBool = _hasReachedEnd;
        node["IncidentManager"]["currentTimePerc"].AsFloat = _currentTimePerc;
        node["IncidentManager"]["percSinceUpdate"].AsFloat = _percSinceUpdate;  
        node["IncidentManager"]["firstFirePercent"].AsFloat = _firstFirePercent;
        
        node["IncidentManager"]["isFirstBuildingIncident"].AsBool = _isFirstBuildingIncident;
        node["IncidentManager"]["isFirstBuildingCoverageDrop"].AsBool = _isFirstBuildingCoverageDrop;
        node["IncidentManager"]["isFirstBuildingCoverageUpgrade"].AsBool = _isFirstBuildingCoverageUpgrade;

        int i = 0;

        // Pairs are written as Key and Value objects, so their order does not matter on load.
        foreach (KeyValuePair<int, float> pair in _percByIndexDict)
        {
            node["IncidentManager"]["incidents"][i]["Key"].AsInt = pair.Key;
            node["IncidentManager"]["incidents"][i]["Value"].AsFloat = pair.Value;
            i++;
        }
    }

    /// <summary>
    /// Restores the saved state and re-sorts but keeps the saved cursor as it is rather than
    /// recomputing it.
    /// </summary>
    private void LoadGameValues(JSONNode node)
    {
        _currentDictIndex = node["IncidentManager"]["currentDictIndex"].AsInt;
        _hasReachedEnd = node["IncidentManager"]["hasReachedEnd"].AsBool;
        _currentTimePerc = node["IncidentManager"]["currentTimePerc"].AsFloat;
        _percSinceUpdate = node["IncidentManager"]["percSinceUpdate"].AsFloat;
        _firstFirePercent = node["IncidentManager"]["firstFirePercent"].AsFloat;
         _isFirstBuildingIncident = node["IncidentManager"]["isFirstBuildingIncident"].AsBool;
        _isFirstBuildingCoverageDrop = node["IncidentManager"]["isFirstBuildingCoverageDrop"].AsBool;
        _isFirstBuildingCoverageUpgrade = node["IncidentManager"]["isFirstBuildingCoverageUpgrade"].AsBool;

        int count = node["IncidentManager"]["incidents"].Count;

        for (int i = 0; i < count; i++)
        {
            int key = node["IncidentManager"]["incidents"][i]["Key"].AsInt;
            float value = node["IncidentManager"]["incidents"][i]["Value"].AsFloat;

            // Add throws if the save holds the same index twice.
            _percByIndexDict.Add(key, value);
        }

        SortIncidents();
    }

    //private methods
    private void TriggerIncidentInternal(int incidentIndex, float delay = -1)
    {
        XMLNode node = (XMLNode)_incidents[incidentIndex];

        int likelihood = Int32.Parse(node.GetValue("likelihood._text"));

        string nodeID = node.GetValue("id._text");
        D.Log("nodeID = " + nodeID + ", " + _currentTimePerc);

        // Random.Range on ints excludes the maximum, so the roll is 0..100: likelihood 100 always
        // passes, 0 passes only on a roll of 0.
        int randNum = UnityEngine.Random.Range(0, 101);
        if (likelihood >= randNum)
        {
            string type = node.GetValue("type._text");

            // Silent incidents show nothing; they only apply their effects.
            if (type == INCIDENT_PANEL_TYPES.SILENT.ToString().ToLower())
            {
                int index = _incidentWithID[nodeID];
                // Marks the incident inactive first, so a chained trigger of the same id finds it
                // unscheduled.
                _percByIndexDict[index] = -1;

                // TriggerIncident returns at once when there is no triggerID.
                TriggerIncident(node.GetValue("triggerID._text"), node.GetValue("triggerDelay._text"));

                MonoSingleton<PeopleManager>.instance.AddSpecialOpinion(node.GetNode("opinion.0"), 90);

                IncidentManipulationManager.Manipulate(nodeID);                

                string costIncomeString = node.GetValue("costIncome._text");
                if (costIncomeString != null && costIncomeString.Length > 0)
                {
                    // Spaces are removed so a value such as "- 500" parses as -500.
                    costIncomeString = costIncomeString.Replace(" ", string.Empty);
                    int costIncome = Int32.Parse(costIncomeString);

                    if (costIncome > 0)
                        MonoSingleton<MoneyManager>.instance.Earn(costIncome);
                    else if (costIncome < 0)
                        MonoSingleton<MoneyManager>.instance.Spend(costIncome);
                }

                // Re-sorts and recomputes the cursor after the changes above.
                MonoSingleton<IncidentManager>.instance.RemoveIncindentFromActive(nodeID);
            }
            else
            {
                MonoSingleton<GuiManager>.instance.OpenPopup(type, node, true, delay);
            }
        }
    }

    /// <summary>
    /// Times whose fraction is under one day, e.g. 4.0 or 4.001, move one day later; -1 is left
    /// alone.
    /// </summary>
    private void CheckForNewYearsTime(string id)
    {
        //hack to avoid having two incidents at the exact same time
        //- shift the second one a few days forward
        int index = _incidentWithID[id];
        if (_percByIndexDict[index] == -1)
            return;

        float days = _percByIndexDict[index] % 1;

        if (days < PERCENT_PER_DAY)
            _percByIndexDict[index] += PERCENT_PER_DAY;
    }

    /// <summary>
    /// First shifts entries that share the cursor's time, then finds the first entry later than the
    /// current time, scanning back up to ten places and otherwise forward.
    /// </summary>
    private void CalculateCurrentIndex()
    {   
        int dictIndexResult = -1;
        int dictCount = _sortedDict.Count();

        if(_currentDictIndex < dictCount)
        {
            //make sure an update running late doesn't stall the incidents from running
            KeyValuePair<int,float> currentDictKVP = _sortedDict.ElementAt(_currentDictIndex);
            
            int counter = 1;
            for (int i = _currentDictIndex + 1; i < dictCount; i++)
            {                
                KeyValuePair<int,float> nextDictKVP = _sortedDict.ElementAt(i);

                // Only the unbroken run right after the cursor is shifted, by 1, 2, 3 days, e.g.
                // three entries at 2.0 become 2.0, 2.0 + 1/360 and 2.0 + 2/360.
                if(currentDictKVP.Value == nextDictKVP.Value)
                {
                    XMLNode node = (XMLNode)_incidents[nextDictKVP.Key];
                    string incidentID = node.GetValue( "id._text" );

                    D.Log("Need to shift an incident because there are incidents with the same time: " + incidentID);

                    int index = _incidentWithID[incidentID];
                    _percByIndexDict[index] += PERCENT_PER_DAY * counter;
                    CheckForNewYearsTime(incidentID);

                    counter++;
                }
                else
                    break;
            }

            // recalculate stuff
            SortIncidents();
        }

        // Backward scan: with the cursor at 5 and the current time 3.0, entries 4 and 3 at 3.1 and
        // 3.05 and entry 2 at 2.9 set the cursor to 3.
        int iterationCount = 0;

        //if user skipped some time we are need to count to check all passed incidents 
        for (int i = _currentDictIndex - 1; i >= 0; i--)
        {
            KeyValuePair<int, float> dictKVP = _sortedDict.ElementAt(i);
            if (dictKVP.Value > _currentTimePerc)
            {
                dictIndexResult = i;
            }
            else
            {
                break;
            }

            iterationCount++;
            if (iterationCount == 10)
                break;
        }

        //fallback if we passed +10 incidents, or fail to get deeper in the first loop...
        if (dictIndexResult != -1)
        {
            _currentDictIndex = dictIndexResult;
        }
        else
        {
            // Forward scan starts at the cursor itself; the fired entry is skipped because its
            // time is not later than the current time.
            for (int i = _currentDictIndex; i < dictCount; i++)
            {
                KeyValuePair<int, float> dictKVP = _sortedDict.ElementAt(i);

                if (dictKVP.Value > _currentTimePerc)
                {
                    dictIndexResult = i;
                    break;
                }
            }

            if (dictIndexResult != -1)
            {
                _currentDictIndex = dictIndexResult;
            }
            else
            {
                // No future entry is left, so the queue is marked as finished.
                _currentDictIndex = dictCount;
                _hasReachedEnd = true;
            }
        }
    }

    /// <summary>
    /// Logs the cursor's neighbours, by default one before and three after, marking the cursor;
    /// ElementAt throws if that window runs past either end.
    /// </summary>
    private void TraceActiveIncidents(int numBeforeCurrent = 1, int numAfterCurrent = 3)
    {
        string trace = string.Empty;
        int start = _currentDictIndex - numBeforeCurrent;
        int end = (start + numBeforeCurrent + numAfterCurrent) + 1;

        for (int i = start; i < end; i++)
        {
            KeyValuePair<int, float> kvp = _sortedDict.ElementAt(i);            
            XMLNode node = (XMLNode)_incidents[kvp.Key];
            string incidentID = node.GetValue("id._text");

            if (i == _currentDictIndex)
                trace += "\n===========>> nodeID = " + incidentID + ", \t\t" + kvp.Value;
            else
                trace += "\n" + "nodeID = " + incidentID + ", \t\t" + kvp.Value;
        }

        D.Log("trace = " + trace);
    }

    /// <summary>
    /// Returns the position of the id in time order as text, or an empty string if it is not
    /// queued.
    /// </summary>
    private string TraceIncidentQueueValue(string id)
    {
        int dictCount = _sortedDict.Count();

        for (int i = 0; i < dictCount; i++)
        {
            KeyValuePair<int, float> kvp = _sortedDict.ElementAt(i);
            XMLNode node = (XMLNode)_incidents[kvp.Key];
            string incidentID = node.GetValue("id._text");

            if (incidentID == id)
            {
                return i.ToString();    
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Each nonzero field n, after capping, adds a whole number drawn from -n to n of its unit,
    /// e.g. "0/2/0/0" adds -2/12 to 2/12; null gives no jitter.
    /// </summary>
    private float CalculateRandomness(string timecode)
    {
        if (timecode == null)
            return 0;

        float result = 0;        
        string[] st = timecode.Split('/'); 

        int maximumYear = 3;
        int maximumPeriod = 4;
        int maximumMonth = 12;
        int maximumDay = 30;

        int year = int.Parse(st[3]);
        if (year > 0)
        {
            year = Mathf.Min(year, maximumYear);
            result += UnityEngine.Random.Range(-year, year + 1) * PERCENT_PER_PERIOD;
        }

        int period = int.Parse(st[2]);
        if (period > 0)
        {
            period = Mathf.Min(period, maximumPeriod);
            result += UnityEngine.Random.Range(-period, period + 1) * PERCENT_PER_YEAR;
        }

        int month = int.Parse(st[1]);
        if (month > 0)
        {
            month = Mathf.Min(month, maximumMonth);
            result += UnityEngine.Random.Range(-month, month + 1) * PERCENT_PER_MONTH;
        }

        int day = int.Parse(st[0]);
        if (day > 0)
        {
            day = Mathf.Min(day, maximumDay);
            result += UnityEngine.Random.Range(-day, day + 1) * PERCENT_PER_DAY;
        }

        return result;
    }

    /// <summary>
    /// Rebuilding leaves _currentDictIndex pointing at an old position, which is why callers
    /// recompute it after sorting.
    /// </summary>
    private void SortIncidents()
    {
        _sortedDict = Sort.SortDictionaryByValue(_percByIndexDict);
    }    
}
