/*
 * Shows an ellipsis object whenever the text's preferred width exceeds this RectTransform's width.
 * The check runs only when the text changes, including in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[ExecuteInEditMode]
public class TextOverflowEllipsis : MonoBehaviour
{
    public Text textObject;
    public GameObject ellipsis;

    private RectTransform parentRect;
    private float textWidth;
    private float parentWidth;
    /// <summary>
    /// Starts empty, so any non-empty text triggers a check on the first Update.
    /// </summary>
    private string textStr = string.Empty;

    void Start()
    {
        parentRect = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (textObject.text != textStr)
        {
            CheckTextWidth();
            textStr = textObject.text;
        }
    }

    private void CheckTextWidth()
    {
        textWidth = textObject.preferredWidth;
        parentWidth = parentRect.rect.width;

        if (textWidth > parentWidth && ellipsis != null)
        {
            Vector2 pos = Vector2.zero;
            // The ellipsis is placed at half the preferred width; for example, text 300 wide puts
            // it at x 150.
            pos.x += textObject.preferredWidth / 2;
            ellipsis.transform.localPosition = pos;
        }

        if (ellipsis != null)
        {
            ellipsis.SetActive(textWidth > parentWidth);
        }
    }

}
