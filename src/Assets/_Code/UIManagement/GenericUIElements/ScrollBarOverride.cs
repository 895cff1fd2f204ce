/*
 * Keeps the Scrollbar value in step with the horizontal normalized position of a ScrollRect.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Scrollbar))]
public class ScrollBarOverride : MonoBehaviour
{
    [SerializeField]
    private ScrollRect scrollRect;

    private Scrollbar scrollbar;

    private void Awake()
    {
        scrollbar = GetComponent<Scrollbar>();

        // The listener is added once in Awake, and OnEnable syncs again because scrolling while
        // the object was disabled does not update the bar.
        scrollRect.onValueChanged.AddListener(UpdateValues);
    }

    private void OnEnable()
    {
        UpdateValues(scrollRect.normalizedPosition);
    }

    private void UpdateValues(Vector2 value)
    {
        scrollbar.value = value.x;
    }
}
