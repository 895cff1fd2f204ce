/*
 * Sends UI navigation moves to the currently selected object. A direction press stores that
 * direction, resets the hold timer and dispatches one move event. A release clears the held state
 * only when it matches the stored direction.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SwitchInputModule : SingletonBehaviour<SwitchInputModule>
{
    private const float START_REPEAT_DELAY = 0.5f;
    private const float REPEAT_INTERVAL = 0.1f;

    private bool nullSelected = true;

    private GameObject lastSelected;

    private AxisEventData data;

    private MoveDirection currentMoveDirection;
    private float pressedTimer;
    private bool directionPressed;

    public bool NullSelected
    {
        get { return nullSelected; }
    }

    public void Update()
    {
    }

    
    private void MovePressDown(MoveDirection direction)
    {
        currentMoveDirection = direction;
        pressedTimer = 0f;
        directionPressed = true;
        MoveNavigation(direction);
    }

    private void MovePressUp(MoveDirection direction)
    {
        // Releasing any direction other than the one last pressed is ignored, so the newer press
        // stays held.
        if (direction == currentMoveDirection)
        {
            pressedTimer = 0f;
            directionPressed = false;
        }
    }

    private void MoveNavigation(MoveDirection direction)
    {
        data = new AxisEventData(EventSystem.current);
        data.moveDir = direction;
        ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, data, ExecuteEvents.moveHandler);
    }

 
}
