/*
 * Provides a horizontal drag scroll for a container, with an inertial fling and edge limits. While
 * the pointer is held, Update moves the container by the pointer's horizontal travel since the
 * press, measured in this RectTransform's local space. It also tracks how far and how long the
 * drag has gone in its current direction. On release, OnPointerUp projects a fling target from
 * that distance and time, and Update eases the container toward it every frame. Init must run
 * first; until then Update does nothing.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using static SimpleEventDispatcher;

public class SelectedScrollView : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    [SerializeField] private Transform _container;
    [SerializeField] private Camera _camera;


    private bool _isDown;

    private Vector2 _startInputPosition;
    private Vector2 _startScrollPosition;
    private Vector2 _inputPosition;

    /// <summary>
    /// The x position the container eases toward while the pointer is up.
    /// </summary>
    private float _inertEndX = 0;
    /// <summary>
    /// Seconds since the current swipe segment started. It is reset on press, on a direction change
    /// or on a near-still frame.
    /// </summary>
    private float _swipeTime = 0;
    /// <summary>
    /// The container x where the current swipe segment began.
    /// </summary>
    private float _changeSwipeSidePoint = 0;

    /// <summary>
    /// The signed distance moved since _changeSwipeSidePoint. Its sign, compared frame to frame,
    /// decides the swipe direction.
    /// </summary>
    private float _offsetSwipe = 0f;
    private bool _swipeRight = false;

    /// <summary>
    /// Half the container width. Update keeps the container x within ±this value.
    /// </summary>
    private float _maxScrollOffset;

    private bool _isInited = false;

    public Camera Camera
    {
        // Returns Camera.main, not the serialized field. This is the camera used for every
        // pointer-to-local conversion.
        get
        {
            return Camera.main;
        }
    }

    public Transform Container
    {
        get
        {
            return _container;
        }
    }

    public void Init(SelectedScrollItemView item)
    {
        _isDown = false;
        // Example: a container 1200 wide limits x to about -600…600.
        _maxScrollOffset = ((RectTransform)_container).sizeDelta.x / 2;

        ForceSelectItem(item);

        _isInited = true;
    }

    /// <summary>
    /// Centres the item by moving the container to minus the item's local x, then clamps the
    /// result. It also sets the inertia target there, so Update does not pull the container back.
    /// </summary>
    private void ForceSelectItem(SelectedScrollItemView item)
    {
        Vector2 oldPos = _container.localPosition;
        oldPos.x = -item.transform.localPosition.x;
        _container.localPosition = oldPos;

        CalculateEdge(_container);
        _inertEndX = _container.localPosition.x;
    }

    void Update()
    {
        if (!_isInited)
            return;

        if (_isDown)
        {
            Vector2 localPos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, (Vector2)Input.mousePosition, Camera, out localPos);

            Vector2 scrollPos = _startScrollPosition;

            scrollPos.x += (localPos.x - _startInputPosition.x);

            // Positions outside the strict range are dropped, not clamped, so the container stays
            // at its last valid position.
            if (CheckEdge(scrollPos))
            {
                _container.transform.localPosition = scrollPos;
            }

            float newOffsetSwipe = _container.localPosition.x - _changeSwipeSidePoint;
            _swipeTime += Time.deltaTime;

            bool right = newOffsetSwipe > _offsetSwipe;

            // A change of 10 units or less in one frame restarts the segment at the current x. A
            // slow or paused drag therefore ends with a small fling.
            if (Mathf.Abs(_offsetSwipe - newOffsetSwipe) <= 10f)
            {
                _changeSwipeSidePoint = _container.localPosition.x;
                newOffsetSwipe = 0f;
                _swipeTime = 0f;
            }
            // A change of direction also restarts the segment, so the fling counts only movement
            // in the final direction.
            if (_swipeRight != right)
            {
                _changeSwipeSidePoint = _container.localPosition.x;
                _swipeRight = right;
                _swipeTime = 0f;
            }

            _offsetSwipe = newOffsetSwipe;
        }
        else
        {
            Vector2 posEnd = _container.localPosition;
            posEnd.x = _inertEndX;

            // Clamps the fling target into the range.
            if (posEnd.x > _maxScrollOffset)
            {
                posEnd.x = _maxScrollOffset;
            }
            else if (posEnd.x < -_maxScrollOffset)
            {
                posEnd.x = -_maxScrollOffset;
            }

            // The lerp factor is deltaTime × 6, so at 60 fps each frame covers about 10% of the
            // remaining distance.
            Vector3 interpScrollPos = Vector2.Lerp(_container.localPosition, posEnd, Time.deltaTime * 6);

            if (CheckEdge(interpScrollPos))
            {
                _container.localPosition = interpScrollPos;
            }
        }
    }

    #region IPointerDownHandler implementation

    public void OnPointerDown(PointerEventData eventData)
    {
        // Records the press point and the container position; the drag is measured relative to
        // both.
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, (Vector2)Input.mousePosition, Camera, out _startInputPosition);
        _startScrollPosition = _container.transform.localPosition;

        _changeSwipeSidePoint = _container.transform.localPosition.x;
        _swipeTime = 0f;

        _isDown = true;
    }

    #endregion

    #region IPointerUpHandler implementation

    public void OnPointerUp(PointerEventData eventData)
    {
        // Fling distance is 0.2 of the average speed, e.g. an offset of 300 over 0.5 s projects
        // 120 units ahead; with no measured swipe time there is no fling.
        _inertEndX = _container.localPosition.x + (_swipeTime > 0f ? _offsetSwipe / _swipeTime * 0.2f : 0f);

        _isDown = false;
    }

    #endregion

    /// <summary>
    /// The comparisons are strict: exactly ±_maxScrollOffset counts as out of range.
    /// </summary>
    private bool CheckEdge(Vector2 scrollPos)
    {
        return ((scrollPos.x < _maxScrollOffset) && (scrollPos.x > -_maxScrollOffset));
    }

    /// <summary>
    /// Clamps inclusively, so the container may end up exactly on a limit.
    /// </summary>
    private void CalculateEdge(Transform srollTransform)
    {
        if (srollTransform.localPosition.x > _maxScrollOffset)
        {
            Vector2 newPos = srollTransform.localPosition;
            newPos.x = _maxScrollOffset;
            srollTransform.localPosition = newPos;
        }
        else if (srollTransform.localPosition.x < -_maxScrollOffset)
        {
            Vector2 newPos = srollTransform.localPosition;
            newPos.x = -_maxScrollOffset;
            srollTransform.localPosition = newPos;
        }
    }
}
