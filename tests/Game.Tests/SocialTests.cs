using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Backend;
using CodeStage.AntiCheat.ObscuredTypes;
using Config;
using Social;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Social log-in, the backend registration, cloud sync, analytics, notifications and error reporting, through
// the game booted as the example host boots it, against the backend server stand-in on a free loopback port.
public class SocialTests : GameTest
{
    private readonly BackendServer m_server;

    public SocialTests()
    {
        m_server = BackendServer.Start(0);
    }

    public override void Dispose()
    {
        m_server.Stop();
        base.Dispose();
    }

    // Boots to the title screen with the sign-in service ready. The game reaches the server through
    // MainConfig's Backend/Host; the sync cool-downs (MainConfig, seconds) are off.
    private void Boot()
    {
        LoadBundles();
        Container mainConfig = ConfigsCache.Instance.GetConfigData("MainConfig");
        mainConfig.SetValue("Backend/Host", m_server.Host);
        mainConfig.SetValue("SyncSettings/MinDelayBeetweenUploads", 0);
        mainConfig.SetValue("SyncSettings/MinDelayBeetweenDownloads", 0);
        Assert.True(Host.RunUntil(() => RaveController.Instance != null && RaveController.Instance.IsInitialized, 600));
    }

    // Taps the title screen's profile button and waits for the log-in and the first cloud check.
    private void LogIn()
    {
        Tap("ButtonConnect");
        Assert.True(RunUntil(() => !string.IsNullOrEmpty(SocialController.Instance.SavedUser.BackendToken)
            && SyncController.Instance.GetSyncStatus() != SyncStatus.Loading));
    }

    // Runs frames until the condition holds, giving the server's threads real time.
    private static bool RunUntil(Func<bool> condition, int frames = 600)
    {
        return Host.RunUntil(() =>
        {
            Thread.Sleep(2);
            return condition();
        }, frames);
    }

    // Presses the index-th button added to the newest displayed dialog of that type.
    private static void PressDialogButton<T>(int index) where T : DialogGeneric2
    {
        T dialog = null;
        Assert.True(RunUntil(() => (dialog = UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(d => d.CurrentDialogState == DialogState.Displayed)) != null));
        Press(dialog, index);
    }

    private static void SetPaused(bool paused)
    {
        Host.SetPaused(paused);
        Host.RunFrame();
    }

    // The profile button logs in (registering with the backend; the login bonus is credited once the
    // bonus message closes) and, pressed again, logs out; logging in again gives no second bonus.
    [Fact]
    public void ProfileButtonLogsInWithBonusOnceAndOut()
    {
        Boot();
        int coins = Amount(CurrencyType.Coin);

        LogIn();
        Assert.Equal(m_server.TokenOf(RaveUsersManager.Current.raveId), SocialController.Instance.SavedUser.BackendToken);
        PressDialogButton<DialogMessageBox>(0);
        Assert.True(RunUntil(() => Amount(CurrencyType.Coin) == coins + GameData.Instanse.LoginBonus));

        Tap("ButtonConnect");
        Assert.True(RunUntil(() => !SocialController.Instance.IsUserLoggedIn && SyncController.Instance.GetSyncStatus() == SyncStatus.Unknown));
        Assert.True(RaveUsersManager.Current.isGuest);

        LogIn();
        Host.RunFrames(60);
        Assert.Equal(coins + GameData.Instanse.LoginBonus, Amount(CurrencyType.Coin));
    }

    // A failed backend registration ends the sign-in session again and shows the network error.
    [Fact]
    public void UnreachableBackendEndsTheLogIn()
    {
        Boot();
        string error = null;
        EventDispatcher.Instance.AddListener<SocialLogInErrorEvent>(e => error = e.Error);
        m_server.Stop();

        Tap("ButtonConnect");

        Assert.True(RunUntil(() => error != null && RaveUsersManager.Current.isGuest));
        Assert.Equal(Localizator.Instance.Get("common.network.error.message"), error);
        Assert.False(SocialController.Instance.IsUserLoggedIn);
        Assert.Null(SocialController.Instance.SavedUser.BackendToken);
    }

    // Going to the background uploads the progress; a newer copy from another device makes the next
    // upload a conflict, which the map's sync button offers; its dialog asks, and taking the cloud copy
    // replaces the local progress and uploads it as the latest.
    [Fact]
    public void ProgressUploadsAndACloudCopyComesBackThroughTheSyncDialog()
    {
        Boot();
        LogIn();
        PressDialogButton<DialogMessageBox>(0);
        string userId = RaveUsersManager.Current.raveId;
        string installId = UserManager.Instance.GetValue("InstallId", string.Empty);

        SetPaused(true);
        Assert.True(RunUntil(() => m_server.GetCloudString(userId, "progress") != null));
        Assert.Contains(installId, m_server.GetCloudString(userId, "progress"));
        SetPaused(false);
        Assert.True(RunUntil(() => SyncController.Instance.GetSyncStatus() == SyncStatus.NoData));

        int cloudCoins = Amount(CurrencyType.Coin) + 500;
        var otherDevice = new ConfigHandler(false);
        Assert.True(otherDevice.LoadFromString(UserManager.Instance.Serialize("config")));
        otherDevice.Data.SetValue<ObscuredInt>("Coin", cloudCoins);
        otherDevice.Data.SetValue("InstallId", "other-device");
        m_server.SetCloudString(userId, "progress", otherDevice.Data.Serialize("config"), "other-device", DateTime.UtcNow.AddHours(-3));

        SetPaused(true);
        Assert.True(RunUntil(() => SyncController.Instance.GetSyncStatus() == SyncStatus.DataAvailable));
        Assert.Equal(3, (int)Math.Round(SyncController.Instance.PendingProgress.TimeSpan.TotalHours));
        SetPaused(false);

        PlayToMap();
        Tap("SyncButton/m_available");
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<DialogSync>().Any(d => d.CurrentDialogState == DialogState.Displayed)));
        Tap("ButtonReplace");
        PressDialogButton<DialogMessageBox>(0);

        Assert.True(RunUntil(() => Amount(CurrencyType.Coin) == cloudCoins && SyncController.Instance.GetSyncStatus() == SyncStatus.NoData));
        var uploaded = new ConfigHandler(false);
        Assert.True(uploaded.LoadFromString(m_server.GetCloudString(userId, "progress")));
        Assert.Equal(cloudCoins, (int)uploaded.Data.GetValue<ObscuredInt>("Coin", 0));
    }

    // An update request that the backend holds for a player is shown on the game's next start.
    [Fact]
    public void UpdateRequestStoredForThePlayerIsShownOnStart()
    {
        Boot();
        LogIn();
        PressDialogButton<DialogMessageBox>(0);
        m_server.SetForcedUpdate(RaveUsersManager.Current.raveId, "Soft", "Version 2 is out", "Update to play on");

        Restart();
        Boot();
        DialogMessageBox dialog = null;
        Assert.True(RunUntil(() => (dialog = UnityEngine.Object.FindObjectsOfType<DialogMessageBox>().FirstOrDefault(d => d.CurrentDialogState == DialogState.Displayed)) != null));
        Assert.Equal("Version 2 is out", ((Text)GameScenes.GetField(dialog, "m_message")).text);
        Assert.Equal(ForcedUpdateAction.Soft, UpdatesManager.Instance.PendingForcedUpdate.Action);
    }

    // A support entry that the backend holds for a logged-in player: the settings' Support button shows its
    // start message, which the back key cancels; OK adds its coins (the map's counter shows them) and shows its
    // end message, which the back key closes too; the entry is applied once.
    [Fact]
    public void SupportButtonAppliesTheSupportEntryStoredForThePlayerOnce()
    {
        Boot();
        LogIn();
        PressDialogButton<DialogMessageBox>(0);
        PlayToMap();
        int coins = Amount(CurrencyType.Coin);
        m_server.SetClientSupport(RaveUsersManager.Current.raveId, "ticket-7",
            "[{\"path\":\"Coin\",\"value\":\"500\",\"type\":\"Config.ObscuredIntValue\",\"action\":\"+\"}]", "We owe you coins", "500 coins added");

        Tap("BtnSetting");
        WaitForDialog<DialogSetting>();
        Tap("ButtonSupport");
        WaitForDialog<DialogMessageBox>();
        Host.PressKey(KeyCode.Escape);
        Assert.True(RunUntil(() => UpdatesManager.Instance.ClientSupportState == ClientSupportState.Cancelled
            && !UnityEngine.Object.FindObjectsOfType<DialogLoading>().Any()));
        Assert.Equal(coins, Amount(CurrencyType.Coin));

        Tap("ButtonSupport");
        DialogMessageBox start = WaitForDialog<DialogMessageBox>();
        Assert.Equal("We owe you coins", ((Text)GameScenes.GetField(start, "m_message")).text);
        Press(start, 0);
        Assert.True(RunUntil(() => UpdatesManager.Instance.ClientSupportState == ClientSupportState.EndMessage));
        Assert.Equal(coins + 500, Amount(CurrencyType.Coin));
        Assert.Equal(ResourceItem.GetStringResourceCount(coins + 500), CounterText("Coin"));
        DialogMessageBox end = WaitForDialog<DialogMessageBox>();
        Assert.Equal("500 coins added", ((Text)GameScenes.GetField(end, "m_message")).text);
        Host.PressKey(KeyCode.Escape);
        Assert.True(RunUntil(() => UpdatesManager.Instance.ClientSupportState == ClientSupportState.Completed
            && !UnityEngine.Object.FindObjectsOfType<DialogLoading>().Any()));

        Tap("ButtonSupport");
        Assert.True(RunUntil(() => UpdatesManager.Instance.ClientSupportState == ClientSupportState.NoData));
        Assert.Equal(coins + 500, Amount(CurrencyType.Coin));
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());
    }

    // With the backend gone, the support check fails: the loading spinner still closes.
    [Fact]
    public void SupportCheckWithTheBackendGoneClosesItsLoading()
    {
        Boot();
        LogIn();
        PressDialogButton<DialogMessageBox>(0);
        PlayToMap();
        m_server.Stop();

        Tap("BtnSetting");
        WaitForDialog<DialogSetting>();
        Tap("ButtonSupport");
        Assert.True(RunUntil(() => UpdatesManager.Instance.ClientSupportState == ClientSupportState.Error
            && !UnityEngine.Object.FindObjectsOfType<DialogLoading>().Any()));
    }

    // A level start (the Game scene's board) and a coin purchase (as the shop reports it) reach the
    // reporting SDK with the fields AnalyticsEvents builds.
    [Fact]
    public void LevelStartAndCoinPurchaseAreReported()
    {
        Boot();
        bfgGameReporting.ClearLoggedEvents();

        ScenesManager.Instance.Load(Scenes.Game);
        Assert.True(RunUntil(() => bfgGameReporting.LoggedEvents.Any(e => e.Details2 == "main")));
        AnalyticsEvents.SendInAppEventForCoin("coins_pack_1", new Price { Currency = CurrencyType.Coin, Amount = 120 });

        bfgGameReporting.CustomEvent start = bfgGameReporting.LoggedEvents.First(e => e.Details2 == "main");
        Assert.Equal(new[] { "progression", "start", "1-1_1" }, new[] { start.Details1, start.Details3, start.Name });
        Assert.Equal(Amount(CurrencyType.Coin).ToString(), start.AdditionalDetails["premiumbal"]);
        Assert.True(start.AdditionalDetails.ContainsKey("req_moves"));
        bfgGameReporting.CustomEvent purchase = bfgGameReporting.LoggedEvents.Last();
        Assert.Equal(new[] { "economy", "collect", "hard", "dlg_shop_item" }, new[] { purchase.Details1, purchase.Details2, purchase.Details3, purchase.Name });
        Assert.Equal(120, purchase.Value);
        Assert.Equal("coins_pack_1", purchase.AdditionalDetails["itemid"]);
        Assert.True(purchase.AdditionalDetails.ContainsKey("req_moves"));
    }

    // Going to the background schedules the come-back reminders (+1, +3, +5, +15 days, also outside UTC) with
    // the game's notification icon; coming back cancels them.
    [Fact]
    public void BackgroundSchedulesRemindersAndForegroundClearsThem()
    {
        Boot();
        int before = bfgLocalNotificationManager.Scheduled.Count;
        string zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        TimeZoneInfo.ClearCachedData();
        try
        {
            SetPaused(true);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        var reminders = bfgLocalNotificationManager.Scheduled.Skip(before).ToList();
        Assert.Equal(new[] { 24, 72, 120, 360 }, reminders.Select(n => (int)Math.Round((n.FireTimeMs - now) / 3600000.0)));
        Assert.All(reminders, n => Assert.True(n.IconResourceId > 0));
        Assert.Equal(Localizator.Instance.Get("schedule.comeBack.day_1.title"), reminders[0].Title);

        SetPaused(false);
        Assert.Equal(before, bfgLocalNotificationManager.Scheduled.Count);
        Assert.Equal(string.Empty, UserManager.Instance.GetValue("scheduleKey", "?"));
    }

    // The same player on a second install (a data folder of its own) logs in to the same account, and the
    // progress the first install uploaded on going to the background comes down through the sync dialog.
    [Fact]
    public void SecondInstallOfTheSamePlayerTakesTheProgressDown()
    {
        Boot();
        int coins = Amount(CurrencyType.Coin);
        LogIn();
        PressDialogButton<DialogMessageBox>(0);
        Assert.True(RunUntil(() => Amount(CurrencyType.Coin) == coins + GameData.Instanse.LoginBonus));
        string raveId = RaveUsersManager.Current.raveId;
        SetPaused(true);
        Assert.True(RunUntil(() => m_server.GetCloudString(raveId, "progress") != null));

        Restart();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        Boot();
        Assert.Equal(coins, Amount(CurrencyType.Coin));
        Tap("ButtonConnect");
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<DialogSync>().Any(d => d.CurrentDialogState == DialogState.Displayed)));
        Assert.Equal(raveId, RaveUsersManager.Current.raveId);
        Tap("ButtonReplace");
        PressDialogButton<DialogMessageBox>(0);
        Assert.True(RunUntil(() => Amount(CurrencyType.Coin) == coins + GameData.Instanse.LoginBonus && ScenesManager.Instance.CurrentScene == Scenes.Map));
    }

    // An exception logged while the game runs reaches LogExceptionsToServer's log, with the scene, once
    // however often it repeats; warnings stay out.
    [Fact]
    public void LoggedExceptionReachesTheErrorLogOnce()
    {
        Boot();
        var reporter = UnityEngine.Object.FindObjectOfType<LogExceptionsToServer>();
        Func<string> log = () => typeof(LogExceptionsToServer).GetField("_log", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(reporter).ToString();
        Exception error;
        try
        {
            throw new InvalidOperationException("SocialTests: broken save");
        }
        catch (Exception e)
        {
            error = e;
        }

        Debug.LogException(error);
        Debug.LogException(error);
        Sellevo.Core.Logger.LogWarning("SocialTests: just a warning");

        Assert.Contains("Scene: Main\n\n Log: \nInvalidOperationException: SocialTests: broken save", log());
        Assert.Single(log().Split(new[] { "SocialTests: broken save" }, StringSplitOptions.None).Skip(1));
        Assert.DoesNotContain("just a warning", log());
    }

    // A cloud check that fails shows the map's sync error button, which tells why.
    [Fact]
    public void FailedCloudCheckIsToldThroughTheMapsSyncErrorButton()
    {
        Boot();
        LogIn();
        PressDialogButton<DialogMessageBox>(0);
        PlayToMap();
        m_server.Stop();

        SetPaused(true);
        SetPaused(false);
        // The upload on leaving fails too, but only the check's failure says why (uploads leave LastError).
        Assert.True(RunUntil(() => SyncController.Instance.GetSyncStatus() == SyncStatus.Error && SyncController.Instance.LastError != null));
        Tap("SyncButton/m_error");
        DialogMessageBox error = WaitForDialog<DialogMessageBox>(120);
        Assert.Equal(Localizator.Instance.Get("common.network.error.message"), ((Text)GameScenes.GetField(error, "m_message")).text);
    }
}
