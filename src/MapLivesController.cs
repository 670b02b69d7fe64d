/*
 * Keeps the map's lives count and restore-timer labels current by polling LifeController every
 * 0.25 s. The polling runs from a looping DOTween sequence tagged ANIMATION_ID, which OnDestroy
 * kills.
 */
using System;

using Config;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class MapLivesController : MonoBehaviour
{
    private const int ANIMATION_ID = 123451124;

    [SerializeField] private Text   m_lblCount  = null;
    [SerializeField] private Text   m_lblTimer  = null;
    [SerializeField] private Button m_addButton = null;

    // Use this for initialization
    void Start()
    { 
        // UpdateData runs at the start of each loop, so the labels are filled right away and then
        // every 0.25 s.
        var seq = DOTween.Sequence().SetId(ANIMATION_ID);
        seq.AppendCallback(UpdateData);
        seq.AppendInterval(.25f);
        seq.SetLoops(999999999);
    }

    void OnDestroy()
    {
        DOTween.Kill(ANIMATION_ID);
    }

    void UpdateData()
    {
        int seconds = LifeController.Instance.TimeToRestoreNextLife;
        // A negative time means no life is being restored, and the timer shows FULL. Otherwise
        // only the minutes and seconds parts are shown: 125 s displays as 02:05.
        if (seconds < 0)
        {
            m_lblTimer.text = "FULL";
        }
        else
        {
            var ts = new TimeSpan(0, 0, seconds);
            m_lblTimer.text = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
        }

        m_lblCount.text = LifeController.Instance.CurrentLivesCount.ToString();
    }
}
