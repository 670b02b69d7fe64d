using UnityEngine;
using Config;

/// <summary>
/// Game sound manager.
/// </summary>
public static class GameSoundManager
{
    /// <summary>
    /// Consumed by PlayIncorrectEffect: when set, the next incorrect sound is swallowed once and
    /// the flag is reset, so whoever opens a chest must set it just before the error would fire.
    /// </summary>
    public static bool IsChestOpen;

    #region CAMPFIRE

    /// <summary>
    /// plays hit in target sound
    /// </summary>
    public static void PlayTargetCompleteEffect()
    {
        PlaySound("target");
    }

    #endregion

    #region DIALOGS
    /// <summary>
    /// Plays the dl effect.
    /// </summary>
    public static void PlayUIDialoguesEffect(System.Type type, bool isShow = true)
    {
        // Matches on the type's full name, so a dialog class placed in a namespace no longer hits
        // these cases and falls through to the generic UI sound.
        switch (type.ToString())
        {
            // These dialogs play no dialog sound at all, on show or hide.
            case "DialogLoading":
            case "WinSceneDialog":
            case "DialogBuyInventory":
                break;

            // Character dialogs sound only when shown; every dialog not named in this switch plays
            // the UI sound on both show and hide.
            case "TutorialBober":
            case "TextBober":
                if(!isShow)
                    break;

                PlaySound("dialogue_char");
                break;

            case "LevelCompleted":
                if (!isShow)
                    break;
                
                PlaySound("win_epic");
                break;

            case "WellDone":
                if (!isShow)
                    break;

                PlaySound("win_welldone");
                break;
            default:
                PlaySound("dialogue_ui");
                break;
        }

    }
    #endregion

    #region WIN
    /// <summary>
    /// Plays the explosion effect.
    /// </summary>
    public static void PlayExplosionEffect(bool isVolumeRandom = true)
    {
        // Random.Range with ints excludes the upper bound, so the divisor is 1, 2 or 3 and the
        // volume is 1, 0.5 or about 0.33.
        PlaySound("win_firework", isVolumeRandom ? 1f/Random.Range(1, 4) : 1f);
    }

    /// <summary>
    /// Plays the explosion objects effect.
    /// </summary>
    public static void PlayExplosionObjectsEffect()
    {
        PlaySound("win_explode");
    }
    #endregion

    #region MAP
    /// <summary>
    /// Plays the target spawn effect.
    /// </summary>
    public static void PlayTargetSpawnEffect()
    {
        PlaySound("dialogue_char");
    }

    /// <summary>
    /// Plays the popups effect.
    /// </summary>
    public static void PlayPoupsEffect()
    {
        PlaySound("popup");
    }

    /// <summary>
    /// Plays the installation figures effect.
    /// </summary>
    public static void PlayInstallationFiguresEffect()
    {
        PlaySound("figure_set");
    }

    /// <summary>
    /// Plays the blocked man effect.
    /// </summary>
    public static void PlayBlockedManEffect()
    {
        // Skips a new start while the same clip is still playing, so repeated calls never stack
        // this sound.
        if (AudioManager.Instance.ClipIsPaying("blocked_man"))
        {
            return;
        }
        PlaySound("blocked_man");
    }
    #endregion

    #region EFFECTS
    /// <summary>
    /// Plays the lightning effect.
    /// </summary>
    public static void PlayLightningEffect()
    {
        PlaySound("lightning");
    }

    /// <summary>
    /// Plays the flowers effect.
    /// </summary>
    public static void PlayFlowersEffect()
    {
        PlaySound("flowers");
    }

    /// <summary>
    /// Plays the torch effect.
    /// </summary>
    public static void PlayTorchEffect()
    {
        PlaySound("torch");
    }

    /// <summary>
    /// Plays the match crystal effect.
    /// </summary>
    public static void PlayMatchCrystalEffect()
    {
        PlaySound("match_crystal");
    }
    #endregion

    #region PIECES

    /// <summary>
    /// Plays a piece of the matching sound.!
    /// </summary>
    public static void PlayMatchEffect()
    {
        PlaySound("match");
    }

    /// <summary>
    /// Plays a piece of the matching sound. Fo super pieces, combos !
    /// </summary>
    public static void PlayMatchEffect(bool isSuper, bool isCombo)
    {
        // A super match plays both the praise and the quake; a plain combo plays only the praise;
        // neither flag plays nothing.
        if (isSuper)
        {
            PlaySound("amazing");
            PlaySound("combo_quake");
        }
        else if (isCombo)
        {
            PlaySound("amazing");
        }
    }

    /// <summary>
    /// Plays an error sound when a wrong piece of map.!
    /// </summary>
    public static void PlayIncorrectEffect()
    {
        // Swallows exactly one incorrect sound after a chest opens, then clears the flag so later
        // errors sound again.
        if (IsChestOpen)
        {
            IsChestOpen = false;
            return;
        }
        PlaySound("incorrect");
    }
    #endregion
    #region END GAME

    /// <summary>
    /// Plays the add key effect.
    /// </summary>
    public static void PlayAddKeyEffect()
    {
        PlaySound("key_add");
    }
    /// <summary>
    /// Plays the open chest effect.
    /// </summary>
    public static void PlayOpenChestEffect()
    {
        PlaySound("chest_open");
    }

    /// <summary>
    /// Plays the clouds fade out effect.
    /// </summary>
    public static void PlayCloudsFadeOutEffect()
    {
        PlaySound("clouds_off");
    }

    /// <summary>
    /// Plays the movement on map effect.
    /// </summary>
    public static void PlayMovementOnMapEffect()
    {
        PlaySound("move");
    }
    #endregion
    #region HINT

    /// <summary>
    /// Plays the hint for sheriff.
    /// </summary>
    public static void PlayHintForSheriff()
    {
        PlaySound("hint_match");
    }

    /// <summary>
    /// Plays the hint for match effect.
    /// </summary>
    public static void PlayHintForMatchEffect()
    {
        // Stopping first keeps only one looped instance alive when this is called repeatedly.
        StopHintForMatchEffect();
        // Looped playback ignores the volume argument; only the one-shot path passes it on.
        PlaySound("hint_match", 1, true);
    }

    /// <summary>
    /// Stops the hint for match effect.
    /// </summary>
    public static void StopHintForMatchEffect()
    {
        // Must be called to end the loop started above; nothing else stops it.
        AudioManager.Instance.StopClip("hint_match");
    }
    #endregion

    #region SUB_SCENE
    /// <summary>
    /// Plays the build house effect.
    /// </summary>
    public static void PlayBuildHouseEffect()
    {
        PlaySound("build");
    }
    public static void PlayBuildObjectEffect()
    {
        PlaySound("repair_process");
    }
    public static void PlayCongratulateEffect()
    {
        PlaySound("repair_congrats");
    }
    public static void PlayСannonShotEffect()
    {
        PlaySound("fire");
    }
    public static void PlayArmyHitEffect()
    {
        PlaySound("army_hit");
    }
    #endregion

    #region SHOP
    /// <summary>
    /// Plays the reward effect.
    /// </summary>
    /// <param name="currency">Currency.</param>
    public static void PlayRewardEffect(CurrencyType currency)
    {
        // Currencies not listed fall to the generic reward sound.
        switch (currency)
        {
            case CurrencyType.Coin:
                PlayCoinEffect();
                break;

            case CurrencyType.PgotCrystal:
            case CurrencyType.PgotSaw:
            case CurrencyType.PgotJohn:
                PlaySound("buy_bonus");
                break;

            case CurrencyType.SpecialWater:
                PlaySound("splash");
                break;
           
            default:
                PlaySound("reward_other");
                break;
        }
    }

    /// <summary>
    /// Plays the coin effect.
    /// </summary>
    public static void PlayCoinEffect()
    {
        PlaySound("win_coinfall");
    }
    #endregion

    #region ANIMAL

    /// <summary>
    /// Plays the button click effect.
    /// </summary>
    public static void PlayButtonClickEffect()
    {
        PlaySound("button");
    }

    /// <summary>
    /// Plays the bear attack effect.
    /// </summary>
    public static void PlayBearAttackEffect()
    {
        PlaySound("bear_attack");
    }

    /// <summary>
    /// Plays the bear fight effect.
    /// </summary>
    public static void PlayBearFightkEffect()
    {
        PlaySound("bear_fight");
    }

    /// <summary>
    /// Plays the bear roar effect.
    /// </summary>
    public static void PlayBearRoarEffect()
    {
        PlaySound("bear_roar");
    }

    /// <summary>
    /// Plays the bomb explosion effect.
    /// </summary>
    public static void PlayBombExplosionEffect()
    {
        PlaySound("explosion");
    }

    /// <summary>
    /// Plays the ship sail effect.
    /// </summary>
    public static void PlayShipSailEffect()
    {
        PlaySound("ship_sail");
    }

    /// <summary>
    /// Plays the sheriff hide effect.
    /// </summary>
    public static void PlaysheriffHideEffect()
    {
        PlaySound("sheriff_hide");
    }

    /// <summary>
    /// Plays the wick burned effect.
    /// </summary>
    public static void PlayWickBurnEffect()
    {
        PlaySound("wick_burn");
    }
    #endregion

    #region PRIVATE_METHOD

    /// <summary>
    /// Plays the sound.
    /// </summary>
    /// <param name="clipName">Clip name.</param>
    static void PlaySound(string clipName, float volume = 1, bool isLoop = false)
    {
        // The setting defaults to true, so sound plays when the player never stored a choice; a
        // missing audio manager turns every call into a no-op.
        if (!UserManager.Instance.GetValue<bool>("Sound", true)
          || (AudioManager.Instance == null))
        {
            return;
        }
        if (isLoop)
        {
            AudioManager.Instance.PlayClipLooped(clipName, AudioPlayMode.ForcePlay);
        }
        else
        {
            // One-shot clips go through the limited player, which honours the volume passed in.
            AudioManager.Instance.PlayClipLimit(clipName, volume);
        }
    }
    #endregion
}
