// The kinds of people; an incident's opinion/personality is one of these in lower case (or "mayor").
public enum PERSONALITY_TYPE
{
	PLAYER,
	ANNE,
	KID,
	YOUTH,
	PENSIONEER,
	POSH_MAN,
	DOCTOR,
	ENVIRONMENTALIST,
	GENERIC_MAN,
	MAYOR_FEMALE,
	MAYOR_MALE,
	OPPONENT,
	TEACHER,
	UNION_LEADER
}
