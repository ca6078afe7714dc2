/*
 * Makes its GameObject survive scene loads, then removes only this component.
 */
using UnityEngine;

public class NotDestroyed : MonoBehaviour {
	void Awake () {
		DontDestroyOnLoad (gameObject);
		Destroy (this);
	}
}
