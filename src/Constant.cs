/*
 * Holds fixed game data as static tables: the level range, ball timing in seconds, the achievement
 * list and the per-level trophy times for each difficulty. Static helpers read these tables.
 * GetAchievementData searches the achievement list by id, and GetLevelId folds a level and a
 * difficulty into one integer. GetDifficultyName and GetTrophyRecord map a GameManager.Difficulty
 * to a display label or to a trophy time. None of the helpers write to the tables, so they can be
 * called in any order.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 定数定義
/// Tips:すべてゲーム中不変な値を定義する
/// </summary>
public class Constant : MonoBehaviour
{
    /// <summary>ゲームの開始時のLEVEL</summary>
    public const int MIN_LEVEL = 1;
    /// <summary>LEVEL最大値</summary>
    public const int MAX_LEVEL = 30;
    /// <summary>1回ゲーム開始時に配置されるボール</summary>
    public const int INITIAL_BALL_NUM = 15;
    /// <summary>ボール回復時間[秒]</summary>
    public const int RECOVERY_SECONDS = 120;
    /// <summary>ボールアンロック時間[秒]</summary>
    public const int UNLOCK_SECONDS = 600;
    /// <summary>ボール初期化時間[秒]</summary>
    public const int RESET_BALL_SECONDS = 7200;
    /// <summary>新規遊べるLEVELまでの時間[秒]</summary>
    public const int NOTIFICATION_SECONDS = 24 * 60 * 60;
    /// <summary>実績一覧</summary>
    public static readonly List<AchievementData> ACHIEVEMENT_DATA_LIST = new List<AchievementData>
    {
        new AchievementData(){ id=1, rewardBallId=1, condition=AchievementCondition.None, param1=0 },
        new AchievementData(){ id=11, rewardBallId=11, condition=AchievementCondition.NormalLevelClear, param1=5 },
        new AchievementData(){ id=12, rewardBallId=12, condition=AchievementCondition.NormalLevelClear, param1=15 },
        new AchievementData(){ id=13, rewardBallId=13, condition=AchievementCondition.NormalLevelClear, param1=25 },
        new AchievementData(){ id=14, rewardBallId=14, condition=AchievementCondition.NormalLevelClear, param1=30 },
        new AchievementData(){ id=21, rewardBallId=21, condition=AchievementCondition.HardLevelClear, param1=10 },
        new AchievementData(){ id=22, rewardBallId=22, condition=AchievementCondition.HardLevelClear, param1=20 },
        new AchievementData(){ id=23, rewardBallId=23, condition=AchievementCondition.HardLevelClear, param1=29 },
        new AchievementData(){ id=31, rewardBallId=31, condition=AchievementCondition.ExpertLevelClear, param1=19 },
        new AchievementData(){ id=32, rewardBallId=32, condition=AchievementCondition.ExpertLevelClear, param1=24 },
        new AchievementData(){ id=33, rewardBallId=33, condition=AchievementCondition.ExpertLevelClear, param1=30 },
        new AchievementData(){ id=41, rewardBallId=41, condition=AchievementCondition.TotalPlayNum, param1=100 },
        new AchievementData(){ id=42, rewardBallId=42, condition=AchievementCondition.TotalPlayNum, param1=200 },
        new AchievementData(){ id=43, rewardBallId=43, condition=AchievementCondition.TotalPlayNum, param1=300 },
        new AchievementData(){ id=51, rewardBallId=51, condition=AchievementCondition.TotalTrophyNum, param1=30 },
        new AchievementData(){ id=52, rewardBallId=52, condition=AchievementCondition.TotalTrophyNum, param1=60 },
        new AchievementData(){ id=53, rewardBallId=53, condition=AchievementCondition.TotalTrophyNum, param1=90 },
        new AchievementData(){ id=61, rewardBallId=61, condition=AchievementCondition.Question_00, param1=0 },
        new AchievementData(){ id=62, rewardBallId=62, condition=AchievementCondition.Question_109, param1=0 },
    };
    /// <summary>実績データ</summary>
    public struct AchievementData
    {
        /// <summary>
        /// Key matched by GetAchievementData; in every entry of ACHIEVEMENT_DATA_LIST it equals
        /// rewardBallId, and the ids are grouped by tens per condition (11–14, 21–23 and so on)
        /// rather than being contiguous.
        /// </summary>
        public int id;
        public int rewardBallId;
        public AchievementCondition condition;
        /// <summary>
        /// Number that fills the "xx" in the condition's description: a level for the three
        /// LevelClear conditions, a count for TotalPlayNum and TotalTrophyNum, and 0 for None and
        /// the Question conditions, which take no number.
        /// </summary>
        public int param1;

        /// <summary>
        /// The list above builds its entries with object initializers, which use the struct's
        /// parameterless default constructor, not this one.
        /// </summary>
        private AchievementData(int id, int rewardBallId, AchievementCondition condition, int param1)
        {
            this.id = id;
            this.rewardBallId = rewardBallId;
            this.condition = condition;
            this.param1 = param1;
        }
    }

    /// <summary>実績取得条件</summary>
    public enum AchievementCondition
    {
        /// <summary>解除条件なし</summary>
        None,
        /// <summary>NORMAL LEVELxxでトロフィーをゲット</summary>
        NormalLevelClear,
        /// <summary>HARD LEVELxxでトロフィーをゲット</summary>
        HardLevelClear,
        /// <summary>EXPERT 45°LEVELxxでトロフィーをゲット</summary>
        ExpertLevelClear,
        /// <summary>玉入れ数がxx回以上</summary>
        TotalPlayNum,
        /// <summary>全トロフィー獲得数がxx個</summary>
        TotalTrophyNum,
        /// <summary>クイズ00を正解</summary>
        Question_00,
        /// <summary>クイズ10を正解</summary>
        Question_109,
    }

    /// <summary>トロフィー獲得タイム一覧</summary>
    public static readonly Dictionary<int, TrophyRecord> TROPHY_TIME_DICT = new Dictionary<int, TrophyRecord>
    {
        { 1, new TrophyRecord{normal=1500, hard=1100, expert=1000} },
        { 2, new TrophyRecord{normal=3800, hard=2900, expert=2700} },
        { 3, new TrophyRecord{normal=3400, hard=2100, expert=1900} },
        { 4, new TrophyRecord{normal=3500, hard=2900, expert=2700} },
        { 5, new TrophyRecord{normal=6500, hard=4500, expert=4100} },
        { 6, new TrophyRecord{normal=5300, hard=4200, expert=3800} },
        { 7, new TrophyRecord{normal=3700, hard=3100, expert=2900} },
        { 8, new TrophyRecord{normal=3500, hard=2500, expert=2300} },
        { 9, new TrophyRecord{normal=6000, hard=5100, expert=4700} },
        { 10, new TrophyRecord{normal=22600, hard=14800, expert=13500} },
        { 11, new TrophyRecord{normal=5400, hard=4200, expert=3800} },
        { 12, new TrophyRecord{normal=8400, hard=6800, expert=6100} },
        { 13, new TrophyRecord{normal=7400, hard=4900, expert=4400} },
        { 14, new TrophyRecord{normal=14800, hard=12500, expert=11400} },
        { 15, new TrophyRecord{normal=1800, hard=1400, expert=1300} },
        { 16, new TrophyRecord{normal=2300, hard=1800, expert=1700} },
        { 17, new TrophyRecord{normal=2900, hard=2500, expert=2300} },
        { 18, new TrophyRecord{normal=6200, hard=4100, expert=3700} },
        { 19, new TrophyRecord{normal=5900, hard=5000, expert=4500} },
        { 20, new TrophyRecord{normal=15500, hard=10900, expert=9900} },
        { 21, new TrophyRecord{normal=2500, hard=2100, expert=1900} },
        { 22, new TrophyRecord{normal=4300, hard=3600, expert=3300} },
        { 23, new TrophyRecord{normal=6900, hard=5800, expert=5300} },
        { 24, new TrophyRecord{normal=5900, hard=4900, expert=4500} },
        { 25, new TrophyRecord{normal=11400, hard=8200, expert=7400} },
        { 26, new TrophyRecord{normal=3000, hard=2500, expert=2300} },
        { 27, new TrophyRecord{normal=2500, hard=2100, expert=1900} },
        { 28, new TrophyRecord{normal=4700, hard=3900, expert=3600} },
        { 29, new TrophyRecord{normal=7800, hard=5600, expert=5100} },
        { 30, new TrophyRecord{normal=11800, hard=10000, expert=9100} },
    };
    /// <summary>トロフィー獲得タイム構造体</summary>
    public struct TrophyRecord
    {
        /// <summary>
        /// Trophy time for NORMAL, returned by GetTrophyRecord; in every row of TROPHY_TIME_DICT,
        /// normal is greater than hard, and hard is greater than expert.
        /// </summary>
        public int normal;
        public int hard;
        public int expert;
    }

    /// <summary>IDから実績データを取得する(見つからなければnull)</summary>
    public static AchievementData? GetAchievementData(int id)
    {
        // Linear scan, because ids are sparse (1, 11–14, 21–23, …) and cannot serve as list
        // indices; the first entry with a matching id is returned, and since the ids in the list
        // are all distinct, there is at most one.
        foreach (AchievementData data in ACHIEVEMENT_DATA_LIST)
        {
            if (data.id == id)
            {
                return data;
            }
        }
        // Reached for any id not in the list, for example 2 or 15, so callers must check HasValue
        // before reading the result.
        return null;
    }

    /// <summary>LEVELと難易度からLEVEL IDを取得する</summary>
    public static int GetLevelId(int level, GameManager.Difficulty difficulty)
    {
        // Multiplying the difficulty's enum value by 1000 keeps the three difficulties in separate
        // ranges; for example, if the enum value is 1, level 5 becomes 1005. Two pairs can only
        // collide when level reaches 1000 or more, and MAX_LEVEL is 30.
        return level + (int)difficulty * 1000;
    }

    /// <summary>難易度の表示名を取得する</summary>
    public static string GetDifficultyName(GameManager.Difficulty difficulty)
    {
        switch (difficulty)
        {
            // The display label does not follow the enum name: Hard is shown as "EXPERT" and
            // Expert as "EXPERT 45°", the same wording the ExpertLevelClear description uses.
            case GameManager.Difficulty.Hard:
                return "EXPERT";
            case GameManager.Difficulty.Expert:
                return "EXPERT 45°";
            case GameManager.Difficulty.Normal:
            // Normal and any enum value not listed both fall through to the "NORMAL" label.
            default:
                return "NORMAL";
        }
    }

    /// <summary>LEVELと難易度からトロフィー獲得タイムを取得する</summary>
    public static int GetTrophyRecord(int level, GameManager.Difficulty difficulty)
    {
        // The table only has keys 1 through 30, so a level such as 0 or 31 gets 10000, whatever
        // the difficulty.
        if (!TROPHY_TIME_DICT.ContainsKey(level))
        {
            return 10000;
        }
        // The ContainsKey test above guarantees this indexer finds the level, so it cannot throw
        // KeyNotFoundException here.
        TrophyRecord record = TROPHY_TIME_DICT[level];
        switch (difficulty)
        {
            case GameManager.Difficulty.Hard:
                return record.hard;
            case GameManager.Difficulty.Expert:
                return record.expert;
            case GameManager.Difficulty.Normal:
            // Any difficulty not matched above gets the normal time; for example, level 10 returns
            // 22600 for Normal, 14800 for Hard and 13500 for Expert.
            default:
                return record.normal;
        }
    }
}
