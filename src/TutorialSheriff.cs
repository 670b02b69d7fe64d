/*
 * Shows a one-off intro for the sheriff character. The constructor opens a dialog whose localized
 * text has the moves-limit count formatted into it. It also adds an arrow pointing up at the
 * object tagged SheriffFace. The face is lifted above other UI with its own Canvas until the
 * dialog closes. CreateSheriffBoberForStep2 shows a follow-up message only when the count is 1 at
 * level 21, stage 1.
 */
#region using

using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Sellevo;
using Config;
using Sellevo.Utils;
using Object = UnityEngine.Object;

#endregion

public class TutorialSheriff : TutorialGeneric
{
    private TutorialArrow m_tutorialArrow;

    public TutorialSheriff(GameBoard gameboard,
                            GameBoardRenderer gameboardRenderer,
                             LogicProcessor logicProcessor)
        : base("sheriff", gameboard, gameboardRenderer, logicProcessor)
    {
        AnalyticsStepStarted(10);

        List<string> texts =
            new List<string>()
            {
                String.Format(Localizator.Instance.Get("tutorial.sheriff.step.1"),
                GameManager.Instance.MissionController.GetMissionWithType(MissionName.MovesLimit).CurrentValue) 
            };

        var target = GameObject.FindWithTag("SheriffFace").transform;
        var parent = GameObject.Find("CanvasUI").transform;

        // An added override-sorting Canvas draws the face on the Dialogs layer at order 101, the
        // same order given to the arrow. onClose destroys this Canvas 0.2 s after closing, which
        // undoes the lift.
        var canvas = target.gameObject.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = 101;
        canvas.sortingLayerName = "Dialogs";

        bool closed = false;
        var onClose = new UnityEngine.Events.UnityAction(() =>
        {
            DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() =>
            {
                Object.Destroy(canvas);
                closed = true;
                if (m_tutorialArrow != null)
                    m_tutorialArrow.Hide();
            });
        });

        DOTween.Sequence().AppendCallback(() =>
                    {
                          ShowBober(texts, onClose, TextBoberEnum.Sherif, Direction.Left);
                    })
                    .AppendInterval(1.5f)
                    .AppendCallback(() =>
                    {
                        // closed is captured by both lambdas. If the dialog closes within the 1.5
                        // s delay, no arrow is created; if it closes later, onClose hides the
                        // arrow.
                        if (closed)
                            return;
                        m_tutorialArrow = TutorialArrow.CreateAndShow(Direction.Up, target,
                            new Vector2(0, -30), parent);

                        m_tutorialArrow.GetComponent<Canvas>().sortingOrder = 101;
                    });

        IsWorks = false;
    }

    void CreateSheriffBober(int moves, bool createArrow)
    {
    }

    public void CreateSheriffBoberForStep2(int countShowedSheriff)
    {
        if (countShowedSheriff == 1 && GameManager.Instance.CurrentLevel.Id == "21" && GameManager.Instance.CurrentStage == 1)
        {
            // After a 4 s delay, the text is formatted with MovesToAdd from the current level's
            // CellsKillerDef.
            DOTween.Sequence().AppendInterval(4).AppendCallback(() =>
            {
                string text = String.Format(Localizator.Instance.Get("tutorial.sheriff.step.2"), 
                        GameManager.Instance.GameBoard.Level.LevelConfig.CellsKillerDef.MovesToAdd);

                TextBober.CreateAndShow(text)
               .SetTypeBoberAndUpdateTexture(TextBoberEnum.Sherif);
                AnalyticsStepStarted(20);
            });
        }
    }
}
