/*
 * Fills a reward panel: sets a localized header and, unless the stage is complete, adds one item
 * per call with a currency icon and amount. Icon alpha of exactly 1 marks the focused stage. In
 * that case the header is shown and the item's start animation is kept. Otherwise the header is
 * hidden and the animation component is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TargetPanelScript : MonoBehaviour
{
    [SerializeField]
    private GameObject m_targetItemPrefab;
    [SerializeField]
    private Text m_targetText;

    public void AddRewardData(CurrencyType type, int numberReward, Color textColor, Color icoColor, bool isComplete)
    {
        // Compared exactly with 1. StagePanelScript passes 0.5 for dimmed stages.
        bool needShowItem = icoColor.a == 1f;
        m_targetText.text = Localizator.Instance.Get(isComplete ? "load.level.dialog.level.complete" : "load.level.dialog.reward");
        m_targetText.gameObject.SetActive(needShowItem);

        // A complete stage shows only the header and adds no item.
        if (isComplete)
        {
            return;
        }

        GameObject go = Instantiate(m_targetItemPrefab);
        go.transform.SetParent(gameObject.transform, false);

        Image ico = go.GetComponentInChildren<Image>();
        Text num = go.GetComponentInChildren<Text>();

        ImageLoader iconPath = ico.GetComponentInChildren<ImageLoader>();
        iconPath.TexturePath = CurrencyHelper.GetCurrencyTextureByType(type, WantFromResourceTexture.Bonus);

        // Amounts up to 999999 are shown in full; larger ones are divided by 1000. Example:
        // 1234567 gives 1234.567, formatted as "1234.6K".
        string reward = numberReward <= 999999 ? numberReward.ToString() : string.Format("{0:#.#}K", numberReward / 1000f);

        LevelStartAnimationTarget lvlAnim = go.GetComponent<LevelStartAnimationTarget>();

        // Adding the sibling index gives each later item a larger index.
        lvlAnim.Index += go.transform.GetSiblingIndex();

        num.text = reward;
        num.color = textColor;
        ico.color = icoColor;
        // The header's minimum height is 45 when items are shown and 65 otherwise.
        m_targetText.GetComponent<LayoutElement>().minHeight = needShowItem ? 45 : 65;

        if (!needShowItem)
        {
            DestroyImmediate(lvlAnim);
        }
    }
}
