// An opinion an incident gives a person, held instead of their usual one until it times out.
public class SpecialOpinion
{
	public string text;
	public string faceState;
	public float happinessPerc; // -1 to 1
	public float timeoutPerc; // TimeManager.currentPercent when it ends

	public SpecialOpinion(string text, string faceState, int numDaysActive)
	{
		this.text = text;
		this.faceState = faceState;
		happinessPerc = Character.CalculateHappinessFromFaceState(faceState, -1f, 1f);
		timeoutPerc = MonoSingleton<TimeManager>.instance.currentPercent + numDaysActive / 360f;
	}
}
