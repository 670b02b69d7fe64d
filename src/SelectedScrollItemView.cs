/*
 * Each frame, shows or hides _view depending on whether the item's position, in the scroll view's
 * local space, lies horizontally within the scroll rect widened by 50 units each side. Init must
 * supply the scroll view before the first Update.
 */
using UnityEngine;

public class SelectedScrollItemView : MonoBehaviour
{
    private const float RECT_OFFSET = 50f;

    public GameObject _view;
    
    private Transform _transform;
    private RectTransform _rectTransform;
    private SelectedScrollView _scroll;

    protected void Awake()
    {
        _transform = transform;
    }

    public void Init(SelectedScrollView selectedScrollView)
    { 
        _scroll = selectedScrollView;
        _rectTransform = _scroll.GetComponent<RectTransform>();
    }

    private void Update()
    {
        if (!Contains(_scroll.transform.InverseTransformPoint(_transform.position)))
        {
            _view.SetActive(false);
        }
        else
        {
            _view.SetActive(true);
        }
    }
    
    /// <summary>
    /// Only X is tested; a rect spanning -200 to 200 accepts points from -250 up to, but not
    /// including, 250.
    /// </summary>
    private bool Contains(Vector2 point)
    {
        var rect = _rectTransform.rect;
        return point.x >= rect.xMin - RECT_OFFSET && point.x < rect.xMax + RECT_OFFSET;
    }
}
