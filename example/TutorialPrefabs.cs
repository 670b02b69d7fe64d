// The host's part for the in-game tutorials: what their prefabs of the "res" bundle hold besides what the
// engine stand-in makes from their names (see Host.SynthesizePrefab): the pointing hand (its script and
// sprites), the highlighted cell's animator, the arrow's canvas, and the talking beaver's bubble (the rows
// of text and piece icons it builds) and close button. Complete() runs once the bundles are loaded and before
// a level starts; it leaves a prefab already completed alone.
using UnityEngine;
using UnityEngine.UI;

public static class TutorialPrefabs
{
    public static void Complete()
    {
        CompleteHand(ResourcesManager.Instance.Load<GameObject>("Tutorial/TutorialHand"));

        GameObject cell = ResourcesManager.Instance.Load<GameObject>("Cells/TutorialCell");
        if (cell.GetComponent<Animator>() == null)
        {
            cell.AddComponent<Animator>();
        }

        GameObject arrow = ResourcesManager.Instance.Load<GameObject>("UI/TutorialArrow");
        if (arrow.GetComponent<CanvasGroup>() == null)
        {
            arrow.AddComponent<Canvas>();
            arrow.AddComponent<CanvasGroup>();
        }

        CompleteBober(ResourcesManager.Instance.Load<GameObject>("Tutorial/TutorialBober").GetComponent<TutorialBober>());
    }

    /// <summary>
    /// The hand: its script on the prefab's root, a hand sprite and the finger sprite whose texture the
    /// script switches (resting, touching, dragging).
    /// </summary>
    private static void CompleteHand(GameObject prefab)
    {
        if (prefab.GetComponent<TutorialHandController>() != null)
        {
            return;
        }

        GameObject hand = Part("Hand", prefab.transform);
        GameObject finger = Part("Finger", hand.transform);
        TutorialHandController controller = prefab.AddComponent<TutorialHandController>();
        GameScenes.SetField(controller, "m_hand", hand);
        GameScenes.SetField(controller, "m_handSprite", hand.AddComponent<SpriteRenderer>());
        GameScenes.SetField(controller, "m_fingerSprite", finger.AddComponent<SpriteRenderer>());
        GameScenes.SetField(controller, "m_fingerSpriteLoader", finger.AddComponent<SpriteLoader>());
    }

    /// <summary>
    /// The bubble lays its text out in rows (TutorialText, from a row, a text and an icon template, all three
    /// inside the bubble, so that each bubble made from the prefab has its own) and
    /// closes on its button.
    /// </summary>
    private static void CompleteBober(TutorialBober bober)
    {
        GameObject bubble = (GameObject)GameScenes.GetField(bober, "m_buble");
        if (bubble.GetComponent<TutorialText>() != null)
        {
            return;
        }

        bubble.AddComponent<VerticalLayoutGroup>();
        TutorialText text = bubble.AddComponent<TutorialText>();
        GameObject line = Part("Line", bubble.transform);
        line.AddComponent<Image>();
        line.AddComponent<HorizontalLayoutGroup>();
        GameObject icon = Part("Icon", bubble.transform);
        icon.AddComponent<Image>();
        icon.AddComponent<ImageLoader>();
        GameScenes.SetField(text, "m_linePattern", line);
        GameScenes.SetField(text, "m_textPattern", Part("Text", bubble.transform));
        GameScenes.SetField(text, "m_imagePattern", icon);

        InspectorListener.Wire((Button)GameScenes.GetField(bober, "m_btnClose"), bober, "CloseDialog");
    }

    private static GameObject Part(string name, Transform parent)
    {
        GameObject part = Host.SynthesizePrefab(name);
        part.transform.SetParent(parent, false);
        return part;
    }
}
