/*
 * Exercises framework services directly, without driving any dialogs: progress saved and reloaded
 * through UserManager, bundled configs and texts after LoadBundles, typed XML parsing through
 * ConfigHandler, and SimpleJSON reading and writing. Each test builds or loads its own input. The
 * progress test depends on Destroy followed by SetDefaultFilePathAndLoad, so the values it checks
 * come back from the stored file.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Config;
using Sellevo.Core.SimpleJSON;
using Xunit;

// The framework's jobs: player progress through UserManager and PlayerPrefsFileSystem, data files read
// from the bundles through ConfigsCache and Config.Container, texts through Localizator, and the JSON the
// backend answers with.
public class FrameworkTests : GameTest
{
    [Fact]
    public void ProgressSurvivesSaveAndFreshLoad()
    {
        UserManager.SetDefaultFilePathAndLoad();
        // The coin count is read first because the file may already hold progress; the later check
        // works by difference.
        int coins = UserManager.Instance.GetValue<ObscuredInt>("Coin", 0);
        var stamp = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);

        UserManager.Instance.ShiftValue("Coin", 25);
        UserManager.Instance.SetValue("Levels/World_1/Unlocked", "0_1,1_1");
        UserManager.Instance.SetValue("Music", false);
        UserManager.Instance.SetValue<DateTime>("StarterPackTimestamp", stamp);

        // Dropping the singleton and loading again forces every value checked below to come from
        // the stored file rather than from memory.
        UserManager.Destroy();
        UserManager.SetDefaultFilePathAndLoad();

        Assert.Equal(coins + 25, (int)UserManager.Instance.GetValue<ObscuredInt>("Coin", 0));
        Assert.Equal("0_1,1_1", UserManager.Instance.GetValue("Levels/World_1/Unlocked", string.Empty));
        Assert.False(UserManager.Instance.GetValue("Music", true));
        Assert.Equal(stamp, UserManager.Instance.GetValue<DateTime>("StarterPackTimestamp"));
        // The stored file text contains a "<config>" root tag.
        Assert.Contains("<config>", PlayerPrefsFileSystem.Instance.LoadFromFile(UserManager.DEFAULT_FILE_PATH));
    }

    [Fact]
    public void ShippedConfigsGiveTheValuesTheGameReads()
    {
        LoadBundles();

        var mainConfig = ConfigsCache.Instance.GetConfigData("MainConfig");
        // These values come from the shipped MainConfig: 60 for the minimum delay between uploads,
        // and a backend host on the loopback address. The login bonus of 50 is read through
        // GameData.
        Assert.Equal(60, mainConfig.GetValue<int>("SyncSettings/MinDelayBeetweenUploads"));
        Assert.StartsWith("127.0.0.1", mainConfig.GetValue<string>("Backend/Host"));
        Assert.Equal(50, (int)GameData.Instanse.LoginBonus);
    }

    [Fact]
    public void LocalizatorGivesTheTextOfAKey()
    {
        LoadBundles();

        Assert.Equal("Play", Localizator.Instance.Get("common.btn.play"));
        // A leading $ is ignored in the lookup. An unknown key yields an empty string, not the key
        // itself.
        Assert.Equal("Play", Localizator.Instance.Get("$common.btn.play"));
        Assert.Equal(string.Empty, Localizator.Instance.Get("no.such.key"));
    }

    // A level file's items, read as LevelConfig reads them: typed by their "type" attribute; a value handler
    // gets the item as written; plain items convert to the type asked for.
    [Fact]
    public void LevelFileItemsAreTyped()
    {
        var handler = new ConfigHandler(false, false);
        Assert.True(handler.LoadFromString(
            "<config><field><cells type=\"CellsPositionsValue\">\n CR XX\n -- CR\n</cells></field>" +
            "<autoFillPercent>30</autoFillPercent><isSideQuest type=\"bool\">true</isSideQuest>" +
            "<reward><Coin>10</Coin><Wood>2</Wood></reward></config>"));
        var level = handler.Data;

        // The cells text has two rows of two tokens, so the width is 2. Index [0,1] holds the
        // first row's CR, read as Crystal, and [0,0] holds the second row's "--", read as Free.
        var cells = level.GetValue<CellsPositions>("field/cells");
        Assert.Equal(2, cells.Width);
        Assert.Equal(PieceType.Crystal, cells.Pieces[0, 1]);
        Assert.Equal(PieceType.Free, cells.Pieces[0, 0]);
        Assert.Equal(30, level.GetValue("autoFillPercent", 0));
        Assert.True(level.GetValue("isSideQuest", false));
        Assert.Equal(2, level.GetValue<Container>("reward").ValuesAsDictionary<int>()["Wood"]);
        // Both a missing path and a path that leads to a container fall back to the given default
        // of -1.
        Assert.Equal(-1, level.GetValue("field/cells2", -1));
        Assert.Equal(-1, level.GetValue("reward", -1));
    }

    [Fact]
    public void DuplicateKeysMakeABrokenFile()
    {
        var handler = new ConfigHandler(false);

        // Duplicate sibling keys make LoadFromString return false, and no value from that text is
        // kept.
        Assert.False(handler.LoadFromString("<config><a>1</a><a>2</a></config>"));
        Assert.False(handler.Data.IsValueExists("a"));
    }

    // As SyncController reads "cloud-string/get": a status switch, a numeric timestamp, the data text.
    [Fact]
    public void BackendJsonReadsAndWritesBack()
    {
        var text = "{\"result\":{\"status\":\"ok available\",\"timestamp\":3600,\"data\":\"<config>\\n</config>\"," +
                   "\"list\":[1,2.5,true,null]},\"error\":{}}";

        JSONNode response = JSON.Parse(text);
        int timestamp;

        Assert.Equal("ok available", (string)response["result"]["status"]);
        // The timestamp node converts to text for int.TryParse, which yields 3600.
        Assert.True(int.TryParse(response["result"]["timestamp"], out timestamp));
        Assert.Equal(3600, timestamp);
        Assert.Equal("<config>\n</config>", response["result"]["data"].Value);
        // Indexing a key that is not present gives null.
        Assert.Null(response["result"]["missing"]);
        Assert.Equal(4, response["result"]["list"].Count);
        // Serializing again reproduces the input text exactly, including the empty error object.
        Assert.Equal(text, response.ToString());
        // Malformed input throws a FormatException.
        Assert.Throws<FormatException>(() => JSON.Parse("{\"status\":}"));
    }
}
