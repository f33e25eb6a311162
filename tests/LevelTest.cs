// Helpers for the tests that run a level: start it as Title does, play it, finish it.
using System;
using UnityEngine;
using Xunit;

public abstract class LevelTest : GameTest
{
    protected static GameManager StartLevel(int stage, GameManager.Difficulty difficulty)
    {
        GameManager.queryStageId = stage;
        GameManager.queryDifficulty = difficulty;
        Load("Level");
        return GameManager.GetInstance();
    }

    protected static string State(GameManager gameManager)
    {
        return Field(gameManager, "state").ToString();
    }

    protected static void RunUntil(Func<bool> condition, float seconds = 10f)
    {
        for (float t = 0f; !condition(); t += Host.FrameStep)
        {
            Assert.True(t < seconds, "timed out");
            Host.Frame();
        }
    }

    /// <summary>Skips the opening with a tap and waits, the device lying flat, for the run.</summary>
    protected static void Play(GameManager gameManager)
    {
        RunUntil(() => State(gameManager) == "Opening");
        gameManager.OnDisplayClick();
        RunUntil(() => State(gameManager) == "Playing");
    }

    protected static GameObject Player { get { return GameObject.FindWithTag("Player"); } }

    /// <summary>Puts the ball into the goal, or out of the dead box, and waits for the result.</summary>
    protected static void Finish(GameManager gameManager, bool clear)
    {
        Player.transform.position = clear ? GameObject.FindWithTag("Goal").transform.position : new Vector3(0f, -100f, 0f);
        RunUntil(() => State(gameManager) == "Result");
    }

    protected static AudioSource Bgm { get { return (AudioSource)Field(SingletonManager.SoundManagerInstance, "bgm"); } }

    protected static GameObject Result(string path)
    {
        return GameObject.FindWithTag("Result").transform.Find(path).gameObject;
    }

    protected static void ClearNormal(int upTo)
    {
        UserDataUtil.Load();
        for (int level = 1; level <= upTo; level++)
        {
            UserDataUtil.SetLevelClear(level, GameManager.Difficulty.Normal, 20010);
        }
        UserDataUtil.Save();
    }
}
