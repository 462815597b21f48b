/*
 * Turns Unity's per-frame touch list into down, drag and up events keyed by finger id, and keeps a
 * decaying drag inertia. Each Update compares the current touches with last frame's dictionary and
 * then replaces it. The static Instance points at the helper that woke most recently.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TouchHelper : MonoBehaviour
{
    public event Action<Vector2, int> OnDragEvent;
    public event Action<Vector2, int> OnTouchDownEvent;
    public event Action<Vector2, int> OnTouchUpEvent;

    private Vector2 prewDrag;
    public Vector2 inertia;
    public float Fading;
    private Dictionary<int, Touch> touches;

    private static TouchHelper instance;

    public static TouchHelper Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        Fading = 1;
        instance = this;
        touches = new Dictionary<int, Touch>();
    }

    void Update()
    {
        Dictionary<int, Touch> newTouches = new Dictionary<int, Touch>();
        foreach (Touch touch in Input.touches)
        {
            newTouches.Add(touch.fingerId, touch);
            // A new finger fires only the down event this frame. The check below still sees the
            // old dictionary, so drag events start on the next frame.
            if (!touches.ContainsKey(touch.fingerId))
            {
                OnTouchDown(touch.position, touch.fingerId);
            }
            if (touches.ContainsKey(touch.fingerId))
            {
                if (touch.deltaPosition.magnitude > 0)
                {
                    OnDrag(touch.position, touch.fingerId);
                }
            }
            
        }

        foreach (KeyValuePair<int, Touch> touch in touches)
        {
            // A finger missing from the current input fires the up event with its last recorded
            // position.
            if (GetTouchByFinger(Input.touches, touch.Key) < 0)
            {
                OnTouchUp(touch.Value.position, touch.Value.fingerId);
            }
        }

        touches = newTouches;
        // Inertia decays toward zero at rate Fading and snaps to zero once it falls below 0.1.
        inertia = Vector2.Lerp(inertia, Vector3.zero, Time.deltaTime * Fading);
        if (inertia.magnitude < 0.1f)
            inertia = Vector2.zero;
    }

    void OnTouchUp(Vector2 pos, int id)
    {
        if (OnTouchUpEvent != null)
        {
            OnTouchUpEvent(pos, id);
        }
    }

    void OnTouchDown(Vector2 pos, int id)
    {
        // prewDrag is shared by all fingers, so with several touches the inertia follows whichever
        // finger moved last.
        prewDrag = pos;
        if (OnTouchDownEvent != null)
        {
            OnTouchDownEvent(pos, id);
        }
    }

    void OnDrag(Vector2 pos, int id)
    {
        inertia = (pos - prewDrag)*Time.deltaTime;
        prewDrag = pos;
        if (OnDragEvent != null)
        {
            OnDragEvent(pos, id);
        }
    }

    int GetTouchByFinger(Touch[] array, int fingerId)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i].fingerId == fingerId)
                return i;
        }
        return -1;
    }

    public static Vector2 MouseToGUIPosition(Vector2 pos)
    {
        // Flips y from a bottom-left origin to a top-left origin: y 100 on an 800-high screen
        // becomes 700.
        return new Vector2(pos.x, Screen.height - pos.y);
    }
}
