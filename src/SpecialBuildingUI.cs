/*
 * A tappable indicator for one special building that fades in when a panel reports enough resource
 * and, on tap, fades out and scrolls the map to that building. It listens from Start until
 * OnDestroy for a panel event that sets the building type and fades in, an enable event that fades
 * in or out, and a dialog toggle that blocks taps while a dialog is visible. Awake starts it fully
 * transparent.
 */
using DG.Tweening;
using Sellevo.Core;
using System;
using UnityEngine;

public class SpecialBuildingUI : MonoBehaviour
{
   [SerializeField]
   private CanvasGroup m_canvasGroup;
   [HideInInspector] public SpecialBuildingType BuildingType;

    private bool m_lock;

    private void SubscribeEvent()
   {
      EventDispatcher.Instance.AddListener<SpeacialBuildingUIEvent>(OnSpeacialBuildingUIEvent, ListnerPriority.Normal);
      EventDispatcher.Instance.AddListener<SpecialBuildingUIEnableEvent>(OnSpecialBuildingUiEnableEvent, ListnerPriority.Normal);
      EventDispatcher.Instance.AddListener<ToggleMapDialogEvent>(OnToggleMapDialogEvent, ListnerPriority.Normal);
   }

   private void UnSubscribeEvent()
   {
      EventDispatcher.Instance.RemoveListener<SpeacialBuildingUIEvent>(OnSpeacialBuildingUIEvent, ListnerPriority.Normal);
      EventDispatcher.Instance.RemoveListener<SpecialBuildingUIEnableEvent>(OnSpecialBuildingUiEnableEvent, ListnerPriority.Normal);
      EventDispatcher.Instance.RemoveListener<ToggleMapDialogEvent>(OnToggleMapDialogEvent, ListnerPriority.Normal);
   }

   private void OnSpecialBuildingUiEnableEvent(SpecialBuildingUIEnableEvent e)
   {
      AlphaChange(e.isEnable);
   }

   public void OnSpeacialBuildingUIEvent(SpeacialBuildingUIEvent e)
   {
      BuildingType = e.BuildingTypeLevelUp;
      UpdateState();
   }
    private void OnToggleMapDialogEvent(ToggleMapDialogEvent e)
    {
        m_lock = e.IsDialogVisible;
    }

    public void Awake()
   {
      m_canvasGroup.alpha = 0f;
   }

   public void Start()
   {
      // Listeners attach in Start, so events raised before this object starts are not received.
      SubscribeEvent();
   }

   public void OnDestroy()
   {
      UnSubscribeEvent();
   }

   private void AlphaChange(bool value)
   {
      // The bool becomes 0 or 1 as the alpha target; the parent object is switched on or off only
      // after the 0.2-second fade completes.
      var val = Convert.ToInt32(value);
      DOTween.To(() => m_canvasGroup.alpha, x => m_canvasGroup.alpha = x, val, 0.2f).OnComplete(delegate
      {
         transform.parent.gameObject.SetActive(value);
      });
   }
   
   private void UpdateTexture()
   {
      Logger.Assert(BuildingType != SpecialBuildingType.None, "SpecialBuildingUI::UpdateTexture() - BuildingType = None");
      string texture = "";
   }
   
   private void UpdateState()
   {
      Logger.Assert(BuildingType != SpecialBuildingType.None, "SpecialBuildingUI::UpdateState() - BuildingType = None");
      UpdateTexture();
      AlphaChange(true);
   }

   private void MoveCameraToTargetBuilding()
   {
      // The first controller whose BuildingType matches is used; with none, the assertion fires
      // and nothing scrolls.
      SpecialBuildingController[] foundObjs = FindObjectsOfType<SpecialBuildingController>();
      SpecialBuildingController target = null;
      foreach (SpecialBuildingController spec in foundObjs)
      {
         if (spec.BuildingType == BuildingType)
         {
            target = spec;
            break;
         }
      }
      Logger.Assert(target != null, "SpecialBuildingUI::MoveCameraToTargetBuilding() - target = null");
      if(target == null)
      {
         return;
      }

      GameObject targetObj = target.GetCurrentBuildingObjectElement();
      Logger.Assert(targetObj != null, "SpecialBuildingUI::MoveCameraToTargetBuilding() - targetObj = null");
      if (targetObj == null)
      {
         return;
      }

      EventDispatcher.Instance.Raise(new ScrollMapToTransformEvent{Transform = targetObj.transform, Animated = true});
   }

   public void OnClick()
   {
       if (m_lock)
       {
           return;
       }

      // A tap acts only at full alpha, so taps during a fade or while hidden do nothing.
      if (m_canvasGroup.alpha == 1f)
      {
         AlphaChange(false);
         MoveCameraToTargetBuilding();
      }
   }
}
