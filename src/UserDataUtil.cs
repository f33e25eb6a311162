/*
 * Keeps the player's save data in one static UserData object and offers static getters and setters
 * over it for settings, ball recovery, per-level clears, best times, trophies, unlocks,
 * achievements, reward balls and language. Load reads the save file once, decrypts it with the
 * nested Enc class and overwrites the in-memory object. Save serializes it back through the same
 * cipher to the path Load computed. Clearing or failing a level updates level entries and play
 * counters first, then walks the achievement table and unlocks reward balls. Whether a stage is
 * open depends on purchases, clears and time-limited unlock stamps, with levels wrapping across
 * difficulties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
public class UserDataUtil : MonoBehaviour
{
    /// <summary>
    /// Empty until Load runs, and Save writes to whatever path is here, so Load must be called
    /// before Save can reach the save file.
    /// </summary>
    static string SAVE_PATH = string.Empty;

    /// <summary>
    /// Each entry's index equals its array position, which SetLanguage(int) relies on. The code is
    /// the value stored in userData.language, and entry 0 is the fallback in GetSystemLanguageCode.
    /// </summary>
    public static LanguageInfo[] LANGUAGES = {
        new LanguageInfo()
        {
            systemLanguage = SystemLanguage.English,
            index = 0,
            code = "en",
            name = "English"
        },
        new LanguageInfo()
        {
            systemLanguage = SystemLanguage.Japanese,
            index = 1,
            code = "ja",
            name = "日本語"
        },
        new LanguageInfo()
        {
            systemLanguage = SystemLanguage.ChineseSimplified,
            index = 2,
            code = "sc",
            name = "簡體中文 "
        },
        new LanguageInfo()
        {
            systemLanguage = SystemLanguage.ChineseTraditional,
            index = 3,
            code = "tc",
            name = "繁體中文"
        },
        new LanguageInfo()
        {
            systemLanguage = SystemLanguage.Korean,
            index = 4,
            code = "ko",
            name = "한국어 "
        },
    };

    /// <summary>
    /// The single in-memory save state shared by every accessor. Changes live only in memory until
    /// Save writes them, and Load overwrites this object in place rather than replacing it.
    /// </summary>
    private static UserData userData = new UserData();

    /// <summary>
    /// Set only after a file was read and parsed, so a missing file or a failing Load leaves it
    /// false and the next Load tries again.
    /// </summary>
    private static bool isLoaded = false;

    [Serializable]
    class UserLevelData
    {
        public bool cleared;
        public bool trophy;
        public int best_time;
    }


    /// <summary>
    /// Per-level record kept in user_level_data_list_v2, with a cleared flag, trophy flag, best
    /// time and unlock stamp for each difficulty. A best time of 0 means no record yet, and unlock
    /// times are Unix seconds from UnixTimestamp.
    /// </summary>
    [Serializable]
    class UserLevelDataV2
    {
        public int level;

        public bool bNormal;
        public bool bHard;
        public bool bExpert;

        public bool bNormalTrophy;
        public bool bHardTrophy;
        public bool bExpertTrophy;

        public int normalBest;
        public int hardBest;
        public int expertBest;

        public int normalUnlockedTime;
        public int hardUnlockedTime;
        public int expertUnlockedTime;
    }

    /// <summary>
    /// Lookup row that maps a Unity SystemLanguage to the short code stored in save data and a
    /// display name.
    /// </summary>
    public class LanguageInfo
    {
        public SystemLanguage systemLanguage { get; set; }
        public int index { get; set; }
        public string name { get; set; }
        public string code { get; set; }
    }

    /// <summary>
    /// One entry per achievement id, created on first lookup by GetUserAchievement; clearedAt is
    /// the Unix second it was achieved and stays 0 until then.
    /// </summary>
    [Serializable]
    public class UserAchievement
    {
        public int achievementId;
        public bool bClear;
        public int clearedAt;
    }

    /// <summary>
    /// Running totals bumped by SetUserSummaryData on every result; TotalPlayNum and TotalTrophyNum
    /// achievements compare against playNum and trophyNum.
    /// </summary>
    [Serializable]
    public class UserSummaryData
    {
        public int playNum;
        public int clearNum;
        public int failureNum;
        public int trophyNum;
    }

    /// <summary>
    /// Root object for the save file. JsonUtility writes its public fields, and FromJsonOverwrite
    /// in Load replaces only fields found in the file, so the initializers here are what a player
    /// gets for anything absent from the save.
    /// </summary>
    [Serializable]
    class UserData
    {
        public UserLevelData[] user_level_data = new UserLevelData[Constant.MAX_LEVEL];
        public int[] unlocked_time_list = new int[Constant.MAX_LEVEL];
        public bool replay_enabled = true;
        public bool bgm_enabled = true;
        public bool se_enabled = true;
        public UserLevelData first_user_level_data = new UserLevelData();
        public int ball_num = Constant.INITIAL_BALL_NUM;
        public int recover_time;
        public int result_ads_num = 0;
        public int review_status = 0;

        /// <summary>
        /// Empty means no choice has been made, and GetLanguage then follows the device language.
        /// </summary>
        public string language = string.Empty;

        public List<UserLevelDataV2> user_level_data_list_v2 = new List<UserLevelDataV2>();


        /// <summary>
        /// When true, GetResetBallTime returns 0, IsOpened opens every stage and GetUnlockableLevel
        /// reports nothing to unlock.
        /// </summary>
        public bool isNoAdsAndInfiniteBalls;

        public int lastSelectBallAt;

        public int lastPlayedAt;
        /// <summary>
        /// Ball ids earned from achievements. UnlockBall keeps the list free of duplicates, and id
        /// 1 counts as owned without being listed.
        /// </summary>
        public List<int> unlocked_user_ball = new List<int>();
        public int ballId = 1;

        public List<UserAchievement> user_achievement_list = new List<UserAchievement>();
        public UserSummaryData user_summary_data = new UserSummaryData();

    }

    // データの読み込み.
    public static void Load()
    {
        // Returns at once after a successful load so that later calls do not discard in-memory
        // changes by re-reading the file.
        if (isLoaded)
        {
            return;
        }

        // The path is set before the existence check, so even when no file exists yet, Save can
        // later create it here.
        SAVE_PATH = Application.persistentDataPath + "/persistent_user_data";

        // ファイルが無いなら作らない.
        if (!File.Exists(SAVE_PATH))
        {
            // With no file, userData keeps its field initializers as a fresh save.
            return;
        }

        // 暗号化されたテキストを読み込む.
        string sourceString = File.ReadAllText(SAVE_PATH);

        //// テキストを復号化する.
        string jsonString = Enc.DecryptString(sourceString);


        // ユーザデータを復元.
        JsonUtility.FromJsonOverwrite(jsonString, userData);

        // Reached only when reading, Base64 decoding, decryption and JSON parsing all succeeded;
        // an exception from any of them leaves Load without setting the flag and passes up to the
        // caller.
        isLoaded = true;
    }

    // データの保存.
    public static void Save()
    {
        //// データを Json 形式の文字列に変換する.
        string jsonString = JsonUtility.ToJson(userData);

        //// 文字列を暗号化する
        string encryptString = Enc.EncryptString(jsonString);

        //// 暗号化した文字列をファイルに保存する.
        File.WriteAllText(SAVE_PATH, encryptString);
    }

    /// <summary>
    /// Symmetric cipher for the save text, with one shared Rijndael instance whose key and IV are
    /// derived once from PASS and SALT in the static constructor. EncryptString and DecryptString
    /// are exact inverses (UTF-8, encrypt, Base64 and back). Any change to PASS, SALT, the salt
    /// swaps, the iteration count or the derivation order makes existing save files fail to
    /// decrypt.
    /// </summary>
    class Enc
    {
        //パスワード
        private const string PASS = "PLACEHOLDER_PASSWORD";

        //ソルト
        private const string SALT = "PLACEHOLDER_SALT";

        //静的コンストラクタ
        static Enc()
        {
            // Uses the RijndaelManaged defaults of a 256-bit key, 128-bit block, CBC mode and
            // PKCS7 padding; the sizes read below decide how many bytes are derived.
            rijndael = new RijndaelManaged();

            //パスワードから共有キーと初期化ベクタを作成
            byte[] key, iv;
            GenerateKeyFromPassword(
            rijndael.KeySize, out key, rijndael.BlockSize, out iv);
            // Key and IV stay fixed for the lifetime of the process and are shared by every
            // encrypt and decrypt call.
            rijndael.Key = key;
            rijndael.IV = iv;
        }

        private static RijndaelManaged rijndael;

        //文字列を暗号化する
        public static string EncryptString(string sourceString)
        {
            //文字列をバイト型配列に変換する
            byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(sourceString);

            //対称暗号化オブジェクトの作成
            ICryptoTransform encryptor = rijndael.CreateEncryptor();
            //バイト型配列を暗号化する
            byte[] encBytes = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            // Only the per-call transform is disposed; the shared rijndael stays usable for later
            // calls.
            encryptor.Dispose();

            //バイト型配列を文字列に変換して返す
            return Convert.ToBase64String(encBytes);
        }
        //文字列を複号化する
        public static string DecryptString(string sourceString)
        {
            //文字列をバイト型配列に戻す
            byte[] strBytes = Convert.FromBase64String(sourceString);

            //対称暗号化オブジェクトの作成
            ICryptoTransform decryptor = rijndael.CreateDecryptor();
            //バイト型配列を複号化する
            //復号化に失敗すると例外CryptographicExceptionが発生
            byte[] decBytes = decryptor.TransformFinalBlock(
            strBytes, 0, strBytes.Length);
            decryptor.Dispose();

            //バイト型配列を文字列に戻して返す
            return System.Text.Encoding.UTF8.GetString(decBytes);
        }

        //パスワードから共有キーと初期化ベクタを生成する
        private static void GenerateKeyFromPassword(int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
            // The swap pairs below reach index 11, so the UTF-8 salt must be at least 12 bytes
            // long or the swap throws IndexOutOfRangeException.
            byte[] salt = System.Text.Encoding.UTF8.GetBytes(SALT);

            {
                int[,] swap = new int[,] { { 3, 7 }, { 5, 11 } };

                for (int i = 0; i < swap.GetLength(0); i++)
                {
                    byte tmp = salt[swap[i, 0]];
                    salt[swap[i, 0]] = salt[swap[i, 1]];
                    salt[swap[i, 1]] = tmp;
                }
            }

            //Rfc2898DeriveBytesオブジェクトを作成する
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(PASS, salt);
            // Set before the first GetBytes call, which is when the derivation uses it.
            deriveBytes.IterationCount = 829;
            //反復処理回数を指定する デフォルトで1000回
            //共有キーと初期化ベクタを生成する
            key = deriveBytes.GetBytes(keySize / 8);
            // GetBytes continues the same derived output stream, so the IV is the bytes right
            // after the key. With the default sizes, that is 32 key bytes and then 16 IV bytes,
            // and swapping these two calls would change both values.
            iv = deriveBytes.GetBytes(blockSize / 8);
        }
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, truncated to int. Every stored time in the save
    /// (recover_time, lastPlayedAt, unlock stamps, clearedAt) uses this scale.
    /// </summary>
    public static int UnixTimestamp()
    {
        DateTime unitTimeEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return (int)(DateTime.UtcNow - unitTimeEpoch).TotalSeconds;
    }

    /// <summary>
    /// A stored 0 is what HasRecoveryTime reads as no recovery pending.
    /// </summary>
    public static void SetRecoverTime(int unixtime)
    {
        userData.recover_time = unixtime;
    }

    public static int GetRecoveryTime()
    {
        return userData.recover_time;
	}

    /// <summary>
    /// A negative argument means use the stored recover_time. The result is the seconds left until
    /// recoveryTime plus RECOVERY_SECONDS: with 1000 stored and now at 1050, it is RECOVERY_SECONDS
    /// minus 50, and it goes negative once that moment has passed.
    /// </summary>
    public static int GetRecoveryLeftTime(int recoveryTime = -1)
    {
        if (recoveryTime < 0)
        {
            recoveryTime = GetRecoveryTime();
        }

        return (recoveryTime + Constant.RECOVERY_SECONDS) - UnixTimestamp(); // 120秒（2分）回復.
    }

    /// <summary>
    /// Refills balls to the cap and clears both recover_time and lastPlayedAt, so HasRecoveryTime
    /// turns false and GetResetBallTime returns 0 until UpdateLastPlayedAt runs again.
    /// </summary>
    public static void RecoveryBall()
    {


        SetRemainNum(Constant.INITIAL_BALL_NUM);
        userData.recover_time = 0;

        userData.lastPlayedAt = 0;
    }


    public static void UpdateLastPlayedAt()
    {
        userData.lastPlayedAt = UnixTimestamp();
    }

    public static bool HasRecoveryTime()
    {
        return userData.recover_time != 0;
    }

    /// <summary>
    /// Returns the constant cap, not the stored ball_num.
    /// </summary>
    public static int GetRemainNum()
    {
        return Constant.INITIAL_BALL_NUM;
    }

    /// <summary>
    /// Clamps into 0..INITIAL_BALL_NUM: -3 stores 0, and INITIAL_BALL_NUM + 5 stores
    /// INITIAL_BALL_NUM.
    /// </summary>
    public static void SetRemainNum(int num)
    {
        userData.ball_num = Mathf.Clamp(num, 0, Constant.INITIAL_BALL_NUM);
    }


    /// <summary>
    /// Returns an absolute Unix second, lastPlayedAt plus RESET_BALL_SECONDS. It returns 0 when
    /// balls are infinite or when nothing has been played since the last recovery.
    /// </summary>
    public static int GetResetBallTime()
    {

        if (IsNoAdsAndInfiniteBalls())
        {
            return 0;
        }

        if (userData.lastPlayedAt <= 0)
        {
            return 0;
        }

        return userData.lastPlayedAt + Constant.RESET_BALL_SECONDS;
    }

    /// <summary>
    /// Returns false in every case, without consulting GetResetBallTime.
    /// </summary>
    public static bool ShouldResetBall()
    {
        return false;
    }




    /// <summary>
    /// Linear search that returns the first entry for the level, or null when none exists; callers
    /// treat null as not cleared, no trophy, best 0 and not unlocked. SetLevelClear and UnlockLevel
    /// add an entry only after this returns null, which keeps one entry per level.
    /// </summary>
    private static UserLevelDataV2 GetUserLevelDataV2(int level)
    {
        foreach (UserLevelDataV2 userLevelData in userData.user_level_data_list_v2)
        {
            if (userLevelData.level == level)
            {
                return userLevelData;
            }
        }

        return null;
    }

    /// <summary>
    /// 0 means no stored record, both for a missing level entry and for a difficulty never cleared.
    /// Any difficulty other than Hard and Expert reads the Normal fields.
    /// </summary>
    public static int GetStageBestTime(int level, GameManager.Difficulty difficulty)
    {
        UserLevelDataV2 userLevelData = GetUserLevelDataV2(level);

        if (userLevelData == null)
        {
            return 0;
        }

        switch (difficulty)
        {
            case GameManager.Difficulty.Hard:
                return userLevelData.hardBest;

            case GameManager.Difficulty.Expert:
                return userLevelData.expertBest;

            case GameManager.Difficulty.Normal:
            default:
                return userLevelData.normalBest;
        }
    }

    /// <summary>
    /// Same lookup and Normal fallback as GetStageBestTime, reading the trophy flags instead.
    /// </summary>
    public static bool GetHasTrophy(int level, GameManager.Difficulty difficulty)
    {
        UserLevelDataV2 userLevelData = GetUserLevelDataV2(level);

        if (userLevelData == null)
        {
            return false;
        }

        switch (difficulty)
        {
            case GameManager.Difficulty.Hard:
                return userLevelData.bHardTrophy;

            case GameManager.Difficulty.Expert:
                return userLevelData.bExpertTrophy;

            case GameManager.Difficulty.Normal:
            default:
                return userLevelData.bNormalTrophy;
        }
    }

    /// <summary>
    /// A failure changes no stored level data; it counts the play and the failure, fills the result
    /// and checks play-count achievements.
    /// </summary>
    public static GameManager.ResultData SetLevelFail(int level, GameManager.Difficulty difficulty, int time)
    {
        GameManager.ResultData resultData = new GameManager.ResultData(level, difficulty);

        // The previous best is reported only when the stage was cleared before; IsCleared also
        // wraps out-of-range levels into the neighbouring difficulty.
        if (IsCleared(level, difficulty))
        {
            resultData.best = GetStageBestTime(level, difficulty);
        }


        // Counted as a play and a failure before the check, so a TotalPlayNum check sees this play.
        SetUserSummaryData(false, false);
        List<UserAchievement> newUserAchievements = SetAchievementsForFail(level, difficulty);

        resultData.achievements = newUserAchievements;
        resultData.time = time;


        resultData.isCleared = false;

        return resultData;
    }

    /// <summary>
    /// Creates the level entry on first clear and merges this run into that difficulty's trophy
    /// flag and best time. It then counts the play and checks achievements, in that order, so
    /// count-based achievements see this clear. Changes stay in userData until Save.
    /// </summary>
    public static GameManager.ResultData SetLevelClear(int level, GameManager.Difficulty difficulty, int time)
    {
        GameManager.ResultData resultData = new GameManager.ResultData(level, difficulty);

        UserLevelDataV2 userLevelData = GetUserLevelDataV2(level);

        if (userLevelData == null)
        {
            userLevelData = new UserLevelDataV2();
            userLevelData.level = level;
            userData.user_level_data_list_v2.Add(userLevelData);
        }


        bool bNewTrophy = false;


        // A trophy once held is never removed. A new one is earned when time is at or below the
        // level's trophy record, and only then is bNewTrophy set, so trophyNum counts each trophy
        // once.
        bool bTrophy = GetHasTrophy(level, difficulty);
        if (!bTrophy)
        {
            if (time <= Constant.GetTrophyRecord(level, difficulty))
            {
                bTrophy = true;
                bNewTrophy = true;
            }
        }

        int best = GetStageBestTime(level, difficulty);

        // A stored 0 counts as no record. With a best of 5230, a time of 4980 replaces it and
        // flags a new record, while an equal 5230 keeps it and does not.
        if (best == 0 || best > time)
        {
            best = time;

            resultData.isNewRecord = true;
        }


        // Any difficulty other than Hard or Expert writes the Normal fields, matching the reads in
        // GetStageBestTime and GetHasTrophy.
        switch (difficulty)
        {
            case GameManager.Difficulty.Hard:
                userLevelData.bHard = true;
                userLevelData.bHardTrophy = bTrophy;
                userLevelData.hardBest = best;
                break;

            case GameManager.Difficulty.Expert:
                userLevelData.bExpert = true;
                userLevelData.bExpertTrophy = bTrophy;
                userLevelData.expertBest = best;
                break;

            case GameManager.Difficulty.Normal:
            default:
                userLevelData.bNormal = true;
                userLevelData.bNormalTrophy = bTrophy;
                userLevelData.normalBest = best;
                break;
        }

        SetUserSummaryData(true, bNewTrophy);

        List<UserAchievement> newUserAchievements = SetAchievementsForClear(level, difficulty, true, bNewTrophy, time);

        resultData.achievements = newUserAchievements;
        resultData.isCleared = true;
        // True whenever the trophy is held, including one from an earlier run; only bNewTrophy
        // feeds the counters.
        resultData.gotTrophy = bTrophy;
        resultData.best = best;
        resultData.time = time;


        return resultData;
    }

    /// <summary>
    /// Every call adds one play and exactly one of clear or failure, while trophyNum grows only for
    /// a newly earned trophy.
    /// </summary>
    private static void SetUserSummaryData(bool bClear, bool bTrophy)
    {
        userData.user_summary_data.playNum++;
        if (bClear)
        {
            userData.user_summary_data.clearNum++;
        }
        else
        {
            userData.user_summary_data.failureNum++;
        }
        if (bTrophy)
        {
            userData.user_summary_data.trophyNum++;
        }
    }

    /// <summary>
    /// Only TotalPlayNum can be met on a failure. Each achievement is looked up with
    /// GetUserAchievement, which creates any missing entry, so this loop also fills
    /// user_achievement_list with every id in the table.
    /// </summary>
    private static List<UserAchievement> SetAchievementsForFail(int level, GameManager.Difficulty difficulty)
    {
        List<UserAchievement> newUserAchievements = new List<UserAchievement>();

        foreach (Constant.AchievementData achievementData in Constant.ACHIEVEMENT_DATA_LIST)
        {
            UserAchievement userAchievement = GetUserAchievement(achievementData.id);
            // Entries already achieved are skipped, so an achievement is granted, stamped and
            // rewarded at most once.
            if (userAchievement.bClear)
            {
                continue;
            }

            bool bAchieved = false;

            switch (achievementData.condition)
            {
                case Constant.AchievementCondition.TotalPlayNum:
                    if (userData.user_summary_data.playNum >= achievementData.param1)
                    {
                        bAchieved = true;
                    }
                    break;
            }

            if (bAchieved)
            {
                userAchievement.bClear = true;
                // This stamp also drives GetRecentBallAt and HasNewBall.
                userAchievement.clearedAt = UnixTimestamp();

                if (achievementData.rewardBallId > 0)
                {
                    // UnlockBall ignores ids already owned, so a repeated reward adds no
                    // duplicate.
                    UnlockBall(achievementData.rewardBallId);
                }

                newUserAchievements.Add(userAchievement);
            }
        }

        return newUserAchievements;
    }

    /// <summary>
    /// Same grant flow as SetAchievementsForFail, with more conditions. Level-clear conditions
    /// match param1 against the level and require the exact difficulty. The returned list holds
    /// only the entries achieved by this call.
    /// </summary>
    private static List<UserAchievement> SetAchievementsForClear(int level, GameManager.Difficulty difficulty, bool bClear, bool bTrophy, int time)
    {
        List<UserAchievement> newUserAchievements = new List<UserAchievement>();

        foreach (Constant.AchievementData achievementData in Constant.ACHIEVEMENT_DATA_LIST)
        {
            UserAchievement userAchievement = GetUserAchievement(achievementData.id);
            if (userAchievement.bClear)
            {
                continue;
            }

            bool bAchieved = false;

            switch (achievementData.condition)
            {
                case Constant.AchievementCondition.NormalLevelClear:
                    if (bClear && achievementData.param1 == level && difficulty == GameManager.Difficulty.Normal)
                    {
                        bAchieved = true;
                    }
                    break;

                case Constant.AchievementCondition.HardLevelClear:
                    if (bClear && achievementData.param1 == level && difficulty == GameManager.Difficulty.Hard)
                    {
                        bAchieved = true;
                    }
                    break;

                case Constant.AchievementCondition.ExpertLevelClear:
                    if (bClear && achievementData.param1 == level && difficulty == GameManager.Difficulty.Expert)
                    {
                        bAchieved = true;
                    }
                    break;

                case Constant.AchievementCondition.TotalPlayNum:
                    if (userData.user_summary_data.playNum >= achievementData.param1)
                    {
                        bAchieved = true;
                    }
                    break;

                case Constant.AchievementCondition.TotalTrophyNum:
                    if (userData.user_summary_data.trophyNum >= achievementData.param1)
                    {
                        bAchieved = true;
                    }
                    break;

                case Constant.AchievementCondition.Question_00:
                    // Takes the two digits that FormatRecord shows after the point. 12000 and
                    // 12005 both give 0 and are shown as 12.00, so they achieve it, while 12340
                    // gives 34.
                    int dsec = time / 10 % 100;
                    if (dsec == 0)
                    {
                        bAchieved = true;
                    }
                    break;

                case Constant.AchievementCondition.Question_109:
                    // Exact match only: 10900, shown by FormatRecord as 10.90, counts, but 10905,
                    // shown the same way, does not.
                    if (time == 10900)
                    {
                        bAchieved = true;
                    }
                    break;
            }


            if (bAchieved)
            {
                userAchievement.bClear = true;
                userAchievement.clearedAt = UnixTimestamp();

                if (achievementData.rewardBallId > 0)
                {
                    UnlockBall(achievementData.rewardBallId);
                }

                newUserAchievements.Add(userAchievement);
            }
        }

        return newUserAchievements;
    }

    /// <summary>
    /// True when any of the three difficulties is cleared.
    /// </summary>
    public static bool IsCleared(int level)
    {
        UserLevelDataV2 userLevelData = GetUserLevelDataV2(level);

        if (userLevelData == null)
        {
            return false;
        }

        return (userLevelData.bNormal || userLevelData.bHard || userLevelData.bExpert);
    }

    /// <summary>
    /// Out-of-range levels wrap one step: a level below MIN_LEVEL checks MAX_LEVEL of the previous
    /// difficulty, and one above MAX_LEVEL checks MIN_LEVEL of the next. IsOpened relies on this
    /// when it checks level - 1 for a difficulty's first level.
    /// </summary>
    public static bool IsCleared(int level, GameManager.Difficulty difficulty)
    {
        if (level < Constant.MIN_LEVEL)
        {
            // 一つ前の難易度の 30 をチェック.
            return IsCleared(Constant.MAX_LEVEL, difficulty - 1);
        }

        if (level > Constant.MAX_LEVEL)
        {
            // 一つ次の難易度の 1 をチェック.
            return IsCleared(Constant.MIN_LEVEL, difficulty + 1);
        }

        switch (difficulty)
        {
            case GameManager.Difficulty.Normal:
                return IsNormalCleared(level);
            case GameManager.Difficulty.Hard:
                return IsHardCleared(level);
            case GameManager.Difficulty.Expert:
                return IsExpertCleared(level);
        }

        // Reached when the difficulty, possibly shifted by the wrap above, matches no case.
        return false;
    }

    public static bool IsNormalCleared(int level)
    {
        UserLevelDataV2 userLevelData = GetUserLevelDataV2(level);

        if (userLevelData == null)
        {
            return false;
        }

        return userLevelData.bNormal;
    }

    public static bool IsHardCleared(int level)
    {
        UserLevelDataV2 userLevelData = GetUserLevelDataV2(level);

        if (userLevelData == null)
        {
            return false;
        }

        return userLevelData.bHard;
    }

    public static bool IsExpertCleared(int level)
    {
        UserLevelDataV2 userLevelData = GetUserLevelDataV2(level);

        if (userLevelData == null)
        {
            return false;
        }

        return userLevelData.bExpert;
    }

    public static int GetSkipedResultAdsNum()
    {
        return userData.result_ads_num;
    }

    public static void SetSkipedResultAdsNum(int num)
    {
        userData.result_ads_num = num;
    }

    public static bool GetReplayEnabled()
    {
        return userData.replay_enabled;
    }

    public static void SetReplayEnabled(bool enabled)
    {
        userData.replay_enabled = enabled;
    }

    public static bool GetBgmEnabled()
    {
        return userData.bgm_enabled;
    }

    public static void SetBgmEnabled(bool enabled)
    {
        userData.bgm_enabled = enabled;
    }

    public static bool GetSeEnabled()
    {
        return userData.se_enabled;
    }

    public static void SetSeEnabled(bool enabled)
    {
        userData.se_enabled = enabled;
    }

    /// <summary>
    /// Any non-zero status counts as done.
    /// </summary>
    public static bool IsReviewDone()
    {
        return (userData.review_status != 0);
    }

    public static void SetReviewStatus(int status)
    {
        userData.review_status = status;
    }

    public static void SetNoAdsAndInfiniteBalls(bool flg)
    {
        userData.isNoAdsAndInfiniteBalls = flg;
    }

    public static bool IsNoAdsAndInfiniteBalls()
    {
        return userData.isNoAdsAndInfiniteBalls;
    }

    /// <summary>
    /// Tries an exact table match first. Generic Chinese, which has no table row, maps to sc, and
    /// anything else falls back to the first entry's code.
    /// </summary>
    public static string GetSystemLanguageCode()
    {
        foreach (LanguageInfo languageInfo in LANGUAGES)
        {
            if (Application.systemLanguage == languageInfo.systemLanguage)
            {
                return languageInfo.code;
            }
        }

        if (Application.systemLanguage == SystemLanguage.Chinese)
        {
            return "sc";
        }

        return LANGUAGES[0].code;
    }

    /// <summary>
    /// The device language is looked up on each call and not written to userData, so it follows
    /// system changes until SetLanguage stores a code.
    /// </summary>
    public static string GetLanguage()
    {
        if (userData.language == string.Empty)
        {
            return GetSystemLanguageCode();
        }

        return userData.language;
    }

    public static void SetLanguage(string lang)
    {
        userData.language = lang;
    }

    /// <summary>
    /// Indexes past the end are ignored, while a negative index is not checked and throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static void SetLanguage(int index)
    {
        if (index < LANGUAGES.Length)
        {
            SetLanguage(LANGUAGES[index].code);
        }
    }


    /// <summary>
    /// A missing entry reads as locked. A level counts as unlocked only for UNLOCK_SECONDS after
    /// its stamp: unlocked at 1000, it reads true while now is at most 1000 plus UNLOCK_SECONDS,
    /// and false afterwards.
    /// </summary>
    public static bool IsUnlocked(int level, GameManager.Difficulty difficulty)
    {
        UserLevelDataV2 userLevelData = GetUserLevelDataV2(level);

        if (userLevelData == null)
        {
            return false;
        }

        int unlockedTime = 0;
        switch (difficulty)
        {
            case GameManager.Difficulty.Normal:
                unlockedTime = userLevelData.normalUnlockedTime;
                break;
            case GameManager.Difficulty.Hard:
                unlockedTime = userLevelData.hardUnlockedTime;
                break;
            case GameManager.Difficulty.Expert:
                unlockedTime = userLevelData.expertUnlockedTime;
                break;
        }

        return unlockedTime + Constant.UNLOCK_SECONDS >= UnixTimestamp();
    }

    /// <summary>
    /// Advances to the next stage, wrapping from MAX_LEVEL to MIN_LEVEL of the next difficulty; the
    /// last Expert level has no successor, so nothing happens there.
    /// </summary>
    public static void UnlockNextLevel(int level, GameManager.Difficulty difficulty)
    {
        if (level >= Constant.MAX_LEVEL && difficulty >= GameManager.Difficulty.Expert)
        {
            return;
        }

        if (level >= Constant.MAX_LEVEL)
        {
            level = Constant.MIN_LEVEL;
            difficulty = difficulty + 1;
        }
        else
        {
            level++;
        }

        UnlockLevel(level, difficulty);
    }

    /// <summary>
    /// Creates the entry when needed and stamps the chosen difficulty's unlock time with now, which
    /// starts the window that IsUnlocked checks. Calling it again restarts that window.
    /// </summary>
    public static void UnlockLevel(int level, GameManager.Difficulty difficulty)
    {
        if (level > Constant.MAX_LEVEL && difficulty > GameManager.Difficulty.Expert)
        {
            // Pure mode はここでは解放できない.
            return;
        }

        UserLevelDataV2 userLevelData = GetUserLevelDataV2(level);

        if (userLevelData == null)
        {
            userLevelData = new UserLevelDataV2();
            userLevelData.level = level;
            userData.user_level_data_list_v2.Add(userLevelData);
        }

        switch (difficulty)
        {
            case GameManager.Difficulty.Normal:
                userLevelData.normalUnlockedTime = UnixTimestamp();
                break;
            case GameManager.Difficulty.Hard:
                userLevelData.hardUnlockedTime = UnixTimestamp();
                break;
            case GameManager.Difficulty.Expert:
                userLevelData.expertUnlockedTime = UnixTimestamp();
                break;
        }
    }

    /// <summary>
    /// Any one of these checks suffices: infinite balls, the first Normal level, a clear of this
    /// stage, an active unlock window, or a clear of the stage before it. For a first level, level
    /// - 1 reaches the previous difficulty's last level through IsCleared.
    /// </summary>
    public static bool IsOpened(int level, GameManager.Difficulty difficulty)
    {
        if (IsNoAdsAndInfiniteBalls())
        {
            return true;
        }

        // Level 1-Normal は常に選択可能.
        if (level <= Constant.MIN_LEVEL && difficulty == GameManager.Difficulty.Normal)
        {
            return true;
        }

        // クリア済み
        if (IsCleared(level, difficulty))
        {
            return true;
        }

        // 解放済み
        if (IsUnlocked(level, difficulty))
        {
            return true;
        }

        // 一つ前のレベルをクリアしている場合は選択可能.
        if (IsCleared(level - 1, difficulty))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same next-stage wrap as UnlockNextLevel, then asks IsOpened about that stage.
    /// </summary>
    public static bool IsOpenedNext(int level, GameManager.Difficulty difficulty)
    {
        if (level >= Constant.MAX_LEVEL)
        {
            level = Constant.MIN_LEVEL;
            difficulty = difficulty + 1;
        }
        else
        {
            level++;
        }

        return IsOpened(level, difficulty);
    }

    /// <summary>
    /// Scans difficulties in ascending enum value order and levels MIN_LEVEL..MAX_LEVEL, reporting
    /// the first stage IsOpened rejects. The outputs stay 0 and Normal when balls are infinite,
    /// when every stage is open, or when that first closed stage is a Normal level of at most 5.
    /// </summary>
    public static void GetUnlockableLevel(ref int retLevel, ref GameManager.Difficulty retDifficulty)
    {
        retLevel = 0;
        retDifficulty = GameManager.Difficulty.Normal;

        if (IsNoAdsAndInfiniteBalls())
        {
            return;
        }

        GameManager.Difficulty[] difficulties = (GameManager.Difficulty[])Enum.GetValues(typeof(GameManager.Difficulty));
        foreach (GameManager.Difficulty difficulty in difficulties)
        {
            for (int level = Constant.MIN_LEVEL; level <= Constant.MAX_LEVEL; level++)
            {
                bool bOpened = IsOpened(level, difficulty);

                // Level 1-5 をクリアした場合は以降の全ステージを解禁.
                if (!bOpened && level <= 5 && difficulty == GameManager.Difficulty.Normal)
                {
                    return;
                }

                if (!bOpened)
                {
                    retLevel = level;
                    retDifficulty = difficulty;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// True only when the stage right after (level, difficulty) is the first closed stage
    /// GetUnlockableLevel found. If Normal 7 is that stage, CanUnlockNext(6, Normal) is true and
    /// CanUnlockNext(5, Normal) is false.
    /// </summary>
    public static bool CanUnlockNext(int level, GameManager.Difficulty difficulty)
    {
        int nextLevel = 0;
        GameManager.Difficulty nextDifficulty = GameManager.Difficulty.Normal;

        GetUnlockableLevel(ref nextLevel, ref nextDifficulty);

        if (level >= Constant.MAX_LEVEL)
        {
            level = Constant.MIN_LEVEL;
            difficulty = difficulty + 1;
        }
        else
        {
            level++;
        }

        return (nextLevel == level && difficulty == nextDifficulty);
    }

    /// <summary>
    /// Ball 1 counts as owned without an entry in unlocked_user_ball, matching the default ballId.
    /// </summary>
    public static bool IsUnlockBall(int id)
    {
        if (id == 1)
        {
            return true;
        }

        foreach (int beUnlocked in  userData.unlocked_user_ball)
        {
            if (beUnlocked == id)
            {
                return true;
            }
        }

        return false;
    }

    public static void UnlockBall(int id)
    {
        if (IsUnlockBall(id))
        {
            return;
        }

        userData.unlocked_user_ball.Add(id);
    }

    public static int GetBallId()
    {
        return userData.ballId;
    }

    public static void SetBallId(int ballId)
    {
        userData.ballId = ballId;
    }

    public static int GetLastSelectBallAt()
    {
        return userData.lastSelectBallAt;
    }

    public static void SetLastSelectBallAt()
    {
        userData.lastSelectBallAt = UnixTimestamp();
    }

    /// <summary>
    /// Latest clearedAt over all achievements, including those with no reward ball, or 0 when none
    /// is achieved.
    /// </summary>
    public static int GetRecentBallAt()
    {
        int ret = 0;
        foreach (UserAchievement userAchievement in userData.user_achievement_list)
        {
            ret = Mathf.Max(ret, userAchievement.clearedAt);
        }

        return ret;
    }

    /// <summary>
    /// The comparison is strictly greater, so an achievement stamped in the same second as the last
    /// ball selection does not count as new. SetLastSelectBallAt clears this state by stamping now.
    /// </summary>
    public static bool HasNewBall()
    {
        return GetRecentBallAt() > GetLastSelectBallAt();
    }

    /// <summary>
    /// Returns the stored entry or adds a fresh uncleared one, so every lookup leaves an entry for
    /// that id in userData.
    /// </summary>
    private static UserAchievement GetUserAchievement(int achievementId)
    {
        foreach (UserAchievement userAchievement in userData.user_achievement_list)
        {
            if (userAchievement.achievementId == achievementId)
            {
                return userAchievement;
            }
        }

        UserAchievement newUserAchievement = new UserAchievement();
        newUserAchievement.achievementId = achievementId;

        userData.user_achievement_list.Add(newUserAchievement);

        return newUserAchievement;
    }

    struct TrophyTime
    {
        public int normal;
        public int hard;
        public int expert;
    }
}

// weight -> result.
public class UtilLot
{
    /// <summary>
    /// Weighted pick where keys are results and values are their weights. Random.Range with int
    /// bounds excludes total, so randVal runs from 0 to total-1 and each key owns a span as wide as
    /// its weight. With {10:1, 20:3}, total is 4, so 0 picks 10 and 1 to 3 pick 20. An empty
    /// dictionary or a non-positive total returns 0, the same as a result key of 0.
    /// </summary>
    public static int Lot(Dictionary<int, int> targetDict)
    {
        if (targetDict.Count <= 0)
        {
            return 0;
        }

        int total = 0;

        foreach (KeyValuePair<int, int> kv in targetDict)
        {
            total += kv.Value;
        }

        if (total <= 0)
        {
            return 0;
        }

        int randVal = UnityEngine.Random.Range(0, total);
        total = 0;

        foreach (KeyValuePair<int, int> kv in targetDict)
        {
            total += kv.Value;
            if (randVal < total)
            {
                return kv.Key;
            }
        }

        return 0;
    }
}
