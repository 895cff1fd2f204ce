/*
 * Deactivates its own GameObject as soon as the component wakes.
 */
using UnityEngine;

public class tempAutoTurnOffGameObject : MonoBehaviour {
	void Awake () {
        gameObject.SetActive(false);
    }
}
