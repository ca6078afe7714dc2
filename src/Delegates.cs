/*
 * Holds one delegate type for a parameterless function that returns a bool.
 */
using UnityEngine;

public class Delegates{
	public delegate bool BoolDelegate();
}
