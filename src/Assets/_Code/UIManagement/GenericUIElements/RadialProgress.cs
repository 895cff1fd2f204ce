using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives a radial fill Image from a 0 to 1 value, leaving a gap of cutoffAngle degrees at each end
/// of the circle. One knob is turned to the end of the fill, and an optional second knob marks its
/// start. Setting Value or editing fields in the inspector, through OnValidate, runs Refresh.
/// </summary>
public class RadialProgress : MonoBehaviour
{
    [SerializeField]
    private Image fillImage;

    [SerializeField]
    private GameObject rotatedIndicator;

    [SerializeField]
    private GameObject startIndicator;

    [SerializeField]
    private bool hideKnobOnZero;

    [SerializeField]
    private bool hideFillOnZero;

    [SerializeField]
    [Range(0, 180)]
    private float cutoffAngle;

    [SerializeField]
    [Range(0, 1)]
    private float value;
    public float Value
    {
        get
        {
            return value;
        }
        set
        {
            this.value = value;

            Refresh();
        }
    }

    private float maxValue = 1;
    private float minValue;
    
    private Vector3 endRotation;
    private Vector3 startRotation;

    [ExecuteInEditMode]
    private void OnValidate()
    {
        Refresh();
    }

    /// <summary>
    /// Maps value into [cutoff/360, 1 - cutoff/360], e.g. a cutoff of 45 gives 0.125 to 0.875, so 0
    /// fills 0.125, 0.5 fills 0.5 and 1 fills 0.875. With hideFillOnZero, a value of 0 sets the
    /// fill to 0 after the knobs are placed, so the knob still sits at the start angle.
    /// </summary>
    private void Refresh()
    {
        minValue = cutoffAngle / 360;
        maxValue = 1 - minValue;
        fillImage.fillAmount = Mathf.Lerp(minValue, maxValue, value);

        if (rotatedIndicator)
        {
            RotateIndicator();
        }

        if (this.value == 0 && hideFillOnZero)
        {
            fillImage.fillAmount = 0;
        }
    }

    /// <summary>
    /// Turns the fill fraction into degrees, then offsets them by the fill origin (Bottom +180,
    /// Right -90, Top 0, Left +90) and negates them for clockwise fills. For example, cutoff 45,
    /// value 0.5, origin Bottom and clockwise give an end angle of -(180+180) = -360 and a start
    /// angle of -(45+180) = -225.
    /// </summary>
    private void RotateIndicator()
    {
        endRotation.z = Mathf.Lerp(minValue, maxValue, value) * 360;
        startRotation.z = (minValue) * 360;

        switch ((Image.Origin360) fillImage.fillOrigin)
        {
            case Image.Origin360.Bottom:
                endRotation.z += 180;
                startRotation.z += 180;
                break;
            case Image.Origin360.Right:
                endRotation.z -= 90;
                startRotation.z -= 90;
                break;
            case Image.Origin360.Top:
                endRotation.z += 0;
                startRotation.z += 0;
                break;
            case Image.Origin360.Left:
                endRotation.z += 90;
                startRotation.z += 90;
                break;
            default:
                break;
        }

        if (fillImage.fillClockwise)
        {
            endRotation.z = -endRotation.z;
            startRotation.z = -startRotation.z;
        }

        if (startIndicator)
        {
            startIndicator.transform.eulerAngles = startRotation;
            // Both knobs are hidden only when the value is exactly 0 and hideKnobOnZero is set.
            startIndicator.SetActive(this.value > 0 || !hideKnobOnZero);
        }

        rotatedIndicator.transform.eulerAngles = endRotation;
        rotatedIndicator.SetActive(this.value > 0 || !hideKnobOnZero);
    }
}
