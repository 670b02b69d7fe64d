/*
 * Shows floating score, combo or random-word text after a match: CreatePopup builds a temporary
 * host object, fills it with one or two pooled popups and positions it near the matched cell. Each
 * popup is prepared by CreateTextPopap and then animated by Show and ShowAnimate after a delay,
 * while score popups count their number up through UpdateTextDataWithAnimation. When a score popup
 * finishes moving and a ScorePrefab-tagged object exists, a particle flies to it and raises a
 * score highlight event; other popups fade out and drift upward. After four seconds the popups go
 * back to the pool and the host is destroyed a second later.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class NewEarnPopup : MonoBehaviour, IFastPoolItem
{
    /// <summary>
    /// Read only when the move animation completes, so CreatePopup can still set it after the popup
    /// is created; pool reuse resets it to None.
    /// </summary>
    public PopupType Type;
    /// <summary>
    /// Cached "UI/TextEarnPopup" prefab shared by all instances; it keys the pool used by both
    /// Create and FastDestroy.
    /// </summary>
    private static GameObject s_prefab;

    [SerializeField] private TextMeshPro m_textMesh = null;
    [SerializeField] private float m_scaleTime = 0.5f;
    [SerializeField] private float m_moveTime = 0.5f;
    private EarnPopupDef m_def;
    [SerializeField] private Vector2 Offset;
    [SerializeField] private SpriteRenderer m_spriteShadow;

    private static void LoadPrefab()
    {
        if (s_prefab == null)
        {
            s_prefab = ResourcesManager.Instance.Load<GameObject>("UI/TextEarnPopup", true);
        }
    }

    /// <summary>
    /// The prefab is cached once, the first time any instance wakes or Create runs, and
    /// FastDestroy relies on it afterwards.
    /// </summary>
    public void Awake()
    {
        LoadPrefab();
    }


    public void Update()
    {
        // Refitted every frame so the shadow follows changes in text width, including those from
        // the counting score.
        UpdateShadowScale();
    }

    public GameObject GetScoreObject()
    {
        return GameObject.FindGameObjectWithTag("ScorePrefab");
    }

    private bool IsExistScoreObject()
    {
        return GetScoreObject() != null;
    }

    private void ScoreAdd()
    {
        // Tells level-target listeners that score was added; raised either when the flying
        // particle lands or directly when no score object exists.
        HighlightLevelTargetEvent levelTargetEvent = new HighlightLevelTargetEvent();

        levelTargetEvent.MissionName = MissionName.Score;
        EventDispatcher.Instance.Raise(levelTargetEvent);
    }

    private void CreateParticleAndMove()
    {
        GameObject go = MatchAnimator.ShowParticleAtPosition(m_textMesh.transform.position,
            ParticleNames.FlareBall);

        // The flare flies for 0.8 s with an exponential ease-in and, on arrival, bursts and
        // reports the score.
        go.gameObject.transform.DOMove(GetScoreObject().transform.position, 0.8f).SetEase(Ease.InExpo)
            .OnComplete(() =>
            {
                MatchAnimator.ShowParticleAtPosition(go.gameObject.transform.position, ParticleNames.FlareBallExplosion);
                ScoreAdd();
            });
        // Only 0.05 s later an absorb effect is spawned wherever the flare is at that moment,
        // close to its start.
        DOTween.Sequence().AppendInterval(0.05f).AppendCallback(() =>
        {
            MatchAnimator.ShowParticleAtPosition(go.gameObject.transform.position,
                ParticleNames.AbsorbScore);
        });
    }

    private void MoveParticleToScore()
    {
        // With no ScorePrefab-tagged object there is no flight target, so the score is reported
        // immediately without the shrink or the particle.
        if (!IsExistScoreObject())
        {
            ScoreAdd();
            return;
        }

        float duration = .35f;
        // The flight is started through Unity's Invoke by method name, so CreateParticleAndMove
        // must keep this exact name.
        Invoke("CreateParticleAndMove", 0);

        // Text shrinks to zero and the shadow fades out over 0.35 s; OnFastDestroy restores the
        // text scale for reuse.
        m_textMesh.transform.DOScale(Vector3.zero, duration).SetEase(Ease.InBack);
        m_spriteShadow.DOFade(0, duration);
    }

    private void UpdateShadowScale()
    {
        // Example: text 200 units wide gives a shadow X scale of 200 / 100 + 0.3 = 2.3; Y stays
        // 1.5 and Z is 0.
        float scaleX = m_textMesh.bounds.size.x;
        m_spriteShadow.transform.localScale = new Vector3(scaleX / 100 + 0.3f, 1.5f, 0);
    }

    private void SetZeroOpacity()
    {
        // Zero-duration tweens snap text and shadow to invisible, so nothing shows before Show
        // fades them in.
        m_spriteShadow.DOFade(0, 0);
        DOTween.ToAlpha(() => m_textMesh.color, x => m_textMesh.color = x, 0, 0);
    }

    public static string CreateText()
    {
        // Values 1 to 3 of CheerType are picked; the enum name is upper-cased and "!" is appended.
        var n = RandomUtils.IntRangeInclusive(1, 3);
        var cheerType = (CheerType)n;
        return cheerType.ToString().ToUpper() + "!";
    }

    private void ShowAnimate(bool below)
    {
        // Starts squashed at (0.5, 0.9) and springs to full scale over 1.2 times the move time.
        transform.localScale = new Vector3(0.5f, 0.9f);
        DOTween.Sequence()
            .AppendInterval(0)
            .Append(transform.DOScale(Vector3.one, m_moveTime * 1.2f).SetEase(Ease.OutElastic));

        // Each popup starts at its host's origin at local Z -30 and rises by Offset.y; below
        // lowers the target by 1.25 text heights.
        Vector3 targetPosition = Vector3.zero;
        targetPosition.z = -30;
        transform.localPosition = targetPosition;
        targetPosition.y += Offset.y;

        if (below)
        {
            targetPosition.y -= m_textMesh.bounds.size.y * 1.25f;
        }

        // Stars appear after a fifth of the move time, and only for combo or super matches.
        DOTween.Sequence().AppendInterval(m_moveTime * 0.2f).AppendCallback(() =>
        {
            if (m_def.IsKomboMatch || m_def.IsSuperMatch)
            {
                StartStars(gameObject, 0.15f);
            }
        });

        m_spriteShadow.DOFade(1, 0.1f);
        DOTween.ToAlpha(() => m_textMesh.color, x => m_textMesh.color = x, 1, 0.1f);

        DOTween.Sequence().Append(transform.DOLocalMove(targetPosition, m_moveTime).SetEase(Ease.OutExpo)).AppendInterval(0).OnComplete(() =>
        {
            // Score popups hand off to the particle flight when a score object exists; everything
            // else fades out over 0.7 s while drifting 30 units up.
            if (Type == PopupType.Score && IsExistScoreObject())
            {
                MoveParticleToScore();
            }
            else
            {
                float dur = 0.7f;
                DOTween.ToAlpha(() => m_textMesh.color, x => m_textMesh.color = x, 0, dur)
                    .SetEase(Ease.Linear);

                m_spriteShadow.DOFade(0, dur).OnComplete(() => { });
                gameObject.transform.DOLocalMoveY(gameObject.transform.localPosition.y + 30, dur)
                    .SetEase(Ease.OutSine).OnComplete(() => { });
            }
        });
    }

    private void SetText(string text)
    {
        m_textMesh.SetText(text);
        // Forces TextMeshPro to rebuild now so the bounds used for shadow width and start position
        // match the new text.
        m_textMesh.ForceMeshUpdate();
    }

    private void Init(EarnPopupDef def)
    {
        m_def = def;
    }

    private static NewEarnPopup Create()
    {
        LoadPrefab();
        // The component is found with GetComponentInChildren, so it may sit on the pooled root or
        // on one of its children.
        GameObject clone = FastPoolManager.GetPool(s_prefab, true).FastInstantiate(null);
        NewEarnPopup popup = clone.GetComponentInChildren<NewEarnPopup>();
        return popup;
    }

    public void FastDestroy()
    {
        FastPoolManager.GetPool(s_prefab, true).FastDestroy(gameObject.transform);
    }

    private static NewEarnPopup CreateTextPopap(EarnPopupDef def, string text, float startDelay = 0)
    {
        // Order matters: the definition is stored before the deferred animation reads it, and
        // opacity is zeroed before Show fades it in.
        NewEarnPopup newEarnPopup = Create();

        newEarnPopup.Init(def);
        newEarnPopup.SetText(text);
        newEarnPopup.SetZeroOpacity();
        Show(newEarnPopup, startDelay);
        return newEarnPopup;
    }

    private static void Show(NewEarnPopup go, float delay)
    {
        DOTween.Sequence().AppendInterval(delay).AppendCallback(() =>
        {
            go.ShowAnimate(false);
            // Inside the delayed callback the mesh and shadow are refreshed once more so the first
            // visible frame has the right shadow width.
            go.m_textMesh.ForceMeshUpdate();
            go.UpdateShadowScale();
        });
    }

    private static void StartStars(GameObject go, float delay)
    {
        DOTween.Sequence().AppendInterval(delay).AppendCallback(() =>
        {
            var position = go.transform.position;
            MatchAnimator.ShowParticleAtPosition(position, ParticleNames.StarsAmazing);
        });
    }

    private void UpdateTextDataWithAnimation(int rewardValue, float startDelay = 0f)
    {
        System.Action callbUpdate = null;
        int value = 0;
        int prevValue = 0;

        float step = 0;
        float paus = 0;
        // Counts the text up from 0 in steps. Example with rewardValue 100: timeStep 0.004, time
        // 0.16, step = ceil(100 / 40) = 3 and pause 0.16 * 3 / 100 = 0.0048 s, so the text shows
        // 3, 6, … 99 and then 100 once the next step reaches 102.
        float Amount = rewardValue;
        // For zero or negative rewards step and pause stay 0, so the first callback finds 0 >=
        // Amount and shows the final value at once.
        if (rewardValue > 0)
        {
            var l = 40;
            var timeStep = 0.4f / Amount;
            var time = l * timeStep;
            step = (int)System.Math.Ceiling(Amount / l);
            paus = time * step / Amount;
        }

        callbUpdate = () =>
        {
            if (prevValue < 0)
            {
                return;
            }

            prevValue += (int)System.Math.Ceiling(step);
            value = prevValue;
            prevValue = value;

            if (prevValue >= Amount)
            {
                // The overshoot is hidden by showing rewardValue itself rather than the stepped
                // value.
                SetText(rewardValue.ToString());
                return;
            }

            SetText(value.ToString());
            // Each tick schedules the next one after the pause; the chain stops only once the
            // threshold is reached.
            DOTween.Sequence().AppendInterval(paus).AppendCallback(() => { callbUpdate?.Invoke(); });
        };

        DOTween.Sequence().AppendInterval(startDelay).AppendCallback(callbUpdate.Invoke);
        // Shows 0 right away, replacing the final score that CreateTextPopap set, so the value is
        // not visible during the start delay.
        SetText(prevValue.ToString());
    }

    private static void RotateRandom(EarnPopupDef def)
    {
        // Side is random, except in the edge columns: column 0 forces true and column 5 forces
        // false.
        def.Side = RandomUtils.Boolean();

        if (def.MatchCell.x == 0)
        {
            def.Side = true;
            return;
        }

        if (def.MatchCell.x == 5)
        {
            def.Side = false;
        }
    }

    private static bool SetRotate(GameObject go, bool side, Vector2 offset)
    {
        return side;
    }

    private static void CalculateStartPosition(GameObject go, EarnPopupDef def, TextMeshPro mesh)
    {
        Vector2 cameraSize = CameraUtils.CameraSizeInPoints();
        Vector3 matchPosition = def.MatchPosition;

        // Edge columns are nudged inward. Example: column 0, match X 30, text width 40: 30 - 40 =
        // -10 <= 5, so X becomes 30 + 10 = 40.
        if (def.MatchCell.x == 0)
        {
            float focxLft = matchPosition.x - mesh.bounds.size.x;

            if(focxLft <= 5f)
                matchPosition.x += mesh.bounds.size.x * 0.25f;
        }
        else
        if (def.MatchCell.x == 5)
        {
            // The right edge checks half the text width against the camera width minus 5, and
            // shifts left by a fifth of the text width.
            float focxRig = matchPosition.x + (mesh.bounds.size.x / 2);

            if(focxRig >= (cameraSize.x - 5))
                matchPosition.x -= mesh.bounds.size.x * 0.2f;
        }

        go.transform.position = matchPosition;
    }

    public static void CreatePopup(EarnPopupDef def)
    {
        const float alphaDuration = 0.15f;
        // Temporary host that groups the popups for positioning and cleanup; it is destroyed five
        // seconds after creation.
        GameObject gh = new GameObject();
        gh.name = "TextEarnPopup_host";
        RotateRandom(def);
        float offsetX = 0;

        // A super match in a single step without a combo shows a random cheer word plus the score.
        if (def.IsSuperMatch && !def.IsKomboMatch && def.Steps == 1)
        {

            var popupPlus = CreateTextPopap(def, CreateText());
            // Inside this branch and the combo branch the condition is always true, so the score
            // appears and starts counting 1.25 s after the first popup.
            var score = CreateTextPopap(def, def.Score.ToString(), def.IsKomboMatch || def.IsSuperMatch ? 1.25f : 0.3f);
            score.UpdateTextDataWithAnimation(def.Score, def.IsKomboMatch || def.IsSuperMatch ? 1.25f : 0.3f);

            popupPlus.transform.SetParent(gh.transform);
            score.transform.SetParent(gh.transform);
            score.Type = PopupType.Score;

            // The host is placed using the first popup's text width, which is already measured
            // because SetText forced a mesh update.
            CalculateStartPosition(gh, def, popupPlus.m_textMesh);

            SetRotate(gh.gameObject, def.Side, popupPlus.Offset);
            offsetX = popupPlus.Offset.x;
        } 
        else
        if (def.IsKomboMatch)
        {
            // Example: Steps 2 gives "2x COMBO!!" and Steps 5 gives "5x COMBO!!!", because the
            // exclamation marks stop at three.
            string komboText = def.Steps + "x COMBO";

            for (int i = 0; i < (def.Steps > 3 ? 3 : def.Steps); i++)
            {
                komboText += "!";
            }

            var popupStr = CreateTextPopap(def, komboText);
            var score = CreateTextPopap(def, def.Score.ToString(), def.IsKomboMatch || def.IsSuperMatch ? 1.25f : 0.3f);
            score.UpdateTextDataWithAnimation(def.Score, def.IsKomboMatch || def.IsSuperMatch ? 1.25f : 0.3f);
            score.Type = PopupType.Score;

            popupStr.transform.SetParent(gh.transform);
            score.transform.SetParent(gh.transform);

            CalculateStartPosition(gh, def, popupStr.m_textMesh);

            SetRotate(gh.gameObject, def.Side, popupStr.Offset);
            offsetX = popupStr.Offset.x;
        } 
        else
        {
            // Plain matches show only the counting score, with no delay.
            var popupInt = CreateTextPopap(def, def.Score.ToString(), 0f);
            popupInt.UpdateTextDataWithAnimation(def.Score, 0f);

            popupInt.transform.SetParent(gh.transform);

            CalculateStartPosition(gh, def, popupInt.m_textMesh);
            SetRotate(gh.gameObject, def.Side, popupInt.Offset);
            popupInt.Type = PopupType.Score;
            offsetX = popupInt.Offset.x;
        }

        var pos = gh.transform.position;

        gh.transform.position = pos;

        // After 4 s every popup under the host is returned to the pool; the host itself is
        // destroyed 1 s later.
        DOTween.Sequence().AppendInterval(4).AppendCallback(() =>
        {
            NewEarnPopup[] popups = gh.GetComponentsInChildren<NewEarnPopup>();
            foreach (NewEarnPopup p in popups)
            {
                p.FastDestroy();
            }
        }).AppendInterval(1).AppendCallback(() =>
        {
            Destroy(gh);
        });
    }

    public void OnFastInstantiate()
    {
        // Clears the type left by the previous use, so a reused popup does not take the
        // score-flight path until CreatePopup marks it again.
        Type = PopupType.None;
    }

    public void OnFastDestroy()
    {
        // Undoes the shrink from MoveParticleToScore and restores the shadow; text alpha is reset
        // later by SetZeroOpacity.
        m_textMesh.transform.localScale = Vector3.one;
        m_spriteShadow.DOFade(1, 0);
    }
}
