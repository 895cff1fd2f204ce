using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TilePointer : MonoBehaviour
{
	private float radius = 1.5f;
    /// <summary>
    /// Reused buffer for the non-allocating overlap query; hits beyond 64 are not returned.
    /// </summary>
    private Collider2D[] colliders = new Collider2D[64];

    [SerializeField]
    private GameObject selectorObject;
    private Vector3 lastPosition;
    public Tile highlightedTile { get; private set; }

    private Vector3 newPosition;

    private float snapDelay = 0.25f;
    private Color color;

    // Initialization
    void Start()
    {
        previousCameraPosition = PersistentSingleton<CameraScript>.Instance.MainCamera.transform.position;
    }

    private float snapLerpValue;
    private float snapDelayTimer;
    private Vector3 previousCameraPosition;

    // Happens after all the scripts are updated 
    void LateUpdate()
    {
        previousCameraPosition = PersistentSingleton<CameraScript>.Instance.MainCamera.transform.position;
        // Re-clamped every frame because the camera rect may change; SmoothSnap below can override
        // this position in the same frame.
        transform.position = ClampToCameraRect(newPosition);

        // Moving resets the snap timers. After 0.25 s without movement, and with PointerSnap on,
        // the pointer glides to the selector.
        if(lastPosition != newPosition)
        {
            lastPosition = newPosition;
            color.a = 1.0f;
            Active = true;
            snapLerpValue = 0.0f;
            snapDelayTimer = 0.0f;
        }
        else
        {
            snapDelayTimer += Time.deltaTime;
            if(PersistentSingleton<GameManager>.Instance.PointerSnap && snapDelayTimer >= snapDelay)
            {
                SmoothSnap();
            }
        }
    }

    /// <summary>
    /// Returning a Vector2 drops z, so callers storing the result get z = 0.
    /// </summary>
    private Vector2 ClampToCameraRect(Vector3 vector)
    {
        // Get extended camera rect bounds, so that the cursor is shifted somewhat from the edges
        float xMin = PersistentSingleton<CameraScript>.Instance.CameraRect.xMin + 1.5f;
        // The margins differ per side: with a rect from 0 to 20 on x, the pointer stays between
        // 1.5 and 18.
        float yMin = PersistentSingleton<CameraScript>.Instance.CameraRect.yMin + 1.5f;

        float xMax = PersistentSingleton<CameraScript>.Instance.CameraRect.xMax - 2.0f;
        float yMax = PersistentSingleton<CameraScript>.Instance.CameraRect.yMax - 2.0f;

        vector.x = Mathf.Clamp(vector.x, xMin, xMax);
        vector.y = Mathf.Clamp(vector.y, yMin, yMax);

        return vector;
    }

    private void SmoothSnap()
    {
        // Limit distance so that the smooth snap doesnt go from one end of the stack to the other
        if(Vector3.Distance(lastPosition, selectorObject.transform.position) < 4.5f)
        {
            // The value grows by elapsed seconds, so a full glide takes one second.
            snapLerpValue += Time.deltaTime;
            snapLerpValue = Mathf.Clamp01(snapLerpValue);

            transform.position = Vector3.Lerp(lastPosition, selectorObject.transform.position, Utils.SmoothStep(snapLerpValue));
        }
    }

    public bool Active { get; private set; }

    public void Refresh()
    {
        UpdatePosition(transform.position);
    }

    // Tile highlighting logic
    public void UpdatePosition(Vector3 position)
    {
        // Clamp target position to be within the camera's view
        position = ClampToCameraRect(position);

        transform.position = position;
        newPosition = position;

        // Clear the previous colliders, so that the value doesnt stay after the last iteration
        System.Array.Clear(colliders, 0, 64);

        // Only colliders on the five tile layers are considered.
        int colliderCount = Physics2D.OverlapCircleNonAlloc(transform.position, radius, colliders, LayerMask.GetMask("Tiles0", "Tiles1", "Tiles2", "Tiles3", "Tiles4"));
    
        float tempDist = float.MaxValue;
        float distance = 0.0f;
        bool foundNearbyTile = false;
        Tile finalTile = null;
        Tile tempTile = null;
        bool highlightPair = false;

        // Loop through all colliders, find selectable tiles and pick the one closest to the cursor
        // If a selectable tile close to the cursor pairs with the currently selected tile,
        // then that tile is picked right away

        if (colliderCount > 0)
        {
            for(int i = 0; i < colliderCount && i < colliders.Length; ++i)
            {
                tempTile = colliders[i].GetComponent<Tile>();
                
                if(tempTile == null)
                {
                    continue;
                }
                distance = Vector2.Distance(tempTile.center.position, transform.position);
                if (tempTile.isSelectable && !tempTile.isSelected)
                {
                    // A pairing tile within 1 unit wins immediately and ends the search.
                    highlightPair = distance <= 1.0f && tempTile.IsPairWith(Stack.Instance.SelectedTile);
                    // The <= comparison means that, among equally distant tiles, the later one
                    // wins.
                    if(distance <= tempDist || highlightPair)
                    {
                        finalTile = tempTile;
                        tempDist = distance;
                        foundNearbyTile = true;
                    }
                    if(highlightPair)
                        break;
                }
            }
        }

        // If nothing around the cursor, then highlight the closest tile in the stack
        if(!foundNearbyTile)
        {
            finalTile = Stack.Instance.GetClosestTile(transform.position);
        }

        // If no tile is found, the previous highlighted tile is kept.
        if(finalTile != null)
        {
            // A Lerp with t = 1 yields the tile centre exactly, with z set to 0 through the
            // Vector2.
            selectorObject.transform.position = Vector2.Lerp(selectorObject.transform.position, finalTile.center.position, 1.0f);
            highlightedTile = finalTile;
        }
    }

    public void Enable(bool value)
    {
        selectorObject.SetActive(value);
        gameObject.SetActive(value);

        // Active is only cleared here; LateUpdate sets it again as soon as the pointer moves.
        if(!value)
            Active = false;
    }
}
