/*
 * Shows a building's resource progress and level and drives its rebuild button. After the public
 * properties are set, UpdatePanel shows the count before the pending reward at once, then counts
 * up in small timed steps until it reaches CurrentValueResource. When counting ends,
 * ValueRewardResource becomes -1 to mark the reward as counted, the button state is refreshed,
 * SpeacialBuildingUIEvent is raised if enough resource is held, and the panel hides itself once
 * the level passes the maximum. The button pulses in a looping tween while enough resource is
 * held.
 */
using System;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.UI;

public class SpecialBuildingElementPanel : MonoBehaviour
{
   [HideInInspector] public CurrencyType ResourceType { get; set; }
   [HideInInspector] public int CurrentValueResource { get; set; }
   public int ValueRewardResource { get; set; }
   [HideInInspector] public int MaxValueResource { get; set; }
   
   [HideInInspector] public int CurrentBuildingLevel { get; set; }
   [HideInInspector] public int MaxBuildingLevel { get; set; }
   [HideInInspector] public SpecialBuildingType BuildingType;

   private int m_currentValueResource;

   [Header("Prefabs")]
   [SerializeField] private ImageLoader m_loaderImageResource;
   [SerializeField] private Text m_textCurrentValue;
   [SerializeField] private Text m_textMaxValue;
   [SerializeField] private Text m_textLevel;
   [SerializeField] private ButtonLoader m_buttonLoader;
   private Button m_button;

   /// <summary>
   /// Id tagged on the button pulse sequence so BulbAnimationButton and OnDestroy can kill it.
   /// </summary>
   private object ANIMATION_ID_BULB = UniqueAnimationId.Get();

   private void OnDestroy()
   {
      DOTween.Kill(ANIMATION_ID_BULB);
   }

   public GameObject GetGameObjectImage()
   {
      Logger.Assert(m_loaderImageResource != null, "SpecialBuildingElementPanel::GetGameObjectImage() - m_loaderImageResource = null");
      return m_loaderImageResource.gameObject;
   }

   public static SpecialBuildingElementPanel Create()
   {
      // Loads the panel prefab by resource path and returns its component; its properties keep
      // their defaults until set.
      var go = Instantiate(ResourcesManager.Instance.Load<GameObject>("Map/Buildings/SpecialBuilding/BuildingElementPanel", true));
      var panel = go.GetComponent<SpecialBuildingElementPanel>();

      return panel;
   }

   public void Start()
   {
      var position = gameObject.transform.position;
      // Only z changes, to -150; x and y are kept.
      var newPosition = new Vector3(position.x, position.y, -150.0f);
      gameObject.transform.position = newPosition;

      // Cached here; SendEventBuildingNextElement treats a missing or inactive button as a closed
      // panel.
      m_button = GetComponentInChildren<Button>();
   }

    // Updates the panel
    // Animation - true if the animation is enabled
    // startDelay - Start animation with a delay
   public void UpdatePanel(bool animation = false, float startDelay = 0f)
   {
      Logger.Assert(m_loaderImageResource != null, "Errorka : m_loaderImageResource = null");
      Logger.Assert(m_textCurrentValue != null, "Errorka : m_textCurrentValue = null");
      Logger.Assert(m_textMaxValue != null, "Errorka : m_textMaxValue = null");
      Logger.Assert(m_textLevel != null, "Errorka : m_textMaxValue = null");
      Logger.Assert(m_buttonLoader != null, "Errorka : m_buttonLoader = null");

      var textureName = CurrencyHelper.GetCurrencyTextureByType(ResourceType, WantFromResourceTexture.Bonus);
      if (!textureName.Equals(m_loaderImageResource.TexturePath))
      {
         m_loaderImageResource.TexturePath = textureName;
      }

      // Declared null first so the delegate below can schedule itself again through this variable.
      UnityEngine.Events.UnityAction callbUpdate = null;
      // Counting starts from the amount before the reward, e.g. 500 held with a 200 reward starts
      // at 300; plus is true only for a positive reward.
      int value = CurrentValueResource - ValueRewardResource; //  Start value
      int nextValue = 0; // Next value
      bool plus = CurrentValueResource > value;

      // Without animation and with the reward already counted (-1) the full count shows directly;
      // for any reward of zero or below the start is at or above CurrentValueResource, so the
      // first callback ends counting at once.
      int currentValue = !animation && ValueRewardResource == -1? CurrentValueResource : value;
      
      float step = 0;
      float paus = 0;
      // Step and pause are derived only for a positive reward. With 500 held and a start of 300:
      // 300*100/500 = 60, times 0.02 is 1.2; step is ceil(300/100) = 3; pause is 1.2*3/500 =
      // 0.0072 seconds, so the count climbs 300, 303, ... over 67 ticks.
      if (ValueRewardResource > 0)
      {
         // A zero start is treated as 1 so the step comes out as at least 1.
         int currentValueLocal = currentValue == 0 ? 1 : currentValue;

         float valueInPercent1 = (currentValueLocal * 100f) / CurrentValueResource;
         float valueInPercent100 = valueInPercent1 * 0.02f; // 2 %

         step = (int) Math.Ceiling(currentValueLocal / 100f); // Value one step
         
         paus = (valueInPercent100 * step) / CurrentValueResource; // Time to each iteration
      }

      // Callback to change the value
      callbUpdate = delegate
      {
         // Final call: the last tick can overshoot (501 in the example above), so the exact count
         // is written before the reward is marked counted and the next-element event and button
         // update run.
         if (currentValue >= CurrentValueResource)
         {
            m_textCurrentValue.text = ResourceItem.GetStringResourceCount(CurrentValueResource);
            ValueRewardResource = -1;
            SendEventBuildingNextElement();
            UpdateButtonState();

            if (CurrentBuildingLevel > MaxBuildingLevel)
            {
                Logger.Log("CurrentBuildingLevel " + CurrentBuildingLevel);
                Logger.Log("MaxBuildingLevel " + MaxBuildingLevel);
               gameObject.SetActive(false);
            }

            return;
         }

         // A negative count, from a reward larger than the held amount, stops the loop without the
         // final update.
         if (currentValue < 0)
         {
            return;
         }

         if (plus)
         {
            currentValue = currentValue + (int) System.Math.Ceiling(step);
         }
         else
         {
            currentValue = currentValue - (int) System.Math.Ceiling(step);
         }
            
         nextValue = currentValue;

            currentValue = nextValue;
         UpdateTextData(nextValue, MaxValueResource);

         // Each tick reschedules the callback after the computed pause, so the chain ends only in
         // the final or negative branch.
         DOTween.Sequence().AppendInterval(paus).AppendCallback(delegate
         {
            if (callbUpdate != null)
            {
               callbUpdate();
            }
         });
      };

      // The first tick waits startDelay; the lines after this run immediately, so the start value,
      // button state and level text such as 3/10 appear before counting begins.
      DOTween.Sequence().AppendInterval(startDelay).AppendCallback(callbUpdate.Invoke);

      UpdateTextData(currentValue, MaxValueResource);
      UpdateButtonState();
      m_textLevel.text = CurrentBuildingLevel + "/" + MaxBuildingLevel;
   }

   private void UpdateColorText(int current, int max)
   {
      var red = new Color(244f/255f, 0, 0, 1);
      var titleColorMax = new Color(88f/255f, 49f/255f, 10f/255f, 1);

      // At or above the maximum both numbers use the title color; below it the current number
      // turns red.
      if (current >= max)
      {
         m_textCurrentValue.color = titleColorMax;
         m_textMaxValue.color = titleColorMax;
      }
      else
      {
         // Red color
         m_textCurrentValue.color = red;
         m_textMaxValue.color = titleColorMax;
      }
   }
   
   public void UpdateTextData(int current, int max)
   {
      m_textCurrentValue.text = ResourceItem.GetStringResourceCount(current);
      m_textMaxValue.text = "/" + max + "";
      UpdateColorText(current, max);
   }

   public BuildingPanelState PossibleBuildingNextElement()
   {
      BuildingPanelState state = BuildingPanelState.None;

      int currentValueResource = 1;

      // If the reward is and the animation is skipped
      if (ValueRewardResource > 0)
      {
         // While a positive reward is pending, the check uses the amount before it: 500 held with
         // a 200 reward against 400 needed gives 300 and LacksResource, turning into
         // EnoughResource once counting ends and the reward is -1.
         currentValueResource = CurrentValueResource - ValueRewardResource;
      }
      else
      {
         currentValueResource = CurrentValueResource;
      }
      

      // If the necessary number of coins is available, the button goes into an active state
      if (currentValueResource >= MaxValueResource)
      {
         state = BuildingPanelState.EnoughResource;
      }
      else
      {
         state = BuildingPanelState.LacksResource;
      }

      return state;
   }

   private void UpdateButtonState()
   {
      var state = PossibleBuildingNextElement();
      string imageName;
      if (state == BuildingPanelState.LacksResource)
      {
         imageName = "btnRebuildCastle1";
         BulbAnimationButton(false);
      }
      else if (state == BuildingPanelState.EnoughResource)
      {
         imageName = "btnRebuildCastle2";
         BulbAnimationButton(true);
      }
      else
      {
         Logger.Assert(false);
         return;
      }

      if (m_buttonLoader != null)
      {
         // The loader is refreshed only when the sprite name changes.
         bool needUpdate = !m_buttonLoader.SourceImage.Equals(imageName);
         if (needUpdate)
         {
            m_buttonLoader.SourceImage = imageName;
            m_buttonLoader.Refresh();
         }
      }
   }

   private void BulbAnimationButton(bool start)
   {
      // The tagged pulse sequence is killed and the scale reset to 1 first, so a false call leaves
      // the button at rest.
      DOTween.Kill(ANIMATION_ID_BULB, false);
      m_buttonLoader.transform.localScale = Vector3.one;

      if (start)
      {
         float delayFirst = 0.4f;
         float delaySecond = 1.0f;

         // Each 1.4-second loop scales the button to 0.95 over one second, then to 1.1 over 0.4
         // seconds with InOutCubic.
         DOTween.Sequence().SetId(ANIMATION_ID_BULB).AppendCallback(delegate
         {
            // Sequence
            DOTween.Sequence().Append(m_buttonLoader.transform.DOScale(0.95f, delaySecond)).AppendCallback(delegate
            {
               m_buttonLoader.transform.DOScale(1.1f, delayFirst).SetEase(Ease.InOutCubic);
            });
         }).AppendInterval(1.4f).SetLoops(9999999);
      }
   }

   private void SendEventBuildingNextElement()
   {
      var state = PossibleBuildingNextElement();

      // Panel was closed
      if (CurrentBuildingLevel > MaxBuildingLevel || m_button == null || !m_button.gameObject.activeSelf)
      {
         return;
      }

      // Only EnoughResource raises the event that SpecialBuildingUI handles.
      if (state == BuildingPanelState.EnoughResource)
      {
         EventDispatcher.Instance.Raise(new SpeacialBuildingUIEvent{ BuildingTypeLevelUp = BuildingType});
      }
   }
}
