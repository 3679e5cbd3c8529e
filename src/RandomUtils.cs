using System;
using UnityEngine;

public static class RandomUtils {
	/// <summary>
	/// Picks one item with chance proportional to its weight.
	/// </summary>
	public static T PickRandomWeighted<T>(T[] items, Func<T, int> weight) {
		int total = 0;
		foreach (T item in items) {
			total += weight(item);
		}
		int pick = UnityEngine.Random.Range(0, total);
		foreach (T item in items) {
			pick -= weight(item);
			if (pick < 0) {
				return item;
			}
		}
		return items[items.Length - 1];
	}
}
