/*
 * Activates each assigned object on wake, skipping empty slots, then removes only this component.
 */
using UnityEngine;

public class GameObjectActivator : MonoBehaviour {
    public GameObject[] ObjectsToActivate;
    
    private void Awake() {
        for (int i = 0; i < ObjectsToActivate.Length; ++i) {
            if (ObjectsToActivate[i] != null) {
                ObjectsToActivate[i].SetActive(true);
            }
        }
        Destroy(this);
    }
}
