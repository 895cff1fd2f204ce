/*
 * Shows exactly one of the listed objects at a time and keeps its index as CurrentState.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultistateToggle : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> states;

    public int CurrentState { get; private set; }

    public void NextState()
    {
        // Wraps around, e.g. with 3 states, 2 becomes 0; an empty list throws
        // DivideByZeroException.
        CurrentState = (CurrentState + 1) % states.Count;

        SetState(CurrentState);
    }

    /// <summary>
    /// The index is not range checked: a value outside the list is stored and every state is
    /// switched off.
    /// </summary>
    public void SetState(int index)
    {
        CurrentState = index;

        for (int i = 0; i < states.Count; i++)
        {
            if (i == CurrentState)
            {
                states[i].SetActive(true);
            }
            else
            {
                states[i].SetActive(false);
            }
        }
    }
}
