/// <summary>
/// The three taxes, in the order of the budget page's adjust panels.
/// </summary>
public enum TAX_TYPE
{
	INCOME,
	BUSINESS,
	MVA
}
