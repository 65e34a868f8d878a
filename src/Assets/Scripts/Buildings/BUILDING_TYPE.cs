// The building kinds; the names appear in prefab and sprite names and in the saved city.
public enum BUILDING_TYPE
{
	/// <summary>
	/// NONE is value 0, so an unset BUILDING_TYPE field reads as NONE.
	/// </summary>
	NONE,
	BUSINESS,
	CULTURE,
	CULTURE_STADIUM,
	CULTURE_THEATRE,
	FIRE_POLICE,
	HOSPITAL,
	HOUSE,
	HOUSE_SQUARE,
	HOUSE_RECTANGLE,
	NAV,
	RECYCLE,
	SCHOOL
}
