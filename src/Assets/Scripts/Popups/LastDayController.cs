// How many days special opinions stay before they time out.
public static class LastDayController
{
	/// <summary>
	/// Each constant is a timeout, counted in days.
	/// </summary>
	public static class SPECIAL_OPINION
	{
		public const int ULTIMATUM = 180;	// an ultimatum is remembered for half a year
	}
}
