/*
 * Shows and hides the castle's beam objects according to the building's current element, driven by
 * dispatcher events. A Castle level-up calls UpdateState(true), which reveals a newly reached beam
 * after a delay with its Show animation. A screenshot Show event hides every beam, and the
 * matching Hide event rebuilds visibility with UpdateState(false). The building controller that
 * UpdateState reads is found among the children in Awake, before the listeners are registered.
 */
using UnityEngine;
using UnityEngine.UI;
using Sellevo.Core;
using DG.Tweening;
using Logger = Sellevo.Core.Logger;

public class CastleBeamsController : MonoBehaviour {
    /// <summary>
    /// Each entry must carry a SpecialBuildingElementType component, because UpdateState reads its
    /// element range from it.
    /// </summary>
    [SerializeField]
    private GameObject[] m_castleBeams;

    private SpecialBuildingController m_buildingController;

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
        if (e.Building == SpecialBuildingType.Castle) {
            // Hiding all beams on Show and then recomputing on Hide keeps the beams out of the
            // screenshot and brings them back afterwards; recomputing with false shows in-range
            // beams at once, without the delayed animation.
            if (e.ScreenshotState == SpecialScreenshot.Show) {
                SetActiveObjects(false);
            } else if(e.ScreenshotState == SpecialScreenshot.Hide) {
                this.UpdateState(false);
            }
        }
    }

    // При успешном Level Up'е 
    private void OnLevelUpSpecialBuildingEvent(LevelUpSpecialBuildingEvent e) {
        if (e.BuildingTypeLevelUp == SpecialBuildingType.Castle) {
            this.UpdateState(true);
        }
    }

    public void Awake() {
        this.m_buildingController = gameObject.GetComponentInChildren<SpecialBuildingController>();
        Logger.Assert(this.m_buildingController != null, "Errorka : CastleBeamsScript::Start() - m_buildingController = null");

        this.SubscribeEvent();
    }

    public void OnDestroy()  {    
        this.UnSubscribeEvent();
    }

    // обновление состояния
    public void UpdateState(bool isLevelUp) {
        Logger.Assert(this.m_buildingController != null, "Errorka 1: CastleBeamsScript::UpdateState() - m_buildingController = null");

        foreach (GameObject curObject in this.m_castleBeams) {
            SpecialBuildingElementType specialBuildingElementType = curObject.GetComponent<SpecialBuildingElementType>();

            int appliesToElement = (int)specialBuildingElementType.AppliesToElement;
            int disableToElement = (int)specialBuildingElementType.DisableToElement;
            int curBuildingElement = (int)m_buildingController.GetCurrentBuildingElement();

            // A beam is visible while the current element lies in the half-open range from
            // AppliesToElement up to DisableToElement. Example: a range of 2 to 5 shows it for
            // elements 2, 3 and 4 and hides it from 5 onward.
            if (curBuildingElement >= appliesToElement && curBuildingElement < disableToElement) {
                // On a level-up, beams marked OnlyLevelUp are animated in only when the current
                // element is one past AppliesToElement; for any other element in range this branch
                // leaves the beam as it is. Example: AppliesToElement 2 and current 3 give level 2
                // and start the reveal, while current 4 changes nothing.
                if (isLevelUp && specialBuildingElementType.OnlyLevelUp) {
                    int level = curBuildingElement - 1;
                    int item = (int)specialBuildingElementType.AppliesToElement;
                    if (level == item) {
                        GameObject objTemp = curObject;
                        Image img = objTemp.GetComponent<Image>();
                        // Alpha is zeroed now, one second before the object is activated and its
                        // Show trigger is set.
                        if (img) {
                            Color col = img.color;
                            col.a = 0f;
                            img.color = col;
                        }
                        Sequence sq = DOTween.Sequence();
                        sq.AppendInterval(1f);
                        sq.AppendCallback(() =>
                        {
                            objTemp.SetActive(true);
                            Animator anim = objTemp.GetComponent<Animator>();
                            anim.SetTrigger("Show");
                        });                
                    }
                } else {
                    curObject.SetActive(true);
                }
            } else {
                curObject.SetActive(false);
            }
        }
    }

    // Выставляем видимость объектов
    public void SetActiveObjects(bool val) {
        foreach (GameObject curObject in this.m_castleBeams) {
            curObject.SetActive(val);
        }    
    }
}
