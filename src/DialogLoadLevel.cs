/*
 * Pre-level dialog that previews the selected level's board, shows its mission targets and starts
 * the level. SetLevel must be called before Start and the first Update, which read the level and
 * stage for the title and for Init. Init runs once, from the first Update. It loads the level into
 * the embedded board under a temporary camera size, initialises the board, stage and social
 * panels, moves the renderers to the Dialogs layer, scales the preview and restores the camera.
 * When the show animation finishes, LevelStartAnimationTarget children pop in, grouped by Index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.UI;

public class DialogLoadLevel : DialogGeneric2
{
    private string m_level;
    private int m_stage;

    private TextBoberDef m_boberBlocker;

    [Header("DialogLoadLevel Prefabs")]
    [SerializeField]
    private Text m_textMissionScore;

    [SerializeField]
    private Text m_TargetLabel;

    [SerializeField]
    private Image m_pieceMissionIco;

    [SerializeField]
    private Image m_collectMissionIco;

    [SerializeField]
    private Text m_collectMissionText;

    [SerializeField]
    private Text m_pieceMissionText;

    [SerializeField]
    private SocialScoreLevelPanel m_socialPanel;

    [SerializeField]
    private GameObject m_preview;
    
    private List<LevelStartAnimationTarget> _animTargets;
    
    /// <summary>
    /// Set on the first Update so Init runs once per instance.
    /// </summary>
    private bool m_isInitialized;

    /// <summary>
    /// Reset in OnEnable and set on the first accepted load click, so repeated clicks before the
    /// dialog hides do not queue a second scene load.
    /// </summary>
    private bool m_isLevelLoading;

    public DialogLoadLevel()
    {
    }

    public void Start()
    {
        SetTitle( LevelUtils.GetUserFriendlyLevelName( m_level, m_stage ) );

        m_TargetLabel.text = Localizator.Instance.Get("load.level.dialog.target");
    }

    private void OnEnable()
    {
        m_isLevelLoading = false;
    }

    protected void Update()
    {
        if (!m_isInitialized)
        {
            m_isInitialized = true;
            Init();
        }
    }

    private void RemoveGameBoardComponent()
    {
        GameBoardSettings gameBoardSetting = gameObject.GetComponent<GameBoardSettings>();
        if (gameBoardSetting)
        {
            Destroy(gameBoardSetting);   
        }
        GameBoardLevel gameBoardLevel = gameObject.GetComponent<GameBoardLevel>();
        if (gameBoardLevel)
        {
            Destroy(gameBoardLevel);
        }
    }
    
    public void Init()
    {
        // The camera size is saved here and restored at the end of Init, so the board loads
        // against an orthographic size computed for a 640x960 reference instead of the current
        // screen.
        float currentCameraSize = Camera.main.orthographicSize;

        Transform tmpParent = m_preview.transform.parent;
        Camera.main.orthographicSize = CameraFit.CalculateOrtho( new Vector2( 640f, 960f ) );
        GameBoardLevel gameBoardComponent = gameObject.GetComponentInChildren<GameBoardLevel>();
        gameBoardComponent.LoadFromResources( LevelUtils.GetLevelFileName( m_level, m_stage) );
        
        m_socialPanel.Init( m_level, m_stage, true );
        
        // The preview is detached while the board, stage panel and renderer initialise, then
        // reattached with its local transform kept; each FindObjectOfType call takes an active
        // instance from the loaded scenes.
        m_preview.transform.SetParent(null, false);
        
        CreateDataForCollectScorePanel();

        FindObjectOfType<StagePanelScript>().Init( m_level, m_stage );
        FindObjectOfType<GameBoard>().Init( true );
        FindObjectOfType<GameBoardRenderer>().Init();
        
        EventDispatcher.Instance.Raise( new LevelLoadedEvent() );
        
        FindObjectOfType<BackSelector>().Init();
        
        // Putting every preview renderer on the Dialogs layer at the canvas's sorting order makes
        // the board draw together with the dialog.
        Renderer[] renders = m_preview.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderGameBoard in renders)
        {
            renderGameBoard.sortingLayerName = "Dialogs";
            renderGameBoard.sortingOrder = DialogCanvas.sortingOrder;
        }
        
        m_preview.transform.SetParent(tmpParent, false);
        
        PreviewScaler scaler = GetComponentInChildren<PreviewScaler>();
        scaler.Process( m_preview.GetComponent<RectTransform>() );

        Camera.main.orthographicSize = currentCameraSize;
        InitAndHideAnimTargets();
    }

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
            else if (name.StartsWith(MissionName.Collect.ToString()) && missions.Count <= 3)
            {
                SetActiveHost(m_collectMissionIco.gameObject.transform.parent.gameObject);
                ImageLoader imageLoader = m_collectMissionIco.GetComponent<ImageLoader>();
                string missionName = pair.Value.Name.Replace("Collect_", string.Empty);
                CurrencyType type = missionName.ParseEnum<CurrencyType>();
                imageLoader.TexturePath = CurrencyHelper.GetCurrencyTextureByType(type, WantFromResourceTexture.Bonus);
                m_collectMissionIco.SetNativeSize();

                int targetValue = pair.Value.TargetValue;
                m_collectMissionText.text = "x" + targetValue;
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

    private void SetActiveHost(GameObject host)
    {
        host.SetActive(true);
    }

    public DialogLoadLevel SetLevel( string level, int stage )
    {
        m_level = level;
        m_stage = stage;
        return this;
    }

    public DialogLoadLevel BlockWithBober(TextBoberDef def)
    {
        m_boberBlocker = def;
        return this;
    }

    /// <summary>
    /// Checks run in order. Being out of lives opens the life shop. A blocker def shows its popup
    /// and closes this dialog when that popup hides. Only after these does the loading flag block
    /// repeat clicks. The game scene load, with level and stage as string parameters and LockLife
    /// passed to LoadScene, is queued on this dialog's EndHideAnimation.
    /// </summary>
    public void OnClickLoadLevel()
    {
        GameSoundManager.PlayButtonClickEffect();

        if ( LifeController.Instance.CurrentLivesCount <= 0 )
        {
            DialogShop.CreateAndShow( ShopType.Life );
            return;
        }

        if (m_boberBlocker != null)
        {
            DialogBaseHelper.AddCallbackOnEvent(TextBober.CreateAndShow(m_boberBlocker), DialogState.EndHideAnimation, CloseDialog);
            return;
        }

        if ( m_isLevelLoading )
        {
            return;
        }
        
        m_isLevelLoading = true;
        
        DialogBaseHelper.AddCallbackOnEvent(this, DialogState.EndHideAnimation, () =>
        {
            var levelParameters = new Dictionary<object, object>
            {
                {GlobalParams.Level, m_level},
                {GlobalParams.Stage, m_stage.ToString()}
            };
            ScenesManager.Instance.LoadScene( Scenes.Game, levelParameters, LifeController.Instance.LockLife );
        } );
        CloseDialog();
    }


    public static DialogLoadLevel CreateAndShow()
    {
        GameObject dialog = CreateCanvasAndCreateDialog("Dialogs/DialogLoadLevel/DialogLoadLevel");
        DialogLoadLevel dialogScrip = dialog.GetComponentInChildren<DialogLoadLevel>();
        return dialogScrip;
    }
    
    /// <summary>
    /// Targets sharing an Index appear together, and each change of Index adds 0.3 * 0.5 = 0.15 s
    /// of delay. Indices 1, 1, 2, 4 start at 0, 0, 0.15 and 0.3 s, since gaps in Index add nothing
    /// extra. Each target then scales to one over 0.3 s with OutBack.
    /// </summary>
    protected override void CompleteStartShowAnimationCallback()
    {
        base.CompleteStartShowAnimationCallback();

        InitAndHideAnimTargets();
        
        const float stepIncrease = 0.3f;
        const float alpha = 0.5f;
        
        int superDelay = 0;
        for(int i = 0, c = _animTargets.Count; i < c; ++i)
        {           
            var target = _animTargets[i];
            if(i > 0 && target.Index != _animTargets[i - 1].Index)
                superDelay++;
             
            DOTween.Sequence().AppendInterval(superDelay * stepIncrease * alpha).AppendCallback(() =>
            {
                target.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
            });
        }
    }

    /// <summary>
    /// Collects, sorts and zero-scales targets only while the list is empty, so once any target was
    /// found, the later call from CompleteStartShowAnimationCallback leaves them as they are.
    /// </summary>
    private void InitAndHideAnimTargets()
    {
        if (_animTargets == null || _animTargets.Count == 0)
        {
            _animTargets = GetComponentsInChildren<LevelStartAnimationTarget>().ToList();
            _animTargets.Sort((a, b) => a.Index.CompareTo(b.Index));
            _animTargets.ForEach(target => target.transform.localScale = Vector3.zero);
        }
    }
}
