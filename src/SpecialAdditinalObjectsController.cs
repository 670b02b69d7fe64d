/*
 * Controls extra castle decorations whose visibility follows the building's current element,
 * driven by the same level-up and screenshot events as the castle beams. A Castle level-up calls
 * UpdateStates(true), which reveals the decoration tied to the element just passed after a
 * three-second delay, with a highlight, particles and a fade-in. For screenshots the roles are
 * reversed from the beams: Show recomputes visibility without animation, and Hide turns every
 * object off. The building controller is found among the children in Awake, before the listeners
 * are added.
 */
using UnityEngine;
using UnityEngine.UI;
using Sellevo.Core;
using DG.Tweening;
using Logger = Sellevo.Core.Logger;

public class SpecialAdditinalObjectsController : MonoBehaviour {
    /// <summary>
    /// Entries need a SpecialBuildingElementType component; a SpecialAdditionalItem component is
    /// optional and adds the highlight and particle effects.
    /// </summary>
    [SerializeField]
    private GameObject[] m_objects;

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
            if (e.ScreenshotState == SpecialScreenshot.Show) {
                this.UpdateStates(false);
            } else if(e.ScreenshotState == SpecialScreenshot.Hide) {
                SetActiveObjects(false);
            }
        }
    }

    // При успешном Level Up'е 
    private void OnLevelUpSpecialBuildingEvent(LevelUpSpecialBuildingEvent e) {
        if (e.BuildingTypeLevelUp == SpecialBuildingType.Castle) {
            this.UpdateStates(true);
        }
    }

    public void Awake() {
        this.m_buildingController = gameObject.GetComponentInChildren<SpecialBuildingController>();
        Logger.Assert(this.m_buildingController != null, "Errorka : FlagController::Start() - m_buildingController = null");

        this.SubscribeEvent();
    }

    public void OnDestroy() {
        this.UnSubscribeEvent();
    }

    public void SetActiveObjects(bool val) {
        foreach (GameObject curObject in this.m_objects) {
            curObject.SetActive(val);
        }
    }

    public void UpdateStates(bool isLevelUp) {
        Logger.Assert(this.m_buildingController != null, "Errorka 1: CastleBeamsScript::UpdateState() - m_buildingController = null");

        foreach (GameObject curObject in this.m_objects) {
            SpecialBuildingElementType specialBuildingElementType = curObject.GetComponent<SpecialBuildingElementType>();

            int appliesToElement = (int)specialBuildingElementType.AppliesToElement;
            int curBuildingElement = (int)m_buildingController.GetCurrentBuildingElement();
            // There is no upper bound, and the comparison is strict: with AppliesToElement 2, the
            // object stays hidden at element 2 and is shown from element 3 on.
            if (curBuildingElement > appliesToElement) {
                // On a level-up, only an object whose AppliesToElement is exactly one below the
                // current element is revealed; at current 4, the object for element 2 keeps
                // whatever state it already had.
                if (isLevelUp) {                    
                    GameObject objTemp = curObject;
                    int level = curBuildingElement - 1;
                    int item = (int)specialBuildingElementType.AppliesToElement;
                    if (level == item) {
                        var seq = DOTween.Sequence();
                        seq.AppendInterval(3f);
                        seq.AppendCallback(() => 
                        {
                            SpecialAdditionalItem specialObject = objTemp.GetComponent<SpecialAdditionalItem>();
                            if (specialObject != null) {
                                specialObject.ShowHighlight();
                                specialObject.StartParticle();
                            }
                            objTemp.SetActive(true);
                            Image img = objTemp.GetComponent<Image>();
                            // The fade targets the item's NormalImage when it has one, otherwise
                            // the Image on the object itself; without either, the object simply
                            // appears.
                            if (specialObject != null && specialObject.NormalImage != null) {
                                img = specialObject.NormalImage;
                            }
                            if (img != null) {
                                // Starting from alpha 0 and fading to 1 over 0.35 seconds makes
                                // the object appear gradually once it is activated.
                                Color col = img.color;
                                col.a = 0f;
                                img.color = col;
                                img.DOFade(1f, 0.35f);
                            }
                        });                        
                    }
                } else {
                    // Outside a level-up, every object past its element is shown at once, with no
                    // effects.
                    curObject.SetActive(true);
                }
            } else {
                curObject.SetActive(false);
            }
        }
    }
}
