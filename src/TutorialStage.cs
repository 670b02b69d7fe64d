/*
 * Shows a one-time stage tutorial dialog and returns at once when the completion flag is already
 * stored in UserManager. Callbacks on the dialog's animation states run in order. At show start
 * the target is reparented under the dialog, and at show end an arrow is created. At hide start
 * the flag is saved, and at hide end the target returns to its saved parent.
 */
#region using

using UnityEngine;
using Sellevo;
using Config;

#endregion

public class TutorialStage
{
    private const string IS_TUTORIAL_STAGE_COMPLETED = "isTutorialStageComplated";
    private TutorialArrow m_arrow;
    private Canvas m_canvas;
    private Transform m_saveParent;
 
    public TutorialStage(Transform parent, Transform target)
    {
        if (UserManager.Instance.GetValue<bool>(IS_TUTORIAL_STAGE_COMPLETED, false))
        {
            return;
        }
        InputController.Instance.InputEnabled = true;
        TextBober bober = TextBober.CreateAndShow(Localizator.Instance.Get("bober.level.stage.text.1"));
        bober
            .SetTypeBoberAndUpdateTexture(TextBoberEnum.Stage)
            .SetDirection(Direction.Left)
            .AddCallbackOnEvent(
                DialogState.StartShowAnimation,
                 () =>
                {
                    m_saveParent = target.parent;
                    target.SetParent(bober.transform);

                }
            ).AddCallbackOnEvent(
                DialogState.EndShowAnimation,
                 () =>
                {
                    m_arrow = TutorialArrow.CreateAndShow(Direction.Up, target, new Vector2(0, -75), parent);
					// The 180 degree Z rotation flips the arrow created with Direction.Up.
					m_arrow.transform.rotation = Quaternion.Euler(new Vector3(0,0,180));
                    m_canvas = m_arrow.GetComponent<Canvas>();
                    m_canvas.sortingOrder = 100;
                }
            ).AddCallbackOnEvent(
                DialogState.StartHideAnimation,
                          () => { UserManager.Instance.SetValue<bool>(IS_TUTORIAL_STAGE_COMPLETED, true); }
            ).AddCallbackOnEvent(
                DialogState.EndHideAnimation,
                            () =>
                {
                    // The index is taken before the target is re-added. With 3 children it is 2,
                    // so the target ends just before the last existing child.
                    int index = this.m_saveParent.childCount - 1;
                    target.SetParent(m_saveParent);
                    target.SetSiblingIndex(index);
                    m_arrow.Hide();
                    m_canvas.sortingOrder = 1;
                }
            );
    }
}
