/*
 * Replaces the default button transitions with redraws of a linked level button. Normal, pressed
 * and pointer exit ask the level button to redraw for its current level state, while selected
 * swaps the sprite renderer to a fixed icon looked up by id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonLevelStart : Button
{
    [Header("Target")]
    [SerializeField]
    public LevelButton m_levelButton;

    [SerializeField]
    public SpriteRenderer m_spriteButton = null;

    public void UpdateImageTexture(string texture)
    {
        // Returns in edit mode, on an empty id or before the icon manager exists; a null id throws
        // here, because Equals is called on it.
        if (!Application.isPlaying || texture.Equals(string.Empty) || IconManager.Instance == null)
            return;

        var sprite = IconManager.Instance.GetSpriteById(texture);

        if (m_spriteButton.sprite != sprite)
            m_spriteButton.sprite = sprite;
    }

    public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!IsInteractable() || m_levelButton == null)
            return;

        m_levelButton.UpdateImage(m_levelButton.LevelState, false, false);
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // Until the levels controller is initialized and the level button and its text exist, no
        // transition is applied, not even the base one.
        if (!LevelsController.Instance.IsInitialize() || m_levelButton == null || m_levelButton.GetText() == null)
            return;

        switch (state)
        {
            case SelectionState.Normal:
                m_levelButton.UpdateImage(m_levelButton.LevelState,false, false);
                break;
            case SelectionState.Pressed:
                m_levelButton.UpdateImage(m_levelButton.LevelState, true, false);
                break;
            case SelectionState.Selected:
                UpdateImageTexture("Map/mapBTN_silver");
                break;
        }
    }
}
