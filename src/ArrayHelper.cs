/*
 * Static helpers for arrays and lists: set difference, add and remove that replace the caller's
 * array with a new one, in-place shuffle and fill, and a string dump.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public static class ArrayHelper  {

	/// <summary>
	/// Returns the elements of array1 that are not in array2.
	/// </summary>
	public static T[] Difference<T>(T[] array1, T[] array2) where T : IComparable {
		if(array1.Length == 0){
			return new T[0];
		}
		T[] result = new T[0];
		for(int i = 0; i < array1.Length; ++i){
			var exists = false;
			for(int j = 0; j < array2.Length; ++j){
				if(array1[i].CompareTo(array2[j]) == 0){
					exists = true;
					break;
				}
			}
			if(!exists){
				Array.Resize<T> (ref result, result.Length + 1);
				result[result.Length-1] = array1[i];
			}
		}
		return result;
	}

	public static bool Remove<T> (ref T[] arr, T element) where T : IComparable {
		List<T> list = new List<T> (arr);
		// Only the first matching element is removed; arr keeps its previous array when nothing
		// matched.
		if (list.Remove (element)) {
			arr = list.ToArray ();
			return true;
		}
		return false;
	}

	public static void Add<T> (ref T[] arr, T element) {
		Array.Resize<T> (ref arr, arr.Length + 1);
		arr [arr.Length - 1] = element;
	}

	public static void Shuffle<T>(this IList<T> list){
		var rng = new System.Random();
		var n = list.Count;
		// Fisher–Yates: position n swaps with a random index in 0..n, so each element is equally
		// likely to end up in each position.
		while (n > 1) {
			n--;
			int k = rng.Next(n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}

	public static bool Exists<T>(this T[] arr, T element) {
		return Array.Exists(arr, el=>el.Equals (element));
	}

	public static void SetToAll<T> (this T[] a_arr, T a_value){
		for (int i = a_arr.Length-1; i >= 0; --i)
			a_arr [i] = a_value;
	}
	
	public static bool NullOrEmpty<T> (T[] arr){
		return arr == null || arr.Length == 0;
	}
	
	/// <summary>
	/// Every item is followed by the separator, so [1,2] gives "1, 2, ".
	/// </summary>
	public static string PrintArr<T> (this T[] arr){
		var sb = new StringBuilder ();
		foreach (var item in arr) {
			sb.Append (item);
			sb.Append (", ");
		}
		return sb.ToString ();
	}
}
