/*
 * Screen type with no behaviour beyond UIScreen itself.
 */
using UnityEngine;

public class ProcessingScreen : UIScreen {
    public ProcessingScreen() {
    }
}
