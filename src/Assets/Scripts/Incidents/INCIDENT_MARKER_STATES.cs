// The mood of an incident's marker; the lower-case name is the incident's markerState in the XML.
public enum INCIDENT_MARKER_STATES
{
	/// <summary>
	/// HAPPY has value 0, so it is the default of an unset field.
	/// </summary>
	HAPPY,
	NEUTRAL
}
