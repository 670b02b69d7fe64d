/*
 * Shows a backlight object for one element of a special building when that building levels up to
 * that element. The building controller is not looked up; it arrives with the level-up event and
 * is stored before UpdateState reads it. The backlight starts hidden in Start and is hidden again
 * by any Castle screenshot event.
 */
using UnityEngine;
using Sellevo.Core;
using DG.Tweening;
using Logger = Sellevo.Core.Logger;

public class SpecialBuildingBacklight : MonoBehaviour {
    #region Declarations

    /// <summary>
    /// Level-up events for other building types are ignored.
    /// </summary>
    [SerializeField]
    private SpecialBuildingType m_buildingType;

    [SerializeField]
    private SpecialBuildingElementType m_elementType;

    [SerializeField]
    private GameObject m_backlight;

    private SpecialBuildingController m_buildingController;

    #endregion

    /// Подписка на необходимые события
    ///
    private void SubscribeEvent() {
        EventDispatcher.Instance.AddListener<LevelUpSpecialBuildingEvent>(this.OnLevelUpSpecialBuildingEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.AddListener<SpecialBuildingMakingScreenshot>(this.OnSpecialBuildingMakingScreenshot, ListnerPriority.Normal);
    }

    private void UnSubscribeEvent() {
        EventDispatcher.Instance.RemoveListener<LevelUpSpecialBuildingEvent>(this.OnLevelUpSpecialBuildingEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.RemoveListener<SpecialBuildingMakingScreenshot>(this.OnSpecialBuildingMakingScreenshot, ListnerPriority.Normal);
    }

    private void OnSpecialBuildingMakingScreenshot(SpecialBuildingMakingScreenshot e) {
        // Screenshot events are filtered by the Castle type, not by m_buildingType, and both Show
        // and Hide hide the backlight.
        if (e.Building == SpecialBuildingType.Castle) {
            if (e.ScreenshotState == SpecialScreenshot.Show) {
                SetActiveObjects(false);
            } else if (e.ScreenshotState == SpecialScreenshot.Hide) {
                SetActiveObjects(false);
            }
        }
    }

    // При успешном Level Up'е 
    private void OnLevelUpSpecialBuildingEvent(LevelUpSpecialBuildingEvent e) {
        if (e.BuildingTypeLevelUp == m_buildingType) {            
            // UpdateState reads this controller, so the assignment must come before the call
            // below.
            this.m_buildingController = e.BuildingController;
            this.UpdateState(true);
        }
    }

    public void Awake() {
        this.SubscribeEvent();
    }

    public void Start() {
        this.m_backlight.SetActive(false);
    }

    public void OnDestroy() {
        UnSubscribeEvent();
    }

    public void UpdateState(bool isLevelUp) {
        Logger.Assert(this.m_buildingController != null, "Errorka 1: CastleBeamsScript::UpdateState() - m_buildingController = null");
        SpecialBuildingElementType specialBuildingElementType = m_elementType;

        int appliesToElement = (int)specialBuildingElementType.AppliesToElement;
        int curBuildingElement = (int)m_buildingController.GetCurrentBuildingElement();
        // The backlight lights only when the building has just reached exactly the
        // AppliesToElement of m_elementType; any other element, or a call with isLevelUp false,
        // hides it.
        if (curBuildingElement == appliesToElement && isLevelUp) {
            GameObject objTemp = m_backlight;
            // With a zero interval, the activation still runs as a DOTween callback rather than
            // inside this call.
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0f);
            seq.AppendCallback(() => {
                objTemp.SetActive(true);
            });
        } else {
            m_backlight.SetActive(false);
        }
    }

    // Выставляем видимость объектов
    public void SetActiveObjects(bool val) {
        m_backlight.SetActive(val);       
    }
}
