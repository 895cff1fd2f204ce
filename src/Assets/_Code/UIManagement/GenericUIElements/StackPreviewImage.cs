/*
 * Shows a rendered preview in a RawImage, either of the stack at stackIndex or, with
 * showSavedStack, of the saved game in progress. Rendering waits for Update whenever it is
 * flagged, on enable or on a changed index. The flag stays set, so the render is retried every
 * frame, until the preview generator exists and the rect has a size. In saved-stack mode nothing
 * is rendered while no game can be continued.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class StackPreviewImage : MonoBehaviour
{
    public int StackIndex
    {
        get
        {
            return stackIndex;
        }
        // Setting the same index is ignored; a new index flags a render on the next Update.
        set
        {
            if (stackIndex == value)
            {
                return;
            }

            stackIndex = value;

            willRenderImage = true;
        }
    }

    [SerializeField]
    private bool showSavedStack;

    [SerializeField]
    private int stackIndex;

    private RawImage image;
    private RenderTexture renderTexture;

    private bool willRenderImage;

    private void Awake()
    {
        image = GetComponent<RawImage>();
    }

    private void OnEnable()
    {
        willRenderImage = true;
    }

    public void Update()
    {
        if (willRenderImage)
        {
            if (showSavedStack)
            {
                if (SingletonBehaviour<SaveManager>.Instance.CanContinueLastGame)
                {
                    SetPreviewImage(-1);
                }
            }
            else
            {
                SetPreviewImage(stackIndex);
            }
        }
    }

    /// <summary>
    /// An index of -1 selects the saved stack, and stackIndex is then overwritten with the saved
    /// stack's ID. Both early returns leave willRenderImage set, so a missing generator or a
    /// not-yet-laid-out rect, with width and height both 0, is retried next frame.
    /// </summary>
    private void SetPreviewImage(int index = -1)
    {
        bool lastStack = index == -1;

        if (StackPreview.Instance == null)
        {
            return;
        }

        Vector2Int imageSize = new Vector2Int((int)image.GetComponent<RectTransform>().rect.width, (int)image.GetComponent<RectTransform>().rect.height);

        if (imageSize == Vector2Int.zero)
        {
            return;
        }

        if (lastStack)
        {
            StackPreview.Instance.GeneratePreviewFromSave(imageSize.x, imageSize.y, ref renderTexture);
            stackIndex = SingletonBehaviour<SaveManager>.Instance.SavedStack.StackID;
        }
        else
        {
            StackPreview.Instance.GeneratePreview(index, imageSize.x, imageSize.y, ref renderTexture);
            stackIndex = index;
        }

        SetImage();

        willRenderImage = false;
    }

    private void SetImage()
    {
        image.texture = renderTexture;

        image.SetNativeSize();
        image.enabled = true;
    }
}
