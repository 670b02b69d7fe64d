/*
 * Shows a broken building that becomes fixed once its collect mission succeeds. Init must run
 * first: it spawns a progress bar under m_barPoint and reads the currency to collect and the piece
 * to build from the text after the first underscore in the mission names. Each virtual resource
 * update for that currency checks the collect mission. On the first success, a five-item spin
 * effect plays after 1 s, and its explosion callback swaps broken for fixed, raises
 * PieceBuildedEvent and sets the build mission to 1. A successful game over moves the FSM object
 * to m_stateToSetOnWin unless the stage is already completed.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.Events;
using Sellevo.Core;

using DG.Tweening;

public class GameBoardBuilding : MonoBehaviour
{
    [SerializeField]
    private GameObject m_fixed;

    [SerializeField]
    private GameObject m_broken;

    [SerializeField]
    private Transform m_barPoint;

    [SerializeField] Transform m_pivot;

    /// <summary>
    /// State applied to this object's FsmObject after a won game.
    /// </summary>
    [SerializeField] FsmState m_stateToSetOnWin;

    private GameBoardBuildingDef m_def;

    /// <summary>
    /// Set on the first success so the spin effect plays only once.
    /// </summary>
    private bool m_isMissionsCompleted;

    private CurrencyType m_currencyToCollect;

    private PieceType m_pieceToBuild;

    private Mission m_collectMission;

    private Mission m_buildMission;

    private void Start()
    {
        // Bonus.Collect raises this event for virtual bonuses.
        EventDispatcher.Instance.AddListener<UpdateResourceValueVirtualEvent>(OnUpdateResourceValueVirtualEvent, ListnerPriority.Low);
        EventDispatcher.Instance.AddListener<GameOverEvent>(OnUpdateGameOverEvent, ListnerPriority.Low);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<UpdateResourceValueVirtualEvent>(OnUpdateResourceValueVirtualEvent, ListnerPriority.Low);
        EventDispatcher.Instance.RemoveListener<GameOverEvent>(OnUpdateGameOverEvent, ListnerPriority.Low);
    }

    private void Update()
    {
    }

    private void OnUpdateGameOverEvent( GameOverEvent e )
    {
        if (e.Result == GameOverResult.Success)
        {
            UpdateStateForFsm();
        }
    }

    private void OnUpdateResourceValueVirtualEvent(UpdateResourceValueVirtualEvent e)
    {
        if (m_isMissionsCompleted)
            return;

        // Updates for any other currency are ignored.
        if (e.Currency == m_currencyToCollect && m_collectMission.GetStatus() == MissionStatus.Success)
        {
            m_isMissionsCompleted = true;
            var spinPrefab = ResourcesManager.Instance.Load<GameObject>("Map/UI/SpinEffect2");
            var go = Instantiate(spinPrefab);
            var spin = go.GetComponent<SpinEffect2>();
            spin.UpdateSorting(0, 1);
            spin.Items.Clear();

            for (int i = 0; i < 5; i++)
            {
                spin.Items.Add(m_currencyToCollect);
            }

            spin.OrbitHeight = 95;

            // A world-space canvas with one reference pixel per unit, parented under m_pivot, so
            // the effect draws at the building.
            var canvas = spin.gameObject.AddComponent<Canvas>();
            canvas.referencePixelsPerUnit = 1;
            canvas.renderMode = RenderMode.WorldSpace;

            spin.transform.SetParent(m_pivot, false);

            UnityAction onTimeToRunTransition = () =>
            {
            };

            UnityAction onTransitionCompleted = () =>
            {
            };

            UnityAction onStartCallbackExplosion = () =>
            {
                m_fixed.SetActive(true);
                m_broken.SetActive(false);
                // Turning the bar point off and on again makes Unity run OnDisable and OnEnable on
                // its children.
                m_barPoint.gameObject.SetActive(false);
                m_barPoint.gameObject.SetActive(true);
                
                EventDispatcher.Instance.Raise(new PieceBuildedEvent(m_pieceToBuild, null, m_pivot.position));
                // The build mission's value is set directly to 1 rather than left to be counted
                // up.
                GameManager.Instance.MissionController.GetCurrentBuildMission().CurrentValue = 1;
            };

            DOTween.Sequence().AppendInterval(1f).AppendCallback(() =>
            {
                spin.Run(onTimeToRunTransition, onTransitionCompleted, onStartCallbackExplosion);
            });

        }
    }

    /// <summary>
    /// Nothing changes if the current level's stage is already completed.
    /// </summary>
    public void UpdateStateForFsm()
    {
        //Here we should update state for FSM, when target is reached

        var levelId = GameManager.Instance.CurrentLevel.Id;
        var stage = GameManager.Instance.CurrentStage;
        var isLevelCompleted = LevelsController.Instance.IsStageCompleted(levelId, stage);
        if (!isLevelCompleted)
        {
            var fsm = GetComponent<FsmObject>();
            FsmController.Instance.SetStateForObject( fsm, m_stateToSetOnWin);
        }
    }

    public void Init(GameBoardBuildingDef def)
    {
        m_def = def;
        var barPrefab = ResourcesManager.Instance.Load<GameObject>("Missions/TargetResourcePrefab");
        var bar = Instantiate(barPrefab);
        bar.transform.SetParent(m_barPoint, false);
        bar.transform.position = m_barPoint.position;
        bar.transform.localScale = Vector3.one * 0.7f;

        // First throws if no mission name starts with Collect or Build; for a name such as
        // Collect_Coin, the part after the first underscore is parsed as the enum.
        m_collectMission = m_def.Missions.First(e => e.Name.StartsWith(MissionName.Collect.ToString()));
        var nameOfItemToCollect = m_collectMission.Name.Split('_')[1];
        m_currencyToCollect = EnumUtils.ParseEnum<CurrencyType>(nameOfItemToCollect);

        m_buildMission = m_def.Missions.First(e => e.Name.StartsWith(MissionName.Build.ToString()));
        var pieceWhichNeedsToBeBuild = m_buildMission.Name.Split('_')[1];
        m_pieceToBuild = EnumUtils.ParseEnum<PieceType>(pieceWhichNeedsToBeBuild);

        // After 1.7 s the bar point is turned off and on, the same toggle the explosion callback
        // performs.
        DOTween.Sequence().AppendInterval(1.7f).AppendCallback(() =>
        {
            m_barPoint.gameObject.SetActive(false);
            m_barPoint.gameObject.SetActive(true);
        });
    }
}
