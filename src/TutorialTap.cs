/*
 * Shows a one-time hint dialog about the tap mechanic once the Build mission reaches a value of 1.
 * The constructor sets step 100 and leaves the tutorial inactive, so DefaultStep is driven from
 * outside. Closing the dialog restores board and area input and moves to step 200.
 */
using System.Collections.Generic;
using UnityEngine.Events;


    public class TutorialTap : TutorialGeneric
    {
        Mission m_mission;

        public TutorialTap(GameBoard gameboard, GameBoardRenderer gameboardRenderer, LogicProcessor logicProcessor) 
            : base("tap_mechanics", gameboard, gameboardRenderer, logicProcessor)
        {
            SetStep(100);
            IsWorks = false;//action comes from the outside           

            m_mission = GameManager.Instance.MissionController.GetMission(MissionName.Build.ToString());
        }

        protected override void DefaultStep()
        {
            // Runs only while the Build mission's current value is exactly 1 and the step is at
            // most 200; otherwise it does nothing.
            if (m_mission.CurrentValue != 1 || m_step > 200)
                return;

            // Blocks all board, respawn and storage input until the dialog closes, so the hint
            // cannot be skipped by playing.
            m_gameboard.LockAllCells();
            m_respawn.IsTouchEnabled = false;
            m_storage.IsTouchEnabled = false;

            ShowBoberWithDelay(0.5f, new List<string>() {
                Localizator.Instance.Get("tutorial.3.bober.1-1")
                }, new UnityAction(() =>
                {
                    m_gameboard.UnlockAllCells();
                    m_respawn.IsTouchEnabled = true;
                    m_storage.IsTouchEnabled = true;
                    
                    SetStep(200);
                }),
                TextBoberEnum.Robin,
                Direction.Left,
                DialogState.EndHideAnimation);
        }
    }
