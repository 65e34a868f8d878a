/*
 * Counts game time as a float of years, whose whole part is the year index and whose fraction the
 * point in that year, and advances it each frame while the game plays. Crossing a month or a year
 * calls other managers' monthly and yearly updates. Every fourth year, instead of a new budget,
 * the period ends: the clock halts for the fireworks, then the city is saved and the election page
 * opens.
 */
using UnityEngine;
using SimpleJSON;

// The game clock. Runs only while the game is playing: 1 is a year, 4 an election period, 12 the end.
public class TimeManager : MonoSingleton<TimeManager>
{
	public const int YEARS_PER_PERIOD = 4;

	[Tooltip("Game seconds in a year at speed x1 (a day a second).")]
	public float secondsPerYear = 360f;
	[Tooltip("Seconds the fireworks last at the end of a period, before the election.")]
	public float fireworksTime = 3f;
	public int startYear = 2015;

	public DateYearText dateYearText;

	/// <summary>
	/// For example 2.5 is year index 2 and month index 6, which DateYearText shows as month 7 of
	/// startYear + 2.
	/// </summary>
	private float _currentPercent;
	private int _currentSpeed = 1;
	private bool _hasFireworksCompleted = true;

	public float currentPercent { get { return _currentPercent; } }
	public int currentYearIndex { get { return Mathf.FloorToInt(_currentPercent); } }
	public int currentMonthIndex { get { return Mathf.FloorToInt(GetCurrentYearProgressPercent() * 12); } }
	/// <summary>
	/// Year indices 0 to 3 give period 1, 4 to 7 period 2.
	/// </summary>
	public int currentPeriod { get { return currentYearIndex / YEARS_PER_PERIOD + 1; } }
	public bool hasFireworksCompleted { get { return _hasFireworksCompleted; } }

	/// <summary>
	/// Multiplies the clock's rate; 0 halts the clock while the game still counts as playing.
	/// </summary>
	public int currentSpeed {
		get { return _currentSpeed; }
		set { _currentSpeed = value; }
	}

	public override void Init() {
		if (MonoSingleton<SaveGameManager>.instance.isLoadingGame) {
			LoadGameValues(MonoSingleton<SaveGameManager>.instance.cityJSON);
		}
	}

	public float GetCurrentYearProgressPercent() {
		return _currentPercent - currentYearIndex;
	}

	private void Update() {
		if (!MonoSingleton<GameManager>.instance.isPlaying || !_hasFireworksCompleted) return;

		int prevYear = currentYearIndex;
		int prevMonth = currentMonthIndex;
		// At speed 1 and 360 seconds a year this adds 1/360 each second; at speed 2 a year takes
		// 180 seconds.
		_currentPercent += Time.deltaTime * _currentSpeed / secondsPerYear;
		// a new year starts on its first day
		if (currentYearIndex > prevYear)	_currentPercent = currentYearIndex;

		MonoSingleton<GameManager>.instance.DailyUpdates(Time.time);
		MonoSingleton<IncidentManager>.instance.UpdateTimePercent(_currentPercent);

		// On a new year the month also goes from 11 to 0, so the monthly updates run before the
		// yearly ones in the same frame.
		if (currentMonthIndex != prevMonth) {
			MonoSingleton<GameManager>.instance.MonthlyUpdates();
			MonoSingleton<MoneyManager>.instance.UpdateMonth(currentMonthIndex);
			if (dateYearText)	dateYearText.UpdateTime(currentMonthIndex, currentYearIndex);
		}

		if (currentYearIndex > prevYear) {
			MonoSingleton<GameManager>.instance.YearlyUpdates();
			// Year indices 4, 8 and 12 end a period; the others get a new budget.
			if (currentYearIndex % YEARS_PER_PERIOD == 0) {
				EndPeriod();
			} else {
				BudgetPage.CalculateNewBudget();
			}
		}
	}

	// The period is over: fireworks, then the election.
	private void EndPeriod() {
		// currentPeriod already counts the new year, so at year index 4 this passes 2.
		MonoSingleton<BuildingConfig>.instance.SetCurrentPeriod(currentPeriod);
		ElectionPage.hasElectionCompleted = false;
		// Update returns early on this flag, so the clock stands still until FireworksComplete.
		_hasFireworksCompleted = false;
		MonoSingleton<GameManager>.instance.Pause(false, false);
		// Invoke finds the method by its name, so renaming FireworksComplete stops it from being
		// called.
		Invoke("FireworksComplete", fireworksTime);
	}

	private void FireworksComplete() {
		_hasFireworksCompleted = true;
		MonoSingleton<SaveGameManager>.instance.SaveCity();
		MonoSingleton<GuiManager>.instance.OpenElectionPage(currentYearIndex);
	}

	/* SAVE / LOAD TO SIMPLE JSON */
	public void SaveGameValues(JSONNode node) {
		// hasFireworksCompleted is not written, so a loaded city starts with it true.
		node["TimeManager"]["currentPercent"].AsFloat = _currentPercent;
		node["TimeManager"]["currentSpeed"].AsInt = _currentSpeed;
		node["TimeManager"]["hasElectionCompleted"].AsBool = ElectionPage.hasElectionCompleted;
	}

	// A city saved during the fireworks goes on with the election (GameManager.StartLoad).
	private void LoadGameValues(JSONNode node) {
		_currentPercent = node["TimeManager"]["currentPercent"].AsFloat;
		_currentSpeed = node["TimeManager"]["currentSpeed"].AsInt;
		ElectionPage.hasElectionCompleted = node["TimeManager"]["hasElectionCompleted"].AsBool;
	}
}
