/*
 * Runs the city's background economy (population, available jobs, employed jobs and the share of
 * jobs counted as svart work) along with play/pause and tutorial flow. Buildings report their
 * capacity through UpdatePopulationMax and UpdateJobsMax, which sum per-building dictionaries into
 * _populationMax and _jobsMax. DailyUpdates then moves available jobs toward that jobs cap,
 * population toward the smaller of its cap and what the jobs support, and employed jobs toward
 * available jobs, with HappinessManager scaling the first two. TimeManager drives MonthlyUpdates
 * and YearlyUpdates, which apply queued svart-work changes and record the year-end population.
 * While SaveGameManager is loading, Init and the isTutorialMode setter skip fresh-start setup, and
 * StartLoad restores state from the city JSON instead.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameManager : MonoSingleton<GameManager>
{

    /// <summary>
    /// Jobs per resident, about two thirds. DailyUpdates divides by it to turn jobs into a
    /// population target and multiplies by it to cap employed jobs by population.
    /// </summary>
    public const float JOBS_POPULATION_RATIO = 0.6666667f;

    public const float MAX_UNEMPLOYMENT = 0.3f;

    public const string MUSIC_FILENAME = "Main_loop";

    public bool isDebugMode = false;

    private bool _isPlaying;

    private bool _isTutorialMode;
	private bool _hasChosenTutorial = false;
    private bool _hasFinishedTutorial = false;
    private bool _isGamePlayTutorialMode = false;
    /// <summary>
    /// Despite its name, this holds the currentTime passed to the last DailyUpdates run that went
    /// through. The next call's currentTime is measured against it to throttle ticks, and it is
    /// saved and loaded with the game.
    /// </summary>
    private float _timeSinceUpdate;

    /// <summary>
    /// Population change applied in the latest DailyUpdates tick. It is zero when the tick snapped
    /// population onto its target.
    /// </summary>
    private float _populationGrowthDecline;

    private float _jobsEmployed;
    private float _jobsAvailable;
    private float _jobsMax;
    
    public int populationStartAmount = 5000;
    public int jobsStartAmount = 3300;
    
    [Range(0.0f, 1.0f)]
    [Tooltip("Start Perc is how much 'Svart Arbeid' there is in the city when the game starts.")]
    public float svartArbeidStartPerc = 0.15f;
    [Tooltip("Max offset; max/min value from Start Perc to calculate happiness about 'Svart Arbeid'.")]
    [Range(0.0f, 1.0f)]
    public float svartArbeidMaxOffset = 0.15f;
    
    [Tooltip("Default time (in seconds) between each update to bg data.")]
    public float gameUpdateTime = 1f;

    [Tooltip("Weird values for Norvavel's use to calculate jobs and population ebb and flow.")]
    public float jobsRatio = 0.1f;
    public float jobsEmploymentRatio = 0.1f;
    public float populationRatio = 0.1f;

    /// <summary>
    /// Keyed by Building, so a building's new report replaces its earlier value instead of adding
    /// to it.
    /// </summary>
    private Dictionary<Building, float> _populationMaxDict = new Dictionary<Building, float>();
    private Dictionary<Building, float> _jobsMaxDict = new Dictionary<Building, float>();
    
    /// <summary>
    /// Pending svart-work changes spread over months. UpdateSvartJobs consumes them once per month.
    /// </summary>
    private List<ChangeObj> _svartArbList = new List<ChangeObj>();

    /// <summary>
    /// Holds the start population from Init, then one floored sample per YearlyUpdates call.
    /// </summary>
    private List<int> _yearlyPopulation = new List<int>();
    
    private float _svartJobsPerc = 0.15f; // Amount of total jobs that are "Svart Arbeid"
    
    /// <summary>
    /// These 25000 values only last until Init sets the start population or a save is loaded.
    /// _populationMax keeps 25000 until the first UpdatePopulationMax call.
    /// </summary>
    private float _population = 25000f;
    private float _populationMax = 25000f;

    public float population{
        get { return _population; }
    }
    public float populationMax{
        get { return _populationMax; }
    }
    public float populationGrowthDecline{
        get { return _populationGrowthDecline; }
    }
    public float populationGrowthDeclinePerc{
        // Scales the tick change for the budget advisor: a change of 50 gives 0.1.
        get { return _populationGrowthDecline / 500f; }
    }
    public List<int> yearlyPopulation {
        get { return _yearlyPopulation; }
    }
    public float jobsEmployed{
        get { return _jobsEmployed; }
    }
    public float jobsAvailable{
        get { return _jobsAvailable; }
    }
    public float jobsMax{
        get { return _jobsMax; }
    }
    public float svartJobsPerc{
        get { return _svartJobsPerc; }
    }

    public bool isPlaying{
        get { return _isPlaying; }
    }


    public bool isTutorialMode{
        get { return _isTutorialMode; }
        set { 
            bool prevValue = _isTutorialMode;
            _isTutorialMode = value;

            // While loading, only the flag is stored, so the saved job and population values are
            // not overwritten.
            if ( MonoSingleton<SaveGameManager>.instance.isLoadingGame ) return;

            // Job figures are only reset in the first year, and only when tutorial mode turns off,
            // since neither branch runs for a true value.
            if ( MonoSingleton<TimeManager>.instance.currentYearIndex == 0 ) {
                // When leaving the gameplay tutorial, all job figures reset to jobsStartAmount and
                // population to 5750. One forced tick then runs against that reset cap. Afterwards
                // the cap built up during the tutorial is put back, while available and employed
                // keep their reset-and-ticked values.
                if (prevValue && !_isTutorialMode && _isGamePlayTutorialMode) {
                    // Update jobs amount
                    float defaultJobsMax = _jobsMax;
                    
                    SetJobsStartAmount( jobsStartAmount );
                    SetPopulationStartAmount( 5750 );
                    DailyUpdates( _timeSinceUpdate, true );
                    
                    _jobsMax = defaultJobsMax;
                }else if ( !_isTutorialMode ) {
                    SetJobsStartAmount( jobsStartAmount );
                }
            }
        }
    }

	public bool hasChosenTutorial{
        get { return _hasChosenTutorial; }
        set { _hasChosenTutorial = value; }
    }

    public bool isGamePlayTutorialMode{
        get { return _isGamePlayTutorialMode; }
        set { _isGamePlayTutorialMode = value; }
    }

    public bool hasFinishedTutorial{
        get { return _hasFinishedTutorial; }
    }

    
    /// <summary>
    /// Fresh-game setup only. Jobs are not set here; they are set when tutorial mode turns off in
    /// year 0.
    /// </summary>
    public override void Init (){
        if ( MonoSingleton<SaveGameManager>.instance.isLoadingGame ) return;

        _svartJobsPerc = svartArbeidStartPerc;
        
        SetPopulationStartAmount( populationStartAmount );

        _yearlyPopulation.Add( populationStartAmount );
    }

    void Start()
    {
        MonoSingleton<AmbientController>.instance.Play("Environment/Map_ambience", 2f, -1f);

        // If we are loading a savegame
        if ( MonoSingleton<SaveGameManager>.instance.isLoadingGame && MonoSingleton<TimeManager>.instance.currentPercent > 0 ){
            // A loaded game with time already elapsed resumes through StartLoad. It skips the
            // fresh-start music, START_OPINION_1 incident and delayed tutorial start.
            StartLoad();
            return;
        }

        MonoSingleton<NightModeManager>.instance.TurnOffNightMode();

        MonoSingleton<MusicController>.instance.Play(MUSIC_FILENAME, 5f, 8f, -1f, 0f);
        
        MonthlyUpdates();

		// Reset manipulations values
		IncidentManipulationManager.Reset();

        MonoSingleton<IncidentManager>.instance.TriggerIncident("START_OPINION_1", null);

        // Tutorial start waits 0.1 s when no previous scene is recorded, otherwise 5 s.
        if ( MonoSingleton<SimplePreloader>.instance.prevScene == null ) {
            Invoke("DelayedStart", 0.1f);
        }else{
            /// Increase delay for Lenovo Tablets.
            Invoke("DelayedStart", 5f);
        }
    }
    private void DelayedStart(){
        
        // Turning tutorial mode on stores the flag only; the setter's year-0 branches react to
        // turning it off.
        isTutorialMode = true;
        MonoSingleton<IncidentManager>.instance.TriggerIncident("APPOINTMENT", null);
        MonoSingleton<GuiManager>.instance.UpdatePopAdvisorHappiness(1.0f);
    }
    
    public void StartLoad(){
        // Nothing is restored until BuildingManager reports its buildings loaded, so the restore
        // only happens on a call made after that.
        if ( !MonoSingleton<BuildingManager>.instance.isBuildingLoadComplete ) return;

		LoadGameValues( MonoSingleton<SaveGameManager>.instance.cityJSON );
	    TopBarPopulation.UpdatePopulation( _population );
	    MonoSingleton<GuiManager>.instance.UpdateBudgetAdvisorHappiness( populationGrowthDeclinePerc, false );

        MonoSingleton<NightModeManager>.instance.TurnOnNightMode(true);
        
        // Marks the tutorial finished without scheduling Play. Called while isLoadingGame holds,
        // so the economy resets in StopTutorialIntro and the isTutorialMode setter leave the
        // loaded values alone.
        StopTutorialIntro( false );

        // A loaded game stays paused, with the GUI handled as for a pause click.
        Pause(true, false);

        MonoSingleton<GuiManager>.instance.OpenSavedIncident();

        MonoSingleton<SaveGameManager>.instance.LoadGameComplete();

        // Covers a save made after the fireworks but before the election finished: monthly updates
        // run again and the election page reopens for the current year.
        if ( MonoSingleton<TimeManager>.instance.hasFireworksCompleted && !ElectionPage.hasElectionCompleted ) {
            MonthlyUpdates();
            MonoSingleton<GuiManager>.instance.OpenElectionPage( MonoSingleton<TimeManager>.instance.currentYearIndex );
        }
    }

    public void Play(){
        
        MonoSingleton<NightModeManager>.instance.TurnOffNightMode();
        
        MonoSingleton<GuiManager>.instance.SetEnabledScene( true, false, false );
        _isPlaying = true;
        MonoSingleton<MusicController>.instance.Play(MUSIC_FILENAME, 3f, 8f, -1f, -1f);
    }
    /// <summary>
    /// isFromClick is passed on to the GUI, and only a click fades the music out; losing focus also
    /// counts as a click.
    /// </summary>
    public void Pause( bool isFromClick=false, bool isForcingEnableGUI=false ){
        
        MonoSingleton<NightModeManager>.instance.TurnOnNightMode(true);

        MonoSingleton<GuiManager>.instance.SetEnabledScene( false, isFromClick, isForcingEnableGUI );

        
        Panel.CloseAllPanels();
        _isPlaying = false;

        // if from clicking on pause button
        if ( isFromClick ){
            MonoSingleton<MusicController>.instance.FadeOut( 1f, MUSIC_FILENAME );
        }
    }

    /// <summary>
    /// Tutorial play and pause only flip the flag and leave night mode, GUI and music as they are.
    /// </summary>
    public void PlayTutorialMode(){
        _isPlaying = true;
    }
    public void PauseTutorialMode(){
        _isPlaying = false;
    }
    
    public void StopTutorialIntro( bool isInvokingPlay = true ){
        
        NewBuilding.isInTutorialMode = false;


        MonoSingleton<BuildingManager>.instance.SetTutorialMode( false );
        isTutorialMode = false;
        isGamePlayTutorialMode = false;
        _hasFinishedTutorial = true;
        // Reset Kommune-econ
        if ( MonoSingleton<TimeManager>.instance.currentYearIndex == 0 ) {
            if ( !MonoSingleton<SaveGameManager>.instance.isLoadingGame ) {
                MonoSingleton<BuildingManager>.instance.ResetBusinessDistrict();
                MonoSingleton<MoneyManager>.instance.ResetStartAmount();
                MonoSingleton<PeopleManager>.instance.CalculateHappiness( true, -1 );
                MonoSingleton<GuiManager>.instance.UpdateBudgetAdvisorHappiness( 0.01f, false );
            }
        }else if ( MonoSingleton<TimeManager>.instance.currentYearIndex == 1 && !MonoSingleton<SaveGameManager>.instance.isLoadingGame ) {
            BudgetPage.TriggerNewBudgetIncident();
            MonoSingleton<TutorialManager>.instance.Destroy();
        }
        
        MonoSingleton<GuiManager>.instance.CloseCurrentPopup( 0f );
        MonoSingleton<GuiManager>.instance.CloseCurrentPage( 0f );
        MonoSingleton<GuiManager>.instance.HideTutorialButtons( false );

        // Need to fade these guys in
        MonoSingleton<GuiManager>.instance.ShowGUIElements( 0.2f );

        Panel.CloseAllPanels();

        // Play starts 0.8 s later through UpdateTimeDelay, after the GUI elements have begun
        // fading in.
        if ( isInvokingPlay ) {
            Invoke("UpdateTimeDelay", 0.8f);
        }
    }
    private void UpdateTimeDelay(){
        
        // The year is sent 1-based.
        Analytics.gua.sendEventHit("Time", "Year", (MonoSingleton<TimeManager>.instance.currentYearIndex + 1).ToString(), -1);
        MonoSingleton<IncidentManager>.instance.UpdateTimePercent( MonoSingleton<TimeManager>.instance.currentPercent, true );
        MonoSingleton<GameManager>.instance.Play();
    }
    
    public void DailyUpdates( float currentTime, bool isForcingUpdate=false ){
        float timeSince = currentTime - _timeSinceUpdate;
        // The tick runs when forced, when the clock went backwards, or when at least
        // gameUpdateTime / currentSpeed has passed. With gameUpdateTime 1 and speed 2, that is
        // every 0.5 s.
        if ( isForcingUpdate || ( timeSince < 0 || timeSince >= gameUpdateTime / MonoSingleton<TimeManager>.instance.currentSpeed ) ){
            
            // Calculate number of jobs
            float diff = _jobsMax - _jobsAvailable;
            // q is the gap relative to the cap, clamped to [-1, 1], so the step q*jobsRatio*|gap|
            // grows with the square of the gap. For cap 4000 and available 3000: diff 1000, q
            // 0.25, step 0.25*0.1*1000 = 25 before HappinessManager scales it.
            float q = diff / Mathf.Max( _jobsMax, 1f );
            if ( q < -1f ) {
                q = -1f;
            }else if ( q > 1f ) {
                q = 1f;
            }

            float jobsChange = q * jobsRatio * Mathf.Abs( diff );
            
            if ( jobsChange > 0 ){
                jobsChange = MonoSingleton<HappinessManager>.instance.CalculateBusinessGrowth( jobsChange );
                // A positive step is at least 1 job, so small gaps still close. An overshoot snaps
                // available jobs to the cap.
                if ( jobsChange < 1f ) {
                    jobsChange = 1f;
                }
                if ( _jobsAvailable + jobsChange > _jobsMax ) {
                    _jobsAvailable = _jobsMax;
                    jobsChange = 0f;
                }
            }else if ( jobsChange < 0 ) {
                jobsChange = MonoSingleton<HappinessManager>.instance.CalculateBusinessDecline( jobsChange );
                if ( jobsChange > -1f ) {
                    jobsChange = -1f;
                }
                if ( _jobsAvailable + jobsChange < _jobsMax ) {
                    _jobsAvailable = _jobsMax;
                    jobsChange = 0f;
                }
            }
            
            _jobsAvailable += jobsChange;

            // Calculate number of population
            float popMax = _populationMax;
            // Population the current jobs can support: 3300 jobs / (2/3) * 1.3 = 6435. The target
            // is the smaller of this and _populationMax.
            float popFromJobs = _jobsAvailable / JOBS_POPULATION_RATIO * 1.3f;
            if ( popFromJobs < popMax ){
                popMax = popFromJobs;
            }

            // Keeps the target positive so the division below is defined.
            if ( popMax <= 0 ) {
                popMax = 1;
            }
            diff = popMax - _population;
            q = diff / popMax;
            if ( q < 1.0f ){
                q = diff / popMax;
            }
            if ( q < -1f ) {
                
                q = -1f;
            } else if ( q > 1f ) {
                
                q = 1f;
            }

            // Same quadratic step as for jobs. For target 6435 and population 5000: diff 1435, q ≈
            // 0.223, step ≈ 32 before HappinessManager scales it.
            float popChange = q * populationRatio * Mathf.Abs( diff );
            if ( popChange > 0 ) {

                popChange = MonoSingleton<HappinessManager>.instance.CalculatePopulationGrowth( popChange );
                if ( popChange < 1f ) {
                    popChange = 1f;
                }
                if ( _population + popChange > popMax ) {
                    _population = popMax;
                    popChange = 0;
                }
                
            }else if ( popChange < 0 ) {

                popChange = MonoSingleton<HappinessManager>.instance.CalculatePopulationDecline( popChange );
                if ( popChange > -1f ) {
                    popChange = -1f;
                }
                if ( _population + popChange < popMax ) {
                    _population = popMax;
                    popChange = 0;
                }
            }
            _populationGrowthDecline = popChange;

            _population += popChange;
            
            // Calulate employed jobs
            diff = _jobsAvailable - _jobsEmployed;
            // Employment moves toward available jobs by the same quadratic rule, with no happiness
            // scaling.
            q = diff / Mathf.Max( _jobsAvailable, 1f );
            jobsChange = q * jobsEmploymentRatio * Mathf.Abs( diff );

            if ( jobsChange > 0 ){
                if ( jobsChange < 1f ) {
                    jobsChange = 1f;
                }
                if ( _jobsEmployed + jobsChange > _jobsAvailable ) {
                    _jobsEmployed = _jobsAvailable;
                    jobsChange = 0f;
                }
            }else if ( jobsChange < 0 ) {
                if ( jobsChange > -1f ) {
                    jobsChange = -1f;
                }
                if ( _jobsEmployed + jobsChange < _jobsAvailable ) {
                    _jobsEmployed = _jobsAvailable;
                    jobsChange = 0f;
                }
            }
            _jobsEmployed += jobsChange;

            // Applied after the step: employed jobs never end a tick above two thirds of the
            // population.
            float maxJobsFromPop = _population * JOBS_POPULATION_RATIO;
            if ( _jobsEmployed > maxJobsFromPop ){
                _jobsEmployed = maxJobsFromPop;
            }

            _timeSinceUpdate = currentTime;
            
            // The top bar and budget advisor refresh only on ticks that actually ran.
            TopBarPopulation.UpdatePopulation( _population );
            MonoSingleton<GuiManager>.instance.UpdateBudgetAdvisorHappiness( populationGrowthDeclinePerc, false);
        }
    }
    
	// called from timemanager, not update!
    public void YearlyUpdates(){
        _yearlyPopulation.Add( Mathf.FloorToInt( _population ) );
    }
	// called from timemanager, not update!
    public void MonthlyUpdates(){
        
        // Order: general happiness first, then svart work, then building monthly updates with the
        // current population, then people's happiness if needed, then the mva change.
        MonoSingleton<HappinessManager>.instance.UpdateGeneralHappiness();
        UpdateSvartJobs();
        
        MonoSingleton<BuildingConfig>.instance.MonthlyUpdates(_population);

        if ( MonoSingleton<PeopleManager>.instance.CheckIfHappinessUpdateIsNeeded() ) {
            MonoSingleton<PeopleManager>.instance.CalculateHappiness( true, -1 );
            MonoSingleton<PeopleManager>.instance.CalculateOpinionatedPeopleHappiness( false );
        }

        MonoSingleton<MoneyManager>.instance.UpdateMvaChange();
    }

    /// <summary>
    /// A value of -1 removes the building's entry; any other value sets it. The total is re-summed
    /// from all entries, so two buildings at 300 and 200 give 500, and removing the second gives
    /// 300. A zero total becomes 1 so ratios against it stay defined.
    /// </summary>
    public void UpdatePopulationMax( Building building, float value ) {
        _populationMax = 0f;
        if ( value == -1f ) {
            _populationMaxDict.Remove(building);
        }else{
            _populationMaxDict[building] = value;
        }

        foreach ( Building key in _populationMaxDict.Keys ) {
            _populationMax += _populationMaxDict[key];
        }

        if ( _populationMax == 0f ) {
            _populationMax = 1f;
        }
    }
    
    /// <summary>
    /// Unlike the population cap, a zero total stays zero here. When the cap drops, available and
    /// employed shrink by the same ratio: 4000 to 3000 gives ratio 0.75, so 3600 available becomes
    /// 2700. A rising cap leaves them unchanged.
    /// </summary>
    public void UpdateJobsMax( Building building, float value ) {
        
        float prev = _jobsMax;
        _jobsMax = 0f;
        if ( value == -1f ) {
            _jobsMaxDict.Remove(building);
        }else{
            _jobsMaxDict[building] = value;
        }

        foreach ( Building key in _jobsMaxDict.Keys ) {
            _jobsMax += _jobsMaxDict[key];
        }

        if ( prev > _jobsMax ) {
            float ratio = _jobsMax / prev;

            _jobsAvailable = ratio * _jobsAvailable;
            _jobsEmployed = ratio * _jobsEmployed;
            
        }
    }
    public void SetSvartJobsChange( float change, int numMonths, int numMonthsDelay = 0 ){
        
        // Only a permanent change with no delay is applied at once.
        if ( numMonthsDelay == 0 && numMonths == -1 ) {
            _svartJobsPerc += change;
            return;
        }
        // a permanent change (-1) after a delay is applied once, when the delay is over
        ChangeObj changeObj = new ChangeObj();
        // The change is split evenly over |numMonths| months: 0.06 over 3 months adds 0.02 per
        // month.
        changeObj.changeValue = change / System.Math.Abs( numMonths );
        changeObj.monthCounter = System.Math.Abs( numMonths );
        changeObj.delayCounter = numMonthsDelay;
        _svartArbList.Add( changeObj );    
    }
    public void UpdateSvartJobs(){
        
        int len = _svartArbList.Count;
        // Iterates backwards so RemoveAt does not skip the following entry. Delay months only
        // count down; application starts the month after the delay reaches 0. With delay 2 and 3
        // months, months 1–2 count down and months 3–5 apply.
        for( int i = len - 1; i >= 0; i-- ) {
            ChangeObj changeObj = _svartArbList[i];

            if ( changeObj.delayCounter > 0 ) {
                changeObj.delayCounter--;
            }else {
                _svartJobsPerc += changeObj.changeValue;
                    


                changeObj.monthCounter--;
            
                if ( changeObj.monthCounter == 0 ) {
                    _svartArbList.RemoveAt(i);
                }
            }
        }
    }
    
    public void SaveGameValues( SimpleJSON.JSONNode node ){

        // Everything is written under the node's GameManager key, and arrays are written by index.
        node["GameManager"]["hasChosenTutorial"].AsBool            = _hasChosenTutorial;
        node["GameManager"]["hasFinishedTutorial"].AsBool          = _hasFinishedTutorial;
        node["GameManager"]["population"].AsFloat                  = _population;
        node["GameManager"]["populationMax"].AsFloat               = _populationMax;
        node["GameManager"]["populationGrowthDecline"].AsFloat     = _populationGrowthDecline;
        node["GameManager"]["jobsEmployed"].AsFloat                = _jobsEmployed;
        node["GameManager"]["jobsAvailable"].AsFloat               = _jobsAvailable;
        node["GameManager"]["jobsMax"].AsFloat                     = _jobsMax;
        node["GameManager"]["svartJobsPerc"].AsFloat               = _svartJobsPerc;
        node["GameManager"]["timeSinceUpdate"].AsFloat             = _timeSinceUpdate;

        int len = _yearlyPopulation.Count;
        for( int i = 0; i < len; i++ ) {
            node["GameManager"]["yearlyPopulation"][i].AsInt = _yearlyPopulation[i];
        }

        len = _svartArbList.Count;
        for( int i = 0; i < len; i++ ) {
            ChangeObj cObj = _svartArbList[i];
            node["GameManager"]["svartArbList"][i]["changeValue"].AsFloat = cObj.changeValue;
            node["GameManager"]["svartArbList"][i]["monthCounter"].AsInt = cObj.monthCounter;
            node["GameManager"]["svartArbList"][i]["delayCounter"].AsInt = cObj.delayCounter;
        }
        // Entries beyond the current list left from an earlier save in the same node are removed.
        // Each removal at index len shifts the next one down, so the loop runs totLen - len times.
        int totLen = node["GameManager"]["svartArbList"].Count;
        if ( totLen > len ) {
            for( int i = len; i < totLen; i++ ) {
                node["GameManager"]["svartArbList"].Remove(len);
            }
        }
    }
    private void LoadGameValues( SimpleJSON.JSONNode node ){
        
        // The lists below are appended to, not cleared. On the loading path Init skips seeding
        // _yearlyPopulation, so the loaded samples are the only ones.
        _hasChosenTutorial = node["GameManager"]["hasChosenTutorial"].AsBool;
        _hasFinishedTutorial = node["GameManager"]["hasFinishedTutorial"].AsBool;
        _population = node["GameManager"]["population"].AsFloat;
        _populationMax = node["GameManager"]["populationMax"].AsFloat;
        _populationGrowthDecline = node["GameManager"]["populationGrowthDecline"].AsFloat;
        _jobsEmployed = node["GameManager"]["jobsEmployed"].AsFloat;
        _jobsAvailable = node["GameManager"]["jobsAvailable"].AsFloat;
        _jobsMax = node["GameManager"]["jobsMax"].AsFloat;
        _svartJobsPerc = node["GameManager"]["svartJobsPerc"].AsFloat;
        _timeSinceUpdate = node["GameManager"]["timeSinceUpdate"].AsFloat;

        int len = node["GameManager"]["yearlyPopulation"].Count;
        for( int i = 0; i < len; i++ ) {
            _yearlyPopulation.Add( node["GameManager"]["yearlyPopulation"][i].AsInt );
        }

        len = node["GameManager"]["svartArbList"].Count;
        for( int i = 0; i < len; i++ ) {
            ChangeObj cObj = new ChangeObj();
            cObj.changeValue = node["GameManager"]["svartArbList"][i]["changeValue"].AsFloat;
            cObj.monthCounter = node["GameManager"]["svartArbList"][i]["monthCounter"].AsInt;
            cObj.delayCounter = node["GameManager"]["svartArbList"][i]["delayCounter"].AsInt;
            
            _svartArbList.Add( cObj );
        }
    }

    private void SetPopulationStartAmount( int value ){
        _population = value;
        // Also refreshes the top bar so the new start value shows immediately.
        TopBarPopulation.UpdatePopulation( _population );
    }
    private void SetJobsStartAmount( int value ){
        // All three are set equal, so the economy starts fully employed at its cap.
        _jobsEmployed = value;
        _jobsAvailable = value;
        _jobsMax = value;
    }


    void OnApplicationFocus( bool focusStatus ){
        
        // Focus changes are ignored in tutorial mode. Losing focus while playing pauses as if
        // clicked, which fades the music; regaining focus does not resume play.
        if ( _isTutorialMode ) return;
        
        if ( _isPlaying && !focusStatus ) {
            Pause( true );
        }
    }
}
