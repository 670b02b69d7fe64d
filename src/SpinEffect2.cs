/*
 * Plays a spinning currency burst: Run rebuilds one orbiting icon per entry in m_items under
 * m_center, then Animate schedules DOTween sequences that fade the icons in, spin them around the
 * center, pull them back and destroy them. Init and Animate share three index-aligned lists, so
 * Init must run first. Optional callbacks fire at fixed times derived from the settings. Particles
 * are loaded by path through CreateParticle, which applies any sorting override set by
 * UpdateSorting.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SpinEffect2 : MonoBehaviour
{
    [SerializeField] private Transform m_center;
    /// <summary>
    /// Resource path of a particle attached to each item's Content object; leave empty for no
    /// trail.
    /// </summary>
    [SerializeField] private string m_trailParticle;

    [SerializeField]
    private List<CurrencyType> m_items = new List<CurrencyType>();

    [SerializeField]
    private List<string> m_dustParticles = new List<string>();

    [SerializeField]
    private List<string> m_flashParticles = new List<string>();

    /// <summary>
    /// Filled by Init and kept index-aligned: entry i of each list belongs to the same item (its
    /// Content object, its icon Image and its rotating Item parent).
    /// </summary>
    private List<GameObject> m_flyingObjectsContent;
    private List<Image> m_flyingObjectsImages;
    private List<GameObject> m_flyingObjectsCenters;
    private int currentSoritngOrder;
    private int currentSortingLayerId;
    /// <summary>
    /// Set by UpdateSorting; makes CreateParticle copy the two stored sorting values onto every
    /// renderer of new particles.
    /// </summary>
    private bool isUpdateSortingOrder;
    /// <summary>
    /// Found once in Start; when none exists, ToggleScroll does nothing.
    /// </summary>
    private TouchCameraControl m_scrollToDisableTouch;

    [SerializeField, Header("Settings")] private float fadeTime = 1f;
    [SerializeField] private float m_orbitHeight = 200f;
    [SerializeField] private float orbitTime = 0.8f;
    [SerializeField] private int loopsCount = 1;
    [SerializeField] private float loopTime = 1.2f;
    [SerializeField] private float spawnDelay = 0.1f;

    [SerializeField] private int collapseLoopsCount = 1;
    [SerializeField] private float collapseTime = 0.5f;
    [SerializeField] private float collapseLoopTime = 1.2f;
    [SerializeField] private float collapseDelay = 0.8f;

    #region Accessors

    public bool IsUpdateSortingOrder
    {
        get { return isUpdateSortingOrder; }
        set { isUpdateSortingOrder = value; }
    }

    public int CurrentSoritngOrder
    {
        get { return currentSoritngOrder; }
        set { currentSoritngOrder = value; }
    }

    public int CurrentSortingLayerId
    {
        get { return currentSortingLayerId; }
        set { currentSortingLayerId = value; }
    }

    public List<CurrencyType> Items
    {
        get { return m_items; }
        set { m_items = value; }
    }

    public float OrbitHeight
    {
        get { return m_orbitHeight; }
        set { m_orbitHeight = value; }
    }

    public Transform Center
    {
        get => m_center;
        set => m_center = value;
    }

    #endregion

    void Start()
    {
        m_scrollToDisableTouch = FindObjectOfType<TouchCameraControl>();
    }

    private void OnDestroy()
    {
        
    }

    void Update()
    {
    }

    public void DebugRun()
    {
        Run(null, null, null);
    }

    /// <summary>
    /// Passing false blocks global input and sets ForceEnableTouch to true, and passing true
    /// reverses both; if Run comes before Start, the control is still null and nothing changes.
    /// </summary>
    public void ToggleScroll(bool isEnabled)
    {
        if (m_scrollToDisableTouch != null)
        {
            InputController.Instance.InputEnabled = isEnabled;
            m_scrollToDisableTouch.ForceEnableTouch = !isEnabled;
        }
    }

    /// <summary>
    /// Order matters: Animate reads the lists that Init rebuilds, so each call starts a fresh set
    /// of items under m_center.
    /// </summary>
    public void Run(UnityAction onTimeToRunTransition, UnityAction onEndCallback, UnityAction onStartCallbackExplosion)
    {
        ToggleScroll(false);
        Init();
        Animate(onTimeToRunTransition, onEndCallback, onStartCallbackExplosion);
    }

    private void Animate(UnityAction onTimeToRunTransition, UnityAction onEndCallback, UnityAction onStartCallbackExplosion)
    {
        GameSoundManager.PlayBuildObjectEffect();

        List<float> buferRotations = new List<float>();

        // Angles are spaced with integer division: 3 items give 0, 120 and 240, while 7 items give
        // a step of 51, so 0 up to 306.
        for (int i = 0; i < m_flyingObjectsCenters.Count; i++)
        {
            float rotation = ((360 / m_flyingObjectsCenters.Count) * i);
            buferRotations.Add(rotation);
        }

        for (int i = 0; i < m_flyingObjectsCenters.Count; i++)
        {
            // Each picked angle is removed, so the spaced angles are dealt to the centers in
            // random order and applied by a zero-duration tween.
            int index = RandomUtils.IntRange(0, buferRotations.Count);
            float rotation = buferRotations[index];
            buferRotations.RemoveAt(index);
            m_flyingObjectsCenters[i].transform.DORotate(new Vector3(0, 0, rotation), 0, RotateMode.FastBeyond360);
        }

        foreach (var img in m_flyingObjectsImages)
            img.color = new Color(img.color.r, img.color.g, img.color.b, 0);


        // Each icon spins on its own, one turn per second in the negative direction, separately
        // from its center's orbit.
        foreach (var img in m_flyingObjectsImages)
            img.transform.DORotate(new Vector3(0, 0, -360), 1f, RotateMode.FastBeyond360).SetLoops(-1);

        // With defaults 1 * 1.2 * 2 + 0.5 + 0.8 = 3.7 s, the moment every item finishes
        // collapsing; dust then lives 3.2 s.
        float loopDuration = loopsCount*loopTime*2f + collapseTime+ collapseDelay;
        float dustLifeTime = loopDuration - 0.5f;

        // Fixed at 1.5 s, independent of the settings.
        if (onTimeToRunTransition != null)
        {
            DOTween.Sequence()
                .AppendInterval(1.5f)
                .AppendCallback(onTimeToRunTransition.Invoke);
        }

        if (onEndCallback != null)
        {
            // Fires 3 s after the collapse, at 6.7 s with defaults; scrolling is turned back on
            // only here, so a run without an end callback leaves it off.
            DOTween.Sequence()
                .AppendInterval(loopDuration+3f)
                .AppendCallback(() =>
                {
                    ToggleScroll(true);
                    onEndCallback();
                    
                });
        }

        if (onStartCallbackExplosion != null)
        {
            DOTween.Sequence()
                .AppendInterval(loopDuration)
                .AppendCallback(onStartCallbackExplosion.Invoke);
        }
       


        for (var i = 0; i < m_flyingObjectsContent.Count; i++)
        {
            var itemContent = m_flyingObjectsContent[i];
            var itemCenter = m_flyingObjectsCenters[i];

            itemContent.transform.parent.gameObject.name = "Item " + i;

            // Copies i so each closure keeps its own index; the loop variable itself would be
            // shared by all of them.
            int index = i;
            DOTween.Sequence()
                .AppendInterval((index + 1)*spawnDelay)
                .AppendCallback(() =>
                {
                    var emptyImage = m_flyingObjectsImages[index];
                    emptyImage.DOFade(1f, fadeTime);

                    itemCenter.transform
                        .DORotate(new Vector3(0, 0, 360*loopsCount), loopTime, RotateMode.FastBeyond360)
                        .SetEase(Ease.Linear)
                        .OnComplete(() =>
                        {
                            // Item i spawns at (i + 1) * spawnDelay, and shortening its second
                            // loop by that delay makes every item end it at 2 * loopTime: item 0
                            // runs 1.2 + 1.1 s from 0.1 s and item 3 runs 1.2 + 0.8 s from 0.4 s,
                            // both ending at 2.4 s. The duration stays positive only while (i + 1)
                            // * spawnDelay is below loopTime.
                            itemCenter.transform
                                .DORotate(new Vector3(0, 0, 360 * loopsCount), loopTime - (index + 1)* spawnDelay, RotateMode.FastBeyond360)
                                .SetEase(Ease.Linear)
                                .OnComplete(() =>
                                {
                                    itemCenter.transform
                                        .DORotate(new Vector3(0, 0, 360 * collapseLoopsCount), collapseLoopTime, RotateMode.FastBeyond360)
                                        .SetEase(Ease.Linear);

                                    // After collapseDelay the content slides back to the center in
                                    // collapseTime, ending at 2.4 + 0.8 + 0.5 = 3.7 s with
                                    // defaults, then the icon and the whole Item hierarchy are
                                    // destroyed.
                                    DOTween.Sequence()
                                        .SetEase(Ease.Linear)
                                        .AppendInterval(collapseDelay)
                                        .Append(itemContent.transform.DOLocalMove(new Vector3(0, 0, 0), collapseTime))
                                        .AppendCallback(() =>
                                        {
                                            emptyImage.GetComponent<EmptyImage>().FastDestroy();
                                            Destroy(itemCenter.gameObject);
                                        });
                                });
                        });

                    // Moving Content along its parent's local Y puts it on a circle of radius
                    // m_orbitHeight at whatever angle its center is turned to.
                    itemContent.transform.DOLocalMove(new Vector3(0, m_orbitHeight, 0), orbitTime).SetEase(Ease.Linear);
                });

        }

        DOTween.Sequence().AppendInterval(0.5f)
            .AppendCallback(() =>
            {
                foreach (var particle in m_dustParticles)
                {
                    GameObject obj = CreateParticle(particle, m_center.transform.position);
                    Destroy(obj, dustLifeTime);
                }
            });

        DOTween.Sequence().AppendInterval(loopDuration)
            .AppendCallback(() =>
            {
                GameSoundManager.PlayCongratulateEffect();
                foreach (var particle in m_flashParticles)
                {
                    GameObject obj = CreateParticle(particle, m_center.transform.position);
                    Destroy(obj, 4f);
                }
            });
    }

    private void Init()
    {
        m_flyingObjectsContent = new List<GameObject>();
        m_flyingObjectsImages = new List<Image>();
        m_flyingObjectsCenters = new List<GameObject>();
        foreach (var itemType in m_items)
        {
            GameObject itemCenter = new GameObject();
            itemCenter.transform.SetParent(m_center, false);
            itemCenter.name = "Item";

            GameObject itemContent = new GameObject();
            itemContent.transform.SetParent(itemCenter.transform, false);
            itemContent.name = "Content";

            if (!string.IsNullOrEmpty(m_trailParticle))
            {
                var particle = CreateParticle(m_trailParticle, m_center.transform.position);
                // CreateParticle parents it to this object first; moving it under Content with a
                // zero local position makes the trail follow the item.
                particle.transform.SetParent(itemContent.transform, false);
                particle.transform.localPosition = Vector3.zero;
            }

            var img = EmptyImage.FastInstantiate(itemType, itemContent);

            m_flyingObjectsContent.Add(itemContent);
            m_flyingObjectsImages.Add(img.GetComponent<Image>());
            m_flyingObjectsCenters.Add(itemCenter);
        }
    }

    /// <summary>
    /// Returns null when the resource is not loaded; otherwise the instance is parented to this
    /// object, placed at pos with z set to 500, and given unit scale.
    /// </summary>
    private GameObject CreateParticle(string path, Vector2 pos)
    {
        var res = ResourcesManager.Instance.Load<GameObject>(path, true);
        if (res == null)
        {
            return null;
        }

        var obj = Instantiate(res);
        obj.transform.parent = transform;
        obj.transform.position = new Vector3(pos.x, pos.y, 500);
        obj.transform.localScale = Vector3.one;

        if (isUpdateSortingOrder)
        {
            var renderers = obj.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                r.sortingOrder = CurrentSoritngOrder;
                r.sortingLayerID = CurrentSortingLayerId;
            }
        }

        return obj;
    }

    /// <summary>
    /// Affects only particles created after the call, and the flag stays set once enabled.
    /// </summary>
    public virtual void UpdateSorting(int sortingLayerID, int sortingOrder)
    {
        isUpdateSortingOrder = true;
        currentSoritngOrder = sortingOrder;
        currentSortingLayerId = sortingLayerID;
    }

    private string GetCurrencyTextureByType(CurrencyType type)
    {
        return CurrencyHelper.GetCurrencyTextureByType(type, WantFromResourceTexture.Bonus);
    }
}
