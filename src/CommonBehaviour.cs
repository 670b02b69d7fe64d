using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the objects that take touches on the board scene (GameBoard, the piece regions,
/// DialogRebuild, TutorialHandController). Once a frame (in the LateUpdate of the first active
/// one) the engine's touches, or the left mouse button when there is no touch, are turned into
/// OnTouchBegan/Moved/Ended/Canceled on the object whose 2D collider is under the touch (the
/// topmost, lowest z, when several are); the object that got a touch keeps it until it ends.
/// Positions are world positions. Every move is also raised as CommonBehaviourTouchMovedEvent.
/// </summary>
public class CommonBehaviour : MonoBehaviour
{
    private const int MOUSE_ID = -1;

    private static readonly List<CommonBehaviour> s_active = new List<CommonBehaviour>();
    private static readonly Dictionary<int, CommonBehaviour> s_owners = new Dictionary<int, CommonBehaviour>();
    private static readonly Dictionary<int, Vector3> s_lastPositions = new Dictionary<int, Vector3>();
    private static int s_lastProcessedFrame = -1;

    protected virtual void OnEnable()
    {
        if (!s_active.Contains(this))
        {
            s_active.Add(this);
        }
    }

    protected virtual void OnDisable()
    {
        s_active.Remove(this);
    }

    protected virtual void LateUpdate()
    {
        if (s_lastProcessedFrame == Time.frameCount)
        {
            return;
        }

        s_lastProcessedFrame = Time.frameCount;
        ProcessInput();
    }

    protected virtual void OnTouchBegan(Vector3 touchPosition)
    {
    }

    protected virtual void OnTouchMoved(Vector3 touchPosition)
    {
    }

    protected virtual void OnTouchEnded(Vector3 touchPosition)
    {
    }

    protected virtual void OnTouchCanceled(Vector3 touchPosition)
    {
    }

    /// <summary>
    /// True when the point (world) lies inside this object's enabled 2D collider.
    /// </summary>
    public bool IsUnderPoint(Vector3 worldPosition)
    {
        if (!isActiveAndEnabled)
        {
            return false;
        }

        var collider = GetComponent<Collider2D>();
        if (collider == null || !collider.enabled)
        {
            return false;
        }

        var bounds = collider.bounds;
        return worldPosition.x >= bounds.min.x && worldPosition.x <= bounds.max.x &&
               worldPosition.y >= bounds.min.y && worldPosition.y <= bounds.max.y;
    }

    /// <summary>
    /// Screen position to world position through the main camera (unchanged without one).
    /// </summary>
    public static Vector3 ScreenToWorld(Vector3 screenPosition)
    {
        var camera = Camera.main;
        var world = camera != null ? camera.ScreenToWorldPoint(screenPosition) : screenPosition;
        world.z = 0f;
        return world;
    }

    private static void ProcessInput()
    {
        if (Input.touchCount > 0)
        {
            for (var i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.GetTouch(i);
                var world = ScreenToWorld(touch.position);
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        Began(touch.fingerId, world);
                        break;
                    case TouchPhase.Moved:
                        Moved(touch.fingerId, world);
                        break;
                    case TouchPhase.Ended:
                        Ended(touch.fingerId, world, false);
                        break;
                    case TouchPhase.Canceled:
                        Ended(touch.fingerId, world, true);
                        break;
                }
            }

            return;
        }

        var mouse = ScreenToWorld(Input.mousePosition);
        if (Input.GetMouseButtonDown(0))
        {
            Began(MOUSE_ID, mouse);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            Moved(MOUSE_ID, mouse);
            Ended(MOUSE_ID, mouse, false);
        }
        else if (Input.GetMouseButton(0))
        {
            Moved(MOUSE_ID, mouse);
        }
    }

    private static void Began(int id, Vector3 world)
    {
        s_lastPositions[id] = world;
        var target = FindTarget(world);
        if (target == null)
        {
            s_owners.Remove(id);
            return;
        }

        s_owners[id] = target;
        target.OnTouchBegan(world);
    }

    private static void Moved(int id, Vector3 world)
    {
        Vector3 last;
        if (s_lastPositions.TryGetValue(id, out last) && last == world)
        {
            return;
        }

        s_lastPositions[id] = world;
        CommonBehaviour owner;
        if (s_owners.TryGetValue(id, out owner) && owner != null)
        {
            owner.OnTouchMoved(world);
        }

        EventDispatcher.Instance.Raise(new CommonBehaviourTouchMovedEvent {TouchPosition = world});
    }

    private static void Ended(int id, Vector3 world, bool canceled)
    {
        s_lastPositions.Remove(id);
        CommonBehaviour owner;
        if (!s_owners.TryGetValue(id, out owner))
        {
            return;
        }

        s_owners.Remove(id);
        if (owner == null)
        {
            return;
        }

        if (canceled)
        {
            owner.OnTouchCanceled(world);
        }
        else
        {
            owner.OnTouchEnded(world);
        }
    }

    private static CommonBehaviour FindTarget(Vector3 world)
    {
        CommonBehaviour result = null;
        foreach (var behaviour in s_active.ToArray())
        {
            if (behaviour == null || !behaviour.IsUnderPoint(world))
            {
                continue;
            }

            if (result == null || behaviour.transform.position.z < result.transform.position.z)
            {
                result = behaviour;
            }
        }

        return result;
    }
}
