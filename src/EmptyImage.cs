/*
 * Wraps a pooled image object that serves as an icon, such as a currency icon, in UI layouts. All
 * three static FastInstantiate overloads go through CreateObject. CreateObject loads the prefab on
 * first use, takes an instance from its FastPoolManager pool, sets the texture path when one is
 * given, and parents the instance at native size. FastDestroy returns the instance to that same
 * pool, and OnFastDestroy resets its parent, scale, alpha and layout sizes so a reused instance
 * starts clean.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EmptyImage : MonoBehaviour, IFastPoolItem
{
    /// <summary>
    /// Shared by every instance and by the pool lookup; it is null until the first CreateObject
    /// call.
    /// </summary>
    private static GameObject s_prefab;

    public CurrencyType CurrencyType { get; set; }

    public static string PREFAB_PATH = "System/EmptyImage";

    private Image m_image;
    private LayoutElement m_layoutElement;
    private CanvasGroup m_canvasGroup;

   

    [HideInInspector] public ImageLoader Loader;

    private void Awake()
    {
        Loader = GetComponent<ImageLoader>();
        m_image = GetComponent<Image>();
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_layoutElement = GetComponent<LayoutElement>();

    }

    public void OnFastInstantiate()
    {
    }

    /// <summary>
    /// Runs as the instance goes back to the pool. A layout value of -1 means unset for a
    /// LayoutElement.
    /// </summary>
    public void OnFastDestroy()
    {
        CurrencyType = CurrencyType.Unknown;

        transform.DOKill();
        m_image.SetNativeSize();
        transform.SetParent(null, false);
        m_image.DOFade(1f, 0f);
        transform.localPosition = Vector3.zero;
        transform.Rotate(0f, 0f, 0f);
        transform.localScale = Vector3.one;
        m_canvasGroup.alpha = 1f;
        if (m_layoutElement != null)
        {
            m_layoutElement.ignoreLayout = false;
            m_layoutElement.flexibleHeight = -1;
            m_layoutElement.flexibleWidth = -1;
            m_layoutElement.minHeight = -1;
            m_layoutElement.minWidth = -1;
            m_layoutElement.preferredHeight = -1;
            m_layoutElement.preferredWidth = -1;
        }

        // Removes any FlyToMovingTagret added during use, so it doesn't act on whoever uses the
        // instance next.
        FlyToMovingTagret f = GetComponent<FlyToMovingTagret>();
        if (f != null)
        {
            GameObject.Destroy(f);
        }
    }

    /// <summary>
    /// Finds the pool through s_prefab, so it relies on CreateObject having already loaded the
    /// prefab.
    /// </summary>
    public void FastDestroy()
    {
        FastPoolManager.GetPool(s_prefab).FastDestroy(gameObject.transform);
    }

    public void SetParentAndUpdateSize(GameObject parent)
    {
        transform.SetParent(parent.transform, false);
        // Native size is applied after parenting, using the current sprite.
        m_image.SetNativeSize();
    }

    public static EmptyImage FastInstantiate(CurrencyType createType, GameObject parent)
    {
        var texturePath = CurrencyHelper.GetCurrencyTextureByType(createType, WantFromResourceTexture.Bonus);
        var gameObject = CreateObject(texturePath, parent);
        var currency = gameObject.GetComponent<EmptyImage>();
        currency.CurrencyType = createType;
        return currency;
    }

    public static EmptyImage FastInstantiate(string texturePath, GameObject parent)
    {
        var gameObject = CreateObject(texturePath, parent);
        return gameObject;
    }

    public static EmptyImage FastInstantiate(GameObject parent)
    {
        var gameObject = CreateObject(string.Empty, parent);
        return gameObject;
    }

    private static EmptyImage CreateObject(string texturePath, GameObject parent)
    {
        if (s_prefab == null)
        {
            s_prefab = ResourcesManager.Instance.Load<GameObject>(PREFAB_PATH);
        }

        var go = FastPoolManager.GetPool(s_prefab).FastInstantiate();
        EmptyImage currency = go.GetComponent<EmptyImage>();
        // An empty path leaves the loader's current TexturePath as it is.
        if (!texturePath.Equals(string.Empty))
        {
            currency.Loader.TexturePath = texturePath;
        }
        currency.SetParentAndUpdateSize(parent);
        return currency;
    }
}
