using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece on the board or in a region. The data fields are the prefab's settings (PieceFactory
/// fills them when it makes the prefab); Score and the match drops come from GameData.
/// </summary>
public class Piece : MonoBehaviour, IPiecePreview
{
    private const float DEFAULT_HEIGHT = 100f;

    [SerializeField] private PieceType m_currentType;
    [SerializeField] private PieceBehaviour m_behaviour;
    [SerializeField] private PieceType m_nextType;
    [SerializeField] private PieceDropTarget m_dropTarget;
    [SerializeField] private bool m_levitation;
    [SerializeField] private bool m_sawResist;
    [SerializeField] private bool m_helicopterResist;
    [SerializeField] private bool m_grounded;
    [SerializeField] private float m_height = DEFAULT_HEIGHT;

    private int m_currentSkinIndex;
    private bool m_isPreviewMode;
    private PieceCargo m_cargo;
    private readonly HashSet<AnimationStateType> m_runningStates = new HashSet<AnimationStateType>();

    public PieceType CurrentType
    {
        get { return m_currentType; }
    }

    public PieceBehaviour Behaviour
    {
        get { return m_behaviour; }
    }

    /// <summary>
    /// The type three of these merge into; None when the piece cannot merge.
    /// </summary>
    public PieceType NextType
    {
        get { return m_nextType; }
    }

    public PieceDropTarget DropTarget
    {
        get { return m_dropTarget; }
    }

    /// <summary>
    /// A piece of this type made by a match floats and is placed again by the player.
    /// </summary>
    public bool Levitation
    {
        get { return m_levitation; }
    }

    public bool SawResist
    {
        get { return m_sawResist; }
    }

    public bool HelicopterResist
    {
        get { return m_helicopterResist; }
    }

    /// <summary>
    /// A grounded piece has a green cell drawn under it.
    /// </summary>
    public bool Grounded
    {
        get { return m_grounded; }
    }

    public int Score
    {
        get
        {
            var data = GameData.Instanse;
            if (data == null || data.PieceScores == null)
            {
                return 0;
            }

            var scoreData = data.PieceScores.Find(item => item.Piece == m_currentType);
            return scoreData == null ? 0 : (int) scoreData.Score;
        }
    }

    public int CurrentSkinIndex
    {
        get { return m_currentSkinIndex; }
    }

    public bool IsPreviewMode
    {
        get { return m_isPreviewMode; }
    }

    public PieceCargo Cargo
    {
        get { return m_cargo; }
    }

    public Color Color
    {
        get
        {
            var renderer = GetSpriteRenderer();
            return renderer != null ? renderer.color : Color.white;
        }
        set
        {
            foreach (var renderer in GetComponentsInChildren<SpriteRenderer>(true))
            {
                renderer.color = value;
            }
        }
    }

    public float Alpha
    {
        get { return Color.a; }
        set
        {
            foreach (var renderer in GetComponentsInChildren<SpriteRenderer>(true))
            {
                var color = renderer.color;
                color.a = value;
                renderer.color = color;
            }
        }
    }

    /// <summary>
    /// Called by PieceFactory on the prefab it makes for a type.
    /// </summary>
    public void Setup(PieceType type, PieceBehaviour behaviour, PieceType nextType, PieceDropTarget dropTarget,
        bool levitation, bool sawResist, bool helicopterResist, bool grounded)
    {
        m_currentType = type;
        m_behaviour = behaviour;
        m_nextType = nextType;
        m_dropTarget = dropTarget;
        m_levitation = levitation;
        m_sawResist = sawResist;
        m_helicopterResist = helicopterResist;
        m_grounded = grounded;
    }

    /// <summary>
    /// Path of the piece's picture, used by target and preview icons.
    /// </summary>
    public static string GetTextureGameObjectOfType(PieceType type)
    {
        return "Pieces/Icons/" + type;
    }

    /// <summary>
    /// 0 is the normal look, 1 the look of a piece made by a super or combo match.
    /// </summary>
    public void SetSkin(int skin)
    {
        m_currentSkinIndex = skin;
    }

    public void SetSortingOrder(int order)
    {
        foreach (var renderer in GetComponentsInChildren<Renderer>(true))
        {
            renderer.sortingOrder = order;
        }
    }

    public void SetSortingLayer(string layerName)
    {
        foreach (var renderer in GetComponentsInChildren<Renderer>(true))
        {
            renderer.sortingLayerName = layerName;
        }
    }

    public Renderer GetRenderer()
    {
        return GetSpriteRenderer();
    }

    public float GetHeight()
    {
        return m_height * Mathf.Abs(transform.lossyScale.y);
    }

    public void SetCargo(PieceCargo cargo)
    {
        m_cargo = cargo;
    }

    public void EnablePreviewMode()
    {
        m_isPreviewMode = true;
        m_runningStates.Clear();
    }

    public bool IsAnimationStateRunning(AnimationStateType state)
    {
        return m_runningStates.Contains(state);
    }

    public void RunAnimationState(AnimationStateType state)
    {
        if (m_isPreviewMode)
        {
            return;
        }

        m_runningStates.Add(state);
        var animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetBool(state.ToString(), true);
        }
    }

    public void StopAnimationState(AnimationStateType state)
    {
        m_runningStates.Remove(state);
        var animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetBool(state.ToString(), false);
        }
    }

    /// <summary>
    /// Resources dropped when this type is made by a match, rolled from GameData.ResourceDrops
    /// (Probability in percent, amount in [AmountFrom, AmountTo]); null when nothing drops.
    /// </summary>
    public List<BonusDef> GetBonusesForMatch()
    {
        var data = GameData.Instanse;
        if (data == null || data.ResourceDrops == null)
        {
            return null;
        }

        var def = data.ResourceDrops.Find(item => item.Key == m_currentType);
        if (def == null || def.Variants == null)
        {
            return null;
        }

        List<BonusDef> result = null;
        foreach (var variant in def.Variants)
        {
            if (RandomUtils.IntRange(0, 100) >= variant.Probability)
            {
                continue;
            }

            var amount = RandomUtils.IntRangeInclusive(variant.AmountFrom, Mathf.Max(variant.AmountFrom, variant.AmountTo));
            if (amount <= 0)
            {
                continue;
            }

            if (result == null)
            {
                result = new List<BonusDef>();
            }

            result.Add(new BonusDef
            {
                CurrencyType = variant.ResourceType,
                Amount = amount
            });
        }

        return result;
    }

    private SpriteRenderer GetSpriteRenderer()
    {
        return GetComponent<SpriteRenderer>();
    }
}
