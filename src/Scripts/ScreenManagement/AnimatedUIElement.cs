/*
 * Opens and closes a UI element through an Animator with open and closed states and a close
 * trigger, and uses a CanvasGroup to block input while not open. Show and Hide start coroutines
 * that follow the animation and set IsOpening and IsClosing. Kill ends everything at once and
 * deactivates the object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CanvasGroup))]
public class AnimatedUIElement : MonoBehaviour
{
    private Animator animator;
    private CanvasGroup canvasGroup;

    public Animator Animator { get { if (animator == null) animator = GetComponent<Animator> (); return animator; } set { animator = value; } }
    /// <summary>
    /// Adds a CanvasGroup when the object has none, so the property never returns null.
    /// </summary>
    public CanvasGroup CanvasGroup { get { if(canvasGroup == null) { canvasGroup = gameObject.GetComponent<CanvasGroup>(); if(canvasGroup == null) canvasGroup = gameObject.AddComponent<CanvasGroup>(); }; return canvasGroup; } }

    public bool IsClosing { get; private set; }
    public bool IsOpening { get; private set; }
    public bool IsTransitioning { get { return IsClosing || IsOpening; } }
    public bool IsVisible { get; private set; }

    public virtual void Awake()
    {
        Animator = GetComponent<Animator> ();
    }

    public virtual void Show()
    {
        if(IsOpening)
            return;

        StopAllAnimations();
        // Deactivating and reactivating restarts the object, so the open animation plays from the
        // start even if it was closing.
        CanvasGroup.gameObject.SetActive(false);
        CanvasGroup.gameObject.SetActive(true);
        CanvasGroup.interactable = true;
        CanvasGroup.blocksRaycasts = true;
        IsVisible = true;

        StartCoroutine(WaitForOpenAnimation());
    }

    public virtual void Hide()
    {
        // Coroutines cannot run on an inactive object, so an inactive element is killed at once
        // instead of animated.
        if(isActiveAndEnabled)
        {
            if(!IsClosing)
            {
                StopAllAnimations();
                IsClosing = true;
                CanvasGroup.interactable = false;
                CanvasGroup.blocksRaycasts = false;
                StartCoroutine(TriggerCloseAnimation());
            }
        }
        else
        {
            Kill();
        }
    }

    public void Kill()
    {
        StopAllAnimations();
        IsVisible = false;
        CanvasGroup.interactable = false;
        CanvasGroup.blocksRaycasts = false;
        CanvasGroup.gameObject.SetActive(false);
        IsClosing = false;
        IsOpening = false;
    }

    public void StopAllAnimations()
    {
        StopAllCoroutines();
        IsOpening = false;
        IsClosing = false;
    }

    private IEnumerator TriggerCloseAnimation()
    {
        if (Animator != null)
        {
            if (!Animator.GetBool ("close"))
            {
                Animator.SetTrigger ("close");
                // Kill runs only after layer 0 reaches the closed state.
                while (!Animator.GetCurrentAnimatorStateInfo (0).IsName ("closed"))
                {
                    yield return null;
                }
                Kill ();
            }
        }
        else
        {
            Kill ();
        }
    }

    private IEnumerator WaitForOpenAnimation()
    {
        if (Animator != null)
        {
            IsOpening = true;

            AnimatorStateInfo info;
            // The yield comes first so the Animator can update. IsOpening then stays true while
            // layer 0 is in the open state and no close is pending.
            do
            {
                yield return null;
                info = Animator.GetCurrentAnimatorStateInfo (0);
            } while (info.IsName ("open") && !Animator.GetBool ("close"));
        }
        IsOpening = false;
    }

    public virtual void SetBlock(bool value)
    {
        // Only interaction is blocked; raycasts and visibility stay as they are.
        CanvasGroup.interactable = !value;
    }
}
