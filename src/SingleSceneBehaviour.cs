using UnityEngine;

public class SingleSceneBehaviour<T> : MonoBehaviour where T : Component {
	private static T s_Instance;
	public static  T instance { get { return s_Instance; } }

	protected virtual void init() { }
	protected virtual void clear() { }
	
	protected void Awake() {
		var instance = this as T;
		// A later instance overwrites the earlier one; no duplicate is destroyed.
		s_Instance = instance;
		init();
	}

	protected void OnDestroy() {
		clear();
		// Only the instance in use is forgotten; a replaced earlier one leaves it in place.
		if(s_Instance == this)
			s_Instance = null;
	}
}
