/*
 * Each frame, moves, tilts and scales the object with Perlin noise sampled along time. Each amount
 * is noise minus 0.5 times its setting, and the axes read different noise coordinates. For
 * example, noise 0.55 with randomScale 10 gives a scale of 1 − 0.05 × 10 = 0.5.
 */
using UnityEngine;

public class RandomMovement : MonoBehaviour {
    public float randomMovementRadius = 5.0f;
    public float randomMovementSpeed = 1.0f;
    public float randomRotationDeltaAngle = 10.0f;
    public float randomrotationtSpeed = 1.0f;
    public float randomScale = 10.0f;
    public float randomScaleSpeed = 1.0f;

    private void Update() {
        transform.localPosition = new Vector3((Mathf.PerlinNoise(0.5f, Time.time * randomMovementSpeed) - 0.5f) * randomMovementRadius,
                (Mathf.PerlinNoise(Time.time * randomMovementSpeed, 0.5f) - 0.5f) * randomMovementRadius,
                (Mathf.PerlinNoise(1, Time.time * randomMovementSpeed) - 0.5f) * randomMovementRadius);

        transform.rotation = Quaternion.AngleAxis((Mathf.PerlinNoise(0.5f, Time.time * randomrotationtSpeed) - 0.5f) *
                randomRotationDeltaAngle, transform.forward);

        var scaleFactor = 1.0f - (Mathf.PerlinNoise(0.5f, Time.time * randomScaleSpeed) - 0.5f) * randomScale;
        transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
    }
}
