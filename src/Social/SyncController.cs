/*
 * Keeps the player's progress in step with a backend cloud store. Lifecycle hooks (login, start,
 * foreground, background, scene change, purchase, important events and the two sync choices)
 * choose between Check, which downloads and compares the cloud copy, and Send, which uploads the
 * local config. Two flags carry outcomes between calls: m_flagRequestCompleted marks that a check
 * got an answer, and m_flagLocalValid marks that local data may be uploaded without force. Every
 * status change is broadcast as a SyncStatusChangedEvent, and cloud data that differs from local
 * is kept in PendingProgress for the caller to apply.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using Config;
using UnityEngine;
using Sellevo.Core;
using Sellevo.Core.SimpleJSON;
using Logger = Sellevo.Core.Logger;

namespace Social
{
    public class SyncStatusChangedEvent : GameEvent
    {
        public SyncStatus SyncStatus;
    }

    /// <summary>
    /// A cloud copy waiting for a decision: the config text, plus the server timestamp turned from
    /// seconds into a TimeSpan. The TimeSpan is Zero when the timestamp is absent or not an
    /// integer.
    /// </summary>
    public class PendingProgress
    {
        public string ConfigText;
        public TimeSpan TimeSpan = TimeSpan.Zero;
    }

    public class SyncController
    {
        /// <summary>
        /// True when local progress may go up without force. It is set after a Same or Empty check,
        /// a successful upload, a purchase or a sync choice. It is cleared by an Available check,
        /// an upload conflict, logout and a return to the foreground.
        /// </summary>
        bool m_flagLocalValid;
        /// <summary>
        /// True once a check returned Same, Empty or Available. While it is set, Check returns
        /// early, and background and important events upload instead of checking. It is cleared by
        /// a failed check, logout and a return to the foreground.
        /// </summary>
        bool m_flagRequestCompleted;
        private PendingProgress m_pendingProgress;
        /// <summary>
        /// Guards only non-forced sends. It is set before the upload starts and cleared first thing
        /// in its callback.
        /// </summary>
        private bool m_isSendInProgress;
        
        /// <summary>
        /// Whole seconds read from MainConfig and compared against TimeSpan.TotalSeconds.
        /// </summary>
        readonly float MIN_DELAY_BEETWEEN_UPLOADS;
        readonly float MIN_DELAY_BEETWEEN_DOWNLOADS;
        readonly float MIN_DELAY_BEFORE_CHECK_ON_GO_TO_FOREGROUND;
        
        /// <summary>
        /// MinValue lets the first upload and the first download pass the delay checks.
        /// </summary>
        DateTime m_lastUploadTime = DateTime.MinValue;
        DateTime m_lastDownloadTime = DateTime.MinValue;
        DateTime m_lastCheckAfterGoToForeground = DateTime.MinValue;
        
        SyncStatus m_syncStatus;
        private string m_lastError;

        /// <summary>
        /// The three delays are read once, so changes to MainConfig after the first Instance access
        /// do not affect them.
        /// </summary>
        SyncController()
        {
            LeakWatcher.Instance.Ctor(this);
            
            MIN_DELAY_BEETWEEN_UPLOADS = ConfigsCache.Instance.GetConfigData("MainConfig").GetValue<int>("SyncSettings/MinDelayBeetweenUploads");
            MIN_DELAY_BEETWEEN_DOWNLOADS = ConfigsCache.Instance.GetConfigData("MainConfig").GetValue<int>("SyncSettings/MinDelayBeetweenDownloads");
            MIN_DELAY_BEFORE_CHECK_ON_GO_TO_FOREGROUND = ConfigsCache.Instance.GetConfigData("MainConfig").GetValue<int>("SyncSettings/MinDelayBeforeCheckOnForeground");
        }
        
        public PendingProgress PendingProgress
        {
            get { return m_pendingProgress; }
        }
        
        /// <summary>
        /// Raises the event on every call, even when the status is unchanged.
        /// </summary>
        private void ChangeSyncStatus(SyncStatus syncStatus)
        {
            m_syncStatus = syncStatus;
            var @event = new SyncStatusChangedEvent();
            @event.SyncStatus = m_syncStatus;
            EventDispatcher.Instance.Raise(@event);
        }

        public SyncStatus GetSyncStatus()
        {
            return m_syncStatus;
        }
        
        #region Singelton

        static SyncController s_instance;

        ~SyncController()
        {
            LeakWatcher.Instance.Dtor(this);
        }

        public static SyncController Instance
        {
            get
            {
                if (s_instance != null)
                    return s_instance;

                s_instance = new SyncController();
                s_instance.Init();

                return s_instance;
            }
        }

        #endregion

        /// <summary>
        /// A message key for the last download problem, or null after a download whose response
        /// parsed. Upload results do not change it.
        /// </summary>
        public string LastError
        {
            get { return m_lastError; }
        }

        void Init()
        {
        }

        void DownloadProgress(DownloadProgressCallback callback)
        {
            Logger.Log("SyncController: DownloadProgress...");

            Logger.Assert(callback != null, "callback == null!");

            var pendingProgress = new PendingProgress();

                // Cancel by !User.Logged
            bool needToCancel = true;
            
            // The delay is checked before login. For example, with a 60-second minimum, a second
            // call 20 seconds after the last request is cancelled even if the user is logged in.
            if ((DateTime.UtcNow - m_lastDownloadTime).TotalSeconds < MIN_DELAY_BEETWEEN_DOWNLOADS)
            {
                    Logger.Log("SyncController: Cancelled by MIN_DELAY_AFTER_LAST_DOWNLOAD");
            }
            else if (!SocialController.Instance.IsUserLoggedIn)
            {
                Logger.Log("SyncController: User not logged in. Cancelled!");
            }
            else
            {
                needToCancel = false;
            }

            if (needToCancel)
            {
                // Cancellation calls back at once with an empty PendingProgress, before any
                // network call.
                callback(SyncControllerDownloadRequestStatus.Cancelled, pendingProgress);
                return;
            }

            // Stamped when the request starts, so failed requests also count against the download
            // delay.
            m_lastDownloadTime = DateTime.UtcNow;

            var postData = new Dictionary<string, string>
            {
                { "install_id", UserManager.Instance.GetValue("InstallId", string.Empty) },
                { "key", "progress" }
            };

            NetworkUtils.Instance.PostToBackend("cloud-string/get", postData, result =>
            {
                if (result.IsOk)
                {
                    try
                    {
                        var status = result.ResultAsJson["status"];

                        // Responses are sorted by the JSON status string. Any status not listed
                        // raises an exception, which the catch below reports as Fail.
                        switch ((string)status)
                        {
                            case "ok empty":
                                callback(SyncControllerDownloadRequestStatus.Empty, pendingProgress);
                                break;
                            case "ok same":
                                callback(SyncControllerDownloadRequestStatus.Same, pendingProgress);
                                break;
                            case "ok available":
                                // Only Available carries data; the other outcomes pass the empty
                                // PendingProgress created above.
                                FillPendingProcessFromResponse(result, ref pendingProgress);
                                callback(SyncControllerDownloadRequestStatus.Available, pendingProgress);
                                break;
                            default:
                                throw new IndexOutOfRangeException();
                        }

                        // Cleared only when the response parsed and the callback returned without
                        // throwing.
                        m_lastError = null;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("SyncController: Error: " + ex.GetType() + " " + ex.Message);
                        callback(SyncControllerDownloadRequestStatus.Fail, pendingProgress);
                        // A parse failure and an unknown status share this key, which differs from
                        // the network error key used below.
                        m_lastError = "sync.error.wrong.server.response";
                    }
                }
                else
                {
                    if (result.IsConnectionError)
                    {
                        Logger.Log("SyncController: Connection error");
                        callback(SyncControllerDownloadRequestStatus.Fail, pendingProgress);
                        m_lastError = "common.network.error.message";
                    }
                    else
                    {
                        Logger.Log("SyncController: Error: " + result.ErrorAsText);
                        callback(SyncControllerDownloadRequestStatus.Fail, pendingProgress);
                        m_lastError = "common.network.error.message";
                    }
                }
            }, 30);
        }

        /// <summary>
        /// Fills the given PendingProgress from the response's data and timestamp fields. Example:
        /// timestamp "3600" gives a TimeSpan of one hour, while a missing or non-integer timestamp
        /// leaves Zero. Empty data throws after the timestamp may already have been written, and
        /// both callers catch that and report Fail.
        /// </summary>
        private static void FillPendingProcessFromResponse(BackendResponse result, ref PendingProgress pendingProgress)
        {
            var data = result.ResultAsJson["data"];
            var timestamp = result.ResultAsJson["timestamp"];

            int t;
            TimeSpan ts = TimeSpan.Zero;

            if (int.TryParse(timestamp, out t))
            {
                ts = TimeSpan.FromSeconds(t);
                pendingProgress.TimeSpan = ts;
            }

            if (string.IsNullOrEmpty(data))
            {
                throw new Exception("'conflict' status recieved but config data is empty.");
            }

            pendingProgress.ConfigText = data;
        }

        void UploadProgress(bool force, UploadProgressCallback callback)
        {
            Logger.Log("SyncController: UploadProgress...");

            Logger.Assert(callback != null, "callback == null!");

            var pendingProgress = new PendingProgress();
            
            // Cancel if !force && !user logged in or !needToUpload
            bool needToCancel = true;
            // A forced upload skips both the delay check and the login check; needToCancel then
            // stays true but is ignored by the test below.
            if (!force)
            {
                if ((DateTime.UtcNow - m_lastUploadTime).TotalSeconds < MIN_DELAY_BEETWEEN_UPLOADS)
                {
                    Logger.Log("SyncController: Cancelled by MIN_DELAY_AFTER_LAST_UPLOAD");
                }
                else if (!SocialController.Instance.IsUserLoggedIn)
                {
                    Logger.Log("SyncController: User not logged in. Cancelled!");
                }
                else
                {
                    needToCancel = false;
                }
            }

            if (needToCancel && !force)
            {
                callback(SyncControllerUploadRequestStatus.Cancelled, pendingProgress);
                return;
            }

            var postData = new Dictionary<string, string>
            {
                { "install_id", UserManager.Instance.GetValue("InstallId", string.Empty) },
                { "key", "progress" },
                { "force", force.ToString().ToLower() }
            };

            // Stamped before sending, even for forced uploads, so a forced upload also delays the
            // next regular one.
            m_lastUploadTime = DateTime.UtcNow;
            
            string data;
            // The whole local user config is serialized under a "config" root and sent along with
            // the install id, key and force fields.
            data = UserManager.Instance.Serialize("config");

            NetworkUtils.Instance.RequestToBackend("cloud-string/set", data, postData, result =>
            {
                if (result.IsOk)
                {
                    try
                    {
                        var status = result.ResultAsJson["status"];
                        SyncControllerUploadRequestStatus requestStatus;

                        // Created and updated both count as Ok. Conflict means the server holds a
                        // different copy, which comes back in the response. Any other status is
                        // Fail without an exception.
                        switch ((string)status)
                        {
                            case "ok created":
                            case "ok updated":
                                requestStatus = SyncControllerUploadRequestStatus.Ok;
                                break;
                            case "conflict":
                                requestStatus = SyncControllerUploadRequestStatus.Conflict;
                                FillPendingProcessFromResponse(result, ref pendingProgress);
                                break;
                            default:
                                requestStatus = SyncControllerUploadRequestStatus.Fail;
                                break;
                        }

                        callback(requestStatus, pendingProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("SyncController: UploadProgress Error: " + ex.GetType() + " " + ex.Message);
                        callback(SyncControllerUploadRequestStatus.Fail, pendingProgress);
                    }
                }
                else
                {
                    if (result.IsConnectionError)
                    {
                        Logger.Log("SyncController: UploadProgress Connection error");
                        callback(SyncControllerUploadRequestStatus.Fail, pendingProgress);
                    }
                    else
                    {
                        Logger.Log("SyncController: UploadProgress Error: " + result.ErrorAsText);
                        callback(SyncControllerUploadRequestStatus.Fail, pendingProgress);
                    }
                }
            }, 30, HTTPMethods.Post);
        }

        /// <summary>
        /// Runs the download check. The null-controller and login guards set NoData, while an
        /// already completed check returns early and leaves the status as it was.
        /// </summary>
        void Check()
        {
            if (SocialController.Instance == null)
            {
                Logger.Log("SyncController: Check cancelled by SocialController.Instance == null");
                ChangeSyncStatus(SyncStatus.NoData);
                return;
            }
            if (!SocialController.Instance.IsUserLoggedIn)
            {
                Logger.Log("SyncController: Check cancelled by !IsUserLoggedIn");
                ChangeSyncStatus(SyncStatus.NoData);
                return;
            }
            if (m_flagRequestCompleted)
            {
                Logger.Log("SyncController: Check cancelled by m_flagRequestCompleted");
                return;
            }

            Logger.Log("SyncController: Check()");
            ChangeSyncStatus(SyncStatus.Loading);
            
            DownloadProgress((status, pendingProgress) =>
            {
                Logger.Log("SyncController: DownloadProgress completed: " + status);

                switch (status)
                {
                    // Same or Empty means there is nothing to pull, so local data becomes the
                    // valid copy and later events may upload.
                    case SyncControllerDownloadRequestStatus.Same:
                    case SyncControllerDownloadRequestStatus.Empty:
                        Logger.Log("SyncController: Nothing to update");
                        m_pendingProgress = null;
                        m_flagLocalValid = true;
                        m_flagRequestCompleted = true;
                        ChangeSyncStatus(SyncStatus.NoData);
                        break;
                    // The cloud data differs. It is kept for the caller, and regular uploads stay
                    // blocked until something sets m_flagLocalValid again.
                    case SyncControllerDownloadRequestStatus.Available:
                        m_pendingProgress = pendingProgress;
                        m_flagRequestCompleted = true;
                        m_flagLocalValid = false;
                        ChangeSyncStatus(SyncStatus.DataAvailable);
                        break;
                    case SyncControllerDownloadRequestStatus.Fail:
                        m_pendingProgress = null;
                        // Leaving the flag false makes the next hook run Check again.
                        m_flagRequestCompleted = false;
                        ChangeSyncStatus(SyncStatus.Error);
                        break;
                    // A cancellation, by delay or by login, changes no flags, so a later hook
                    // retries the check.
                    case SyncControllerDownloadRequestStatus.Cancelled:
                        m_pendingProgress = null;
                        ChangeSyncStatus(SyncStatus.NoData);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Runs the upload. If the user is not logged in, a non-forced call does nothing and keeps
        /// the status, while a forced call still uploads because UploadProgress skips the login
        /// check when forced. A logged-in non-forced call needs m_flagLocalValid and no send
        /// already in progress.
        /// </summary>
        void Send(bool force = false)
        {
            Logger.Log("SyncController: Send");
            
            var needToUpload = force;
            if (!SocialController.Instance.IsUserLoggedIn)
            {
                Logger.Log("SyncController: Send: cancelled by !SocialController.Instance.IsUserLoggedIn");
            }
            else if (!force)
            {
                if (!m_flagLocalValid)
                {
                    Logger.Log("SyncController: Send: cancelled by !m_flagLocalValid");
                    return;    
                }
                else if (m_isSendInProgress)
                {
                    Logger.Log("SyncController: Send: cancelled by m_isSendInProgress");
                    return;    
                }
                needToUpload = true;
            }
            else
            {
                needToUpload = true;
            }

            if (needToUpload)
            {
                ChangeSyncStatus(SyncStatus.Loading);
                m_isSendInProgress = true;
                
                // Lets the upload continue while the app is in the background. The callback resets
                // it to false whatever the status.
                Application.runInBackground = true;
                UploadProgress(force, (status, pendingProgress) =>
                {
                    m_isSendInProgress = false;
                    switch (status)
                    {
                        case SyncControllerUploadRequestStatus.Ok:
                            Logger.Log("SyncController: Send: OK");
                            m_flagLocalValid = true;
                            m_pendingProgress = null;
                            ChangeSyncStatus(SyncStatus.NoData);
                            break;
                        case SyncControllerUploadRequestStatus.Fail:
                            Logger.Log("SyncController: Send: Error");
                            // A failed upload keeps m_flagLocalValid, so the next regular Send can
                            // retry.
                            ChangeSyncStatus(SyncStatus.Error);
                            break;
                        case SyncControllerUploadRequestStatus.Conflict:
                            Logger.Log("SyncController: Send: Conflict");
                            m_flagLocalValid = false;
                            m_pendingProgress = pendingProgress;
                            ChangeSyncStatus(SyncStatus.DataAvailable);
                            break;
                        // A cancelled upload changes no state here, which leaves the Loading
                        // status set before the call.
                        case SyncControllerUploadRequestStatus.Cancelled:
                            Logger.Log("SyncController: Send: Cancelled");
                            break;
                        default:
                            break;
                    }
                    Application.runInBackground = false;
                });
            }
            
        }

        public void OnLogin()
        {
            Logger.Log("SyncController: OnLogin");
            
            Check();
        }

        /// <summary>
        /// Resets both flags and the pending data, so the next login starts with a fresh Check.
        /// </summary>
        public void OnLogout()
        {
            Logger.Log("SyncController: OnLogout");
            
            m_pendingProgress = null;
            m_flagLocalValid = false;
            m_flagRequestCompleted = false;
            ChangeSyncStatus(SyncStatus.Unknown);
        }

        /// <summary>
        /// If a check already answered, local progress is uploaded; otherwise the check runs first.
        /// </summary>
        public void OnGoToBackground()
        {
            Logger.Log("SyncController: OnGoToBackground");
            
            if (m_flagRequestCompleted)
            {
                Send();
            }
            else
            {
                Check();
            }
        }

        public void OnGoToForeground()
        {
            Logger.Log("SyncController: OnGoToForeground");
            
            if ((DateTime.UtcNow - m_lastCheckAfterGoToForeground).TotalSeconds < MIN_DELAY_BEFORE_CHECK_ON_GO_TO_FOREGROUND)
            {
                Logger.Log("SyncController: OnGoToForeground: Cancelled by MIN_DELAY_BEFORE_CHECK_AFTER_LAST_GO_TO_FOREGROUND");
                return;
            }
            
            // Both flags are cleared so the check below runs, and regular uploads wait for its
            // result.
            m_flagLocalValid = false;
            m_flagRequestCompleted = false;
            Check();
        }

        /// <summary>
        /// Marks local data as valid before sending, so an earlier Available or Conflict result
        /// does not block the upload. The upload still needs a logged-in user, no send in progress
        /// and the upload delay to have passed.
        /// </summary>
        public void OnInappPurchase()
        {
            Logger.Log("SyncController: OnInappPurchase");
            
            m_flagLocalValid = true;
            Send();
        }

        public void OnApplicationStart()
        {
            Logger.Log("SyncController: OnApplicationStart");
            
            Check();
        }

        /// <summary>
        /// Checks only while no check has answered yet.
        /// </summary>
        public void OnSceneChange()
        {
            Logger.Log("SyncController: OnSceneChange");
            
            if (m_flagRequestCompleted)
                return;

            Check();
        }

        public void OnSyncToLocal()
        {
            Logger.Log("SyncController: OnSyncToLocal");
            
            m_flagLocalValid = true;
            Send(true);
        }

        /// <summary>
        /// Does the same as OnSyncToLocal: marks local data valid and force-uploads it.
        /// </summary>
        public void OnSyncToCloud()
        {
            Logger.Log("SyncController: OnSyncToCloud");
            
            m_flagLocalValid = true;
            Send(true);
        }

        /// <summary>
        /// Uploads when a check has answered or when forced; otherwise it checks first, and the
        /// upload waits for a later event.
        /// </summary>
        public void OnImportantEvent(bool force = false)
        {
            Logger.Log("SyncController: OnImportantEvent");
            
            if (m_flagRequestCompleted || force)
            {
                Send(force);
            }
            else
            {
                Check();
            }
        }

        /// <summary>
        /// Callback shapes for the download and upload steps. Both always receive a
        /// PendingProgress, which is empty unless the response carried data.
        /// </summary>
        delegate void DownloadProgressCallback(SyncControllerDownloadRequestStatus status, PendingProgress pendingProgress);
        delegate void UploadProgressCallback(SyncControllerUploadRequestStatus status, PendingProgress pendingProgress);
    }
}
