/*
 * Shows a pointing arrow for tutorials: CreateAndShow loads the "UI/TutorialArrow" prefab, parents
 * it, and runs the private Init, which places the arrow at a world point and starts its tweens.
 * The arrow fades in, bobs endlessly and flips about its Y axis every seven seconds until Hide
 * fades it out and destroys the object. Only Direction.Up is handled; other directions only
 * trigger the assertion.
 */
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.UI;

public class TutorialArrow : MonoBehaviour
{
    [SerializeField] private Image m_image;

    CanvasGroup m_canvasGroup;
    Direction m_direction;

    void Start ()
    {

    }

    void OnDestroy()
    {
    }

    void Update ()
    {
	}

    void Init(Direction direction, Transform target, Vector3 offset)
    {
        Init(direction, target.position, offset);
    }

    void Init(Direction direction, Vector3 targetPos, Vector3 offset)
    {
        m_direction = direction;
        Sellevo.Core.Logger.Assert(m_direction == Direction.Up, "Direction " + direction + " not supported yet. Implement it now (or just use z-axis rotation :)");

        gameObject.transform.position = targetPos;

        var size = m_image.rectTransform.sizeDelta;
        // Lowers the image by a quarter of its height and then adds the offset. For example, with
        // a height of 80 and an offset of (0, 10), the local Y changes by -20 + 10 = -10.
        m_image.transform.localPosition -= new Vector3(0, size.y / 4, 0) - offset;

        // The prefab must carry a CanvasGroup, because both fades read and write its alpha.
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_canvasGroup.alpha = 0;
        
        float MOVE_RELATIVE_DISTANCE = 15;
        float MOVE_RELATIVE_DURATION = 0.35f;

		DOTween.To(
			() => m_canvasGroup.alpha,
			x => m_canvasGroup.alpha = x,
			1,
			0.7f);

        // Relative moves go 15 units down and then 15 back up, 0.35 s each, so every 0.7 s bob
        // ends where it began and the loops never drift.
        var seq = DOTween.Sequence()
			.Append(m_image.transform.DOLocalMoveY(
                        -MOVE_RELATIVE_DISTANCE, MOVE_RELATIVE_DURATION).SetRelative(true).SetEase(Ease.OutQuad))
			.Append(m_image.transform.DOLocalMoveY(
                         MOVE_RELATIVE_DISTANCE, MOVE_RELATIVE_DURATION).SetRelative(true).SetEase(Ease.InOutQuad))
	        .SetLoops(999999);

        // Each cycle waits 7 s and then adds 180° about the local Y axis, so two cycles restore
        // the original facing.
        var seq2 = DOTween.Sequence()
			.AppendInterval(7)
	        .Append(m_image.transform.DOLocalRotate(new Vector3(0, 180, 0), 0.4f, RotateMode.LocalAxisAdd))
	        .SetLoops(999999);
    }

    public static TutorialArrow CreateAndShow(Direction direction, Transform target, Vector2 offset, Transform parent)
    {
        return CreateAndShow(direction, target.position, offset, parent);
    }


    public static TutorialArrow CreateAndShow(Direction direction, Vector3 targetPos, Vector2 offset, Transform parent)
    {
        var prefab = ResourcesManager.Instance.Load<GameObject>("UI/TutorialArrow", true);
        GameObject go = GameObject.Instantiate(prefab);
        // The world position is set afterwards in Init, so the new parent does not change where
        // the arrow ends up.
        go.transform.SetParent(parent);
        TutorialArrow arrow = go.GetComponent<TutorialArrow>();
        arrow.Init(direction, targetPos, offset);
        return arrow;
    }

    public void Hide()
    {
        // Fades the alpha to 0 over 0.7 s and only then destroys the arrow's object.
        DOTween.Sequence()
            .Append(DOTween.To(
              () => m_canvasGroup.alpha,
              x => m_canvasGroup.alpha = x,
              0,
              0.7f))
            .AppendCallback(() =>
            {
                DOTween.Kill(m_image);
                Destroy(gameObject);
            });
    }
}
