/*
 * Offers a social and leaderboard interface whose instance methods do nothing and whose checks
 * return false, so callers see no support or sign-in. Only the static helpers compute anything:
 * they build an id as "level" followed by the value from Constant.GetLevelId.
 */
using System;
using UnityEngine;

/// <summary>
/// Game Centerのラッパー
/// </summary>
public class SocialWrapper
{
    public bool IsSupported() { return false; }

    public void Auth()
    {
    }

    public void Auth(Action<bool, string> callback)
    {
    }

    public void ShowLeaderboardUI()
    {
    }

    public void ReportScore(int level, GameManager.Difficulty difficulty, int time)
    {
    }

    public bool IsAuthed() { return false; }

    public void ReportProgress(int achievementId)
    {
    }

    public static bool IsLeaderboardTarget(int level, GameManager.Difficulty difficulty)
    {
        // No level and difficulty pair currently counts as a leaderboard target.
        return false;
    }

    public static string GetLeaderBoardId(int level, GameManager.Difficulty difficulty)
    {
        var id = Constant.GetLevelId(level, difficulty);
        return string.Format("level{0}", id);
    }

    // レベルハードのリーダーボードに送る
    public static string GetScoreId(int level, GameManager.Difficulty difficulty)
    {
        var id = Constant.GetLevelId(level, GameManager.Difficulty.Hard);
        return string.Format("level{0}", id);
    }
}
