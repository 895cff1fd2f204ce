/*
 * Fires one animator trigger on each active child Animator that has it: first a real-time initial
 * delay, then a step delay after each trigger fired, so the children animate in turn. Starting
 * another trigger or cancelling stops the running sequence.
 */
using System.Collections;
using UnityEngine;

namespace MS
{
    public class UIDelayedActivator : MonoBehaviour
    {
        public void ActivateSubAnimators()
        {
            Play(UISettings.triggerActivate);
        }

        public void DeActivateSubAnimators()
        {
            Play(UISettings.triggerClose);
        }

        public void CancelAnimation()
        {
            StopAllCoroutines();
        }

        private void Play(string trigger)
        {
            StopAllCoroutines();

            if (gameObject.activeInHierarchy)
                StartCoroutine(TriggerSubAnimators(trigger));
        }

        private IEnumerator TriggerSubAnimators(string trigger)
        {
            yield return new WaitForSecondsRealtime(UISettings.initialDelay);

            Animator[] animators = GetComponentsInChildren<Animator>();

            foreach (Animator animator in animators)
            {
                // Skips destroyed animators, this object's own Animator and inactive ones. A child
                // without the trigger parameter is passed over without spending a step delay.
                if (animator == null || animator.gameObject == gameObject || !animator.isActiveAndEnabled)
                    continue;

                if (HelperFn.CheckIfParameterExists(animator.parameters, trigger))
                {
                    animator.SetTrigger(trigger);
                    yield return new WaitForSecondsRealtime(UISettings.stepDelay);
                }
            }
        }
    }
}
