/*
 * Animates the SpriteRenderer's color between startColor and endColor, shaped by the curve, once
 * every duration seconds, either back and forth or looping. Enabling the object restarts the
 * cycle.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteColorAnimator : MonoBehaviour
{
    [SerializeField]
    float duration = 1f;

    [SerializeField]
    bool pulse = true;

    [SerializeField]
    AnimationCurve animationCurve;

    [SerializeField]
    Color startColor = Color.white;

    [SerializeField]
    Color endColor = Color.black;

    float t = 0f;
    float timeValue = 0f;
    SpriteRenderer spriteRenderer;

    public void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        if (spriteRenderer == null)
            Debug.LogError("SpriteColorAnimator needs to be placed with SpriteRenderer.");
    }

    public void OnEnable()
    {
        timeValue = 0;
    }

    public void Update()
    {
        // Only logs; the division below still runs with the invalid duration.
        if (duration <= 0)
            Debug.LogError("SpriteColorAnimator duration cannot be equal or lower than 0");

        timeValue += (Time.deltaTime / duration);

        // With timeValue at 1.5, pulse gives 0.5 on the way back toward startColor, while loop
        // mode gives 0.5 on a fresh pass toward endColor.
        if (pulse)
            t = Mathf.PingPong(timeValue, 1f);
        else
            t = timeValue % 1f;

        spriteRenderer.color = Color.Lerp(startColor, endColor, animationCurve.Evaluate(t));
    }

}
