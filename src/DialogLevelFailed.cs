/*
 * Dialog shown when a level is failed or when the player exits to the map; CreateAndShow's isExit
 * flag picks the texts, icon and button behaviour. Both buttons send level-failed analytics. The
 * orange button leaves for the map only in the exit case, and the blue button restarts through
 * CheckNeedRefill, which either opens the life shop or reloads the scene. In the failed case,
 * closing the dialog sends analytics and the end-of-hide callback loads the map. Restart removes
 * that callback first. Life handling uses LifeController's lock, unlock and consume calls, keyed
 * on whether any moves were made.
 */
using DG.Tweening;
using I2.Loc;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;

public class DialogLevelFailed : DialogGeneric2
{
    [SerializeField]
    [Header("Properties DialogLevelFailed")]
    private GameObject m_icon;

    [SerializeField]
    private Text m_secondTitle;

    [SerializeField]
    private Text m_message;

    /// <summary>
    /// These setters return this so they chain after AddTitle in CreateAndShow.
    /// </summary>
    public DialogLevelFailed SetSecondTitle(string text)
    {
        m_secondTitle.text = text;
        return this;
    }

    public DialogLevelFailed SetMessage(string messageText)
    {
        m_message.text = messageText;
        return this;
    }

    public DialogLevelFailed EnableIcon(bool isEnable)
    {
        m_icon.SetActive(isEnable);
        return this;
    }

    /// <summary>
    /// With zero moves the locked life is unlocked before going to the map; after any move no life
    /// call is made here.
    /// </summary>
    private void ExitOnOkClick()
    {
        if (GameManager.Instance.Moves == 0)
        {
            LifeController.Instance.UnlockLife();
        }
        
        ScenesManager.Instance.LoadScene(Scenes.Map);
    }

    private void FailedOnCancelClick()
    {
        Logger.Log("ShowLevelFailedDialog mapButton btn");
        ScenesManager.Instance.LoadScene(Scenes.Map);
    }
    
    /// <summary>
    /// Zero moves first unlocks the locked life. If lives are at or below zero and the level Id is
    /// not "0", the life shop opens with isMapLoad. Otherwise, for any level but "0", the locked
    /// life is consumed and a new one locked. The scene then reloads after 0.3 s while a scene
    /// transition event is raised at once. Level "0" skips all life accounting.
    /// </summary>
    private void CheckNeedRefill(bool isMapLoad = false)
    {
        if (GameManager.Instance.Moves == 0)
        {
            LifeController.Instance.UnlockLife();
        }
        
        if (LifeController.Instance.CurrentLivesCount <= 0 && GameManager.Instance.CurrentLevel.Id != "0")
        {
            DialogShop.CreateAndShow(ShopType.Life, isMapLoad);
        }
        else
        {
            if ( GameManager.Instance.CurrentLevel.Id != "0" )
            {
                LifeController.Instance.ConsumeLockedLife();
                LifeController.Instance.LockLife();
            }     
            DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() => ScenesManager.Instance.ReloadCurrentScene());
            EventDispatcher.Instance.Raise(new StartSceneTransitionEvent() { State = SceneTransitionState.Showed, Animated = true });
        }
    }

    /// <summary>
    /// Sets the abandon flag on GameManager, then sends level-failed and tap-drag analytics for the
    /// current level and stage.
    /// </summary>
    public void SendAnalyticsEvents(bool isAbandon)
    {
        GameManager.Instance.IsAbandonLevel = isAbandon;
        AnalyticsEvents.SendLevelFailed(GameManager.Instance.CurrentLevel, GameManager.Instance.CurrentStage);
        AnalyticsEvents.SendTapDragEvent(GameManager.Instance.CurrentLevel, GameManager.Instance.CurrentStage, false);
    }

    public static DialogLevelFailed CreateAndShow(bool isExit)
    {
        GameObject dialog = CreateCanvasAndCreateDialog("Dialogs/DialogLevelFailed");
        DialogLevelFailed dialogScrip = dialog.GetComponentInChildren<DialogLevelFailed>();

        string levelName = LevelUtils.GetUserFriendlyLevelName(GameManager.Instance.CurrentLevel.Id, GameManager.Instance.CurrentStage);
        // Exit with zero moves uses messageFree and exit after moves uses messageFine. A failure
        // with fewer than one life uses the OutOfLives format, otherwise the Restart format, each
        // filled with the friendly level name.
        string messageText = isExit ? Localizator.Instance.Get(GameManager.Instance.Moves == 0 ? "exitToMap.dialog.messageFree" : "exitToMap.dialog.messageFine") : string.Format(Localizator.Instance.Get("levelFailed.dialog.message" + (LifeController.Instance.CurrentLivesCount < 1 ? "FormatOutOfLives" : "FormatRestart")), levelName);
        
        dialogScrip.AddTitle(Localizator.Instance.Get(isExit ? "exitToMap.dialog.title" : "levelFailed.dialog.title"))
                   .SetSecondTitle(Localizator.Instance.Get(isExit ? "exitToMap.dialog.secondTitle" : "levelFailed.dialog.secondTitle"))
                   .EnableIcon(GameManager.Instance.Moves != 0)
                   .SetMessage(messageText);

        dialogScrip.AddButton(new DialogButtonDef()
        {
            ButtonType = DialogButtonType.Orange,
            Text = Localizator.Instance.Get("levelFailed.dialog.mapButton")
        }, () =>
        {
            // In the failed case this button only sends analytics; the map load is left to the
            // EndHideAnimation callback registered below.
            dialogScrip.SendAnalyticsEvents(isExit);
            if (!isExit)
                return;
            
            dialogScrip.ExitOnOkClick();
        }, false)
                  .AddButton(new DialogButtonDef()
                                     {
                                         ButtonType = DialogButtonType.Blue,
                                         Text = Localizator.Instance.Get("levelFailed.dialog.restartButton")
                                     },
                             () =>
                             {
                                 if (!isExit)
                                 {
                                     // Dropping the EndHideAnimation callbacks keeps the
                                     // failed-case map load from firing when this dialog hides
                                     // during a restart.
                                     dialogScrip.RemoveAllCallbackAnEvent(DialogState.EndHideAnimation);
                                 }
                                 GameManager.Instance.IsRestartLevel = true;
                                 dialogScrip.SendAnalyticsEvents(isExit);
                                 // The opposite of isExit is passed as isMapLoad for the life
                                 // shop.
                                 dialogScrip.CheckNeedRefill(!isExit);
                             }, false)
                          .AddCallbackOnCloseButton(()=>
                          {
                              // The exit case sends no analytics when closed.
                              if (isExit)
                                  return;
                              
                              dialogScrip.SendAnalyticsEvents(false);
                          }).AddCallbackOnEvent(DialogState.EndHideAnimation, () =>
                          {
                              if (isExit)
                                  return;
                              
                              dialogScrip.FailedOnCancelClick();
                          });
        return dialogScrip;
    }
}
