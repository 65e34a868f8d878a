// Where an incident's marker shows; the lower-case name is the incident's markerType in the XML.
public enum INCIDENT_MARKER_TYPES
{
	/// <summary>
	/// The only member, with value 0, so it is also the default.
	/// </summary>
	BUILDING_ICON
}
