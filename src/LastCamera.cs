/*
 * Sets its own camera one depth above the deepest camera found, on its first Update and after
 * level loads; for example, other depths 0 and 2 with its own at 1 give 3.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class LastCamera : MonoBehaviour {

	void Update () {
		updateDepth ();
		enabled = false;
	}

	void OnLevelWasLoaded () {
		updateDepth ();
	}

	void updateDepth () {
		Camera[] allCameras = FindObjectsOfType(typeof(Camera)) as Camera[];
		float maxDepth = float.MinValue;
		for(int i = 0; i < allCameras.Length; i++) {
			if(allCameras[i].depth > maxDepth) {
				maxDepth = allCameras[i].depth;
			}
		}
		if(!Mathf.Approximately(maxDepth, GetComponent<Camera>().depth)) {
			GetComponent<Camera>().depth = maxDepth + 1;
		}
	}
}
