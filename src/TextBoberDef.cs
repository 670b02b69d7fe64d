using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Content of a TextBober: the texts shown one after another, who speaks, on which side, how long
/// the bubble stays before a tap may close it, and callbacks per dialog state.
/// </summary>
public class TextBoberDef
{
    private readonly List<string> m_texts = new List<string>();
    private readonly List<KeyValuePair<DialogState, UnityAction>> m_callbacks = new List<KeyValuePair<DialogState, UnityAction>>();

    public TextBoberDef()
    {
        CloseDelay = 0.8f;
        Direction = Direction.Left;
        BoberType = TextBoberEnum.Robin;
    }

    public float CloseDelay { get; set; }

    public Direction Direction { get; set; }

    public TextBoberEnum BoberType { get; set; }

    public List<string> Texts
    {
        get { return m_texts; }
    }

    public List<KeyValuePair<DialogState, UnityAction>> Callbacks
    {
        get { return m_callbacks; }
    }

    public void AddTextToQueue(string text)
    {
        m_texts.Add(text);
    }

    public void AddCallbackByAction(DialogState state, UnityAction action)
    {
        m_callbacks.Add(new KeyValuePair<DialogState, UnityAction>(state, action));
    }
}
