/*
 * A persistent singleton that drives the main orthographic camera during play and renders a
 * blurred background snapshot. Each LateUpdate while the game state is INGAME, it reads zoom from
 * the scroll wheel, the zoom buttons and pinch, and reads panning from mouse drags or
 * BoardInputManager drags. It then keeps the tile pointer on screen, clamps the pan to padded
 * stack bounds, and adapts the zoom limit so the stack fits. Finally it snaps or eases the camera
 * to the target. The zoom and pan steps pass intermediate values through the shared fields
 * tempPosition, CameraRect, stackBounds and dynamicMaxSize, so their order in LateUpdate matters.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

public class CameraScript : PersistentSingleton<CameraScript> {
    public Camera                 MainCamera;
    public Camera                 BackgroundCamera;
    public Camera                 UICamera;

    private Vector3               lastMousePosition;

    public const float            CAMERA_SIZE_MIN = 4.0f;
    public const float            CAMERA_SIZE_MAX = 12.0f;

    private Vector3               originalPosition;
    private float                 originalSize;
    private Blur                  blurScript;

    public RenderTexture          BackgroundRenderTexture;
    public BackgroundSnapshot     BackgroundSnapshot;
    public Rect                   CameraRect { get; private set; }
    private Rect                  stackBounds;
    /// <summary>
    /// Upper zoom limit that DynamicZoom recomputes to fit the padded stack. Player zoom input
    /// clamps against it rather than CAMERA_SIZE_MAX.
    /// </summary>
    private float                 dynamicMaxSize = CAMERA_SIZE_MAX;

    /// <summary>
    /// Cleared in Update and set by RenderBackgroundSnapshot, so it reports whether a snapshot was
    /// taken since this frame's Update.
    /// </summary>
    public bool                   CurrentFrameSnapshotTaken { get; private set; }

    private bool                  dragging;

    /// <summary>
    /// Set during a frame in which scroll, the zoom buttons or pinch changed the size; LateUpdate
    /// uses it to decide when to record lastPlayerZoom.
    /// </summary>
    public bool                   zoomChangedByPlayer = true;
    public bool                   NavigationOnlyMode;

    public Vector3                newTargetPosition;
    public float                  lastPlayerZoom;
    /// <summary>
    /// -1, 0 or 1 from ZoomIn and ZoomOut, consumed and reset by the next in-game LateUpdate.
    /// </summary>
    private int                   zoomPressed;

    private Vector3               tempPosition;
    private Vector3               savedPosition;
    private Vector3               startMousePosition;
    private Vector2               tempVector2;

    /// <summary>
    /// Captures the starting position and size that ResetPosition restores.
    /// </summary>
    public override void Awake() {
        base.Awake();
        originalPosition = MainCamera.transform.position;
        originalSize = MainCamera.orthographicSize;
    }

    private void Start() {
        blurScript = MainCamera.GetComponent<Blur>();
    }

    private void Update() {
        CurrentFrameSnapshotTaken = false;
    }

    private void LateUpdate() {
        newTargetPosition = MainCamera.transform.position;

        dragging = false;

        if (PersistentSingleton<GameManager>.Instance.CurrentGameState == GameManager.GameState.INGAME) {
            zoomChangedByPlayer = (Input.mouseScrollDelta.y != 0.0f);

            // One scroll notch up (delta 1) shrinks the size by 0.2, which zooms in.
            MainCamera.orthographicSize = Mathf.Clamp(MainCamera.orthographicSize - Input.mouseScrollDelta.y / 5.0f,
                    CAMERA_SIZE_MIN, dynamicMaxSize);

            // Button zoom scales with frame time: at 60 fps one press changes the size by 12/60 =
            // 0.2.
            if (zoomPressed != 0) {
                MainCamera.orthographicSize =
                    Mathf.Clamp(MainCamera.orthographicSize + zoomPressed * Time.deltaTime * CAMERA_SIZE_MAX, CAMERA_SIZE_MIN,
                        dynamicMaxSize);
            }

            zoomChangedByPlayer = zoomChangedByPlayer || zoomPressed != 0;
            zoomPressed = 0;

            if (Input.GetMouseButtonDown(0)) {
                startMousePosition = Input.mousePosition;
            }

            // Mouse panning starts only after the cursor moves more than 20 pixels from the press
            // point. The camera moves opposite to the cursor: 100 pixels at size 10 shifts it 5
            // world units.
            if (Input.GetMouseButton(0) && Vector3.Distance(startMousePosition, Input.mousePosition) > 20.0f) {
                newTargetPosition += (lastMousePosition - Input.mousePosition) / 20.0f * MainCamera.orthographicSize / 10.0f;

                dragging = true;
                BoardInputManager.Instance.TilePointer.Enable(false);
            }

            // DragDelta is negated and scaled by the view's world height (2 × size) and width
            // (times aspect), so the board follows the finger.
            if (BoardInputManager.Instance.Dragging) {
                var v = -BoardInputManager.Instance.DragDelta;
                v.y *= MainCamera.orthographicSize * 2;
                v.x *= MainCamera.orthographicSize * 2 * MainCamera.aspect;
                v.z = 0.0f;
                newTargetPosition += v;

                dragging = true;
                BoardInputManager.Instance.TilePointer.Enable(false);
            }
            
            // Pinch changes the size in proportion to the current size.
            var tempZoom = Mathf.Clamp(
                MainCamera.orthographicSize + BoardInputManager.Instance.PinchDelta *
                MainCamera.orthographicSize, CAMERA_SIZE_MIN, dynamicMaxSize);

            zoomChangedByPlayer = zoomChangedByPlayer || !(MainCamera.orthographicSize == tempZoom);
            MainCamera.orthographicSize = tempZoom;

            // When the view doesn't cover the padded stack in some dimension, the target shifts to
            // keep the active tile pointer inside the screen margins.
            if (!dragging && BoardInputManager.Instance.TilePointer.Active) {
                if (CameraRect.width <= stackBounds.width || CameraRect.height <= stackBounds.height) {
                    tempPosition = BoardInputManager.Instance.TilePointer.transform.position;
                    savedPosition = newTargetPosition;
                    newTargetPosition = GetDraggingCorrection(tempPosition);
                }
            }

            // The bounds are measured with the camera briefly moved to the target and then put
            // back, so PanClamp and DynamicZoom work on where the camera is heading.
            savedPosition = MainCamera.transform.position;
            MainCamera.transform.position = newTargetPosition;
            CameraRect = GetCameraBounds();
            stackBounds = GetStackBounds();
            MainCamera.transform.position = savedPosition;

            tempPosition = newTargetPosition;

            // lastPlayerZoom is 0 after ResetPosition, so the first frame records the current size
            // as the player's zoom.
            if (zoomChangedByPlayer || lastPlayerZoom == 0.0f) {
                zoomChangedByPlayer = true;
                lastPlayerZoom = MainCamera.orthographicSize;
            }

            PanClamp();

            if (!PersistentSingleton<GameManager>.Instance.IsTutorial) {
                DynamicZoom();
            } else {
                // The tutorial sizes the camera from the screen ratio: 1920×1080 gives 8 ×
                // 1080/1920 = 4.5, while a portrait 1080×1920 gives about 14.2, clamped to 12.
                MainCamera.orthographicSize = 8.0f * ((float)Screen.height / (float)Screen.width);
                MainCamera.orthographicSize =
                    Mathf.Clamp(MainCamera.orthographicSize, CAMERA_SIZE_MIN, CAMERA_SIZE_MAX);
            }

            newTargetPosition = tempPosition;

            lastMousePosition = Input.mousePosition;

            // Drags move the camera straight to the target; otherwise it eases toward it, twice as
            // fast while the tile pointer moves.
            if (dragging) {
                MainCamera.transform.position = newTargetPosition;
            } else if (BoardInputManager.Instance.IsTilePointerMoving) {
                MainCamera.transform.position =
                    Vector3.Lerp(MainCamera.transform.position, newTargetPosition, Time.deltaTime * 6.0f);
            } else {
                MainCamera.transform.position =
                    Vector3.Lerp(MainCamera.transform.position, newTargetPosition, Time.deltaTime * 3.0f);
            }

            CameraRect = GetCameraBounds();
            zoomChangedByPlayer = false;
        }
    }

    public void ZoomIn() {
        zoomPressed = -1;
    }

    public void ZoomOut() {
        zoomPressed = 1;
    }

    public void Recenter() {
        ResetPosition();
    }

    /// <summary>
    /// Pads the stack's dynamic bounds by 2.5500002 on each side horizontally and by 1.5
    /// vertically.
    /// </summary>
    private Rect GetStackBounds() {
        var ret = Stack.Instance.DynamicBounds;
        ret.xMin -= 2.5500002f;
        ret.xMax += 2.5500002f;
        ret.yMin -= 1.5f;
        ret.yMax += 1.5f;

        return ret;
    }

    private Rect GetStaticStackBounds() {
        var ret = Stack.Instance.StaticBounds;
        ret.xMin -= 2.5500002f;
        ret.xMax += 2.5500002f;
        ret.yMin -= 1.5f;
        ret.yMax += 1.5f;

        return ret;
    }

    /// <summary>
    /// Reads tempPosition and CameraRect as the caller left them. In a dimension where the view
    /// isn't larger than the stack, at least clampSize of the view must overlap the stack.
    /// clampSize runs from the full view size at CAMERA_SIZE_MIN down to 0 at dynamicMaxSize, so a
    /// view 10 wide halfway through that range keeps 5 units over the stack. Where the view is
    /// larger, the camera is centered on the stack.
    /// </summary>
    private void PanClamp() {
        var clampSize = 0.0f;

        var newPos = tempPosition;

        if (CameraRect.width <= stackBounds.width) {
            clampSize = CameraRect.width * (1.0f - Mathf.InverseLerp(CAMERA_SIZE_MIN, dynamicMaxSize, MainCamera.orthographicSize));

            if (CameraRect.xMin > stackBounds.xMax - clampSize) {
                newPos.x = stackBounds.xMax - clampSize + CameraRect.width / 2.0f;
            }

            if (CameraRect.xMax < stackBounds.xMin + clampSize) {
                newPos.x = stackBounds.xMin + clampSize - CameraRect.width / 2.0f;
            }
        } else {
            newPos.x = stackBounds.center.x;
        }

        if (CameraRect.height <= stackBounds.height) {
            clampSize = CameraRect.height * (1.0f - Mathf.InverseLerp(CAMERA_SIZE_MIN, dynamicMaxSize, MainCamera.orthographicSize));

            if (CameraRect.yMin > stackBounds.yMax - clampSize) {
                newPos.y = stackBounds.yMax - clampSize + CameraRect.height / 2.0f;
            }

            if (CameraRect.yMax < stackBounds.yMin + clampSize) {
                newPos.y = stackBounds.yMin + clampSize - CameraRect.height / 2.0f;
            }
        } else {
            newPos.y = stackBounds.center.y;
        }

        tempPosition = newPos;
    }

    /// <summary>
    /// heightFit is the size that shows the whole padded stack, clamped to 4..12: a 20×10 stack in
    /// a 16:9 view needs max(10/2, 20 × 0.5625 / 2) = 5.625. If the stack's limiting dimension
    /// already fits, the size takes the eased limit; otherwise the size becomes the smaller of the
    /// player's last zoom and the limit. immidiate skips the easing.
    /// </summary>
    private void DynamicZoom(bool immidiate = false) {
        var heightFit = Mathf.Clamp(Mathf.Max(stackBounds.height / 2.0f,
                    stackBounds.width * (CameraRect.height / CameraRect.width) / 2.0f),
                CAMERA_SIZE_MIN, CAMERA_SIZE_MAX
                );

        if ((CameraRect.height > stackBounds.height && (stackBounds.height / 2) >= (stackBounds.width * (CameraRect.height / CameraRect.width) / 2)) ||
            (CameraRect.width > stackBounds.width && (stackBounds.width * (CameraRect.height / CameraRect.width) / 2) >= (stackBounds.height / 2)) ||
            immidiate
            ) {
            if (immidiate) {
                dynamicMaxSize = heightFit;
            } else {
                dynamicMaxSize = Mathf.Lerp(Mathf.Min(MainCamera.orthographicSize, dynamicMaxSize), heightFit, Time.deltaTime);
            }

            MainCamera.orthographicSize = dynamicMaxSize;
        } else {
            if (immidiate) {
                dynamicMaxSize = heightFit;
            } else {
                dynamicMaxSize = Mathf.Lerp(Mathf.Max(MainCamera.orthographicSize, dynamicMaxSize), heightFit, Time.deltaTime);
            }

            MainCamera.orthographicSize = Mathf.Min(lastPlayerZoom, dynamicMaxSize);
        }
    }

    /// <summary>
    /// Centers the camera on the stack at its starting size, then fits the zoom at once.
    /// lastPlayerZoom is cleared so the next in-game frame records a fresh value.
    /// </summary>
    public void ResetPosition() {
        stackBounds = GetStackBounds();
        MainCamera.orthographicSize = originalSize;
        lastPlayerZoom = 0;
        tempPosition = originalPosition;
        tempPosition.x = stackBounds.center.x;
        tempPosition.y = stackBounds.center.y;
        MainCamera.transform.position = tempPosition;
        CameraRect = GetCameraBounds();
        PanClamp();
        DynamicZoom(true);
        MainCamera.orthographicSize = dynamicMaxSize;
    }

    /// <summary>
    /// Builds the world rectangle the viewport covers from its bottom-left and top-right corners;
    /// the xMin to yMax setters replace the position set first.
    /// </summary>
    private Rect GetCameraBounds() {
        return new Rect() {
            position = MainCamera.transform.position,
            xMin = MainCamera.ViewportToWorldPoint(new Vector3(0, 0, 0)).x,
            yMin = MainCamera.ViewportToWorldPoint(new Vector3(0, 0, 0)).y,
            xMax = MainCamera.ViewportToWorldPoint(new Vector3(1, 1, 0)).x,
            yMax = MainCamera.ViewportToWorldPoint(new Vector3(1, 1, 0)).y
        };
    }

    /// <summary>
    /// Returns a camera position moved just enough to keep correctionPoint at least 3 world units
    /// inside each screen edge. With the left edge at 0 and the point at x 1, the margin line is at
    /// 3, so the camera moves 2 units left.
    /// </summary>
    public Vector3 GetDraggingCorrection(Vector3 correctionPoint) {
        Vector3 screen;
        var ret = MainCamera.transform.position;
        var correct = 3.0f;

        screen = MainCamera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        screen.x += correct;
        screen.y += correct;

        if (correctionPoint.x <= screen.x) {
            ret.x -= screen.x - correctionPoint.x;
        }

        if (correctionPoint.y <= screen.y) {
            ret.y -= screen.y - correctionPoint.y;
        }

        screen = MainCamera.ViewportToWorldPoint(new Vector3(1, 1, 0));
        screen.x -= correct;
        screen.y -= correct;

        if (correctionPoint.x >= screen.x) {
            ret.x += correctionPoint.x - screen.x;
        }

        if (correctionPoint.y >= screen.y) {
            ret.y += correctionPoint.y - screen.y;
        }

        return ret;
    }

    /// <summary>
    /// Renders the background camera and then the main camera into a render texture, with Blur
    /// enabled and the ExcludedFromSnapshot layer culled. The texture is rebuilt whenever the
    /// screen size changes, then handed to BackgroundSnapshot. The culling mask and Blur are
    /// restored afterwards.
    /// </summary>
    [ContextMenu("Render Snapshot")]
    public void RenderBackgroundSnapshot(bool immidiate = true) {
        BackgroundSnapshot.FinishFade(BackgroundRenderTexture);

        MainCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("ExcludedFromSnapshot"));
        if (BackgroundRenderTexture == null || BackgroundRenderTexture.width != Screen.width ||
            BackgroundRenderTexture.height != Screen.height) {
            if (BackgroundRenderTexture != null) {
                BackgroundRenderTexture.Release();
            }
            BackgroundRenderTexture = new RenderTexture(Screen.width, Screen.height, 16);
            BackgroundRenderTexture.Create();
        }

        if (blurScript == null) {
            blurScript = MainCamera.GetComponent<Blur>();
        }
        blurScript.enabled = true;

        BackgroundCamera.targetTexture = BackgroundRenderTexture;
        BackgroundCamera.Render();
        BackgroundCamera.targetTexture = null;

        MainCamera.targetTexture = BackgroundRenderTexture;
        MainCamera.Render();
        MainCamera.targetTexture = null;

        blurScript.enabled = false;

        BackgroundSnapshot.Change(BackgroundRenderTexture, immidiate);

        MainCamera.cullingMask |= 1 << LayerMask.NameToLayer("ExcludedFromSnapshot");

        CurrentFrameSnapshotTaken = true;
    }

    /// <summary>
    /// Accepts points up to a quarter screen beyond each edge, i.e. viewport coordinates from -0.25
    /// to 1.25.
    /// </summary>
    public bool IsUIPointInView(Vector2 position) {
        tempVector2 = UICamera.WorldToViewportPoint(position);
        return          tempVector2.x >= -0.25f && tempVector2.x <= 1.25f && tempVector2.y >= -0.25f && tempVector2.y <= 1.25f;
    }

    public void EnablePostProcessing(bool value) {
        EnablePostProcessing(value, MainCamera);
        EnablePostProcessing(value, UICamera);
        EnablePostProcessing(value, BackgroundCamera);
    }

    /// <summary>
    /// Cameras without a PostProcessLayer are skipped.
    /// </summary>
    private void EnablePostProcessing(bool value, Camera camera) {
        var layer = camera.GetComponent<PostProcessLayer>();

        if (layer != null) {
            layer.enabled = value;
        }
    }
}
