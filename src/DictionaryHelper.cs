/*
 * Set-like operations on dictionaries by key, each returning a new dictionary and leaving its
 * inputs unchanged, plus key inversion, a chained key lookup and debug printing.
 */
using System.Collections.Generic;
using UnityEngine;

public static class DictionaryHelper {

	public static Dictionary<TValue, TKey> Reflect<TKey, TValue>(Dictionary<TKey, TValue> dict){
		var result = new Dictionary<TValue, TKey>();
		// Values become keys, so when two keys share a value, the key enumerated last wins.
		foreach(var pair in dict){
			result[pair.Value] = pair.Key;
		}
		return result;
	}

	public static Dictionary<TKey, TValue> Intersection<TKey, TValue>(Dictionary<TKey, TValue> one, Dictionary<TKey, TValue> other, bool resolveWithFirst){
		var result = new Dictionary<TKey, TValue>();
		foreach(var pair in one){
			TValue val;
			if(other.TryGetValue(pair.Key, out val)){
				result.Add(pair.Key, resolveWithFirst ? pair.Value : val);
			}
		}
		return result;
	}

	public static Dictionary<TKey, TValue> Union<TKey, TValue>(Dictionary<TKey, TValue> one, Dictionary<TKey, TValue> other, bool resolveWithFirst){
		// The dictionary that does not win is copied first and the winning one is written over it;
		// for example, one {a:1} and other {a:2} with resolveWithFirst true give {a:1}.
		var priority = resolveWithFirst ? other : one;
		var anotherDict = resolveWithFirst ? one : other;
		var result = new Dictionary<TKey, TValue>(priority);
		foreach(var pair in anotherDict){
			result[pair.Key] = pair.Value;
		}
		return result;
	}

	public static Dictionary<TKey, TValue> Subtract<TKey, TValue>(Dictionary<TKey, TValue> one, Dictionary<TKey, TValue> other){
		var result = new Dictionary<TKey, TValue>();
		foreach(var pair in one){
			if(!other.ContainsKey(pair.Key)){
				result.Add(pair.Key, pair.Value);
			}
		}
		return result;
	}

	public static Dictionary<TKey, TValue> LinkWithKey<TKey, TValue>(Dictionary<TKey, TKey> keyDict, Dictionary<TKey, TValue> valueDict){
		var result = new Dictionary<TKey, TValue>();
		// Chains two lookups: keyDict {x:"a"} with valueDict {"a":5} gives {x:5}, and keys whose
		// target is absent from valueDict are dropped.
		foreach(var pair in keyDict){
			TValue value;
			if(valueDict.TryGetValue(pair.Value, out value)){
				result.Add(pair.Key, value);
			}
		}
		return result;
	}

	public static void PrintAll<TKey, TValue>(Dictionary<TKey, TValue> dict){
		foreach(var pair in dict){
			Debug.Log("\nKey: " + pair.Key + "\nValue: " + pair.Value + "\n");
		}
	}

	public static List<KeyValuePair<TKey, TValue>> ToList<TKey, TValue>(Dictionary<TKey, TValue> dict){
		var  result = new List<KeyValuePair<TKey, TValue>> ();
		foreach(KeyValuePair<TKey, TValue> pair in dict){
			result.Add (pair);
		}
		return result;
	}
}
