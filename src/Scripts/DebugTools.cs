/*
 * In debug builds only, maps keys to test shortcuts. S toggles quarter speed, D toggles triple
 * speed, and 1 removes a pair once per press. Holding 2 shuffles every frame, holding 3 removes
 * pairs every frame, and Tab cycles the language.
 */
using UnityEngine;

public class DebugTools : MonoBehaviour {
    private void Update() {
        if (Debug.isDebugBuild) {
            if (Input.GetKeyDown(KeyCode.S)) {
                // At time scale 0, S leaves the game paused, while D sets it to 3 because 0 is
                // below 3.
                if (Time.timeScale > 0.25f) {
                    Time.timeScale = 0.25f;
                } else if (Time.timeScale != 0) {
                    Time.timeScale = 1.0f;
                }
            }

            if (Input.GetKeyDown(KeyCode.D)) {
                if (Time.timeScale < 3.0f) {
                    Time.timeScale = 3.0f;
                } else if (Time.timeScale != 0) {
                    Time.timeScale = 1.0f;
                }
            }

            if (Input.GetKeyDown(KeyCode.Alpha1)) {
                Stack.Instance.AutoRemovePair();
            }

            if (Input.GetKey(KeyCode.Alpha2)) {
                Stack.Instance.Shuffle();
            }

            if (Input.GetKey(KeyCode.Alpha3)) {
                Stack.Instance.AutoRemovePair();
            }

            // DEBUG - Change Language
            if (Input.GetKeyDown(KeyCode.Tab)) {
                // Steps the language value by one and wraps from 5 back to 0.
                SheetManager.CurrentLanguage = (Language)(((int)SheetManager.CurrentLanguage + 1) % 6);
            }
        }
    }
}
