/*
 * Drives the resource panel shown over a map building: an icon, a current/max counter, a build
 * button whose image follows the building state, and a looping pulse on that button. Create
 * instantiates the panel prefab from resources; the caller then sets the public properties,
 * including PrefabContainer, before calling UpdatePanel. UpdatePanel decides visibility from level
 * progress, the building level and the counts, attaches the follow object to a child tagged
 * "Builder", hides the progress block during the tutorial intro, and refreshes the button. The
 * tutorial builder-click listener is added in Awake and removed in OnDestroy, where the pulse
 * tween is also killed.
 */
using System.Collections.Generic;
using Config;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.UI;

public class BuildingPanel : MonoBehaviour {
    [HideInInspector] public SpecialBuildingType BuildingType;
    public CurrencyType ResourceType { get; set; }

    private int m_currentValueResource;
    public BuildingState.StateBuildingType StateBuildingType { get; set; }
    public int CurrentValueResource { get; set; }
    public int ValueRewardResource { get; set;}
    public int MaxValueResource { get; set; }
    public int CurrentBuildingLevel { get; set; }
    public int MaxBuildingLevel { get; set; }
    public string UnlockLevel { get; set; }
    public bool IsForceHide { get; set; }
    public bool IsUnlock { get; set; }

    [SerializeField, Header("Prefabs")] private ImageLoader m_loaderImageResource;
    [SerializeField] private Text m_textCurrentValue;
    [SerializeField] private Text m_textMaxValue;
    [SerializeField] private ButtonLoader m_buttonLoader;
    [SerializeField] private FollowGameObject2D m_followGO;
    [SerializeField] private Button m_buttonBuild;
    [SerializeField] public MapDialogDef m_dialogDef;
    [SerializeField] public UnityEngine.Transform m_bublePosition;
    public UnityEngine.Transform PrefabContainer { get; set; }
    public Button ButtonBuild
    {
        get { return m_buttonBuild; }
    }

    /// <summary>
    /// Shared tween id: BulbAnimationButton and OnDestroy kill the pulse by this id.
    /// </summary>
    object ANIMATION_ID_BULB = UniqueAnimationId.Get();

    [SerializeField] public GameObject m_progressContainer;

    //---------------------------------------------------------------------------------------------------
    void Awake()
    {
        EventDispatcher.Instance.AddListener<TutorialMapBuildingClickBuilderEvent>(OnTutorialMapBuildingStartEvent);
    }

    //---------------------------------------------------------------------------------------------------
    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<TutorialMapBuildingClickBuilderEvent>(OnTutorialMapBuildingStartEvent);

        DOTween.Kill(ANIMATION_ID_BULB);
    }

    //---------------------------------------------------------------------------------------------------
    public GameObject GetGameObjectImage()
    {
        Logger.Assert(m_loaderImageResource != null, "SpecialBuildingElementPanel::GetGameObjectImage() - m_loaderImageResource = null");
        return m_loaderImageResource.gameObject;
    }

    //---------------------------------------------------------------------------------------------------
    public static BuildingPanel Create(bool withAnimation)
    {
        GameObject goPanel = (GameObject)Instantiate(ResourcesManager.Instance.Load<GameObject>(@"Map/Buildings/SimpleBuilding/BuildingPanel"));
        BuildingPanel buildingPanel = goPanel.GetComponent<BuildingPanel>();
      
        if (withAnimation)
        {

        }

        return buildingPanel;
    }

    //---------------------------------------------------------------------------------------------------
    public void UpdatePanel(bool animation = false)
    {
        Logger.Assert(m_loaderImageResource != null, "Errorka : m_loaderImageResource = null");
        Logger.Assert(m_textCurrentValue != null, "Errorka : m_textCurrentValue = null");
        Logger.Assert(m_textMaxValue != null, "Errorka : m_textMaxValue = null");
        Logger.Assert(m_buttonLoader != null, "Errorka : m_buttonLoader = null");
     
        // Если нужно -- то корректируем видимость панели        
        bool isActive = MaxValueResource > 0;
        m_loaderImageResource.gameObject.SetActive(isActive);
        m_textCurrentValue.gameObject.SetActive(isActive);
        m_textMaxValue.gameObject.SetActive(isActive);

        string firstBlockedLevelId = MapController.Instance.GetFirstBlockedLevelId();
        string lastUnlockedLevelId = LevelsController.Instance.GetLastUnlockedLevelId();
        // определяем последний актуальный уровень
        string curLevelId = lastUnlockedLevelId;
        // current level in fresh - ignore it
        if (LevelUtils.CompareLevelsPositions(lastUnlockedLevelId, firstBlockedLevelId, LevelComparsionResult.AfterOrSame))
        {
            // When the last unlocked level is at or after the first blocked one, step back to its
            // previous level, or to "1" when it has none.
            LevelData curLevel = LevelsController.Instance.GetLevelById(curLevelId);
            curLevelId = curLevel.Prev != null ? curLevel.Prev.Id : "1";
        }

        // The panel appears only once the chosen level is at or after UnlockLevel, and never while
        // IsForceHide is set.
        bool isLevelHasBeenReached = LevelUtils.CompareLevelsPositions(curLevelId, UnlockLevel, LevelComparsionResult.AfterOrSame);
        bool isItemVisible = isLevelHasBeenReached && !IsForceHide;
        gameObject.SetActive(isLevelHasBeenReached && !IsForceHide);
        // Pop-in runs only for a visible, unlocked building that is not built yet (level 0): the
        // scale drops to zero, and after a 2 s wait it grows to 1 over 0.3 s with OutBack easing.
        if (animation && isItemVisible && CurrentBuildingLevel == 0 && IsUnlock)
        {
            gameObject.transform.localScale = Vector3.zero;
            DOTween.Sequence().AppendCallback(() =>
            {
                DOTween.Sequence().AppendInterval(2f).AppendCallback(() =>
                {
                    gameObject.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
                });
            });
        }

        // Максимальный уровень постройки - спрятать панельку (только для ресурса - иначе панель для ВСЕХ ХРАМОВ будет скрыта)!
        if (CurrentBuildingLevel == MaxBuildingLevel)
        {
            gameObject.SetActive(false);
        }

        // The button loader shows once enough resource is collected; for example 5 of 5 shows it
        // and 4 of 5 hides it.
        m_buttonLoader.gameObject.SetActive(CurrentValueResource >= MaxValueResource);

        // Текстура для ресурса
        string currencyTexturePath = (ResourceType == 0 ? string.Empty : CurrencyHelper.GetCurrencyTextureByType(ResourceType, WantFromResourceTexture.Bonus));
        // Resource type 0 gives an empty path. The loader is assigned only when the path changes,
        // so repeated updates don't reload the same texture.
        if (!currencyTexturePath.Equals(m_loaderImageResource.TexturePath))
        {
            m_loaderImageResource.TexturePath = currencyTexturePath;
        }

        // Обновляем данные
        UpdateTextData(CurrentValueResource, MaxValueResource);

        // Если бобра нет - спрятать панелQ
        if (PrefabContainer.childCount == 0 || CurrentValueResource >= MaxValueResource)
        {
            // With no children, or with the resource already complete, the follow object attaches
            // only while the build button is active, and is hidden otherwise. If no child is
            // tagged "Builder", the follow object keeps its last state.
            if (m_buttonBuild.gameObject.activeSelf)
            {
                foreach (Transform prefab in PrefabContainer)
                {
                    if (prefab.tag == "Builder")
                    {
                        m_followGO.gameObject.SetActive(true);
                        m_followGO.Target = prefab.gameObject;
                        m_followGO.AddFollowObject(m_buttonBuild.transform);
                        m_followGO.AddFollowObject(m_bublePosition);
                    }
                }
            }
            else
            {
                m_followGO.gameObject.SetActive(false);
            }
        }
        else
        {
            // While resource is still missing and children exist, each child tagged "Builder"
            // becomes the follow target, carrying the build button and the bubble position.
            foreach (Transform prefab in PrefabContainer)
            {
                if (prefab.tag == "Builder")
                {
                    m_followGO.gameObject.SetActive(true);
                    m_followGO.Target = prefab.gameObject;
                    m_followGO.AddFollowObject(m_buttonBuild.transform);
                    m_followGO.AddFollowObject(m_bublePosition);
                }
            }
        }

        // Progress is hidden only while the tutorial intro is running and its state has not passed
        // TumbleweedCollected.
        var isInTutorial = (TutorialMapBuilding.I.State <= TutorialMapBuildingState.TumbleweedCollected && TutorialMapBuilding.I.IntroInProgress);
        m_progressContainer.SetActive(!isInTutorial);

        // The button is refreshed last, and every UpdatePanel call restarts the pulse.
        UpdateButtonState();
    }

    //---------------------------------------------------------------------------------------------------
    private void OnTutorialMapBuildingStartEvent(TutorialMapBuildingClickBuilderEvent e)
    {
        // Hidden panels ignore the tutorial click.
        if (gameObject.activeSelf)
        {
            ShowBoberForCurrentStateIfExists();
        }
    }

    //---------------------------------------------------------------------------------------------------
    public void ShowBoberForCurrentStateIfExists()
    {
        int numAll;
        // The check uses the SpecialStone balance against MaxValueResource, whatever ResourceType
        // is; the dialog opens only when the balance is short.
        var isEnough = CurrencyHelper.IsEnoughtForPayment(CurrencyType.SpecialStone, MaxValueResource, out numAll);
        if (!isEnough)
        {
            var args = new DialogRebuildDef
            {
                Mode = DialogRebuildMode.Rebuild,
                Text = "$builder.bober.1",
                Prieces = new List<Price> { new Price { Currency = CurrencyType.SpecialStone, Amount = MaxValueResource } },
                BtnText = "$common.btn.ok"
            };
            m_dialogDef.CreateAndShow(ref args);
        }
    }

    //---------------------------------------------------------------------------------------------------
    private void UpdateColorText(int current, int max)
    {
        // Red marks a short current count; the max text stays brown in both cases.
        Color colorRed = new Color(244f / 255f, 0f / 255f, 0f / 255f, 255f / 255f);
        Color colorBrown = new Color(88f / 255f, 49f / 255f, 10f / 255f, 255f / 255f);

        if (current >= max)
        {
            m_textCurrentValue.color = colorBrown;
            m_textMaxValue.color = colorBrown;
        }
        else
        {
            m_textCurrentValue.color = colorRed;
            m_textMaxValue.color = colorBrown;
        }
    }

    //---------------------------------------------------------------------------------------------------
    public void UpdateTextData(int current, int max)
    {
        // The max text is prefixed with a slash; for example max 5 shows "/5".
        m_textCurrentValue.text = ResourceItem.GetStringResourceCount(current);
        m_textMaxValue.text = "/" + max.ToString();
        UpdateColorText(current, max);
    }

    //---------------------------------------------------------------------------------------------------
    private void UpdateButtonState()
    {
        // Rebuild art is the default, and the Shield state swaps in the defend art.
        var btnFix = @"Map/UI/btnRebuildHouse";
        if (StateBuildingType == BuildingState.StateBuildingType.Shield)
        {   
            btnFix = @"Map/UI/btnDefendHouse";
        }

        BulbAnimationButton(true);

        // Применялка текстуры
        if (m_buttonLoader != null)
        {
            // Refresh runs only when the image path actually changes.
            bool isTxtEquals = m_buttonLoader.SourceImage.Equals(btnFix);

            if (!isTxtEquals) 
            {
                m_buttonLoader.SourceImage = btnFix;
                m_buttonLoader.Refresh();
            }
        }
    }

    void BulbAnimationButton(bool start)
    {
        // Killing by id and resetting the scale first keeps repeated calls from stacking pulses or
        // leaving the button mid-scale.
        DOTween.Kill(ANIMATION_ID_BULB);
        m_buttonLoader.transform.localScale = Vector3.one;

        if (start)
        {
            float delay = 1f;
            // Each loop runs a nested sequence that shrinks to 0.95 over 1 s and then grows to 1.1
            // over 1 s. The 2 s interval matches that 1 s + 1 s, so a new pulse starts as the last
            // one ends.
            DOTween.Sequence().SetId(ANIMATION_ID_BULB).AppendCallback(() =>
                {
                    DOTween.Sequence().Append(m_buttonLoader.transform.DOScale(0.95f, delay)).AppendCallback(() =>
                        {
                            m_buttonLoader.transform.DOScale(1.1f, delay);
                        });
                }).AppendInterval(2f).SetLoops(9999999);
        }
    }
}
