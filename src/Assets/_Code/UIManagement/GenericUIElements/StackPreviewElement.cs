/*
 * An entry in the stack grid. Set loads the saved stats for one stack and fills in the label,
 * icons and best time. Each frame, Update tests whether the entry is in view. After more than 0.3
 * unscaled seconds in view, it renders a preview into a RenderTexture once. Leaving the view or
 * being disabled hides the preview and clears the generated flag, so the preview is rendered again
 * on return. Pressing play opens the unlock screen for locked stacks, shows demo information when
 * the demo lock is on, and otherwise starts the stack and logs analytics.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StackPreviewElement : MonoBehaviour, ISelectHandler
{
    public RawImage preview;
    public int StackId;

    public bool RandomizeId;

    public Text stackName;
    public Text bestTimeText;

    [SerializeField]
    private GameObject finishedIcon;

    [SerializeField]
    private GameObject rankedIcon;

    [SerializeField]
    private GameObject favouriteIcon;

    [SerializeField]
    private GameObject lockedParent;

    /// <summary>
    /// isOnScreen is this frame's view test; isVisible records that the entry has been in view
    /// since it last left, so the preview is unloaded only once per exit; isPreviewGenerated stops
    /// repeat renders.
    /// </summary>
    private bool isOnScreen;
    private bool isVisible;
    private bool isPreviewGenerated;

    private RectTransform parent;
    private Selectable selectable;

    public event Action<Transform> Selected;

    private float timeOnScreen;
    private RenderTexture renderTexture;
    private StackStats stackStats;

    private void Awake()
    {
        selectable = GetComponent<Selectable>();
    }

    /// <summary>
    /// Resets the preview and view state, so an element reused for another stack renders that
    /// stack's image. The label is 1-based, e.g. index 4 shows "#5".
    /// </summary>
    public void Set(int index)
    {
        isPreviewGenerated = false;

        StackId = index;

        stackName.text = "#" + (StackId + 1);

        stackStats = SingletonBehaviour<SaveManager>.Instance.GetSavedStackStats(index);

        SetIcons();

        if (stackStats.Finished)
        {
            bestTimeText.text = Utils.SecondsToTimeString(stackStats.BestTime);
        }
        else
        {
            // Unfinished stacks show a placeholder instead of a time.
            bestTimeText.text = "-:--";
        }

        isVisible = false;

        gameObject.SetActive(true);
    }

    private void SetIcons()
    {
        if (finishedIcon)
        {
            finishedIcon.SetActive(stackStats.Finished);
        }

        if (rankedIcon)
        {
            rankedIcon.SetActive(stackStats.Ranked);
        }

        if (favouriteIcon)
        {
            favouriteIcon.SetActive(stackStats.Favourite);
        }

        if (lockedParent)
        {
            // The lock overlay is shown only when the saved stats say the stack is not unlocked.
            lockedParent.SetActive(stackStats.Unlocked == false);
        }
    }

    private void CheckIfOnScreen()
    {
        if (PersistentSingleton<CameraScript>.Instance.IsUIPointInView(transform.position))
        {
            isOnScreen = true;
        }
        else
        {
            isOnScreen = false;
        }
    }

    public void OnButton_Play()
    {
        if (stackStats.Unlocked == false)
        {
            ShowUnlockScreen();
        }
        else
        {
            if (SingletonBehaviour<SaveManager>.Instance.DemoLocked)
            {
                PersistentSingleton<GameManager>.Instance.ShowDemoInformation(this.gameObject);
            }
            else
            {
                PersistentSingleton<GameManager>.Instance.StartStack(StackId);
                SingletonBehaviour<AnalyticsManager>.Instance.LogGameMode(AnalyticsManager.GameMode.StackSelection);

                SingletonBehaviour<AnalyticsManager>.Instance.LogStackSelected(StackId);
            }
        }
    }

    private void ShowUnlockScreen()
    {
        WatchAdToUnlockScreen unlockScreen = ScreenManager.GetScreen<WatchAdToUnlockScreen>();
        unlockScreen.SetStackToUnlock(StackId);
        unlockScreen.Show();
    }

    /// <summary>
    /// The size comes from the RawImage's rect, truncated to whole pixels. The texture is passed by
    /// ref so the generator can create or replace it, and that field is reused on later renders.
    /// </summary>
    private void SetPreviewImage()
    {
        if (isPreviewGenerated)
        {
            return;
        }

        Vector2Int imageSize = new Vector2Int((int)preview.GetComponent<RectTransform>().rect.width, (int)preview.GetComponent<RectTransform>().rect.height);

        StackPreview.Instance.GeneratePreview(StackId, imageSize.x, imageSize.y, ref renderTexture);

        preview.texture = renderTexture;

        preview.SetNativeSize();
        preview.enabled = true;

        isPreviewGenerated = true;
    }

    /// <summary>
    /// Uses unscaled time, so the 0.3 second wait still passes while the time scale is 0, e.g. in a
    /// paused menu.
    /// </summary>
    private void Update()
    {
       
		CheckIfOnScreen();

        if (isOnScreen)
        {
            timeOnScreen += Time.unscaledDeltaTime;

            if (!isVisible)
            {
                isVisible = true;
            }

            if (isVisible && timeOnScreen > 0.3f && !isPreviewGenerated)
            {
                SetPreviewImage();
            }
        }
        else
        {
            // Resetting the timer means a brief return to view must again last past 0.3 seconds
            // before a render.
            timeOnScreen = 0;

            if (isVisible)
            {
                UnloadTexture();

                isVisible = false;
            }
        }
        
    }

    private void OnDisable()
    {
        timeOnScreen = 0;

        // Disabling also hides the preview, so a re-enabled entry renders it again after its next
        // wait.
        UnloadTexture();
    }

    /// <summary>
    /// Only hides the image and marks it for regeneration; renderTexture is kept for the next
    /// GeneratePreview call to reuse.
    /// </summary>
    private void UnloadTexture()
    {
        preview.enabled = false;
        isPreviewGenerated = false;
    }

    private void SetNavigation(Selectable up, Selectable down, Selectable left, Selectable right)
    {
        var navigation = selectable.navigation;

        navigation.mode = Navigation.Mode.Explicit; ;
        navigation.selectOnUp = up;
        navigation.selectOnDown = down;
        navigation.selectOnLeft = left;
        navigation.selectOnRight = right;
        selectable.navigation = navigation;
    }

    /// <summary>
    /// Clears every earlier handler first, so only the given action is invoked on selection.
    /// </summary>
    public void SetOnSelectEvent(Action<Transform> action)
    {
        Selected = null;
        Selected += action;
    }

    /// <summary>
    /// Passes the parent transform to the handler and records this stack as the selection screen's
    /// current index.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        if (Selected != null)
        {
            Selected.Invoke(transform.parent);
        }

        ScreenManager.GetScreen<StackSelectionScreen>().CurrentSelectionIndex = StackId;
    }

    public void SetSelected()
    {
    }
}
