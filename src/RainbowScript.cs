/*
 * Spawns a rainbow prefab under a chosen position object one second after each RainbowStartEvent.
 * Listening starts in Start, after the prefab, the position object and the child building
 * controller are asserted, and it stops in OnDestroy.
 */
using UnityEngine;
using Sellevo.Core;
using DG.Tweening;
using Logger = Sellevo.Core.Logger;

public class RainbowScript : MonoBehaviour {
    [Header("Prefabs")]
    [Tooltip("Префаб радуги")]
    [SerializeField]
    private GameObject m_rainbowPrefab;

    [Header("Position Objects")]
    [Tooltip("Позиция, в которой будет создана радуга")]
    [SerializeField]
    private GameObject m_objectPosition;

    private SpecialBuildingController m_buildingController;

    /// Подписка на необходимые события
    ///
    private void SubscribeEvent() {        
        EventDispatcher.Instance.AddListener<RainbowStartEvent>(this.OnRainbowStartEvent, ListnerPriority.Normal);
    }

    private void UnSubscribeEvent() {
        EventDispatcher.Instance.RemoveListener<RainbowStartEvent>(this.OnRainbowStartEvent, ListnerPriority.Normal);
    }

    private void OnRainbowStartEvent(RainbowStartEvent e) {
        this.StartRainbow();
    }

    // Use this for initialization
    void Start () {
        Logger.Assert(this.m_rainbowPrefab != null, "RainbowScript::Start() - m_rainbowPrefab == null");
        Logger.Assert(this.m_objectPosition != null, "RainbowScript::Start() - m_objectPosition == null");
        this.m_buildingController = gameObject.GetComponentInChildren<SpecialBuildingController>();
        Logger.Assert(this.m_buildingController != null, "RainbowScript::Start() - m_buildingController == null");

        SubscribeEvent();
    }

    private void OnDestroy() {
        UnSubscribeEvent();
    }

    private void StartRainbow() {        
        Sequence seq = DOTween.Sequence();
        // Each event creates a new instance, and nothing here removes earlier rainbows, so
        // repeated events stack them.
        seq.AppendInterval(1.0f);
        seq.AppendCallback(() => 
        {        
            GameObject instantiateObject = Instantiate(this.m_rainbowPrefab) as GameObject;
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // position object instead of preserving its world placement.
            instantiateObject.transform.SetParent(this.m_objectPosition.transform, false);
        });
    }
}
