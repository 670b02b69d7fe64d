/*
 * Shows one of four indicator objects for the sync status: loading, data available, error, or a
 * brief ok flash when there is no data. Start subscribes to status-change events, starts an
 * endless spin on the loading object and applies the current status; OnDestroy unsubscribes and
 * kills the spin. Nothing is shown while the user is not logged in. The two click handlers show
 * the last sync error or open the sync dialog.
 */
using Social;
using Sellevo.Core;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SyncButton : MonoBehaviour
{
    [SerializeField] private GameObject m_available;
    [SerializeField] private GameObject m_error;
    [SerializeField] private GameObject m_loading;
    [SerializeField] private GameObject m_ok;
    private object ANIM_ROTATION_ID = UniqueAnimationId.Get();
    private object ANIM_OK_ID = UniqueAnimationId.Get();

    /// <summary>
    /// Last status handled, so repeats are ignored; it starts at the enum's default, so a first
    /// status equal to that default shows nothing.
    /// </summary>
    private Social.SyncStatus m_currentStatus;

    void Start()
    {
        EventDispatcher.Instance.AddListener<SyncStatusChangedEvent>(OnSyncStatusChangedEvent);
        m_loading.transform.DORotate(new Vector3(0, 0, -360), 1f, RotateMode.FastBeyond360)
            .SetId(ANIM_ROTATION_ID).SetLoops(int.MaxValue);
        HideAllButtons();
        UpdateButtonsState(SyncController.Instance.GetSyncStatus());
    }

    void OnDestroy()
    {
        DOTween.Kill(ANIM_ROTATION_ID);
        EventDispatcher.Instance.RemoveListener<SyncStatusChangedEvent>(OnSyncStatusChangedEvent);
    }

    private void OnSyncStatusChangedEvent(SyncStatusChangedEvent e)
    {
        UpdateButtonsState(e.SyncStatus);
    }

    private void UpdateButtonsState(SyncStatus syncStatus)
    {
        if (m_currentStatus == syncStatus) return;
        m_currentStatus = syncStatus;
        HideAllButtons();
        // The status is recorded before this check, so a later login shows nothing until the
        // status changes again.
        if (!SocialController.Instance.IsUserLoggedIn) return;

        switch (syncStatus)
        {
            case SyncStatus.Loading: m_loading.SetActive(true); break;
            case SyncStatus.NoData: ShowOk(); break;
            case SyncStatus.DataAvailable: m_available.SetActive(true); break;
            case SyncStatus.Error: ShowError(); break;
        }
    }

    private void ShowError()
    {
        m_error.SetActive(true);
    }

    private void ShowOk()
    {
        // Kills a running ok animation so a new NoData status restarts the fade instead of
        // overlapping it.
        DOTween.Kill(ANIM_OK_ID);
        m_ok.SetActive(true);
        var ok = m_ok.GetComponent<Image>();
        ok.color = new Color(1f, 1f, 1f, 0f);
        // Fades in over 0.5 s, holds 1 s, fades out over 0.5 s, then hides the object.
        DOTween.Sequence().SetId(ANIM_OK_ID)
            .Append(ok.DOColor(new Color(1, 1, 1, 1), 0.5f))
            .AppendInterval(1)
            .Append(ok.DOColor(new Color(1, 1, 1, 0), 0.5f))
            .AppendCallback(() =>
            {
                m_ok.SetActive(false);
            });
    }

    private void HideAllButtons()
    {
        m_available.SetActive(false);
        m_error.SetActive(false);
        m_loading.SetActive(false);
        m_ok.SetActive(false);
    }

    public void OnErrorClick()
    {
        Sellevo.Core.Logger.Log("OnErrorClick");
        string err = SyncController.Instance.LastError;
        // Nothing is shown when no error text is stored.
        if (!string.IsNullOrEmpty(err))
        {
            StandardDialogsFactory.ShowError(Localizator.Instance.Get(err));
        }
    }

    public void OnAvailableClick()
    {
        Sellevo.Core.Logger.Log("OnAvailableClick");
        ShowDialogSync();
    }

    private void ShowDialogSync()
    {
        var def = new DialogSyncDef
        {
            PendingProgress = Social.SyncController.Instance.PendingProgress,
            SceneToLoadOnCloudSync = Scenes.Map,
            SceneToLoadOnLocalSync = Scenes.Unknown,
            SceneToLoadOnCancel = Scenes.Unknown,
        };
        DialogSync.CreateAndShow(def);
    }
}
