/*
 * Shows a snapshot of the scene as a UI background and fades it in or out as the GameManager state
 * changes. Update reacts to state changes and asks for a snapshot if none was taken this frame.
 * Change swaps in a new texture over a copy of the old one that SetPrevious keeps on a second
 * image, and FinishFade jumps a running swap to its end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BackgroundSnapshot : MonoBehaviour
{
    [SerializeField]
    private RawImage currentImage;
    [SerializeField]
    private RawImage previousImage;
    private float victoryDelay = 3.0f;

    private bool fading;
    private bool initialized;
    private GameManager.GameState previousState;
    private float victoryDelayTimer;
    private CanvasGroup canvasGroup;
    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private RenderTexture previousTexture;
    private bool cancel;
    private bool isTransitioning;

    public void FinishFade(RenderTexture texture)
    {
        // Does nothing unless a swap is running; StopAllCoroutines also halts any running Fade.
        if(isTransitioning)
        {
            SetPrevious(texture);
            StopAllCoroutines();
            currentImage.color = new Color(1, 1, 1, 1);
            isTransitioning = false;
        }
    }

    public void Change(RenderTexture texture, bool immidiate)
        {
        if(immidiate)
        {
            currentImage.texture = texture;
            currentImage.color = new Color(1, 1, 1, 1);
            SetPrevious(texture);
        }
        else
        {
            StartCoroutine(ChangeCourotine(texture));
                }
            }

    private IEnumerator ChangeCourotine(RenderTexture texture)
    {
        isTransitioning = true;

        currentImage.texture = texture;
        currentImage.color = new Color(1, 1, 1, 0);
        float t = 0.0f;
        float duration = 0.25f;
        Color color = new Color(1, 1, 1, 0);
        // t advances with unscaled time over 0.25 s, so the swap runs even while time is paused;
        // at 60 fps it takes about 16 frames.
        while (t <= 1.0f)
        {
            color.a = t;
            currentImage.color = color;
            yield return null;
            t+= Time.unscaledDeltaTime / duration;
        }
        color.a = 1.0f;
        currentImage.color = color;
        SetPrevious(texture);
        isTransitioning = false;
}

    public void SetPrevious(RenderTexture texture)
    {
        // The copy target is reallocated only when missing or sized differently from the new
        // texture, since the copy needs matching dimensions.
        if(previousTexture == null || previousTexture.width != texture.width || previousTexture.height != texture.height)
        {
            if(previousTexture != null)
                previousTexture.Release();
            previousTexture = new RenderTexture(texture);
            previousTexture.Create();
        }

        // Copies what currentImage shows now, so the previous image holds the latest snapshot
        // beneath the next swap.
        Graphics.CopyTexture(currentImage.texture, previousTexture);
        previousImage.texture = previousTexture;
        previousImage.color = new Color(1, 1, 1, 1);
    }

    void Update()
    {
        if(PersistentSingleton<GameManager>.Instance.CurrentGameState != previousState || !initialized)
        {
            // Entering VICTORY is delayed by 3 s of unscaled time; each early return leaves
            // previousState unchanged, so the check repeats every frame until the timer passes the
            // delay.
            if(PersistentSingleton<GameManager>.Instance.CurrentGameState == GameManager.GameState.VICTORY)
            {
                victoryDelayTimer += Time.unscaledDeltaTime;
                if (victoryDelayTimer < victoryDelay)
                    return;
            }
            else
            {
                victoryDelayTimer = 0;
            }
            if (!PersistentSingleton<CameraScript>.Instance.CurrentFrameSnapshotTaken)
                PersistentSingleton<GameManager>.Instance.CreateBackgroundSnapshot(true);
           

            initialized = true;
            previousState = PersistentSingleton<GameManager>.Instance.CurrentGameState;

            // Ends any fade or texture swap still running before the new fade starts.
            StopAllCoroutines();
            if(PersistentSingleton<GameManager>.Instance.CurrentGameState == GameManager.GameState.INGAME)
            {
                if(currentImage.enabled)
                    StartCoroutine(Fade(1, 0));
            }
            else
            {
                if(!currentImage.enabled || canvasGroup.alpha < 1)
                    StartCoroutine(Fade(0, 1));
            }
        }
    }

    private IEnumerator Fade(float from, float to)
    {
        currentImage.enabled = true;
        fading = true;
        float t = 0.0f;
        float duration = 0.5f;
        canvasGroup.alpha = from;

        // One frame plus 0.1 s realtime pass at the start alpha before the 0.5 s eased change
        // begins.
        yield return null;
        yield return new WaitForSecondsRealtime(0.1f);
        while(t <= 1.0f)
        {
            t += Time.unscaledDeltaTime / duration;

            canvasGroup.alpha = Mathf.Lerp(from, to, Utils.SmootherStep(t));

            yield return null;
        }
        canvasGroup.alpha = to;

        // A full fade-out also disables the image, which Update checks to tell whether the
        // background is showing.
        if(to == 0)
            currentImage.enabled = false;
        fading = false;
        
    }
}
