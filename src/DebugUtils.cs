/*
 * Assertion and logging helpers. The compiler drops their calls, arguments included, unless
 * UNITY_EDITOR (for the asserts) or DEBUG (for Log) is defined; LogException always runs.
 */
using System.Diagnostics;
using System;
using UnityEngine;

public static class DebugUtils {
	/// <summary>
	/// DebuggerNonUserCode makes the debugger step over these helpers and stop in the caller.
	/// </summary>
	[DebuggerNonUserCode][Conditional("UNITY_EDITOR")]
	public static void Assert(bool condition, string msg){
		if (!condition){
			throw new Exception (msg);
		}
	}
	[DebuggerNonUserCode][Conditional("UNITY_EDITOR")]
	public static void Assert(bool condition){
		if (!condition){
			throw new Exception ();
		}
	}
	[DebuggerNonUserCode][Conditional("UNITY_EDITOR")]
	public static void AssertEquals(string aExcpected, string aReal){
		if (aReal != aExcpected){
			throw new Exception (string.Format ("[DebugUtils.AssertEquals()]\nexcpected: {0}\nreal: {1}", aExcpected, aReal));
		}
	}
	[DebuggerNonUserCode][Conditional("DEBUG")]
	public static void Log(string msg){
		UnityEngine.Debug.Log (msg);
	}
	[DebuggerNonUserCode]
	public static void LogException(string msg){
		UnityEngine.Debug.LogException (new Exception(msg));
	}
}
