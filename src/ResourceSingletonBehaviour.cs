/*
 * Singleton accessor that, when no instance exists, instantiates a prefab loaded from Resources
 * under the type's exact name and gives the copy that name.
 */
using UnityEngine;


public class ResourceSingletonBehaviour<T> : BaseSingletonBehaviour<T> where T: Component {
	public static T instance{
		get {
			if (GetInstance()==null && !IsDestroyed()){
				string name = typeof(T).Name;
				GameObject obj = Resources.Load<GameObject>(name);
				T comp = obj.GetComponent<T>();
				GameObject copy = (GameObject) GameObject.Instantiate (obj);
				copy.name = name;
			}
			return GetInstance();
		}
	}
}
