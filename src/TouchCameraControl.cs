/*
 * Pans and zooms the main orthographic camera over a rectangular map centred on the origin, and
 * keeps the view inside the map. Each Update checks whether input is allowed, looks for a double
 * tap (which tweens to a zoom limit around the tap), then applies one-finger drag with a decaying
 * fling and eases the camera toward the pinch zoom before recomputing bounds and clamping.
 * ScrollToPositionInWorld lets other code tween the camera to a point and zoom, and all input
 * handling is skipped until that move finishes. Drags past a small distance cancel pending UI
 * clicks through the input module.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchCameraControl : MonoBehaviour
{
    /// <summary>
    /// Supplies the per-pointer event data that ApplyDragEvent rewrites to cancel UI clicks.
    /// </summary>
    public UIInputModule m_inputModule;

    [Header("Zoom")]
    public float m_orthoZoomSpeed = 0.05f;
    /// <summary>
    /// Smallest orthographic size that pinch and double tap may reach, which is the closest view;
    /// m_maxZoom is recomputed in Start.
    /// </summary>
    public float m_minZoom = 500;
    float m_maxZoom = 20.0f;


    public float m_mapWidth = 1525;
    public float m_mapHeight = 2294;
    /// <summary>
    /// Limit on seconds of accumulated smoothDeltaTime while the inertia flag stays set.
    /// </summary>
    public float m_smoothTime = 200;
    public float m_autoZoomTime = 1.5f;
    public Ease m_easeAutoZoom = Ease.InOutQuint;
    public float m_zoomSmooth = 40;
    public float m_moveSmooth = 15;
    /// <summary>
    /// World distance a drag must exceed before it moves the camera and records fling samples.
    /// </summary>
    public float m_minTrashold = 0.5f;
    /// <summary>
    /// Smaller world distance past which a press counts as a drag and cancels UI clicks.
    /// </summary>
    public float m_minClickTrashold = 0.1f;

    private Camera m_camera;
    private float m_minX, m_maxX, m_minY, m_maxY;
    private float m_horizontalExtent, m_verticalExtent;
    private float m_scrollVelocity;
    private float m_downDeltaTime;
    private Vector2 m_downPos;
    private Vector2 m_downPosWorld;
    Vector2 m_startPosCamera;
    /// <summary>
    /// Holds up to five recent per-frame drag offsets; the touch path flings with the newest, the
    /// mouse path with their mean.
    /// </summary>
    private List<Vector2> m_lastVelosity = new List<Vector2>();
    private Vector3 m_velocity;
    private bool m_underInertia;
    private float m_time;
    private float m_currentZoom;
    private Vector2 m_autoZoomPoint;
    private bool m_isAutoZooming;
    private bool m_isAutoFocus;

    /// <summary>
    /// Shared by auto zoom and scripted scrolls, so one Kill stops every tween and sequence either
    /// of them started.
    /// </summary>
    object ANIMATION_ID_SCROLL = UniqueAnimationId.Get();

    private bool m_isDoubleTouch;
    private float m_zoomTreshhold;
    private float m_defaultZoom;
    private bool m_isDown;

    public enum ZoomState
    {
        None,
        Min, 
        Def,
        Max
    }

    public float CurrentZoom
    {
        get {return m_currentZoom;}
        set
        {
            m_currentZoom = value;
        }
    }

    public bool IsTouchEnable { get; set; }
    public bool ForceEnableTouch { get; set; }

    void Awake()
    {
        IsTouchEnable = true;
    }
    
    void Start()
    {
        // The camera's starting orthographic size becomes the default zoom and the first
        // CurrentZoom.
        m_camera = Camera.main;
        m_defaultZoom = m_camera.orthographicSize;
        CurrentZoom = m_defaultZoom;
        // Size at which the view width equals the map width. With aspect 0.5625 and the default
        // map: 0.5*1525/0.5625 ≈ 1355.6; the map aspect 0.665 is wider, so it is scaled by
        // 0.5625/0.665, giving 1147, half the map height, so the view also fits vertically.
        m_maxZoom = 0.5f*(m_mapWidth / m_camera.aspect);
        float realLevelAspect = m_mapWidth / m_mapHeight;
        if(realLevelAspect > m_camera.aspect)
            m_maxZoom *= m_camera.aspect/realLevelAspect;

        CalculateLevelBounds();

    }

    void OnEnable()
    {
        // A press still held on re-enable is restarted from the current pointer and camera, so the
        // drag does not jump from stale baselines.
        if (m_isDown)
            InitDown();
    }
    
    bool m_oneClick;
    bool m_timerRunning;
    float m_timerForDoubleClick;

    float m_startTouchMagnitude;
    float m_startTouchZoom;
    float m_deltaOld;
    void Update()
    {
        // While ScrollToPositionInWorld is tweening, input, inertia and clamping are all skipped.
        if (m_isAutoFocus)
            return;
        if (!ForceEnableTouch)
        {
            if (!InputController.Instance.InputEnabled || DialogsController.Instance.GetCountDialogs() > 0 || Intro.IsIntro)
            {
                // Dropping the press here means a drag blocked by a dialog or disabled input
                // cannot resume when input returns.
                m_isDown = false;
                return;
            }
        }
        if(IsTouchEnable)
            DoubleClick();

        // m_oneClick is set by the press just handled in DoubleClick, so any new tap interrupts a
        // running auto zoom. During a pinch the size eases toward CurrentZoom; at 60 fps with
        // m_zoomSmooth 40 each frame covers about two thirds of the gap.
        if (m_isAutoZooming)
        {
            if(m_oneClick)
                StopAutoZoomAnimation();
        }
        else if(m_isDoubleTouch)
            m_camera.orthographicSize = Mathf.LerpUnclamped(m_camera.orthographicSize, CurrentZoom, Time.deltaTime * m_zoomSmooth);
        if(!m_isAutoZooming && IsTouchEnable)
            TouchesUpdate();
        if (!m_isAutoZooming)
        {
            // Lerp clamps its t, so the fling velocity reaches zero once m_time passes one second,
            // while the flag stays set until m_time exceeds m_smoothTime.
            if (m_underInertia && m_time <= m_smoothTime)
            {
                transform.position += m_velocity;
                m_velocity = Vector3.Lerp(m_velocity, Vector3.zero, m_time);
                m_time += Time.smoothDeltaTime;
            }
            else
            {
                m_underInertia = false;
                m_time = 0;
            }
        }

        // Bounds are recomputed every frame because pinch and tweens change the orthographic size.
        CalculateLevelBounds();
        ClampPosition();
    }

    /// <summary>
    /// The sequence callback starts a size tween and a position tween of equal length, and the
    /// interval keeps the sequence alive until both end. Only OnComplete clears the flag, which is
    /// why StopAutoZoomAnimation clears it itself.
    /// </summary>
    void StartAutoZoomAnimation()
    {
        m_isAutoZooming = true;

        DOTween.Kill(ANIMATION_ID_SCROLL);
        DOTween.Sequence().SetId(ANIMATION_ID_SCROLL)
            .AppendCallback(() =>
            {
                DOTween.To(() => m_camera.orthographicSize, x => m_camera.orthographicSize = x, CurrentZoom, m_autoZoomTime).SetEase(m_easeAutoZoom).SetId(ANIMATION_ID_SCROLL);
                DOTween.To(() => (Vector2)m_camera.transform.position, x => m_camera.transform.position = x, m_autoZoomPoint, m_autoZoomTime).SetEase(m_easeAutoZoom).SetId(ANIMATION_ID_SCROLL);
            })
            .AppendInterval(m_autoZoomTime)
            .OnComplete(()=>
            {
                m_isAutoZooming = false;
            });
    }

    void StopAutoZoomAnimation()
    {
        DOTween.Kill(ANIMATION_ID_SCROLL);
        m_isAutoZooming = false;
    }

    /// <summary>
    /// ZoomState.None keeps the current zoom.
    /// </summary>
    float GetZoom(ZoomState zoom)
    {
        if (zoom == ZoomState.Def)
            return m_defaultZoom;
        if (zoom == ZoomState.Min)
            return m_minZoom;
        if (zoom == ZoomState.Max)
            return m_maxZoom;
        return CurrentZoom;
    }

    /// <summary>
    /// The target is clamped with the final zoom, so the end position is inside the map at that
    /// size.
    /// </summary>
    public void ScrollToPositionInWorld(Vector3 target, bool animated, float animationTime, Ease? ease, ZoomState zoom = ZoomState.Def)
    {
        DOTween.Kill(ANIMATION_ID_SCROLL);
        m_isAutoFocus = true;
        Vector2 targetPosition = ClampPosition(target, GetZoom(zoom));

        float dt = 0;
        if (animationTime > 0)
            dt = animationTime;
        else
        {
            // With no explicit time the duration is distance/360 seconds: 720 units give 2 s, 90
            // units give 0.25 s, which the 0.5 s floor raises; the floor also applies to explicit
            // times.
            float dst = Vector3.Distance(m_camera.transform.position, targetPosition);
            float dtDevicer = dst / 30;
            dt = 0.083333336f;
            dt *= dtDevicer;
        }
        if (dt < 0.5f)
            dt = 0.5f;
        Ease easeForMove = ease != null ? ease.Value : Ease.OutQuart;
        if (!animated)
        {
            // Only the position is set here; the orthographic size is left as it is.
            m_camera.transform.position = targetPosition;
            m_isAutoFocus = false;
        }
        else
        {
            var zoomRes = GetZoom(zoom);

            DOTween.Sequence().SetId(ANIMATION_ID_SCROLL).AppendCallback(() =>
            {
                // When the move ends, input resumes, CurrentZoom is taken from the camera so pinch
                // starts from the new size, and a held press restarts its drag baseline.
                DOTween.To(() => (Vector2)m_camera.transform.position, x => m_camera.transform.position = x, targetPosition, dt).SetEase(easeForMove).SetId(ANIMATION_ID_SCROLL).OnComplete(() => {
                    m_isAutoFocus = false;
                    CurrentZoom = m_camera.orthographicSize;
                    if (m_isDown)
                        InitDown();
                });
            });

            DOTween.Sequence().SetId(ANIMATION_ID_SCROLL).AppendCallback(() =>
            {
                DOTween.To(() => m_camera.orthographicSize, x => m_camera.orthographicSize = x, zoomRes, dt).SetEase(easeForMove).SetId(ANIMATION_ID_SCROLL);
            });
        }
    }

    /// <summary>
    /// Records the press point on screen and in world space plus the camera position; drag offsets
    /// are measured from these. It also clears fling samples and stops inertia.
    /// </summary>
    void InitDown()
    {
        m_downDeltaTime = 0;
        m_scrollVelocity = 0;
        m_downPos = Input.mousePosition;
        m_downPosWorld = (Vector2)m_camera.ScreenToWorldPoint(m_downPos);
        m_startPosCamera = transform.position;
        m_lastVelosity.Clear();
        m_underInertia = false;
        m_isDown = true;
    }

    void TouchesUpdate()
    {
        // Handles touch; when no touch is present it only resets the pinch state and fling
        // samples.
        var touches = Input.touches;
        if (touches.Length > 0)
        {
            if (touches.Length == 1)
            {
                // Leaving a pinch re-bases the remaining finger as a new press, so the camera does
                // not jump to that finger's old offset.
                if (m_isDoubleTouch || touches[0].phase == TouchPhase.Began)
                {
                    if (m_isDoubleTouch)
                        ApplyDragEvent();
                    m_isDoubleTouch = false;
                    InitDown();
                }
                else if (touches[0].phase == TouchPhase.Moved && m_isDown)
                {
                    Vector2 translateValue;

                    m_downDeltaTime += Time.deltaTime;
                    Vector2 touchPosInWorld = m_camera.ScreenToWorldPoint(touches[0].position);
                    Vector2 camPos = m_camera.transform.position;
                    // dif is the camera's movement since the press, so the new position is the
                    // current camera plus translateValue.
                    Vector2 dif = camPos - m_startPosCamera;
                    // Because the world point under the finger is re-read with the moved camera,
                    // the offset closes itself. Camera at x 0 and press at world x 100: when the
                    // finger then shows world 80, translate is 20 and the camera moves to 20,
                    // after which the same finger again shows 100.
                    translateValue = m_downPosWorld - touchPosInWorld;
                    float dst = Vector2.Distance(m_downPosWorld, touchPosInWorld);
                    if (dst > m_minTrashold)
                    {
                        m_camera.transform.position = m_startPosCamera + translateValue + dif;
                        m_lastVelosity.Add(translateValue);
                        if (m_lastVelosity.Count > 5)
                            m_lastVelosity.RemoveAt(0);
                    }
                    else
                        m_lastVelosity.Clear();
                    if(dst > m_minClickTrashold)
                        ApplyDragEvent();
                }
                else if (touches[0].phase == TouchPhase.Ended)
                {
                    m_downDeltaTime = 0;
                    // The touch fling uses only the newest sample.
                    m_velocity = m_lastVelosity.Count > 0 ? (Vector3)m_lastVelosity.Last() : Vector3.zero;
                    m_downPosWorld = (Vector2)m_camera.ScreenToWorldPoint(m_downPos);
                    m_underInertia = true;
                    m_isDown = false;
                }
            }

            if (touches.Length == 2)
            {
                ApplyDragEvent();

                Touch touch1 = touches[0];
                Touch touch2 = touches[1];

                Vector2 prevTouch1Pos = touch1.position - touch1.deltaPosition;
                Vector2 prevTouch2Pos = touch2.position - touch2.deltaPosition;

                float prevTouchDeltaMag = (prevTouch1Pos - prevTouch2Pos).magnitude;
                float touchDeltaMag = (touch1.position - touch2.position).magnitude;


                // Tracks the summed per-frame change in finger spacing, prev minus current. The
                // first frame sets the baseline, so its own change is excluded; after that zoom =
                // start zoom + sum * m_orthoZoomSpeed. Fingers closing by 20 px at 0.05 add 1
                // unit, which widens the view.
                if (!m_isDoubleTouch)
                {
                    m_startTouchMagnitude = prevTouchDeltaMag - touchDeltaMag;
                    m_startTouchZoom = CurrentZoom;
                    m_isDoubleTouch = true;
                    m_deltaOld = m_startTouchMagnitude;
                }
                else
                {
                    m_deltaOld -= prevTouchDeltaMag - touchDeltaMag;
                }
                float zoom = m_startTouchZoom + (m_startTouchMagnitude - m_deltaOld) * m_orthoZoomSpeed;
                // Past a limit the baseline moves to the clamped value, so reversing the pinch
                // responds at once instead of first undoing the overshoot.
                if(zoom < m_minZoom || zoom > m_maxZoom)
                {
                    m_startTouchMagnitude = m_deltaOld;
                    zoom = Mathf.Clamp(zoom, m_minZoom, m_maxZoom);
                    m_startTouchZoom = zoom;
                }
                CurrentZoom = zoom;
            }
        }
        else
        {
            m_isDoubleTouch = false;
            m_lastVelosity.Clear();
        }
    }

    /// <summary>
    /// Mouse version of the one-finger drag; it flings with the mean of the recorded samples
    /// instead of the newest one.
    /// </summary>
    void InputUpdate()
    {
        if (Input.GetMouseButtonDown(0))
        {
            InitDown();
        }
        else if (Input.GetMouseButton(0) && m_isDown)
        {
            m_downDeltaTime += Time.deltaTime;
            Vector2 mouseWorldPos = m_camera.ScreenToWorldPoint(Input.mousePosition);
            Vector2 camPos = m_camera.transform.position;
            Vector2 dif = camPos - m_startPosCamera; 
            Vector2 translateValue = m_downPosWorld - mouseWorldPos;
            float dst = Vector2.Distance(m_downPosWorld, mouseWorldPos);
            if (dst > m_minTrashold)
            {
                m_camera.transform.position = m_startPosCamera + translateValue + dif;
                m_lastVelosity.Add(translateValue);
                if (m_lastVelosity.Count > 5)
                    m_lastVelosity.RemoveAt(0);
            }
            else
                m_lastVelosity.Clear();
            if(dst > m_minClickTrashold)
                ApplyDragEvent();

            // m_downDeltaTime was just incremented, so it is positive here; rates of 100 or less
            // are zeroed.
            m_scrollVelocity = Input.mouseScrollDelta.magnitude / m_downDeltaTime;
            if (m_scrollVelocity <= 100)
                m_scrollVelocity = 0;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            m_downDeltaTime = 0;
            m_velocity = GetMeanVector(m_lastVelosity);
            m_underInertia = true;
            m_isDown = false;
        }
    }

    void ApplyDragEvent()
    {
        // Asks the input module for the event data of pointer 0 and then of each further touch
        // index.
        var data = m_inputModule.GetLastPointerEventDataPublic(0);
        CancelButton(data);
        if(Input.touches.Length > 1)
        {
            for(int i = 1; i < Input.touches.Length; i++)
            {
                data = m_inputModule.GetLastPointerEventDataPublic(i);
                CancelButton(data);
            }
        }
    }

    void CancelButton(PointerEventData data)
    {
        // Only presses that could still become a click are changed. Marking the press as dragging
        // and clearing the press and enter targets stops a click on release, and the pointer-up
        // lets the selected object leave its pressed state.
        if (!data.eligibleForClick) return;
        data.dragging = true;
        data.clickCount = 0;
        data.pointerEnter = null;
        data.pointerPress = null;
        data.eligibleForClick = true;
        if (data.selectedObject != null)
        {
            ExecuteEvents.Execute(data.selectedObject, data, ExecuteEvents.pointerUpHandler);
        }
    }

    void AutoZoomWithMove(Vector2 clickPosition)
    {
        // Goes to the farther limit: with min 500, max 1147 and current 1000, 500 ≥ 147, so it
        // zooms in to 500. The tapped world point is then clamped for that zoom.
        if (CurrentZoom - m_minZoom >= m_maxZoom - CurrentZoom)
            CurrentZoom = m_minZoom;
        else
            CurrentZoom = m_maxZoom;
        m_autoZoomPoint = ClampPosition(m_camera.ScreenToWorldPoint(clickPosition), CurrentZoom);
        StartAutoZoomAnimation();
    }

    /// <summary>
    /// A second press within 0.2 s of the first starts an auto zoom at that press. Two fingers
    /// cancel the pending tap, so a pinch is never read as a double tap.
    /// </summary>
    void DoubleClick()
    {
        float doubleClickDelay = 0.2f;
        if (Input.touches.Length == 2)
        {
            m_oneClick = false;
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            if (!m_oneClick)
            {
                m_oneClick = true;
                m_timerForDoubleClick = Time.time;
            }
            else
            {
                m_oneClick = false;
                AutoZoomWithMove(Input.mousePosition);
            }
        }
        if (m_oneClick)
        {
            if (Time.time - m_timerForDoubleClick > doubleClickDelay)
            {
                m_oneClick = false;
            }
        }
    }

    /// <summary>
    /// The view's half sizes shrink the allowed camera area. At size 500 on a 1080×1920 screen the
    /// horizontal extent is 281.25, so x is kept within ±481.25.
    /// </summary>
    void CalculateLevelBounds()
    {
        m_verticalExtent = m_camera.orthographicSize;
        m_horizontalExtent = m_camera.orthographicSize * Screen.width / Screen.height;
        m_minX = m_horizontalExtent - m_mapWidth / 2f;
        m_maxX = m_mapWidth / 2f - m_horizontalExtent;
        m_minY = m_verticalExtent - m_mapHeight / 2f;
        m_maxY = m_mapHeight / 2f - m_verticalExtent;
    }

    void ClampPosition()
    {
        Vector3 pos = m_camera.transform.position;
        pos.x = Mathf.Clamp(pos.x, m_minX, m_maxX);
        pos.y = Mathf.Clamp(pos.y, m_minY, m_maxY);
        m_camera.transform.position = pos;
    }

    /// <summary>
    /// Same bounds for a given zoom, returned without changing m_minX..m_maxY; the extent fields
    /// are overwritten until the next CalculateLevelBounds.
    /// </summary>
    Vector2 ClampPosition(Vector2 targetPoint, float zoom)
    {
        m_verticalExtent = zoom;
        m_horizontalExtent = zoom * Screen.width / Screen.height;
        float minX = m_horizontalExtent - m_mapWidth / 2f;
        float maxX = m_mapWidth / 2f - m_horizontalExtent;
        float minY = m_verticalExtent - m_mapHeight / 2f;
        float maxY = m_mapHeight / 2f - m_verticalExtent;
        Vector3 pos = targetPoint;
        pos.x = Mathf.Clamp(pos.x, minX, maxX);
        pos.y = Mathf.Clamp(pos.y, minY, maxY);
        return pos;
    }


    void OnDrawGizmos()
    {
        // Draws the map rectangle that the clamping assumes, centred on the origin.
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(m_mapWidth, m_mapHeight, 0));
    }

    /// <summary>
    /// Averages the vectors component by component; an empty list gives zero.
    /// </summary>
    private Vector3 GetMeanVector(List<Vector2> positions)
    {
        if (positions.Count == 0)
            return Vector2.zero;
        float x = 0;
        float y = 0;
        foreach (var v in positions)
        {
            x += v.x;
            y += v.y;
        }
        return new Vector2(x / positions.Count, y / positions.Count);
    }
    private Vector3 GetMeanVector(params Vector2[] positions)
    {
        if (positions.Length == 0)
            return Vector2.zero;
        float x = 0;
        float y = 0;
        foreach (var v in positions)
        {
            x += v.x;
            y += v.y;
        }
        return new Vector2(x / positions.Length, y / positions.Length);
    }
}
