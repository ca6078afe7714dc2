/*
 * Singleton accessor that creates an empty GameObject carrying T when no instance exists.
 */
using UnityEngine;


public class SingletonBehaviour<T> : BaseSingletonBehaviour<T> where T: Component {
	public static T instance{
		get {
			if (GetInstance()==null && !IsDestroyed()){
				GameObject obj = new GameObject ();
				obj.AddComponent<T> ();
			}
			return GetInstance();
		}
	}
}
