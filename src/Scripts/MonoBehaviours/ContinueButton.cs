/*
 * Switches a button between its continue look and its other look, and picks text entry 1 for
 * continue and 0 otherwise when a replacer is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinueButton : MonoBehaviour
{
    [SerializeField]
    private GameObject continueState;
    [SerializeField]
    private GameObject otherState;
    [SerializeField]
    private NGTextReplacer textReplacer;

    public void SetContinueState(bool value)
    {
        continueState.SetActive(value);
        otherState.SetActive(!value);

        if(textReplacer)
            textReplacer.SwitchEntry(value ? 1 : 0);
    }
}
