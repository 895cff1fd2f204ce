/*
 * Each frame, sets rotation to rotationSpeed times Time.time degrees about axis.
 */
using UnityEngine;

public class tempRotation : MonoBehaviour {
    public Vector3 axis = Vector3.zero;
    public float rotationSpeed = 1f;
	void Update () {
        transform.rotation = Quaternion.AngleAxis(rotationSpeed * Time.time, axis);
    }
}
