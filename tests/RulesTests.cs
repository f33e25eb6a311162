// The rule tests: save file, level results, opening and unlocking, constants, formatting and
// localization lookups, each checked straight on the scripts' static rules.
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using D = GameManager.Difficulty;

/// <summary>
/// These tests call UserDataUtil, Constant, ViewHelper and LocalizationManager directly, with no
/// scene loaded. Each one starts from the fresh user data set up in the GameTest constructor. Times
/// are in milliseconds: 12345 displays as 12.34.
/// </summary>
public class RulesTests : GameTest
{
    /// <summary>
    /// Reads the per-level records list through reflection. Each entry is keyed by its level number
    /// and holds fields for several difficulties, such as normalUnlockedTime and hardUnlockedTime.
    /// </summary>
    private static IList LevelList()
    {
        return (IList)Field(Field(typeof(UserDataUtil), "userData"), "user_level_data_list_v2");
    }

    /// <summary>
    /// Finds the one entry with this level number and overwrites one of its public int fields.
    /// Single throws if the level has no entry or more than one.
    /// </summary>
    private static void SetLevelField(int level, string name, int value)
    {
        object entry = LevelList().Cast<object>().Single(e => (int)Field(e, "level") == level);
        entry.GetType().GetField(name).SetValue(entry, value);
    }

    /// <summary>
    /// Returns the achievement ids granted by one result, in their order.
    /// </summary>
    private static int[] Ids(GameManager.ResultData result)
    {
        return result.achievements.Select(a => a.achievementId).ToArray();
    }

    [Fact]
    public void SaveFileIsEncryptedAndRestoresClearsBallsSettingsAndLanguage()
    {
        UserDataUtil.Load();
        UserDataUtil.SetLevelClear(3, D.Hard, 5000);
        UserDataUtil.UnlockBall(22);
        UserDataUtil.SetBallId(22);
        UserDataUtil.SetBgmEnabled(false);
        UserDataUtil.SetSeEnabled(false);
        UserDataUtil.SetLanguage("ko");
        UserDataUtil.Save();

        // The saved text holds neither a field name nor a brace, so its fields cannot be read from
        // the file as plain text.
        string text = File.ReadAllText(SavePath);
        Assert.DoesNotContain("ballId", text);
        Assert.DoesNotContain("{", text);

        // The statics are reset before the file is read back. IsHardCleared gives false at this
        // point, which shows the clear was held only in memory.
        FreshUserData();
        Assert.False(UserDataUtil.IsHardCleared(3));
        UserDataUtil.Load();

        Assert.True(UserDataUtil.IsCleared(3, D.Hard));
        Assert.False(UserDataUtil.IsCleared(3, D.Normal));
        Assert.Equal(5000, UserDataUtil.GetStageBestTime(3, D.Hard));
        Assert.True(UserDataUtil.IsUnlockBall(22));
        Assert.Equal(22, UserDataUtil.GetBallId());
        Assert.False(UserDataUtil.GetBgmEnabled());
        Assert.False(UserDataUtil.GetSeEnabled());
        Assert.Equal("ko", UserDataUtil.GetLanguage());
    }

    [Fact]
    public void LoadWithoutFileStartsFreshAndRetriesWithoutDoublingLists()
    {
        Assert.False(File.Exists(SavePath));
        UserDataUtil.Load();
        // With no save file, a Load starts from defaults: 15 remaining, both sound settings on,
        // ball 1 and nothing cleared.
        Assert.Equal(15, UserDataUtil.GetRemainNum());
        Assert.True(UserDataUtil.GetSeEnabled());
        Assert.True(UserDataUtil.GetBgmEnabled());
        Assert.Equal(1, UserDataUtil.GetBallId());
        Assert.False(UserDataUtil.IsCleared(1, D.Normal));

        UserDataUtil.SetLevelClear(1, D.Normal, 4000);
        UserDataUtil.Save();
        UserDataUtil.SetBallId(7); // in memory only: a retried Load must read the file over it
        UserDataUtil.Load();

        Assert.Equal(1, UserDataUtil.GetBallId());
        Assert.True(UserDataUtil.IsCleared(1, D.Normal));
        Assert.Equal(4000, UserDataUtil.GetStageBestTime(1, D.Normal));
        // The second Load replaces the list rather than adding to it, so level 1 still has exactly
        // one entry.
        Assert.Single(LevelList());
    }

    [Fact]
    public void LevelClearKeepsBestAndTrophyAndGrantsEachAchievementOnce()
    {
        Assert.False(UserDataUtil.IsUnlockBall(11));
        // The first clear, at 7010 ms, is a new record with best equal to the time. It wins no
        // trophy, because 7010 is over stage 5's record of 6500, and it grants ball 11 once.
        var first = UserDataUtil.SetLevelClear(5, D.Normal, 7010);
        Assert.True(first.isCleared);
        Assert.True(first.isNewRecord);
        Assert.Equal(7010, first.best);
        Assert.Equal(7010, first.time);
        Assert.False(first.gotTrophy);
        Assert.Equal(new[] { 11 }, Ids(first));
        Assert.True(UserDataUtil.IsUnlockBall(11));

        // A slower clear reports its own time but keeps the best of 7010, and grants nothing a
        // second time.
        var slower = UserDataUtil.SetLevelClear(5, D.Normal, 8010);
        Assert.False(slower.isNewRecord);
        Assert.Equal(7010, slower.best);
        Assert.Equal(8010, slower.time);
        Assert.Empty(slower.achievements);
        Assert.Equal(7010, UserDataUtil.GetStageBestTime(5, D.Normal));

        Assert.Equal(6500, Constant.GetTrophyRecord(5, D.Normal));
        // A time exactly equal to the trophy record, 6500, wins the trophy.
        var trophy = UserDataUtil.SetLevelClear(5, D.Normal, 6500);
        Assert.True(trophy.isNewRecord);
        Assert.True(trophy.gotTrophy);
        Assert.Equal(6500, trophy.best);
        Assert.Empty(trophy.achievements);

        // A later slow clear keeps both the trophy and the best time. Hard stage 5 stays apart:
        // not cleared and with a best of 0.
        var late = UserDataUtil.SetLevelClear(5, D.Normal, 9010);
        Assert.True(late.gotTrophy);
        Assert.False(late.isNewRecord);
        Assert.True(UserDataUtil.GetHasTrophy(5, D.Normal));
        Assert.Equal(6500, UserDataUtil.GetStageBestTime(5, D.Normal));
        Assert.False(UserDataUtil.IsCleared(5, D.Hard));
        Assert.Equal(0, UserDataUtil.GetStageBestTime(5, D.Hard));
    }

    [Fact]
    public void QuizAchievementsNeedZeroHundredthsOrExactly10900()
    {
        // 12340, 12300 and 10910 grant nothing. 12000, shown as 12.00, grants ball 61. 10900
        // grants ball 62.
        Assert.Empty(UserDataUtil.SetLevelClear(1, D.Normal, 12340).achievements);
        Assert.Empty(UserDataUtil.SetLevelClear(1, D.Normal, 12300).achievements);
        Assert.Empty(UserDataUtil.SetLevelClear(1, D.Normal, 10910).achievements);
        Assert.False(UserDataUtil.IsUnlockBall(61));

        Assert.Equal(new[] { 61 }, Ids(UserDataUtil.SetLevelClear(1, D.Normal, 12000)));
        Assert.True(UserDataUtil.IsUnlockBall(61));
        Assert.False(UserDataUtil.IsUnlockBall(62));

        Assert.Equal(new[] { 62 }, Ids(UserDataUtil.SetLevelClear(1, D.Normal, 10900)));
        Assert.True(UserDataUtil.IsUnlockBall(62));
    }

    [Fact]
    public void LevelFailCountsAsPlayShowsStoredBestAndLeavesLevelData()
    {
        // A failure on an unplayed stage reports itself as not cleared, with a best of 0 and its
        // own time.
        var fresh = UserDataUtil.SetLevelFail(2, D.Normal, 3000);
        Assert.False(fresh.isCleared);
        Assert.Equal(0, fresh.best);
        Assert.Equal(3000, fresh.time);
        Assert.Empty(fresh.achievements);

        UserDataUtil.SetLevelClear(2, D.Normal, 5000);
        // A failure after a clear, even a faster one at 1000 ms, is not a record, and the stored
        // best of 5000 stays. Hard keeps its own best, 0.
        var cleared = UserDataUtil.SetLevelFail(2, D.Normal, 1000);
        Assert.False(cleared.isCleared);
        Assert.False(cleared.isNewRecord);
        Assert.Equal(5000, cleared.best);
        Assert.Equal(0, UserDataUtil.SetLevelFail(2, D.Hard, 1000).best);
        Assert.Equal(5000, UserDataUtil.GetStageBestTime(2, D.Normal));
        Assert.False(UserDataUtil.IsCleared(2, D.Hard));

        // Plays so far: the fresh failure, the clear, the Normal failure and the Hard failure make
        // 4. This loop adds 95 more, to 99. The next failure is play 100 and grants ball 41.
        for (int play = 5; play < 100; play++)
        {
            Assert.Empty(UserDataUtil.SetLevelFail(3, D.Normal, 2000).achievements);
        }
        Assert.False(UserDataUtil.IsUnlockBall(41));
        Assert.Equal(new[] { 41 }, Ids(UserDataUtil.SetLevelFail(3, D.Normal, 2000)));
        Assert.True(UserDataUtil.IsUnlockBall(41));

        object summary = Field(Field(typeof(UserDataUtil), "userData"), "user_summary_data");
        Assert.Equal(100, (int)Field(summary, "playNum"));
        Assert.Equal(99, (int)Field(summary, "failureNum"));
        Assert.Equal(1, (int)Field(summary, "clearNum"));
        Assert.False(UserDataUtil.IsCleared(3, D.Normal));
        Assert.Equal(0, UserDataUtil.GetStageBestTime(3, D.Normal));
        // Failures add no level entry, so only stage 2's entry from its clear exists.
        Assert.Single(LevelList());
    }

    [Fact]
    public void LevelsOpenAfterTheOneBeforeIsClearedAcrossNormalToHardOrWithNoAds()
    {
        // At first only Normal stage 1 is open. Each clear opens the next stage on the same
        // difficulty, and clearing Normal 30 alone opens Hard stage 1. No-ads opens every stage,
        // up to Expert 30.
        Assert.True(UserDataUtil.IsOpened(1, D.Normal));
        Assert.False(UserDataUtil.IsOpened(2, D.Normal));
        Assert.False(UserDataUtil.IsOpened(1, D.Hard));

        UserDataUtil.SetLevelClear(1, D.Normal, 9000);
        Assert.True(UserDataUtil.IsOpened(2, D.Normal));
        Assert.False(UserDataUtil.IsOpened(3, D.Normal));
        Assert.False(UserDataUtil.IsOpened(2, D.Hard));

        UserDataUtil.SetLevelClear(30, D.Normal, 20000);
        Assert.True(UserDataUtil.IsOpened(1, D.Hard));
        Assert.False(UserDataUtil.IsOpened(2, D.Hard));
        Assert.False(UserDataUtil.IsOpened(1, D.Expert));

        UserDataUtil.SetNoAdsAndInfiniteBalls(true);
        Assert.True(UserDataUtil.IsOpened(3, D.Normal));
        Assert.True(UserDataUtil.IsOpened(30, D.Expert));
    }

    [Fact]
    public void UnlockableLevelIsFirstUnopenedOnceNormalOneToFiveAreOpen()
    {
        // Level and difficulty are ref outputs, and a level of 0 means none. After clearing 1 to 3
        // nothing is offered. Clearing 4 opens Normal 5, so Normal 6 is offered, and only a result
        // on stage 5 can unlock it.
        int level = -1;
        D difficulty = D.Expert;
        for (int l = 1; l <= 3; l++) UserDataUtil.SetLevelClear(l, D.Normal, 20000);
        UserDataUtil.GetUnlockableLevel(ref level, ref difficulty);
        Assert.Equal((0, D.Normal), (level, difficulty));
        Assert.False(UserDataUtil.CanUnlockNext(3, D.Normal));
        Assert.False(UserDataUtil.CanUnlockNext(4, D.Normal));

        UserDataUtil.SetLevelClear(4, D.Normal, 20000);
        UserDataUtil.GetUnlockableLevel(ref level, ref difficulty);
        Assert.Equal((6, D.Normal), (level, difficulty));
        Assert.True(UserDataUtil.CanUnlockNext(5, D.Normal));
        Assert.False(UserDataUtil.CanUnlockNext(4, D.Normal));
        Assert.False(UserDataUtil.CanUnlockNext(6, D.Normal));

        for (int l = 5; l <= 29; l++) UserDataUtil.SetLevelClear(l, D.Normal, 20000);
        UserDataUtil.GetUnlockableLevel(ref level, ref difficulty);
        // With Normal 1 to 29 cleared, stage 30 is open and the next stage offered is Hard 1,
        // reached from a result on Normal 30.
        Assert.Equal((1, D.Hard), (level, difficulty));
        Assert.True(UserDataUtil.CanUnlockNext(30, D.Normal));
        Assert.False(UserDataUtil.CanUnlockNext(29, D.Normal));

        UserDataUtil.SetLevelClear(30, D.Normal, 20000);
        UserDataUtil.GetUnlockableLevel(ref level, ref difficulty);
        // Clearing Normal 30 opens Hard 1, so the offer moves to Hard 2. No-ads opens everything
        // and leaves nothing to offer.
        Assert.Equal((2, D.Hard), (level, difficulty));
        Assert.True(UserDataUtil.CanUnlockNext(1, D.Hard));
        Assert.False(UserDataUtil.CanUnlockNext(30, D.Normal));

        UserDataUtil.SetNoAdsAndInfiniteBalls(true);
        UserDataUtil.GetUnlockableLevel(ref level, ref difficulty);
        Assert.Equal(0, level);
        Assert.False(UserDataUtil.CanUnlockNext(1, D.Hard));
    }

    [Fact]
    public void UnlockNextLevelOpensTheNextStageForTenMinutesAndNothingPastExpert30()
    {
        // Past Expert 30 there is no next stage, so no entry is written.
        UserDataUtil.UnlockNextLevel(30, D.Expert);
        Assert.Empty(LevelList());

        // Unlocking after Normal 30 opens Hard 1 by a timestamp alone, without clearing Normal 30.
        UserDataUtil.UnlockNextLevel(30, D.Normal);
        Assert.True(UserDataUtil.IsUnlocked(1, D.Hard));
        Assert.True(UserDataUtil.IsOpened(1, D.Hard));
        Assert.False(UserDataUtil.IsUnlocked(1, D.Normal));
        Assert.False(UserDataUtil.IsUnlocked(1, D.Expert));
        Assert.False(UserDataUtil.IsCleared(30, D.Normal));

        // The unlock lasts 600 s: a stamp 598 s old still opens the stage, and one 601 s old has
        // expired.
        SetLevelField(1, "hardUnlockedTime", UserDataUtil.UnixTimestamp() - 598);
        Assert.True(UserDataUtil.IsOpened(1, D.Hard));
        SetLevelField(1, "hardUnlockedTime", UserDataUtil.UnixTimestamp() - 601);
        Assert.False(UserDataUtil.IsUnlocked(1, D.Hard));
        Assert.False(UserDataUtil.IsOpened(1, D.Hard));

        // Unlocking after Normal 4 opens Normal 5 alone, setting its normal timestamp, which
        // expires in the same way.
        UserDataUtil.UnlockNextLevel(4, D.Normal);
        Assert.True(UserDataUtil.IsOpened(5, D.Normal));
        Assert.False(UserDataUtil.IsOpened(4, D.Normal));
        Assert.False(UserDataUtil.IsUnlocked(5, D.Hard));
        SetLevelField(5, "normalUnlockedTime", UserDataUtil.UnixTimestamp() - 601);
        Assert.False(UserDataUtil.IsOpened(5, D.Normal));

    }

    [Fact]
    public void ConstantsGiveTrophyTimesNamesAchievementsAndLevelIds()
    {
        // Stages outside 1 to 30, such as 0 and 31, fall back to 10000. Stage 10's trophy time
        // falls from 22600 on Normal to 14800 on Hard and 13500 on Expert.
        Assert.Equal(10000, Constant.GetTrophyRecord(0, D.Normal));
        Assert.Equal(10000, Constant.GetTrophyRecord(31, D.Expert));
        Assert.Equal(22600, Constant.GetTrophyRecord(10, D.Normal));
        Assert.Equal(14800, Constant.GetTrophyRecord(10, D.Hard));
        Assert.Equal(13500, Constant.GetTrophyRecord(10, D.Expert));

        // The shown names do not match the enum names: Hard is shown as EXPERT, and Expert as
        // EXPERT 45°.
        Assert.Equal("NORMAL", Constant.GetDifficultyName(D.Normal));
        Assert.Equal("EXPERT", Constant.GetDifficultyName(D.Hard));
        Assert.Equal("EXPERT 45°", Constant.GetDifficultyName(D.Expert));

        // An unknown id gives a null achievement. Stage 5 on Hard gives level id 2005, and
        // LevelTests expects 1005 for stage 5 on Normal.
        Assert.Null(Constant.GetAchievementData(99));
        Assert.Equal(41, Constant.GetAchievementData(41).Value.rewardBallId);
        Assert.Equal(2005, Constant.GetLevelId(5, D.Hard));
    }

    [Fact]
    public void RecordsShowSecondsWithHundredthsCutNotRounded()
    {
        // FormatRecord takes milliseconds and cuts off the extra digit instead of rounding: 5007
        // gives 5.00 and 999 gives 0.99. FormatLeaderboardRecord takes hundredths, so 1234 gives
        // 12.34.
        Assert.Equal("12.34", ViewHelper.FormatRecord(12345));
        Assert.Equal("5.00", ViewHelper.FormatRecord(5007));
        Assert.Equal("0.99", ViewHelper.FormatRecord(999));
        Assert.Equal("12.34", ViewHelper.FormatLeaderboardRecord(1234));
    }

    [Fact]
    public void LocalizationPicksPluralFormsAndReportsMissingKeys()
    {
        // LoadLocalizedText is a coroutine, stepped here by MoveNext with no scene running. The
        // manager reports ready only after it finishes, which must take fewer than 10 steps.
        var manager = new LocalizationManager();
        Assert.False(manager.GetIsReady());
        IEnumerator load = manager.LoadLocalizedText("en");
        int steps = 0;
        while (load.MoveNext()) Assert.True(++steps < 10);
        Assert.True(manager.GetIsReady());
        Assert.Equal("Lato-Light", ((Font)Field(manager, "fontLocal"))?.name);

        // The zero, one and other forms all differ from each other and from the not-found text. A
        // count of 0 picks zero, 1 picks one, and both 2 and -1 pick other.
        string zero = manager.GetLocalizedValue("result-remain_zero");
        string one = manager.GetLocalizedValue("result-remain_one");
        string other = manager.GetLocalizedValue("result-remain_other");
        Assert.Equal(4, new[] { zero, one, other, "Localized text not found" }.Distinct().Count());
        Assert.Equal(zero, manager.GetLocalizedValue("result-remain", 0));
        Assert.Equal(one, manager.GetLocalizedValue("result-remain", 1));
        Assert.Equal(other, manager.GetLocalizedValue("result-remain", 2));
        Assert.Equal(other, manager.GetLocalizedValue("result-remain", -1));
        Assert.Equal("Localized text not found", manager.GetLocalizedValue("no-such-key"));
    }
}
