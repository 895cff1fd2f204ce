/*
 * Reads mouse, touch and keyboard input each frame, but only while the game state is INGAME and no
 * lock is held, and turns it into tile hover and selection on the board. A mouse click or a new
 * touch hit-tests the tile under that point and switches to direct controls. Arrow keys instead
 * move a tile pointer with speed that builds up while held; in that mode the pointer is shown,
 * drives the hover, and Space selects its tile. Touch input also produces drag and pinch values,
 * scaled to screen size, that other code reads through the public properties. Lock and Unlock nest
 * as a counter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class BoardInputManager : SingletonBehaviour<BoardInputManager> {

    [SerializeField]
    TilePointer tilePointer;
    public TilePointer TilePointer {
        get { return tilePointer; }
    }

    [SerializeField]
    GameObject targetObject;

    [HideInInspector]
    public float locks;
    Tile hoveredTile;
    Vector3 lastCursorPosition;
    Vector2 tempPosition;
    /// <summary>
    /// True after a mouse or touch selection and false once arrow keys move the pointer; it decides
    /// whether the pointer is visible and whether the pointer drives the hover.
    /// </summary>
    bool directControls;
    Vector3 targetPosition;
    float pointerMaxSpeed = 30f;
    float pointerMinSpeed = 7.5f;
    float speedBonus;
    Vector2 movementVector;
    /// <summary>
    /// Seconds of held arrow keys that it takes for speedBonus to rise from 0 to 1, moving the
    /// pointer speed from pointerMinSpeed to pointerMaxSpeed.
    /// </summary>
    float windupTime = 1.5f;

    Tile tempTile;

    private void Start() {
        directControls = true;
        // Stops touches from also producing mouse events, so a tap is not handled twice, once by
        // the mouse branch and once by UpdateTouch.
        Input.simulateMouseWithTouches = false;
    }

    private void Update() {

        // Checked before the early return, so Escape pauses even while input is locked or the game
        // is not in play.
        if(Input.GetKeyDown(KeyCode.Escape)) {
            GameManager.Instance.Pause();
        }

        if(GameManager.Instance.CurrentGameState != GameManager.GameState.INGAME || locks != 0)
            return;

        ProcessInput();
        ProcessGamepadControls();
        UpdateTarget();
    }

    public void Lock() {
        locks += 1;
    }

    public void Unlock() {
        // The clamp keeps the counter at zero when Unlock is called more times than Lock.
        locks = Mathf.Clamp(locks - 1, 0, int.MaxValue);
    }

    public void Unlockall() {
        locks = 0;
    }

    void ProcessGamepadControls() {
        // Cleared every frame, so IsTilePointerMoving only reports keys held this frame.
        movementVector = Vector2.zero;

        if(Input.GetKey(KeyCode.RightArrow))
            movementVector.x += 1;
        if(Input.GetKey(KeyCode.LeftArrow))
            movementVector.x -= 1;
        if(Input.GetKey(KeyCode.UpArrow))
            movementVector.y += 1;
        if(Input.GetKey(KeyCode.DownArrow))
            movementVector.y -= 1;

        if(movementVector != Vector2.zero) {
            directControls = false;
            // The bonus grows with held time, for example to 0.5 after 0.75 s with a windupTime of
            // 1.5, and is clamped to 1.
            speedBonus += Time.deltaTime / windupTime;
            speedBonus = Mathf.Clamp01(speedBonus);
            // The step is frame time times direction times the speed factor. A Sensitivity of 0
            // gives a factor of (0 + 0.25) × 2 = 0.5, and the base speed lies between 7.5 and 30
            // according to the smoothed bonus.
            tempPosition = (Time.deltaTime * movementVector) * (SaveManager.Instance.SavedGame.Settings.Sensitivity + 0.25f) * 2f * Mathf.Lerp(pointerMinSpeed, pointerMaxSpeed, Utils.SmoothStep(speedBonus));
            tempPosition.x += tilePointer.transform.position.x;
            tempPosition.y += tilePointer.transform.position.y;
            // Keeps the pointer one world unit inside each edge of the camera rectangle.
            tempPosition.x = Mathf.Clamp(tempPosition.x, CameraScript.Instance.CameraRect.xMin + 1, CameraScript.Instance.CameraRect.xMax - 1);
            tempPosition.y = Mathf.Clamp(tempPosition.y, CameraScript.Instance.CameraRect.yMin + 1, CameraScript.Instance.CameraRect.yMax - 1);
            tilePointer.UpdatePosition(tempPosition);
        } else
            speedBonus = 0;

        // In direct mode the hover is not updated here, so the pointer's tile drives the hover
        // only after arrow keys were used.
        if(!directControls)
            HoverTile(tilePointer.highlightedTile);

        if(tilePointer.highlightedTile != null) {
            targetPosition = tilePointer.highlightedTile.center.position;
            if(Input.GetKeyDown(KeyCode.Space))
                SelectTile(tilePointer.highlightedTile);
        }
    }

    void UpdateTarget() {
        // The pointer shows only in arrow-key mode and is hidden again after a click or a touch.
        tilePointer.Enable(!directControls);
    }

    void SelectTile(Tile tile) {
        if(tile == null)
            return;

        Stack.Instance.SelectTile(tile);
        tilePointer.Refresh();
    }

    void HoverTile(Tile tile) {
        hoveredTile = tile;
        BoardManager.Instance.Hover(tile);
    }

    Tile CastToTile(Vector3 worldPosition) {

        // A ray with zero direction acts as a point query across the five tile layers, and a hit
        // only counts when the collider also has the Tile tag.
        RaycastHit2D hit = Physics2D.Raycast(worldPosition, Vector2.zero, Mathf.Infinity, LayerMask.GetMask("Tiles0", "Tiles1", "Tiles2", "Tiles3", "Tiles4"));
        if(hit.collider != null && hit.collider.CompareTag("Tile")) {
            return hit.collider.GetComponent<Tile>();
        }
        return null;
    }

    void ProcessInput() {
        // The tile under the cursor is tested every frame, but it is used only when the left
        // button goes down in this frame.
        tempTile = CastToTile(BoardManager.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition));

        if(Input.GetMouseButtonDown(0)) {
            directControls = true;
            SelectTile(tempTile);
        }

        lastCursorPosition = Input.mousePosition;


        if(Input.GetButtonDown("Shuffle"))
            BoardManager.Instance.Shuffle();

        if(Input.GetButtonDown("Undo"))
            BoardManager.Instance.Undo();

        if(Input.GetKeyDown(KeyCode.H))
            BoardManager.Instance.ShowHint();

        if(Input.GetKeyDown(KeyCode.S))
            SaveManager.Instance.CreateStackData();

        // L rebuilds the board from the saved stack ID, with the second argument set to true.
        if(Input.GetKeyDown(KeyCode.L))
            Stack.Instance.GenerateStack(SaveManager.Instance.SavedStack.StackID, true);

        UpdateTouch();
    }

    public bool IsTilePointerMoving {
        get { return movementVector != Vector2.zero; }
    }

    public float PinchDelta { get; private set; }
    public bool Pinching { get; private set; }

    public Vector3 DragDelta { get; private set; }
    public bool Dragging { get; private set; }

    int previousTouchCount;
    Vector2 touchZeroStartPos;
    Vector2 touchOneStartPos;

    public void UpdateTouch() {
        // Every touch that began this frame selects the tile under it, and with several fingers
        // each of them can select.
        if(Input.touchCount > 0) {
            for(int i = 0; i < Input.touches.Length; i++) {
                tempTile = CastToTile(BoardManager.Instance.MainCamera.ScreenToWorldPoint(Input.touches[i].position));
                if(Input.touches[i].phase == TouchPhase.Began) {
                    directControls = true;
                    SelectTile(tempTile);
                }
            }
        }


        if(Input.touchCount == 1) {
            Touch touchZero = Input.GetTouch(0);
            // The start position is recorded when the first finger lands. Dragging begins once
            // that finger is more than 20 pixels from it and stays true until the touch count is
            // no longer one.
            if(previousTouchCount == 0) {
                touchZeroStartPos = touchZero.position;
            }
            if(Vector2.Distance(touchZeroStartPos, touchZero.position) > 20f) {
                Dragging = true;
                // The drag delta is this frame's finger movement as a fraction of the screen width
                // and height.
                DragDelta = NormalizeFromScreenSize(touchZero.deltaPosition);
            }
        } else
            Dragging = false;

        if(Input.touchCount == 2) {

            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);
            Vector2 p1 = touchZero.position;
            Vector2 p2 = touchOne.position;

            // The start positions reset whenever the count changes to two, so the 20-pixel
            // threshold is measured from when the second finger joined.
            if(previousTouchCount != 2) {
                touchZeroStartPos = p1;
                touchOneStartPos = p2;
            }

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            if(Vector2.Distance(touchZeroStartPos, p1) > 20f || Vector2.Distance(touchOneStartPos, p2) > 20f)
                Pinching = true;

            touchZeroPrevPos = NormalizeFromScreenSize(touchZeroPrevPos);
            touchOnePrevPos = NormalizeFromScreenSize(touchOnePrevPos);
            p1 = NormalizeFromScreenSize(p1);
            p2 = NormalizeFromScreenSize(p2);
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (p1 - p2).magnitude;

            // A positive value means the fingers moved closer. For example, a normalized gap of
            // 0.5 last frame and 0.4 now gives 0.1.
            if(Pinching)
                PinchDelta = prevTouchDeltaMag - touchDeltaMag;

        } else {
            PinchDelta = 0;
            Pinching = false;
        }

        // Remembered so that start positions reset only when the number of touches changes.
        previousTouchCount = Input.touchCount;

    }

    /// <summary>
    /// Divides each axis by its screen dimension; for example, 192 px on a 1920-wide screen becomes
    /// 0.1.
    /// </summary>
    Vector2 NormalizeFromScreenSize(Vector2 vector) {
        vector.x /= Screen.width;
        vector.y /= Screen.height;
        return vector;
    }
}
