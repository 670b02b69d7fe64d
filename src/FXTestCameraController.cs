/*
 * Pans the preview camera vertically from pointer drags and the scroll wheel, clamped between minY
 * and maxY. The E and R keys raise or lower the game's time scale in steps of 0.1.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FXTestCameraController : MonoBehaviour, IDragHandler, IScrollHandler
{
    public void OnDrag(PointerEventData eventData)
    {
        // y moves against the drag at 0.1 units per pixel; dragging up 50 pixels lowers y by 5.
        this.transform.localPosition = new Vector3(
            this.transform.localPosition.x, Mathf.Clamp(this.transform.localPosition.y - eventData.delta.y*0.1f, minY, maxY), this.transform.localPosition.z);
    }

    public void OnScroll (PointerEventData eventData)
    {
        this.transform.localPosition = new Vector3(
            this.transform.localPosition.x, Mathf.Clamp(this.transform.localPosition.y - eventData.scrollDelta.y * 0.1f, minY, maxY), this.transform.localPosition.z);
    }

    protected virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            // Each press adds to the current value, so three presses from 1 give about 1.3.
            Time.timeScale += 0.1f;
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            Time.timeScale -= 0.1f;
        }
    }

    [SerializeField]
    private float minY;

    [SerializeField]
    private float maxY;
}
