/*
 * Holds a selector from StackSelectionScreen only while its position is in camera view. It hands
 * the selector back when it leaves view, when it is disabled, or when it is given a new index.
 */
using UnityEngine;

public class Placeholder : MonoBehaviour
{
    private int index;
    private StackPreviewElement selector;

    public void Initialize(int index)
    {
        ReleaseSelector();
        this.index = index;
    }

    private void Update()
    {
        bool inView = PersistentSingleton<CameraScript>.Instance.IsUIPointInView(transform.position);

        if (inView && selector == null)
            selector = ScreenManager.GetScreen<StackSelectionScreen>().EnableSelector(index);
        else if (!inView)
            ReleaseSelector();
    }

    private void OnDisable()
    {
        ReleaseSelector();
    }

    private void ReleaseSelector()
    {
        if (selector != null)
        {
            ScreenManager.GetScreen<StackSelectionScreen>().DisableSelector(selector);
            selector = null;
        }
    }
}
