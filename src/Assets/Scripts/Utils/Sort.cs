using System.Collections.Generic;
using System.Linq;

public static class Sort
{
	// A new dictionary with the entries in ascending order of their values.
	public static Dictionary<K, float> SortDictionaryByValue<K>(Dictionary<K, float> dict) {
		return dict.OrderBy(pair => pair.Value).ToDictionary(pair => pair.Key, pair => pair.Value);
	}
}
