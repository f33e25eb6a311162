// Jobs 7 to 12 of JOBS.md: a level's start, play, clear, fail, result interstitial and result buttons.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test boots through the Loading scene, then drives a level frame by frame through Host. It
/// reads GameManager's private state by name through reflection, so a state renamed in GameManager
/// breaks these string comparisons.
/// </summary>
public class LevelTests : LevelTest
{
    /// <summary>
    /// The stage root is read through the current GameManager instance, so after a retry or
    /// next-level reload it follows the new instance rather than the old one.
    /// </summary>
    private static Transform Stage { get { return GameManager.GetInstance().viewInfo.stage.transform; } }

    /// <summary>
    /// Maps an Euler angle into -180..180. For example, a stage tilted back 30 degrees reports 330
    /// and reads here as -30.
    /// </summary>
    private static float Tilt(float angle) { return Mathf.DeltaAngle(0f, angle); }

    [Fact]
    public void LevelStartBuildsTheStageAndRunsTheOpening()
    {
        Boot();
        // Set before the level loads, so the player's material is expected to be Player21.
        UserDataUtil.SetBallId(21);
        GameManager gameManager = StartLevel(7, GameManager.Difficulty.Expert);

        // The expected name writes stage 7 as 07, and the (Clone) suffix marks an instance made
        // from the Level07 object.
        Assert.Equal("Level07(Clone)", Stage.gameObject.name);
        Assert.Equal("ExpertSimple", Stage.Find("container/MeshNormalSimple").GetComponent<MeshRenderer>().material.name);
        Assert.Equal("Expert", Stage.Find("container/MeshNormal").GetComponent<MeshRenderer>().material.name);
        Assert.Equal("SkyboxExpert", RenderSettings.skybox.name);
        Assert.Equal("PhysicMaterialExpert", Player.GetComponent<Collider>().material.name);
        Assert.Equal("Player21", Player.GetComponent<MeshRenderer>().material.name);
        // On Expert, the stage container is expected to turn to 315 degrees about y, compared to 3
        // decimal places.
        Assert.Equal(315f, Stage.Find("container").rotation.eulerAngles.y, 3);
        Assert.Equal("m_ExpertBgm", Bgm.clip.name);
        Assert.True(Bgm.isPlaying);
        Assert.Equal(Loc("game-flat_notify"), GameObject.FindWithTag("FlatNotify").GetComponentInChildren<Text>().text);

        var config = GameObject.FindWithTag("StageConfig").GetComponent<StageConfig>();
        Transform camera = Camera.main.transform;
        // The camera starts the opening at the first look-path point. After 2.5 s it is still in
        // Opening but has moved along the path, facing the look target. A tap then ends the
        // opening within one frame and puts the camera at the third path point.
        RunUntil(() => State(gameManager) == "Opening");
        Assert.Equal(config.lookPath[0].position, camera.position);
        Host.Run(2.5f);
        Assert.Equal("Opening", State(gameManager));
        Assert.NotEqual(config.lookPath[0].position, camera.position);
        Assert.Equal((config.lookTarget.position - camera.position).normalized, camera.forward);
        gameManager.OnDisplayClick();
        Frames(1);
        Assert.Equal("WaitingToStart", State(gameManager));
        Assert.Equal(config.lookPath[2].position, camera.position);

        // Tilted, the prompt shows and the run waits; lying flat for 0.1 s starts it.
        Host.GyroAttitude = Quaternion.AngleAxis(40f, new Vector3(1f, 0f, 0f));
        Host.Run(1f);
        Assert.Equal("WaitingToStart", State(gameManager));
        Assert.True(GameObject.FindWithTag("FlatNotify").activeSelf);
        Host.GyroAttitude = Quaternion.identity;
        // The device lies flat for 0.25 s, which leaves some frames beyond the 0.1 s flat span.
        Host.Run(0.25f);
        Assert.Equal("Playing", State(gameManager));
        Assert.False(GameObject.FindWithTag("FlatNotify").activeSelf);
    }

    [Fact]
    public void OpeningEndsByItselfAndTheStartButtonStartsATiltedRun()
    {
        Boot();
        // No tap is made, so 5.5 s is enough for the opening to end by itself. The device stays
        // tilted 40 degrees, so only the start button moves the game to Playing, within one frame.
        GameManager gameManager = StartLevel(2, GameManager.Difficulty.Normal);
        Host.GyroAttitude = Quaternion.AngleAxis(40f, new Vector3(1f, 0f, 0f));
        Host.Run(5.5f);
        Assert.Equal("WaitingToStart", State(gameManager));
        gameManager.OnStartClick();
        Frames(1);
        Assert.Equal("Playing", State(gameManager));
    }

    [Fact]
    public void LevelPlayTurnsTheStageTowardTheTiltAndTracksTheRun()
    {
        Boot();
        GameManager gameManager = StartLevel(10, GameManager.Difficulty.Normal);
        Play(gameManager);

        // Flat, the stage does not turn: the rolling sound follows the ball's speed and place.
        Player.transform.position = new Vector3(3f, 0.5f, 0f);
        // The ball is placed 3 units right of centre and moves at 4, then at 8. Doubling the speed
        // is expected to quadruple the rolling volume from 0.2 to 0.8, and the sound pans to the
        // right, above 0.1.
        Player.GetComponent<Rigidbody>().velocity = new Vector3(4f, 0f, 0f);
        Frames(1);
        var rolling = Player.GetComponent<AudioSource>();
        Assert.Equal(0.2f, rolling.volume, 3);
        Assert.True(rolling.panStereo > 0.1f);
        Player.GetComponent<Rigidbody>().velocity = new Vector3(8f, 0f, 0f);
        Frames(1);
        Assert.Equal(0.8f, rolling.volume, 3);

        // The stage settles on the tilt, clamped at 45 degrees, and does not swing around it.
        Host.GyroAttitude = Quaternion.AngleAxis(30f, new Vector3(1f, 0f, 0f));
        // A 30 degree tilt about x is expected to show as about -30 on the stage, with the sign
        // reversed. An 80 degree tilt is held at -45 by the clamp.
        Host.Run(0.7f);
        Assert.InRange(Tilt(Stage.rotation.eulerAngles.x), -30.5f, -29.5f);
        Host.GyroAttitude = Quaternion.AngleAxis(80f, new Vector3(1f, 0f, 0f));
        Host.Run(0.7f);
        Assert.InRange(Tilt(Stage.rotation.eulerAngles.x), -45.5f, -44.5f);
        // A roll about z alone brings the x tilt back to level within 0.6 s, and the stage never
        // turns about y.
        Host.GyroAttitude = Quaternion.AngleAxis(50f, new Vector3(0f, 0f, 1f));
        Host.Run(0.6f);
        Vector3 turn = Stage.rotation.eulerAngles;
        Assert.InRange(Tilt(turn.x), -0.5f, 0.5f);
        Assert.Equal(0f, Tilt(turn.y), 1);
        // 60 frames a second count 16 ms each, so the clock runs behind: 2 s of frames show 1.
        Assert.Equal("1", GameObject.FindWithTag("TimeSec").GetComponent<Text>().text);
        // After this much play on stage 10, the progress bar is expected to sit between 0.88 and
        // 0.94 full.
        float bar = GameObject.Find("ProgressBar").GetComponent<Image>().fillAmount;
        Assert.InRange(bar, 0.88f, 0.94f);

        // Escape and GoToTitleScene are both tried in the middle of a run. Two frames later the
        // level and the Playing state are unchanged, so neither leaves a run in progress.
        Host.PressKey(KeyCode.Escape);
        gameManager.GoToTitleScene();
        Frames(2);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.Equal("Playing", State(gameManager));
    }

    [Fact]
    public void LevelPlayFollowsTheAccelerometerWithoutAGyro()
    {
        // The gyro is switched off before Boot, so the game sees no gyro from the start and steers
        // by Host.Acceleration instead.
        Host.HasGyro = false;
        Boot();
        GameManager gameManager = StartLevel(1, GameManager.Difficulty.Normal);
        Play(gameManager);
        Host.Acceleration = new Vector3(0f, -0.3f, -0.95f);
        Host.Run(1.5f);
        // With this acceleration the x tilt is expected at about -27 and the z tilt at level.
        Assert.InRange(Tilt(Stage.rotation.eulerAngles.x), -27.5f, -26.5f);
        Assert.InRange(Tilt(Stage.rotation.eulerAngles.z), -0.5f, 0.5f);
    }

    [Fact]
    public void ClearSavesTheRecordGrantsBallsAndShowsTheResult()
    {
        Boot();
        // Four Normal clears open stage 5, and 95 failures bring the play count to 99. The clear
        // below is then play 100 and clear 5, which gives the (100, 5, 1) summary checked after
        // it.
        ClearNormal(4);
        for (int i = 0; i < 95; i++)
        {
            UserDataUtil.SetLevelFail(1, GameManager.Difficulty.Normal, 0);
        }
        UserDataUtil.Save();
        GameManager gameManager = StartLevel(5, GameManager.Difficulty.Normal);
        Play(gameManager);
        // At 60 frames a second counted as 16 ms each, 120 frames give 1.92 s. The frames spent in
        // Play and Finish add a little, so the saved time lands between 1900 and 2100 ms.
        Frames(120);
        Finish(gameManager, true);

        int time = UserDataUtil.GetStageBestTime(5, GameManager.Difficulty.Normal);
        Assert.InRange(time, 1900, 2100);
        // About 2000 ms is under stage 5's Normal trophy record of 6500, so the trophy is won.
        Assert.True(UserDataUtil.GetHasTrophy(5, GameManager.Difficulty.Normal));
        var summary = (UserDataUtil.UserSummaryData)Field(Field(typeof(UserDataUtil), "userData"), "user_summary_data");
        Assert.Equal((100, 5, 1), (summary.playNum, summary.clearNum, summary.trophyNum));
        // The first clear of stage 5 grants ball 11, and the 100th play grants ball 41.
        Assert.True(UserDataUtil.IsUnlockBall(11) && UserDataUtil.IsUnlockBall(41));
        Assert.Equal("m_ClearBgm", Bgm.clip.name);

        Assert.True(Result("ui/success").activeSelf);
        Assert.Equal(ViewHelper.FormatRecord(time), Result("ui/success/txtClearTime").GetComponent<Text>().text);
        Assert.Equal(ViewHelper.FormatRecord(time), Result("ui/txtBestTime").GetComponent<Text>().text);
        Assert.True(Result("ui/success/txtNewRecord").activeSelf && Result("ui/success/imgTrophy").activeSelf);
        Text trophyTime = Result("ui/txtTrophyTime").GetComponent<Text>();
        // The trophy time shows GetTrophyRecord(5, Normal), which is 6500, formatted as 6.50.
        Assert.Equal("6.50", trophyTime.text);
        Assert.Equal("Lato-Light", trophyTime.font.name);
        // Clearing stage 5 opens stage 6, so Next is shown and Unlock is not.
        Assert.True(Result("ui/btnNext").activeSelf);
        Assert.False(Result("ui/btnUnlock").activeSelf);
        // level1005 is stage 5 on Normal. It follows the same scheme by which GetLevelId gives
        // 2005 for stage 5 on Hard.
        Assert.Contains("FirebaseAnalytics: level_end level=level1005 score=" + time + " success=1 trophy=1", Output.ToString());

        Assert.True(Result("dialog/NewSkin").activeSelf);
        GameObject.FindWithTag("Result").GetComponent<ResultControl>().OnCloseNewBallClick();
        // Balls 11 and 41 were both granted; once the dialog is closed, the selected ball is 41.
        Assert.Equal(41, UserDataUtil.GetBallId());
        Assert.False(Result("dialog/NewSkin").activeSelf);
    }

    [Fact]
    public void FailFreezesTheBallCountsThePlayAndShowsTheFailure()
    {
        Boot();
        GameManager gameManager = StartLevel(2, GameManager.Difficulty.Normal);
        Play(gameManager);
        // Moving the ball to y = -100 takes it out of the dead box. On the next frame the state is
        // Dead, the ball is frozen as kinematic and input is paused.
        Player.transform.position = new Vector3(0f, -100f, 0f);
        Frames(1);
        Assert.Equal("Dead", State(gameManager));
        Assert.True(Player.GetComponent<Rigidbody>().isKinematic);
        Assert.True((bool)Field(gameManager.GetComponent<InputManager>(), "isPaused"));
        RunUntil(() => State(gameManager) == "Result");
        // Music volume under 1 means the failure fade-out has begun; 2.5 s later the music has
        // stopped.
        Assert.True(Bgm.volume < 1f);

        var summary = (UserDataUtil.UserSummaryData)Field(Field(typeof(UserDataUtil), "userData"), "user_summary_data");
        Assert.Equal((1, 0, 1), (summary.playNum, summary.clearNum, summary.failureNum));
        Assert.True(Result("ui/failure").activeSelf);
        Assert.False(Result("ui/success").activeSelf);
        // A stage with no stored clear shows this placeholder as its best time.
        Assert.Equal(" ---.---", Result("ui/txtBestTime").GetComponent<Text>().text);
        Assert.Equal("fail", Host.LastTrigger(GameObject.FindWithTag("Result").GetComponent<Animator>()));
        Host.Run(2.5f);
        Assert.False(Bgm.isPlaying);
    }

    [Fact]
    public void ResultInterstitialPlaysFromTheFourthSkippedEntry()
    {
        // A saved skip count of 4 is raised to 5 when the level starts, which draws the
        // interstitial. Level 1 is cleared beforehand because a first easy clear draws none, as
        // the next test shows.
        ClearNormal(1);
        UserDataUtil.SetSkipedResultAdsNum(4);
        UserDataUtil.Save();
        Boot();
        GameManager gameManager = StartLevel(1, GameManager.Difficulty.Normal);
        Assert.Equal(5, UserDataUtil.GetSkipedResultAdsNum());
        Play(gameManager);
        Player.transform.position = new Vector3(0f, -100f, 0f);
        // While the interstitial shows, the state is ResultAds and the HUD is hidden. Once it
        // ends, the result screen appears, the skip count drops back to 0 and a banner is shown.
        RunUntil(() => State(gameManager) == "ResultAds");
        Assert.Contains("Ad: interstitial shown", Output.ToString());
        Assert.False(GameObject.FindWithTag("Hud").activeSelf);
        RunUntil(() => State(gameManager) == "Result");
        Assert.Equal(0, UserDataUtil.GetSkipedResultAdsNum());
        Assert.Contains("Ad: banner shown", Output.ToString());
    }

    [Fact]
    public void ResultInterstitialIsNotDrawnForAFirstEasyClearOrNoAdsAndLeavingEarlyTakesTheEntryBack()
    {
        Boot();
        // Entering uncleared stage 2 raises the count from 7 to 8 without drawing an interstitial.
        // Leaving for the title after 20 frames takes that entry back to 7.
        UserDataUtil.SetSkipedResultAdsNum(7);
        GameManager gameManager = StartLevel(2, GameManager.Difficulty.Normal);
        Assert.False((bool)Field(gameManager, "m_bLotResultAds"));
        Assert.Equal(8, UserDataUtil.GetSkipedResultAdsNum());
        Frames(20);
        gameManager.GoToTitleScene();
        Frames(2);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Equal(7, UserDataUtil.GetSkipedResultAdsNum());

        // No-ads opens stage 6 without clearing stage 5. With it set, neither Normal nor Hard
        // draws an interstitial and a failure shows no banner. Once it is turned off, Hard stage 6
        // draws again.
        UserDataUtil.SetNoAdsAndInfiniteBalls(true);
        gameManager = StartLevel(6, GameManager.Difficulty.Normal);
        Assert.False((bool)Field(gameManager, "m_bLotResultAds"));
        Play(gameManager);
        Finish(gameManager, false);
        Assert.DoesNotContain("Ad: banner shown", Output.ToString());
        gameManager = StartLevel(6, GameManager.Difficulty.Hard);
        Assert.False((bool)Field(gameManager, "m_bLotResultAds"));
        UserDataUtil.SetNoAdsAndInfiniteBalls(false);
        gameManager = StartLevel(6, GameManager.Difficulty.Hard);
        Assert.True((bool)Field(gameManager, "m_bLotResultAds"));
    }

    [Fact]
    public void ResultButtonsRetryGoOnAndReturnToTitle()
    {
        // Every Normal stage is cleared in 20010 ms, so a failure on stage 30 still shows the
        // stored best as 20.01.
        ClearNormal(30);
        Boot();
        GameManager gameManager = StartLevel(30, GameManager.Difficulty.Normal);
        Play(gameManager);
        Finish(gameManager, false);
        Assert.Equal("20.01", Result("ui/txtBestTime").GetComponent<Text>().text);
        // Retry reloads the same stage with a new GameManager and removes the banner.
        gameManager.OnRetryClick();
        Frames(2);
        Assert.NotSame(gameManager, GameManager.GetInstance());
        Assert.Contains("Ad: banner removed", Output.ToString());
        gameManager = GameManager.GetInstance();
        Assert.Equal("Level30(Clone)", Stage.gameObject.name);
        // Left before the failure's fade-out ends, the music plays on in full.
        Host.Run(2.5f);
        Assert.Equal((true, 1f), (Bgm.isPlaying, Bgm.volume));

        Play(gameManager);
        Finish(gameManager, true);
        Assert.True(Result("ui/btnNext").activeSelf);
        // Clearing Normal 30 has opened Hard stage 1, so Next moves to stage 1 on Hard.
        gameManager.OnNextClick();
        Frames(2);
        Assert.Equal((1, GameManager.Difficulty.Hard), (GameManager.queryStageId, GameManager.queryDifficulty));
        Assert.Equal("Level01(Clone)", Stage.gameObject.name);
        Assert.Equal("Hard", Stage.Find("container/MeshNormal").GetComponent<MeshRenderer>().material.name);

        gameManager = GameManager.GetInstance();
        Play(gameManager);
        Finish(gameManager, false);
        gameManager.GoToTitleScene();
        Frames(2);
        Host.Run(2.5f);
        // Leaving a failed result for the title keeps the music playing once 2.5 s have passed.
        Assert.Equal(("Title", true), (SceneManager.GetActiveScene().name, Bgm.isPlaying));
    }

    [Fact]
    public void UnlockNextPlaysARewardedAdAndAWatchedOneOpensTheNextStage()
    {
        // Stages 1 to 5 are cleared and stage 6 is opened but not cleared, so failing on it offers
        // the unlock button in place of Next.
        ClearNormal(5);
        Boot();
        GameManager gameManager = StartLevel(6, GameManager.Difficulty.Normal);
        Play(gameManager);
        Finish(gameManager, false);
        Assert.True(Result("ui/btnUnlock").activeSelf);
        Assert.False(Result("ui/btnNext").activeSelf);

        // An unwatched reward leaves the state at None, keeps stage 7 closed and stays in the same
        // scene. A watched reward opens stage 7 and loads it.
        Host.NextRewardUnwatched = true;
        gameManager.OnUnlockNextClick();
        Frames(3);
        Assert.Equal("None", State(gameManager));
        Assert.False(UserDataUtil.IsOpened(7, GameManager.Difficulty.Normal));
        Assert.Same(gameManager, GameManager.GetInstance());

        gameManager = StartLevel(6, GameManager.Difficulty.Normal);
        Play(gameManager);
        Finish(gameManager, false);
        gameManager.OnUnlockNextClick();
        Frames(3);
        Assert.True(UserDataUtil.IsOpened(7, GameManager.Difficulty.Normal));
        Assert.Equal("Level07(Clone)", Stage.gameObject.name);
    }
}
