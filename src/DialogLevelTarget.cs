/*
 * Level-start banner that shows the current level's score and build mission targets briefly, then
 * closes itself. Start fills the panels from the mission controller. Once the show animation
 * completes, a DOTween sequence tagged with this instance's id waits m_durationHide seconds and
 * calls OnCloseDialog. HideDialog kills that tagged sequence before closing, so the delayed close
 * cannot run a second time.
 */
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;

public class DialogLevelTarget : DialogGeneric2 
{
    [SerializeField]
    [Header("Properties DialogLevelTarget")]
    private Text m_textMissionScore;

    [SerializeField]
    private Image m_pieceMissionIco;

    [SerializeField]
    private Text m_pieceMissionText;

    [SerializeField]
    private GameObject m_levelTarget;

    [SerializeField]
    private float m_durationHide = 0.7f;

    /// <summary>
    /// Unique per instance so DOTween.Kill in HideDialog stops only this dialog's timer.
    /// </summary>
    private string m_animationId = UniqueAnimationId.Get();

    public DialogLevelTarget()
    {
        
    }

    public void Start()
    {        
        CreateDataForCollectScorePanel();
    }

    protected override void CompleteStartShowAnimationCallback()
    {
        base.CompleteStartShowAnimationCallback();

        DOTween.Sequence().SetId(m_animationId).AppendInterval(m_durationHide).OnComplete(OnCloseDialog);
    }

    public void HideDialog()
    {
        Logger.Log("HideDialog");
        DOTween.Kill(m_animationId, false);
        OnCloseDialog();
    }

    public static DialogLevelTarget CreateAndShow()
    {
        GameObject dialog = CreateCanvasAndCreateDialog("Dialogs/LevelTargetPrefab");
        DialogLevelTarget dialogScrip = dialog.GetComponentInChildren<DialogLevelTarget>();
        return dialogScrip; 
    }

    private void SetActiveHost(GameObject host)
    {
        host.SetActive(true);
    }

    /// <summary>
    /// Missions are matched by key prefix, and each match activates the parent of its widget. Score
    /// writes the target value. Build strips "Build_" from the mission name, parses the rest as a
    /// PieceType for the icon, and shows the target as "x" plus the value, so a target of 12 shows
    /// "x12". Other missions are ignored.
    /// </summary>
    private void CreateDataForCollectScorePanel()
    {
        var missions = GameManager.Instance.MissionController.Missions;
        foreach (var pair in missions)
        {
            var name = pair.Key;
            if (name.StartsWith(MissionName.Score.ToString()))
            {
                SetActiveHost(m_textMissionScore.gameObject.transform.parent.gameObject);
                m_textMissionScore.text = pair.Value.TargetValue.ToString();
            }
            else if (name.StartsWith(MissionName.Build.ToString()))
            {
                SetActiveHost(m_pieceMissionIco.gameObject.transform.parent.gameObject);
                ImageLoader imageLoader = m_pieceMissionIco.GetComponent<ImageLoader>();
                string missionName = pair.Value.Name.Replace("Build_", string.Empty);
                PieceType type = missionName.ParseEnum<PieceType>();
                imageLoader.TexturePath = Piece.GetTextureGameObjectOfType(type);
                m_pieceMissionIco.SetNativeSize();

                int targetValue = pair.Value.TargetValue;
                m_pieceMissionText.text = "x" + targetValue;
            }
        }
    }
}
