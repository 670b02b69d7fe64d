using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Config;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// The player's lives, kept in progress: "Lives/Current" (the count; missing means the GameData
/// start count, a negative value means none), "Lives/RestoreStart" (when the life being restored
/// started to restore) and the life locked by the level being played ("Lives/Locked",
/// "Lives/CountBeforeLock"). Below the maximum, a life comes back every LifesRestoreTime seconds
/// of TimeController time. Starting a level locks (takes) a life: winning or leaving before the
/// first move gives it back, failing or leaving after a move consumes it.
/// </summary>
public class LifeController
{
    public const string CURRENT_KEY = "Lives/Current";
    public const string RESTORE_START_KEY = "Lives/RestoreStart";
    public const string LOCKED_KEY = "Lives/Locked";
    public const string COUNT_BEFORE_LOCK_KEY = "Lives/CountBeforeLock";

    private static LifeController s_instance;

    private LifeController()
    {
    }

    public static LifeController Instance
    {
        get { return s_instance ?? (s_instance = new LifeController()); }
    }

    public int MaxLivesCount
    {
        get { return GameData.Instanse.LifesMaxCount; }
    }

    public int CurrentLivesCount
    {
        get
        {
            RestoreLives();
            return ReadCount();
        }
    }

    /// <summary>
    /// Seconds until the next life comes back; -1 when lives are full.
    /// </summary>
    public int TimeToRestoreNextLife
    {
        get
        {
            RestoreLives();
            if (ReadCount() >= MaxLivesCount)
            {
                return -1;
            }

            double elapsed = (TimeController.Instance.UtcNow() - ReadRestoreStart()).TotalSeconds;
            return Math.Max(0, (int)Math.Ceiling(RestoreTime - elapsed));
        }
    }

    public LockedLifeDef LockedLife
    {
        get
        {
            return new LockedLifeDef
            {
                IsLockedLifeExists = UserManager.Instance.GetValue(LOCKED_KEY, false),
                CountBeforeLock = UserManager.Instance.GetValue(COUNT_BEFORE_LOCK_KEY, (ObscuredInt)0)
            };
        }
    }

    private int RestoreTime
    {
        get { return Math.Max(1, (int)GameData.Instanse.LifesRestoreTime); }
    }

    /// <summary>
    /// One more life, up to the maximum.
    /// </summary>
    public void AddLife()
    {
        RestoreLives();
        int count = ReadCount();
        if (count >= MaxLivesCount)
        {
            return;
        }

        WriteCount(count + 1);
        Logger.Log("LifeController: AddLife: " + (count + 1));
    }

    /// <summary>
    /// Takes a life for the level being started; it stays locked until given back or consumed. A
    /// lock still set is left from an attempt that was left after moves (or never ended): that
    /// life is lost.
    /// </summary>
    public void LockLife()
    {
        ConsumeLockedLife();
        RestoreLives();
        int count = ReadCount();
        if (count <= 0)
        {
            Logger.LogWarning("LifeController: LockLife: no lives");
            return;
        }

        UserManager.Instance.SetValue(LOCKED_KEY, true);
        UserManager.Instance.SetValue(COUNT_BEFORE_LOCK_KEY, (ObscuredInt)count);
        TakeLife(count);
        Logger.Log("LifeController: LockLife: " + (count - 1));
    }

    /// <summary>
    /// Gives the locked life back (level won, or left before the first move).
    /// </summary>
    public void UnlockLife()
    {
        if (!LockedLife.IsLockedLifeExists)
        {
            return;
        }

        UserManager.Instance.SetValue(LOCKED_KEY, false);
        AddLife();
    }

    /// <summary>
    /// The locked life is lost (level failed).
    /// </summary>
    public void ConsumeLockedLife()
    {
        if (!LockedLife.IsLockedLifeExists)
        {
            return;
        }

        UserManager.Instance.SetValue(LOCKED_KEY, false);
        Logger.Log("LifeController: ConsumeLockedLife: " + ReadCount());
    }

    private void TakeLife(int count)
    {
        if (count >= MaxLivesCount)
        {
            // Restoring starts when the count drops below the maximum.
            UserManager.Instance.SetValue(RESTORE_START_KEY, TimeController.Instance.UtcNow());
        }

        WriteCount(count - 1);
    }

    /// <summary>
    /// Adds the lives restored since the last restore started, keeping the remainder of the
    /// current restore period.
    /// </summary>
    private void RestoreLives()
    {
        int count = ReadCount();
        int max = MaxLivesCount;
        if (count >= max)
        {
            return;
        }

        DateTime start = ReadRestoreStart();
        DateTime now = TimeController.Instance.UtcNow();
        if (now < start)
        {
            // The clock went back: restart the period.
            UserManager.Instance.SetValue(RESTORE_START_KEY, now);
            return;
        }

        long restored = (long)((now - start).TotalSeconds / RestoreTime);
        if (restored <= 0)
        {
            return;
        }

        int newCount = (int)Math.Min(max, count + restored);
        UserManager.Instance.SetValue(RESTORE_START_KEY, start.AddSeconds(restored * (double)RestoreTime));
        WriteCount(newCount);
        Logger.LogFormat("LifeController: restored {0} -> {1}", count, newCount);
    }

    private int ReadCount()
    {
        if (!UserManager.Instance.IsValueExists(CURRENT_KEY))
        {
            return GameData.Instanse.LifesStartCount;
        }

        int count = UserManager.Instance.GetValue(CURRENT_KEY, (ObscuredInt)0);
        return Math.Max(0, count);
    }

    private void WriteCount(int count)
    {
        UserManager.Instance.SetValue(CURRENT_KEY, (ObscuredInt)count);
    }

    private DateTime ReadRestoreStart()
    {
        if (!UserManager.Instance.IsValueExists(RESTORE_START_KEY))
        {
            DateTime now = TimeController.Instance.UtcNow();
            UserManager.Instance.SetValue(RESTORE_START_KEY, now);
            return now;
        }

        return UserManager.Instance.GetValue(RESTORE_START_KEY, TimeController.Instance.UtcNow());
    }
}
