// The incident popups; the lower-case name is the incident's type in the XML.
public enum INCIDENT_PANEL_TYPES
{
	/// <summary>
	/// SILENT is matched by its lower-case name, so renaming it breaks that match.
	/// </summary>
	SILENT,
	ADJUSTSUM,
	DILEMMA,
	ULTIMATUM,
	NEWS,
	TUTORIAL,
	INFO_NEUTRAL,
	INFO_POSITIVE,
	INFO_NEGATIVE,
	INFO_FIRE,
	INFO_ADVISOR,
	QUIZ
}
