/*
 * Drives one level-target widget. On its first Update it reads its mission from the mission
 * controller, fills in the count text, progress bar and icon, and subscribes to three events,
 * which OnDestroy unsubscribes. Highlight events pulse the icon, count the text upward and tween
 * the bar toward the mission's new value. The first time the value reaches the target, a sound
 * plays and a checkmark and green bar fade in once. Moves-limit updates rewrite the remaining
 * count and blink the text red. The bar tweens share one id, so completion is reported only after
 * they finish.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EnumUtils = Sellevo.Core.EnumUtils;
using Logger = Sellevo.Core.Logger;

public class TargetUIObject : MonoBehaviour
{
    /// <summary>
    /// Selects which mission this widget shows; its enum name is the key used for every mission
    /// lookup.
    /// </summary>
    [SerializeField]
    private MissionName m_missionName;
    [SerializeField]
    private Image m_progressBar;
    [SerializeField]
    private Image m_ico;
    [SerializeField]
    private Text m_text;
    [SerializeField]
    private Image m_doneCheckmark;
    [SerializeField]
    private Image m_doneGreenBar;
    /// <summary>
    /// Set from current &gt;= target on each UpdateProgressBar call; the old value is read first so
    /// that a fresh completion can be detected.
    /// </summary>
    private bool m_isMissionCompleted;

    /// <summary>
    /// Rewards kept from RunCounterToMovesEvent, stored only on the MovesLimit widget and passed on
    /// in LevelCompletedShowDialogEvent; null until such an event arrives.
    /// </summary>
    private List<Price> m_rewardsTempList;
    /// <summary>
    /// Guards the one-time Initialize and subscription step in Update.
    /// </summary>
    private bool m_isInitialized;
    /// <summary>
    /// Set by ShowDone so the done animation runs at most once.
    /// </summary>
    private bool m_isDoneShowed;

    // Bulb of during limit moves 
    [SerializeField]
    [Header("Only for 'Moves' mission")]
    private Image m_mask;

    /// <summary>
    /// Prefab instantiated under each bonus created for the moves-limit counter.
    /// </summary>
    [SerializeField]
    private GameObject m_motionParticle;
    /// <summary>
    /// Value the count text last animated to, used as the start of the next count-up.
    /// </summary>
    private int m_prevCurrentValue;
    /// <summary>
    /// True while a blink is running, so further updates don't stack another one.
    /// </summary>
    private bool m_isBulbInProgress;

    /// <summary>
    /// Shared id for every progress-bar sequence, queried through DOTween.IsTweening.
    /// </summary>
    private readonly object ANIMATION_ID_PROGRESSBAR = UniqueAnimationId.Get();

    /// <summary>
    /// Stays false while any sequence tagged with the bar id is still running, even after the
    /// target is reached.
    /// </summary>
    public bool IsMissionCompletedAndAnimationFinished
    {
        get
        {
            var isTweening = DOTween.IsTweening(ANIMATION_ID_PROGRESSBAR);
            return m_isMissionCompleted && !isTweening;
        }
    }

    public MissionName MissionName
    {
        get { return m_missionName; }
    }

    void Start()
    {
        // Checkmark and green bar start fully transparent and are faded in later by ShowDone.
        HideDone();
    }

    void Update()
    {
        // If Initialize throws, the listeners are not added and the flag stays false, so the whole
        // step retries on the next frame.
        if (!m_isInitialized)
        {
            Initialize();
            EventDispatcher.Instance.AddListener<MissionUpdatedEvent>(OnMissionUpdatedEvent);
            EventDispatcher.Instance.AddListener<HighlightLevelTargetEvent>(OnHighlightLevelTargetEvent);
            EventDispatcher.Instance.AddListener<RunCounterToMovesEvent>(OnRunCounterToMovesEvent);
            m_isInitialized = true;
        }
    }


    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<MissionUpdatedEvent>(OnMissionUpdatedEvent);
        EventDispatcher.Instance.RemoveListener<HighlightLevelTargetEvent>(OnHighlightLevelTargetEvent);
        EventDispatcher.Instance.RemoveListener<RunCounterToMovesEvent>(OnRunCounterToMovesEvent);
    }

    private void OnRunCounterToMovesEvent(RunCounterToMovesEvent e)
    {
        if (m_missionName == MissionName.MovesLimit)
        {
            // Save only for MovesLimit mission
            m_rewardsTempList = e.Reward;
            
        }
    }


    private void OnHighlightLevelTargetEvent(HighlightLevelTargetEvent e)
    {
        // The lookup uses the event's mission name, not this widget's; the checks below filter by
        // name.
        Mission mission = GameManager.Instance.MissionController.GetMission(e.MissionName.ToString());
        if (e.MissionName == m_missionName && m_ico != null)
        {
            if (!e.IsAlreadyCompleted)
            {
                bool shouldAnimate = true;
                // For a Collect event that carries a CurrencyType, the pulse happens only if the
                // currency named after the first underscore in the mission name matches it; on a
                // match, a popup with the amount appears at the icon.
                if (e.MissionName == MissionName.Collect && e.MissionItem != null &&
                    e.MissionItem.GetType() == typeof(CurrencyType))
                {
                    var currencyType = (CurrencyType) e.MissionItem;
                    var type = EnumUtils.ParseEnum<CurrencyType>(mission.Name.Split('_')[1]);
                    if (type != currencyType)
                    {
                        shouldAnimate = false;
                    }
                    else
                    {
                        EarnPopup.Create(CurrencyType.Unknown, e.Amount, m_ico.gameObject.transform.position);
                    }
                }

                if (shouldAnimate)
                {
                    // Icon grows to 1.3 in 0.1s and shrinks back to 1 in 0.2s.
                    DOTween.Sequence()
                        .Append(m_ico.transform.DOScale(1.3f, 0.10f))
                        .Append(m_ico.transform.DOScale(1.0f, 0.20f));
                }
            }

        }

        // Runs for any widget whose name is a prefix of the looked-up mission's name. Score starts
        // its sound wait at once, while Build and Collect add 0.3s first. Other names reach the
        // throw.
        if (mission != null && mission.Name.StartsWith(m_missionName.ToString()))
        {
            string str = mission.Name;
            if (str.StartsWith(MissionName.Score.ToString()))
            {
                UpdateProgressBar(mission.CurrentValue, mission.TargetValue, true);
            }
            else if (str.StartsWith(MissionName.Build.ToString()))
            {
                UpdateProgressBar(mission.CurrentValue, mission.TargetValue, true, 0.3f);
            }
            else if (str.StartsWith(MissionName.Collect.ToString()))
            {
                UpdateProgressBar(mission.CurrentValue, mission.TargetValue, true, 0.3f);
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }

        }
    }

    private void OnMissionUpdatedEvent(MissionUpdatedEvent e)
    {
        Mission mission = GameManager.Instance.MissionController.GetMission(e.MissionName);

        // Acts only on the MovesLimit widget: the name must start with this widget's name and also
        // equal MovesLimit exactly.
        if (mission != null && mission.Name.StartsWith(m_missionName.ToString())
            && mission.Name == MissionName.MovesLimit.ToString())
        {
            // Update Text and Bulb moves if needed
            UpdateText(e.CurrentValue.ToString());
            // Blinks only when the event marks it enabled.
            BulbMoveLimit(e.IsEnabled);
        }
    }

    private void StartAutoCollect(float delay = 0)
    {
        DOTween.Sequence()
            .AppendInterval(delay)
            .AppendCallback(() =>
            {
                EventDispatcher.Instance.Raise(new AutocollectAllResourecesEvent());
            })
            .AppendCallback(() =>
            {
                StartDialogLevelCompleted(1.3f);
                DOTween.Sequence()
                    .InsertCallback(2.0f, () =>
                    {
                    });
            });
    }
    /// <summary>
    /// After the delay, raises the level-completed dialog event with the rewards saved from the
    /// moves event.
    /// </summary>
    private void StartDialogLevelCompleted(float delay)
    {
        DOTween.Sequence()
            .AppendInterval(delay)
            .AppendCallback(() =>
            {
                EventDispatcher.Instance.Raise(new LevelCompletedShowDialogEvent() { Rewards = m_rewardsTempList });
            });
    }

    /// <summary>
    /// Sets the starting state without animation. MovesLimit shows only the remaining count, while
    /// the others show current/target, a bar and, except Score, an icon.
    /// </summary>
    void Initialize()
    {
        Mission mission = GameManager.Instance.MissionController.GetMission(m_missionName.ToString());
        switch (m_missionName)
        {
            case MissionName.Score:
                {
                    UpdateProgressBar(mission.CurrentValue, mission.TargetValue, false);
                    UpdateText(CreateTextForProgressbar(mission.CurrentValue, mission.TargetValue));
                }
                break;
            case MissionName.Build:
                {
                    UpdateProgressBar(mission.CurrentValue, mission.TargetValue, false);
                    UpdateText(CreateTextForProgressbar(mission.CurrentValue, mission.TargetValue));
                    UpdateIcon();
                }
                break;
            case MissionName.MovesLimit:
                {
                    UpdateText(mission.CurrentValue.ToString());
                }
                break;
            case MissionName.Collect:
                {
                    UpdateProgressBar(mission.CurrentValue, mission.TargetValue, false);
                    UpdateText(CreateTextForProgressbar(mission.CurrentValue, mission.TargetValue));
                    UpdateIcon();
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Counts the text up from m_prevCurrentValue to rewardValue in timed ticks. From 0 to 50:
    /// prevValueStepbyStep is 1, so percentage is 100/50 = 2, step is ceil(50/2) = 25 and paus is
    /// 0.06*25/50 = 0.03s, giving the ticks 25 and then 50. From 40 to 50: percentage is 4000/50 =
    /// 80, step is ceil(0.625) = 1 and paus is 2.4/50 = 0.048s, giving ten ticks.
    /// </summary>
    private void UpdateTextDataWithAnimation(int rewardValue, int targetValue, float startDelay = 0)
    {
        // Calc step for data text animation
        UnityAction callbUpdate = null;
        int value = 0;
        int prevValue = m_prevCurrentValue;
        float step = 0;
        float paus = 0;
        float Amount = rewardValue;
        // When rewardValue is 0 or less, step and paus stay 0, so the first tick prints the final
        // text only if prevValue has already reached it.
        if (rewardValue > 0)
        {
            int prevValueStepbyStep = prevValue == 0 ? 1 : prevValue;
            float persentageOfAmmount = (prevValueStepbyStep * 100) / Amount;
            float paus001value = persentageOfAmmount * 0.03f;
            step = (int)Math.Ceiling(Amount / persentageOfAmmount);
            paus = (paus001value * step) / Amount;
        }

        // lambda method for cycle
        callbUpdate = () =>
        {
            if (prevValue < 0) return;

            prevValue += (int)Math.Ceiling(step);
            value = prevValue;
            prevValue = value;

            // Reaching or passing the amount prints the exact final value and ends the chain, so
            // any overshoot from Ceiling is never shown.
            if (prevValue >= Amount)
            {
                UpdateText(CreateTextForProgressbar(rewardValue, targetValue));
                return;
            }

            UpdateText(CreateTextForProgressbar(value, targetValue));
            // Each tick schedules the next one after paus seconds by calling the same lambda
            // again.
            DOTween.Sequence().AppendInterval(paus)
                .AppendCallback(() =>
                {
                    if (callbUpdate != null)
                    {
                        callbUpdate();
                    }
                });
        };

        DOTween.Sequence().AppendInterval(startDelay).AppendCallback(callbUpdate.Invoke);
        // The text shows value 0 at once, until the delayed first tick replaces it.
        UpdateText(CreateTextForProgressbar(value, targetValue));
    }


    void UpdateProgressBar(int currentValue, int targetValue, bool animated, float delay = 0)
    {
        // Fraction of the bar to fill, for example 12 of 30 gives 0.4.
        float finalValue = (float) currentValue / (float) targetValue;
        // The sound is played only when the mission was incomplete before this call and is
        // complete after it, so it sounds once.
        bool playSound = !m_isMissionCompleted;
        m_isMissionCompleted = currentValue >= targetValue;

        if (!m_isMissionCompleted)
        {
            playSound = false;
        }

        if (!animated)
        {
            // The unanimated path snaps fill and text and never shows the done marks.
            m_progressBar.fillAmount = finalValue;
            UpdateText(CreateTextForProgressbar(currentValue, targetValue));
        }
        else
        {

            float barTime = 0.5f;

            // The first callback starts the count-up and a 0.5s fill followed by ShowDone. After
            // the delay, another 0.25s wait leads to the sound. With delay 0 the sound comes
            // mid-fill; with 0.3 it comes at 0.55s, after the fill has ended.
            var sequence = DOTween.Sequence()
                .AppendCallback(() =>
                {
                    // For animating TEXT
                    UpdateTextDataWithAnimation(currentValue, targetValue);

                    // Updated only after UpdateTextDataWithAnimation has copied the old value into
                    // its own local, so the count-up starts from the previous value.
                    m_prevCurrentValue = currentValue;
                    DOTween.Sequence().SetId(ANIMATION_ID_PROGRESSBAR)
                        .Append(DOTween.To(() => m_progressBar.fillAmount, x => m_progressBar.fillAmount = x, finalValue,
                            barTime))
                        .AppendCallback(() =>
                        {
                            // The done animation waits until the fill tween has completed.
                            if (m_isMissionCompleted && !m_isDoneShowed)
                            {
                                ShowDone();
                            }
                        });
                })
                .AppendInterval(delay)
                .AppendCallback(() =>
                {
                    DOTween.Sequence().AppendInterval(barTime / 2f).SetId(ANIMATION_ID_PROGRESSBAR)
                        .AppendCallback(() =>
                        {
                            if (playSound)
                            {
                                GameSoundManager.PlayTargetCompleteEffect();
                            }
                        });
                });
            // Tagging the outer sequence too keeps IsMissionCompletedAndAnimationFinished false
            // across the delay.
            sequence.SetId(ANIMATION_ID_PROGRESSBAR);
        }
    }

    void HideDone()
    {
        if (m_doneCheckmark != null)
        {
            // Alpha 0 hides the image while keeping it in place for the later fade.
            m_doneCheckmark.color = new Color(1, 1, 1, 0);
        }

        if (m_doneGreenBar != null)
        {
            m_doneGreenBar.color = new Color(1, 1, 1, 0);
        }
    }

    void ShowDone()
    {
        // If either image is missing, it returns before setting the flag, so every later call
        // returns the same way.
        if (m_isDoneShowed) return;

        if (m_doneGreenBar == null || m_doneCheckmark == null) return;
        m_isDoneShowed = true;

        // This id-tagged 0.3s interval keeps the completion property false a little longer.
        DOTween.Sequence().SetId(ANIMATION_ID_PROGRESSBAR).AppendInterval(.3f).AppendCallback(() =>
        {
        });

        DOTween.Sequence().AppendCallback(() =>
            {
                // change bar
                m_doneCheckmark.DOColor(new Color(1, 1, 1, 1), .3f);
                // Checkmark fades in over 0.3s, starting from half scale.
                m_doneCheckmark.transform.localScale = Vector3.one * 0.5f;
                DOTween.Sequence()
                    .AppendCallback(() =>
                    {
                        // create particle
                        GameObject go = ResourcesManager.Instance.Load<GameObject>(@"GameBoard/checkmark");
                        // The spawned effect is parented to the checkmark's parent and placed at
                        // the checkmark's local position.
                        GameObject newobj = GameObject.Instantiate(go);
                        newobj.transform.parent = m_doneCheckmark.transform.parent;
                        newobj.transform.localPosition = m_doneCheckmark.transform.localPosition;
                    })
                    .Append(m_doneCheckmark.transform.DOScale(Vector3.one*0.5f, 0.1f).SetEase(Ease.OutCubic))
                    .Append(m_doneCheckmark.transform.DOScale(Vector3.one*2.5f, 0.1f).SetEase(Ease.OutExpo))
                    .Append(m_doneCheckmark.transform.DOScale(Vector3.one*1f, 0.1f).SetEase(Ease.OutCubic))
                    .Append(m_doneCheckmark.transform.DOScale(Vector3.one*1.7f, 0.1f).SetEase(Ease.OutExpo))
                    .Append(m_doneCheckmark.transform.DOScale(Vector3.one*1f, 0.1f).SetEase(Ease.OutCubic))
                    .Append(m_doneGreenBar.DOColor(new Color(1, 1, 1, 1), .3f));
            }
        );
    }

    void UpdateText(string value)
    {
        // for UI Text
        Logger.Assert(m_text != null, "TargetUIObject::UpdateProgressBar - m_text == null");
        // All text changes in this class go through this assignment.
        m_text.text = value;
    }

    /// <summary>
    /// Анимация колбы, увеличение звездочки и создания летящей конфетки тригера 
    /// </summary>
    private void BulbToTextAndCreateBonus(BonusForMovesLimitCounterDef def, LevelCompleted dialog)
    {
        // Для создания бонуса
        DOTween.Sequence()
            .AppendInterval(0.055f)
            .AppendCallback(() =>
            {
                // The bonus appears after 0.055s with the motion particle attached at its origin;
                // meanwhile the text pops to 1.6 in 0.1s and back in 0.05s.
                Bonus bonus = Bonus.CreateBonusForMovesLimtCounter(def, dialog);
                var mtParticle = Instantiate(m_motionParticle);
                mtParticle.transform.SetParent(bonus.transform);
                mtParticle.transform.localPosition = Vector3.zero;
                mtParticle.name = "extraMove";
            });

        // Для эффекта зуммаута/наута текста
        DOTween.Sequence()
            .Append(m_text.transform.DOScale(1.6f, 0.10f))
            .Append(m_text.transform.DOScale(1f, 0.05f));
    }

    void UpdateIcon()
    {
        // The Build icon parses the part of the mission name after "Build_" as a PieceType to get
        // the piece texture.
        if (m_missionName.ToString().StartsWith(MissionName.Build.ToString()))
        {
            Logger.Assert(m_ico != null, "TargetUIObject::UpdateProgressBar - m_ico == null");
            ImageLoader loader = m_ico.GetComponent<ImageLoader>();
            Mission mission = GameManager.Instance.MissionController.GetMission(m_missionName.ToString());

            string state = mission.Name.Replace("Build_", string.Empty);
            var type = EnumUtils.ParseEnum<PieceType>(state);

            loader.TexturePath = Piece.GetTextureGameObjectOfType(type);
            m_ico.name = "MissionTargetIco_Build";
        }
        else if (m_missionName.ToString().StartsWith(MissionName.Collect.ToString()))
        {
            ImageLoader loader = m_ico.GetComponent<ImageLoader>();
            Mission mission = GameManager.Instance.MissionController.GetMission(m_missionName.ToString());

            // Same scheme with "Collect_" and CurrencyType; the parsed name is also appended to
            // the icon object's name.
            string state = mission.Name.Replace("Collect_", string.Empty);
            var type = EnumUtils.ParseEnum<CurrencyType>(state);

            loader.TexturePath = Bonus.GetTexturePathByType(type);
            m_ico.name = "ResourcesItem" + type;
        }
        else if (m_missionName.ToString().Equals(MissionName.Score.ToString()))
        {
            // Score keeps its existing image and is only renamed.
            m_ico.name = "MissionTargetIco_Score";
        }
    }

    string CreateTextForProgressbar(int currentValue, int targetValue)
    {
        string data = string.Empty;
        // Produces text such as "12/30".
        data = string.Format("{0}/{1}", currentValue, targetValue);
        return data;
    }

    /// <summary>
    /// Моргание колбы и инфо по кол-ву ходов
    /// (Срабатывает проверка при обновлении миссии (MovesLimit mission))
    /// </summary>
    /// <param name="isActive"></param>
    private void BulbMoveLimit(bool isActive)
    {
        // Ignored when disabled or while a blink is running.
        if (!isActive || m_isBulbInProgress) return;

        m_isBulbInProgress = true;
        // Each pass turns the text red instantly, scales it to 1.6 over 0.15s and back over 0.25s,
        // then resets it to white; two loops take 0.8s. The callback runs at the end of each loop,
        // so a new blink can be accepted after the first 0.4s.
        DOTween.Sequence()
            .Append(m_text.DOColor(new Color(1, 0f, 0, 1), 0.0f))
            .Append(m_text.transform.DOScale(1.6f, 0.15f))
            .Append(m_text.transform.DOScale(1f, 0.25f))
            .Append(m_text.DOColor(new Color(1, 1, 1, 1), 0.0f))
            .AppendCallback(() =>
            {
                m_isBulbInProgress = false;
            }
            )
            .SetLoops(2);
    }
}
