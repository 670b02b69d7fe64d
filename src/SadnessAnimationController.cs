using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The gloom over parts of the map the player has not reached: each object in m_sadObjects stays
/// visible until the avatar's level gets to the level at the same index in m_levels.
/// </summary>
public class SadnessAnimationController : MonoBehaviour
{
    private const float FADE_TIME = 0.5f;

    [SerializeField] private List<GameObject> m_sadObjects = new List<GameObject>();
    [SerializeField] private List<string> m_levels = new List<string>();

    private void Start()
    {
        ChangeLevel(PlayerAvatar.GetPositionFromConfig(), false);
    }

    public void ChangeLevel(string levelId, bool animated)
    {
        if (!LevelsController.Instance.IsInitialize() || LevelsController.Instance.GetLevelById(levelId) == null)
        {
            return;
        }

        int count = Mathf.Min(m_sadObjects.Count, m_levels.Count);
        for (int i = 0; i < count; i++)
        {
            GameObject sadObject = m_sadObjects[i];
            if (sadObject == null || LevelsController.Instance.GetLevelById(m_levels[i]) == null)
            {
                continue;
            }

            bool isSad = LevelUtils.CompareLevelsPositions(levelId, m_levels[i], LevelComparsionResult.Before);
            if (isSad || !sadObject.activeSelf)
            {
                sadObject.SetActive(isSad);
                continue;
            }

            SpriteRenderer sprite = sadObject.GetComponent<SpriteRenderer>();
            if (animated && sprite != null)
            {
                DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 0f, FADE_TIME)
                    .OnComplete(() => sadObject.SetActive(false));
            }
            else
            {
                sadObject.SetActive(false);
            }
        }
    }
}
