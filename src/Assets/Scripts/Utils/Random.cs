using System.Collections.Generic;

namespace Development
{
	public static class Random
	{
		// All the numbers from min to max (both included), in a random order.
		public static List<int> UniqueRandomList(int min, int max) {
			List<int> list = new List<int>();
			for (int i = min; i <= max; i++) {
				list.Insert(UnityEngine.Random.Range(0, list.Count + 1), i);
			}
			return list;
		}
	}
}
