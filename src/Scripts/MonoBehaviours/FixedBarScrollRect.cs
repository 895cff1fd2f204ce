/*
 * A ScrollRect that keeps its horizontal scrollbar handle from getting too small and scrolls by
 * itself to keep the navigated selection in view. NavigationSnap turns a selection change into a
 * target position and eases toward it, dragging suspends the easing, and LateUpdate and Rebuild
 * resize the handle after the base call.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FixedBarScrollRect : ScrollRect
{
    private float verticalScrollbarHandlerSize;
    private float horizontalScrollbarHandlerSize;
    private float minScrollSize = 0.1f;
    private float scaleBounce;
    private bool isDragging;

    private UnityEngine.Rect viewportRect;
    private UnityEngine.Rect selectionRect;

    private UnityEngine.GameObject currentSelection;
    private UnityEngine.GameObject previousSelection;

    /// <summary>
    /// Position the snap eases toward; previousNormalizedPosition holds the value the snap last
    /// wrote, so any other change to the position can be noticed.
    /// </summary>
    private float targetNormalizedPosition;
    private float previousNormalizedPosition;

    void Update()
    {
        NavigationSnap();
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        OverrideBarSize();
    }

    private void NavigationSnap()
    {
        if(EventSystem.current == null)
        {
            if(UnityEngine.Application.isPlaying)
                UnityEngine.Debug.Log("event system is null");
            return;
        }
        if(currentSelection != EventSystem.current.currentSelectedGameObject)
        {
            previousSelection = currentSelection;
            currentSelection = EventSystem.current.currentSelectedGameObject;
        
            // Only a move between two selected objects starts a snap, so the first selection after
            // nothing was selected does not scroll.
            if(currentSelection != null && previousSelection != null && currentSelection != previousSelection)
            {
                viewportRect = GetComponent<UnityEngine.RectTransform>().rect;

                UnityEngine.Transform trans = currentSelection.transform;

                if(trans.IsChildOf(transform))
                {
                    // Select parent transform, if not a direct child of the content
                    if(trans.parent != content)
                    {
                        trans = trans.parent;
                    }

                    selectionRect = trans.GetComponent<UnityEngine.RectTransform>().rect;

                    // Scroll left
                    if (trans.localPosition.x < -(content.anchoredPosition.x - selectionRect.width * 1.5f))
                    {
                        // Puts the element one and a half widths from the left edge; e.g. content
                        // 2000, viewport 800, element 100 wide at x 500 gives (500 - 150) / 1200 ≈
                        // 0.29. Zeroing velocity keeps inertia from pulling against the snap.
                        float normPos = (trans.localPosition.x - selectionRect.width * 1.5f) / (content.rect.width - viewportRect.width);
                        targetNormalizedPosition = UnityEngine.Mathf.Clamp01(normPos);
                        velocity = UnityEngine.Vector2.zero;
                        previousNormalizedPosition = horizontalNormalizedPosition;
                    }
                    // Scroll right
                    if (trans.localPosition.x > -(content.anchoredPosition.x - viewportRect.width + selectionRect.width * 1.5f))
                    {
                        // Mirror of the left case; with the same sizes and x 1500 the target is
                        // (1500 - 800 + 150) / 1200 ≈ 0.71.
                        float normPos = (trans.localPosition.x - viewportRect.width + selectionRect.width * 1.5f) / (content.rect.width - viewportRect.width);
                        targetNormalizedPosition = UnityEngine.Mathf.Clamp01(normPos);
                        velocity = UnityEngine.Vector2.zero;
                        previousNormalizedPosition = horizontalNormalizedPosition;
                    }
                }
            }
        }

        // The snap advances only while the position still equals what it wrote last frame; a drag,
        // wheel or inertia moves it elsewhere, and the target is then reset to the current
        // position, ending the snap. Each frame closes deltaTime × 5 of the gap.
        if(!isDragging && Utils.RoughlyEqual(horizontalNormalizedPosition, previousNormalizedPosition))
        {            
            horizontalNormalizedPosition = UnityEngine.Mathf.Lerp(horizontalNormalizedPosition, targetNormalizedPosition, UnityEngine.Time.deltaTime * 5);
            previousNormalizedPosition = horizontalNormalizedPosition;
        }
        else
        {
            targetNormalizedPosition = horizontalNormalizedPosition;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void Rebuild(UnityEngine.UI.CanvasUpdate executing)
    {
        base.Rebuild(executing);

        OverrideBarSize();
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        isDragging = true;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
    }


    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        isDragging = false;
    }

    private void OverrideBarSize()
    {
        // Below the minimum the handle is raised to 0.1, then shrunk by the square of scaleBounce
        // while overscrolled; e.g. at -0.1 scaleBounce is 0.95 and the size becomes about 0.09,
        // and since overscroll is capped at 0.2 it never drops below 0.081.
        if (horizontalScrollbar && horizontalScrollbar.size < minScrollSize)
        {
            horizontalScrollbar.size = UnityEngine.Mathf.Clamp(horizontalScrollbar.size, minScrollSize, UnityEngine.Mathf.Infinity);
            if (horizontalNormalizedPosition < 0)
            {
                scaleBounce = 1 + UnityEngine.Mathf.Clamp(horizontalNormalizedPosition, -0.2f, 0f) / 2;
                horizontalScrollbar.size *= scaleBounce * scaleBounce;
                horizontalScrollbar.size = UnityEngine.Mathf.Clamp(horizontalScrollbar.size, minScrollSize / 2, UnityEngine.Mathf.Infinity);
            }
            else if (horizontalNormalizedPosition > 1)
            {
                scaleBounce = 1 - UnityEngine.Mathf.Clamp(horizontalNormalizedPosition - 1, 0, 0.2f) / 2;
                horizontalScrollbar.size *= scaleBounce * scaleBounce;
                horizontalScrollbar.size = UnityEngine.Mathf.Clamp(horizontalScrollbar.size, minScrollSize / 2, UnityEngine.Mathf.Infinity);
            }
        }
    }
}
