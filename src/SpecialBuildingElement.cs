/*
 * Drives one numbered element of a special building during rebuild animations. The element's
 * number is its BuildingElementEnum value, compared with the building level to decide whether it
 * is the element being built, one already built, or neither. On a level-up the element being built
 * hides itself, raises StartFireworksAndRebuildEvent carrying a finish step, and becomes visible
 * with its During animation only when that step runs; built elements go back to their normal
 * container and Idle animation. Init must supply the two containers used for this reparenting
 * before any animation call.
 */
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;

public class SpecialBuildingElement : MonoBehaviour
{
   [Header("Settings")]
   [Tooltip("Тип элемента здания. От номера элемента зависит очередность постройки")]
   [SerializeField] private BuildingElementEnum m_buildingItem;

   [Tooltip("Какое количество ресурса требется для восстановления элемента")]
   [SerializeField] private int m_costValue;

   [Tooltip("Сколько монет сгенерит элемент здания за отстройку")]
   [SerializeField] private int m_coinValueLevelUp;

   [Tooltip("Сколько монет сгенерит элемент здания раз в Х времени")]
   [SerializeField] private int m_coinValueReward;

   [Header("Other")]
   [Tooltip("У каждого элемента здания должны быть анимации и свой контроллер")]
   [SerializeField] private Animator m_animator;

   [SerializeField] public CanvasGroup CanvasGroup;
   private MapSpawnFireworks m_spawnFireworks;

   public BuildingElementEnum BuildingElementType { get { return m_buildingItem; } private set { } }
   public MapSpawnFireworks SpawnFireworks { get { return m_spawnFireworks; } set { m_spawnFireworks = value; } }
   public int CostValue { get { return 0; } private set { } }
   public int CoinValue { get { return 9999999; } private set { } }
   public int CoinValueReward { get { return 99999; } private set { } }

   private Transform m_elementsContainer;
   private Transform m_animationlementsContainer;

   private void Start()
   {
      Logger.Assert(m_buildingItem != BuildingElementEnum.None, "m_BuildingItem == None");
      // Replaces anything assigned through SpawnFireworks before Start with the component on this
      // object, or null if it has none.
      m_spawnFireworks = GetComponent<MapSpawnFireworks>();
   }

   private void OnDestroy()
   {
   }

    // The method begins the animation of the current item
   public void BuildingElementStartAnimation(SpecialBuildingType buildingType, int currentBuildingLevel, bool isLevelUp = false, bool isLastLevelUp = false)
   {
      // Finish step, run either at once or by whoever handles StartFireworksAndRebuildEvent: it
      // re-enables the element if its number matches the level, hides it through CanvasGroup
      // alpha, and moves an animated element into the animation container to play During.
      UnityEngine.Events.UnityAction finishCallback = delegate
      {
         if (isLevelUp)
         {
            EventDispatcher.Instance.Raise(new SpecialBuildingMakeScreenshotEvent());
            EventDispatcher.Instance.Raise(new ScrollMapToTransformEvent {Transform = transform, Animated = true});
         }

         CanvasGroup.alpha = 0f;
         EnableCurrentTower(currentBuildingLevel);
         // Check if has animator
         if (m_animator != null)
         {
            transform.SetParent(m_animationlementsContainer, false);
            m_animator.SetTrigger(BuildingElementAnimationState.During.ToString());
         }

         // Element0 may lack an Animator; any later element without one triggers an assertion.
         if (m_animator == null && BuildingElementType > BuildingElementEnum.Element0)
         {
            Logger.Assert(false, "SpecialBuildingElement::BuildingElementStartAnimation() - [m_animator == null && BuildingElementType > BuildingElementEnum.Element0], currentType = " + BuildingElementType);
         }
      };

      var castleLevel = currentBuildingLevel;
      int curLvl = GetElementNumber();
      // With isLastLevelUp an element can pass both blocks below, so one call may start the
      // rebuild and also reset to Idle.
      if (curLvl == castleLevel || isLastLevelUp)
      {
         if (isLevelUp)
         {
            // The item sent is one below the element number, e.g. element 3 at level 3 sends item
            // 2; the finish step is handed over as CloseCallback instead of being run here.
            EventDispatcher.Instance.Raise(new StartFireworksAndRebuildEvent{BuildingItem = (BuildingElementEnum)(curLvl - 1), CloseCallback = finishCallback, BuildingType = buildingType});
            GameSoundManager.PlayBuildObjectEffect();
            // The collect-resource event fires 1.5 seconds later, independent of when the finish
            // step runs.
            DOTween.Sequence().AppendInterval(1.5f).AppendCallback(() =>
            {
                EventDispatcher.Instance.Raise(new SpecialBuildingCollectResourceEvent { Building = buildingType });
            });
            if (curLvl == castleLevel)
            {
               // Stays hidden until the finish step calls EnableCurrentTower, which activates it
               // again because its number still matches the level.
               gameObject.SetActive(false);
            }
         }
         else
         {
            finishCallback();
         }
      }

      // Elements already below the level return under the elements container with the Idle
      // trigger, skipped when inactive or without an Animator.
      if (curLvl < castleLevel || isLastLevelUp)
      {
         if (gameObject.activeSelf && m_animator != null)
         {
            transform.SetParent(m_elementsContainer, false);
            m_animator.SetTrigger(BuildingElementAnimationState.Idle.ToString());
         }
      }
   }

   private void EnableCurrentTower(int castleLevel)
   {
      if (castleLevel == GetElementNumber())
      {
         gameObject.SetActive(true);
      }
   }

   public void Init(Transform elementsContainer, Transform animationElementsContainer)
   {
      m_elementsContainer = elementsContainer;
      m_animationlementsContainer = animationElementsContainer;
   }

    
   public int GetElementNumber()
   {
      Logger.Assert(m_buildingItem != BuildingElementEnum.None, "Errorka : item level is none");
      // The numeric enum value is the element number, so ordering and level comparisons depend on
      // how BuildingElementEnum is numbered.
      return (int)m_buildingItem;
   }
}
