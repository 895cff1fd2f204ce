/*
 * Static helpers for easing, arcs, transforms, time text and random picks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Utils
{
    public static Vector3 SineTowards(Vector3 start, Vector3 end, float t, Vector3 direction, float amplitude)
    {
        // Sine is 0 at t 0 and at t 1, so the arc starts and ends on the straight line and bulges
        // by amplitude at t 0.5.
        return Vector3.Lerp(start, end, t) + direction * (Mathf.Sin(t * Mathf.PI) * amplitude);
    }

    public static void ResetLocalTransform(Component component)
    {
        component.transform.localPosition = Vector3.zero;
        component.transform.localRotation = Quaternion.identity;
        component.transform.localScale = Vector3.one;
    }

    public static float SmoothStep(float t)
    {
        t = Mathf.Clamp01(t);
        return t * t * (3f - 2f * t);
    }

    public static float SmootherStep(float t)
    {
        t = Mathf.Clamp01(t);
        return t * t * t * (t * (t * 6f - 15f) + 10f);
    }

    public static string SecondsToTimeString(float seconds)
    {
        // Whole minutes and zero-padded seconds: 125.7 gives "2:05".
        return ((int)seconds / 60) + ":" + ((int)seconds % 60).ToString("00");
    }

    public static int RandomRangeExcept(int min, int max, int except)
    {
        if (max - min <= 1)
            return min;

        int value = Random.Range(min, max - 1);
        // Values at or above except are shifted up by one: with min 0, max 5 and except 2, the
        // draw is 0 to 3 and 2 is never returned.
        return value >= except && except >= min ? value + 1 : value;
    }

    public static bool RoughlyEqual(float a, float b, float tolerance = 0.001f)
    {
        return Mathf.Abs(a - b) <= tolerance;
    }

    public static T GetRandomElement<T>(this IEnumerable<T> source)
    {
        List<T> list = source.ToList();
        // An empty source throws, because Random.Range(0, 0) gives index 0.
        return list[Random.Range(0, list.Count)];
    }
}
