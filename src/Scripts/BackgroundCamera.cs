/*
 * Keeps a background orthographic camera centered on MainCamera's x and y at its own depth, and
 * changes its size by one twentieth of the main camera's zoom change, so zooming out from 8 to 12
 * grows it by 0.2.
 */
using UnityEngine;

public class BackgroundCamera : MonoBehaviour {
    public Camera MainCamera;

    private Camera BGCamera;
    private float  startSizeBackground;
    private float  startSizeMain;

    private Vector3 lastMousePosition;

    private void Start() {
        BGCamera = GetComponent<Camera>();
        startSizeBackground = BGCamera.orthographicSize;
        startSizeMain = MainCamera.orthographicSize;
    }

    private void Update() {
        transform.position = new Vector3(MainCamera.transform.position.x, MainCamera.transform.position.y, transform.position.z);

        BGCamera.orthographicSize = startSizeBackground - ((startSizeMain - MainCamera.orthographicSize) / 20.0f);
    }
}
