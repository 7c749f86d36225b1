/*
 * Turns raw mouse or touch input into a single touched flag plus start and current screen
 * positions, which other code reads. Start subscribes to TOGGLE_SNAKE_SWIPE, which can switch
 * polling off, and picks the input mode from the platform. Update then runs the mouse or finger
 * path each frame. On a press, StartTouch tells the snake's main ball to reset its drag origin, so
 * horizontal drags are measured from where the press began.
 */
using System;
using Scripts.Core.Message;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;

public enum TOUCHTYPE
{
    FINGER,
    MOUSE,
    NONE
}

public class MyTouchController : MonoBehaviour
{
    public bool isDebug = true;
    Vector2 startTouchPosition;
    Vector2 currentTouchPosition;

    public Action onDown;
    public bool touched = false;
    Vector3 lastStartPos;
    private bool hasStart;

    public Vector2 StartTouchPosition
    {
        get { return startTouchPosition; }
    }

    public Vector2 CurrentTouchPosition
    {
        get { return currentTouchPosition; }
    }

    void Start()
    {
        MessageHandler.Instance.addListener<bool>(Messages.TOGGLE_SNAKE_SWIPE, ToggleSnakeSwipe);
        checkTouchType();
    }

    public TOUCHTYPE currentTouchType;

    /// <summary>
    /// Phones use touches and the Windows and macOS editors use the mouse. Any other platform
    /// leaves currentTouchType at its serialized value.
    /// </summary>
    public void checkTouchType()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
                currentTouchType = TOUCHTYPE.FINGER;
                break;
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.OSXEditor:
                currentTouchType = TOUCHTYPE.MOUSE;
                break;
            default:
                break;
        }
    }

    void Update()
    {
        if (_touchEnabled)
        {
            UpdateTouchState();
        }
    }

    public void ShowDebugLog(string msg)
    {
        if (isDebug)
            Debug.Log(msg);
    }

    public bool _touchEnabled = true;

    /// <summary>
    /// Takes the first argument as the new enabled flag. A message with no arguments changes
    /// nothing.
    /// </summary>
    private void ToggleSnakeSwipe(params object[] objs)
    {
        if (objs.Length < 1)
        {
            return;
        }
        _touchEnabled = (bool) objs[0];
    }

    public void OnDestroy()
    {
        MessageHandler.Instance.removeListener<bool>(Messages.TOGGLE_SNAKE_SWIPE, ToggleSnakeSwipe);
    }

    public void StartTouch()
    {
        ShowDebugLog("start touch");
        if (SnakeBalls.BallSnake.Instance.MainBall != null)
        {
            SnakeBalls.BallSnake.Instance.MainBall.movementController.OnDown();
        }
    }

    public void EndTouch()
    {
        ShowDebugLog("end touch");
    }

    public void MoveTouch()
    {
        ShowDebugLog("move touch");
    }

    public void StayTouch()
    {
        ShowDebugLog("stay touch");
    }

    private Touch curTouch;

    void UpdateTouchState()
    {
        if (currentTouchType == TOUCHTYPE.FINGER)
        {
            FingerTouch();
        }
        else if (currentTouchType == TOUCHTYPE.MOUSE)
        {
            MouseTouch();
        }
    }

    private void MouseTouch()
    {
        // A press and release in the same frame sets touched and then clears it, so StartTouch
        // runs but no hold is tracked.
        if (Input.GetMouseButtonDown(0)) //touch方法获取数据总为零，暂时如此
        {
            touched = true;
            StartTouch();
            startTouchPosition = Input.mousePosition;
            currentTouchPosition = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            touched = false;
            EndTouch();
        }

        if (touched)
        {
            currentTouchPosition = Input.mousePosition;
        }
    }

    private void FingerTouch()
    {
        if (Input.touchCount > 0)
        {
            // With no finger down, curTouch keeps the last touch read, and its phase is checked
            // again below.
            curTouch = Input.GetTouch(0);
        }
        if (curTouch.phase == TouchPhase.Began)
        {
            // A Began phase while already touched is ignored, so the start position stays at the
            // first press.
            if (!touched)
            {
                startTouchPosition = curTouch.position;
                currentTouchPosition = curTouch.position;
                touched = true;
                StartTouch();
            }
        }

        if (touched)
        {
            if (curTouch.phase == TouchPhase.Ended || curTouch.phase == TouchPhase.Canceled)
            {
                touched = false;
                EndTouch();
            }
            else if (curTouch.phase == TouchPhase.Moved)
            {
                MoveTouch();
            }
            else if (curTouch.phase == TouchPhase.Stationary)
            {
                StayTouch();
            }

            // Updated even on the frame the touch ends, so CurrentTouchPosition holds the release
            // point.
            currentTouchPosition = curTouch.position;
        }
    }
}
