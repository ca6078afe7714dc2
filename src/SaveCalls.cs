/*
 * Extension methods that invoke a delegate only when it is not null; CallAndCatch also logs any
 * exception instead of letting it propagate.
 */
using UnityEngine;
using System;

public static class SaveCalls {
	/// <summary>
	/// The delegate arrives as a parameter, so it cannot become null between the check and the
	/// call.
	/// </summary>
	public static void Call (this Action a_callback){
		if (a_callback != null)
			a_callback ();
	}
	
	public static void Call<T> (this Action<T> a_callback, T a_obj){
		if (a_callback != null)
			a_callback (a_obj);
	}
	
	public static void CallAndCatch<T> (this Action<T> callback, T obj){
		if(callback == null) return;
		try {
			callback(obj);
		} catch(Exception ex) {
			Debug.LogException(ex);
		}
	}
	
	public static void Call<T,U> (this Action<T,U> a_callback, T a_obj1, U a_obj2){
		if (a_callback != null)
			a_callback (a_obj1, a_obj2);
	}
	
	public static void Call<T,U,Q> (this Action<T,U,Q> a_callback, T a_obj1, U a_obj2, Q a_obj3){
		if (a_callback != null)
			a_callback (a_obj1, a_obj2, a_obj3);
	}
}
