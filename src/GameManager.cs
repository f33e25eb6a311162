/*
 * Runs one stage attempt as a state machine. Start loads the stage and difficulty held in the
 * static query fields, swaps materials and music to match, and caches scene objects. It then
 * enters Recovery when no balls remain, or WaitingToOpening otherwise. ChangeState does each
 * state's one-off entry work (ad preloading, saving user data, recording, analytics). Update polls
 * every frame and moves between states based on timers, the goal trigger, the dead box, ad
 * completion and flags set by the UI click handlers. A normal run goes WaitingToOpening, Opening,
 * WaitingToStart, Playing, then Clear or Dead, then ResultAds and Result, and later attempts
 * reload the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Firebase.Analytics;

public class GameManager : MonoBehaviour {

    ///////////////////////////////////////////////////////////////////////
    // define
    ///////////////////////////////////////////////////////////////////////

    public enum GameState
    {
        /// <summary>
        /// Also used as a parking state after leaving the result flow; Update has no case for it,
        /// so nothing advances from None.
        /// </summary>
        None = 0,
        WaitingToOpening,
        Opening,
        WaitingToStart,
        Playing,
        Clear,
        Dead,
        /// <summary>
        /// Entered after Clear or Dead; shows an interstitial only if this attempt's lottery picked
        /// one and it is ready, otherwise passes straight on to Result.
        /// </summary>
        ResultAds,
        Result,
        Recovery,
        /// <summary>
        /// Shows a reward ad for a ball; once the ad completes it always returns to Recovery,
        /// adding a ball only when the ad reports a reward.
        /// </summary>
        GetFree,
        Sreenshot,
        /// <summary>
        /// Shows a reward ad that unlocks the next level; a rewarded view loads that level,
        /// anything else drops to None.
        /// </summary>
        UnlockNext,
    };

    private enum RewardResult
    {
        None = 0,
        Success,
        Failed,
    }

    /// <summary>
    /// Values are consecutive from 1, which lets OnNextClick step to the following difficulty by
    /// adding 1.
    /// </summary>
    public enum Difficulty {
        Normal = 1,
        Hard = 2,
        Expert = 3,
    };

    /// <summary>
    /// Skip count needed before LotShouldShowAds picks a result ad. The count rises on every
    /// WaitingToOpening entry and resets after a shown interstitial or a granted reward. Example: a
    /// count of 4 read when a stage opens gives 4 &gt;= 4, so an ad is drawn; the count is read
    /// before that same entry adds one.
    /// </summary>
    private const int MIN_SKIP_RESULT_ADS_NUM = 4;

    ///////////////////////////////////////////////////////////////////////
    // variable
    ///////////////////////////////////////////////////////////////////////

    private int trophyTime;

    public AudioClip m_NormalBgm;
    public AudioClip m_HardBgm;
    public AudioClip m_ExpertBgm;
    public AudioClip m_ClearBgm;

    public float m_NormalBgmVolume = 1.0f;
    public float m_HardBgmVolume = 1.0f;
    public float m_ExpertBgmVolume = 1.0f;
    /// <summary>
    /// Unlike the per-difficulty volumes, which are public inspector fields, the clear track volume
    /// is fixed in code.
    /// </summary>
    private float m_ClearBgmVolume = 0.2f;

    /// <summary>
    /// Read in Start and written by OnNextClick before it reloads the scene; being static, the
    /// values outlive the reload that creates a new GameManager.
    /// </summary>
    public static int queryStageId = 0;
    public static Difficulty queryDifficulty;

    /// <summary>
    /// Only the Level scene copies queryDifficulty into this field; other scenes keep Normal.
    /// </summary>
    private Difficulty m_Difficulty = Difficulty.Normal;

    /// <summary>
    /// Reward ad offered on the result or recovery screen. It is chosen on WaitingToOpening or
    /// Recovery entry, and Result entry compares it to decide which reward button to enable.
    /// </summary>
    private AdsController.Placement m_RequiredRewardPracement;
    /// <summary>
    /// Outcome of one attempt for the result screen; the constructor leaves achievements unset, and
    /// the records iterated in Clear and Dead come from UserDataUtil.
    /// </summary>
    public class ResultData {
        public int stageId;
        public Difficulty difficulty;
        public int time;
        public int best;
        public bool isCleared;
        public bool isNewRecord;
        public bool gotTrophy;
        public List<UserDataUtil.UserAchievement> achievements;
        public ResultData(int _stageId, Difficulty _difficulty) {
            this.stageId = _stageId;
            this.difficulty = _difficulty;
            this.time = 0;
            this.best = 0;
            this.isCleared = false;
            this.isNewRecord = false;
            this.gotTrophy = false;
        }
    };
    /// <summary>
    /// Replaced on Playing entry by an empty record, then on Clear or Dead by the one UserDataUtil
    /// returns, which Result entry hands to ResultControl.
    /// </summary>
    private ResultData resultData;
    public const int FIX_WIDTH = 1136;
    public const int FIX_HEIGHT = 640;

    public struct ViewInfo
    {
        public Text timeSec;
        public Text timeCommna1;
        public Camera mainCamera;
        public GameObject tapToStart;
        public GameObject flatNotify;
        public GameObject player;
        public GameObject stage;
        public GameObject stageContainer;
        public GameObject hud;
        public GameObject result;
        /// <summary>
        /// Its bounds are the play area: IsDead reports death as soon as the player's position
        /// leaves them.
        /// </summary>
        public Collider deadBox;
        public GameObject btnTitle;
        public GameObject trophyProgress;
    }
    public ViewInfo viewInfo;

    /// <summary>
    /// Filled in Start from the cached scene objects or from this GameObject; ChangeState and
    /// Update dereference these, so Start must run before any state change.
    /// </summary>
    private struct ScriptInfo
    {
        public CameraControl camaraControll;
        public InputManager inputManager;
        public Goal goal;
        public ResultControl resultControll;
        public PlayerControl playerControll;
        public TrophyControl trophyControl;
        public RecordingManager recordingManager;
        public StageConfig stageConfig;
    }
    private ScriptInfo scriptInfo;

    /// <summary>
    /// Starts at None, so the first ChangeState call from Start, to Recovery or WaitingToOpening,
    /// always runs its entry work.
    /// </summary>
    private GameState state = GameState.None;
    /// <summary>
    /// Cap in milliseconds for the playing timer, so the on-screen seconds stop at 99999 / 1000 =
    /// 99.
    /// </summary>
    private const int MAX_ELAPSED_TIME = 99999;

    /// <summary>
    /// Milliseconds spent in Playing, built from whole-millisecond frame steps; stored with the
    /// Clear or Dead result and passed to the recorder when it stops.
    /// </summary>
    private int elapsedTimeCounter = 0;

    /// <summary>
    /// Seconds counted by Update in the timed states; each state that uses it zeroes it on entry.
    /// </summary>
    private float waitTime;
    /// <summary>
    /// Click flags are set by the UI handlers and read by Update; they stay set until a state entry
    /// clears them.
    /// </summary>
    private bool isDisplayClicked = false;
    private bool isStartClicked = false;
    private bool isGetFreeClicked = false;
    private bool isGoCartClicked = false;
    private bool isTitleClicked = false;

    /// <summary>
    /// Whether the device read level at the last check in WaitingToStart; play begins only after it
    /// has stayed true for more than 0.1 s.
    /// </summary>
    private bool isFlat = false;

    private int stageId = 0;

    /// <summary>
    /// True only while an interstitial shown from ResultAds is open; Update waits for it to
    /// complete before entering Result.
    /// </summary>
    private bool m_bShowingResultAds = false;
    /// <summary>
    /// Lottery outcome decided on WaitingToOpening entry; it both preloads the result interstitial
    /// and later allows it to be shown.
    /// </summary>
    private bool m_bLotResultAds = false;

    /// <summary>
    /// Last whole second written to the timer text, so the label is only rewritten when the second
    /// changes.
    /// </summary>
    private int lastTimeSec = 0;

    /// <summary>
    /// Physics step captured in Start and restored in OnDestroy, so any change made in this scene
    /// does not carry into the next.
    /// </summary>
    private float fixedDeltaTime;

    ///////////////////////////////////////////////////////////////////////
    // implement
    ///////////////////////////////////////////////////////////////////////

    private static GameManager instance;
    /// <summary>
    /// Returns the most recently awakened GameManager; the reference is set in Awake, so it is only
    /// valid after that.
    /// </summary>
    public static GameManager GetInstance() { return instance; }

    /// <summary>
    /// Registers the singleton early so other components can reach it from their own Start, and
    /// asks for vsync with a 60 fps target.
    /// </summary>
    private void Awake() {
        instance = this;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 60;
    }

    /// <summary>
    /// Restores the saved physics step and removes any banner, such as the ResultBanner loaded on
    /// the result screen, before the scene goes away.
    /// </summary>
    private void OnDestroy() {
        Time.fixedDeltaTime = fixedDeltaTime;
        SingletonManager.AdsController.ClearBanner();
    }

    // Use this for initialization
    void Start() {

        // Captured before anything else, so OnDestroy always has a value to restore.
        fixedDeltaTime = Time.fixedDeltaTime;

        // User data must be loaded first, because the ball id, remaining balls and trophy lookups
        // below read it.
        UserDataUtil.Load();

        SetPhysicsEnabled(false);

        // layout/viewInfo
        viewInfo = new ViewInfo();
        // These tag lookups require every tagged object to exist in the scene; a missing one
        // leaves a null that the dereferences further down throw on.
        viewInfo.player = GameObject.FindWithTag("Player");
        viewInfo.timeSec = GameObject.FindWithTag("TimeSec").GetComponent<Text>();
        viewInfo.mainCamera = Camera.main;
        viewInfo.tapToStart = GameObject.FindWithTag("TapToStart");
        viewInfo.flatNotify = GameObject.FindWithTag("FlatNotify");
        viewInfo.hud = GameObject.FindWithTag("Hud");
        viewInfo.result = GameObject.FindWithTag("Result");
        viewInfo.btnTitle = GameObject.FindWithTag("btnTitle");
        viewInfo.trophyProgress = GameObject.FindWithTag("TrophyProgress");

        AudioClip bgmClip = null;
        float bgmClipVolume = 1.0f;
        // Only the Level scene builds its stage from resources using the static query fields; any
        // other scene uses the object already placed with the Stage tag.
        if (SceneManager.GetActiveScene().name == "Level") {
            stageId = queryStageId;

            m_Difficulty = queryDifficulty;
            // Prefab names pad the stage number to two digits, so stage 3 loads Stage/Level03 here
            // and Stage/LevelConfig03 below.
            GameObject stagePrefab = (GameObject)Resources.Load(String.Format("Stage/Level{0:D2}", stageId));
            viewInfo.stage = Instantiate(stagePrefab);
            viewInfo.stageContainer = viewInfo.stage.transform.Find("container").gameObject;

            GameObject levelConfigPrefab = (GameObject)Resources.Load(String.Format("Stage/LevelConfig{0:D2}", stageId));
            GameObject levelConfig = Instantiate(levelConfigPrefab);

            // change material
            Material material;
            Material simpleMaterial;
            Material objectMaterial;
            Material flatMaterial;
            Material skyboxMaterial;
            // Each branch picks four stage materials, a skybox, a music track and its volume. Hard
            // and Expert also replace the player's physic material, and Expert additionally
            // rotates the stage.
            switch (queryDifficulty) {
                case GameManager.Difficulty.Hard: {
                    material = (Material)(Resources.Load("Material/Hard"));
                    simpleMaterial = (Material)(Resources.Load("Material/HardSimple"));
                    objectMaterial = (Material)(Resources.Load("Material/HardObject"));
                    flatMaterial = (Material)(Resources.Load("Material/HardFlat"));
                    skyboxMaterial = (Material)(Resources.Load("Material/SkyboxHard"));
                    viewInfo.player.GetComponent<Collider>().material = (PhysicMaterial)Resources.Load("Material/PhysicMaterialExpert");
                    bgmClip = m_HardBgm;
                    bgmClipVolume = m_HardBgmVolume;
                    break;
                }
                case GameManager.Difficulty.Expert: {
                    material = (Material)(Resources.Load("Material/Expert"));
                    simpleMaterial = (Material)(Resources.Load("Material/ExpertSimple"));
                    objectMaterial = (Material)(Resources.Load("Material/ExpertObject"));
                    flatMaterial = (Material)(Resources.Load("Material/ExpertFlat"));
                    skyboxMaterial = (Material)(Resources.Load("Material/SkyboxExpert"));
                    viewInfo.player.GetComponent<Collider>().material = (PhysicMaterial)Resources.Load("Material/PhysicMaterialExpert");
                    // The stage container and the level config are both turned by -45 degrees
                    // around the vertical axis, so they stay aligned with each other.
                    viewInfo.stageContainer.transform.rotation = Quaternion.Euler(0.0f, -45.0f, 0.0f);
                    levelConfig.transform.rotation = Quaternion.Euler(0.0f, -45.0f, 0.0f);
                    bgmClip = m_ExpertBgm;
                    bgmClipVolume = m_ExpertBgmVolume;
                    break;
                }
                default: {
                    material = (Material)(Resources.Load("Material/Normal"));
                    simpleMaterial = (Material)(Resources.Load("Material/NormalSimple"));
                    objectMaterial = (Material)(Resources.Load("Material/NormalObject"));
                    flatMaterial = (Material)(Resources.Load("Material/NormalFlat"));
                    skyboxMaterial = (Material)(Resources.Load("Material/SkyboxNormal"));
                    bgmClip = m_NormalBgm;
                    bgmClipVolume = m_NormalBgmVolume;
                    break;
                }
            }
            // The stage is authored with Normal materials, and each renderer's current material
            // name picks its replacement, tested in the order Simple, Object, Flat. Example: a
            // material whose name contains NormalFlat becomes the flat material for the chosen
            // difficulty; a name matching none of the three gets the base material.
            MeshRenderer[] meshArray = viewInfo.stage.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshArray) {
                if (mesh.material.name.Contains("NormalSimple")) {
                    mesh.material = simpleMaterial;
                } else if (mesh.material.name.Contains("NormalObject")) {
                    mesh.material = objectMaterial;
                } else if (mesh.material.name.Contains("NormalFlat")) {
                    mesh.material = flatMaterial;
                } else {
                    mesh.material = material;
                }
            }
            RenderSettings.skybox = skyboxMaterial;

            // The ball skin follows the saved ball id, so a stored id of 2 loads Player/Player2
            // onto every renderer under the player.
            int ballId = UserDataUtil.GetBallId();
            var playerMaterial = (Material)(Resources.Load(String.Format("Player/Player{0}", ballId)));
            MeshRenderer[] playerMeshArray = viewInfo.player.GetComponentsInChildren<MeshRenderer>();
            foreach (var mesh in playerMeshArray) {
                mesh.material = playerMaterial;
            }
        } else {
            viewInfo.stage = GameObject.FindWithTag("Stage");
        }
        viewInfo.deadBox = GameObject.FindWithTag("DeadBox").GetComponent<Collider>();

        // script
        scriptInfo.goal = GameObject.FindWithTag("Goal").GetComponent<Goal>();
        scriptInfo.camaraControll = viewInfo.mainCamera.GetComponent<CameraControl>();
        scriptInfo.inputManager = GetComponent<InputManager>();
        scriptInfo.resultControll = viewInfo.result.GetComponent<ResultControl>();
        scriptInfo.playerControll = viewInfo.player.GetComponent<PlayerControl>();
        scriptInfo.trophyControl = viewInfo.trophyProgress.GetComponent<TrophyControl>();
        scriptInfo.recordingManager = GetComponent<RecordingManager>();

        // inputManager

        scriptInfo.inputManager.Pause();

        // result
        scriptInfo.resultControll.OnNewBallClose += OnNewBallClose;


        // Read after the Level branch so it uses the queried stage and difficulty; other scenes
        // read it with stage 0 and Normal.
        trophyTime = Constant.GetTrophyRecord(stageId, m_Difficulty);

        isTitleClicked = false;
        isDisplayClicked = false;

        // スリープを禁止
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        lastTimeSec = 0;
        // The camera's opening path and look target come from the stage's StageConfig, and the
        // Opening state plays them.
        scriptInfo.stageConfig = GameObject.FindWithTag("StageConfig").GetComponent<StageConfig>();
        scriptInfo.camaraControll.lookPath = scriptInfo.stageConfig.GetLookPath();
        scriptInfo.camaraControll.lookTarget = scriptInfo.stageConfig.GetLookTarget();

        // A retry on the same difficulty keeps the track going instead of restarting it, unless it
        // is fading out after a failure.
        if (!SingletonManager.SoundManagerInstance.IsPlayingSameAudioClip(bgmClip)) {
            SingletonManager.SoundManagerInstance.PlayBgm(bgmClip, true, bgmClipVolume);
        }

        // The notice text is localized once here; WaitingToStart and its update only toggle the
        // notice's visibility.
        Text flatNotifyText = viewInfo.flatNotify.GetComponentInChildren<Text>();
        SingletonManager.LocalizationManagerInstance.SetTextStyle(flatNotifyText);
        flatNotifyText.text = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("game-flat_notify");

        // With zero or fewer balls left, the attempt goes straight to the recovery screen instead
        // of the opening.
        if (UserDataUtil.GetRemainNum() <= 0) {
            ChangeState(GameState.Recovery);
        } else {
            ChangeState(GameState.WaitingToOpening);
        }
    }

    /// <summary>
    /// Runs the old state's exit work, then the new state's entry work; asking for the current
    /// state again does nothing. Entry cases may call ChangeState again, as GetFree and UnlockNext
    /// do when no ad is ready, and that nested call finishes before the outer one returns.
    /// </summary>
    private void ChangeState(GameState nextState) {
        if (state == nextState) {
            return;
        }

        // Leaving Clear or Dead stops the recording with the final time, marked as cleared or
        // failed.
        switch (state) {
            case GameState.Playing: {
                break;
            }

            case GameState.Clear: {
                scriptInfo.recordingManager.StopRecording(stageId, elapsedTimeCounter, true);
                break;
            }
            case GameState.Dead: {
                scriptInfo.recordingManager.StopRecording(stageId, elapsedTimeCounter, false);
                break;
            }

        }

        // Assigned before the entry work, so a nested call treats the new state as the one being
        // left.
        state = nextState;

        switch (state) {
            case GameState.Recovery: {
                #region Recovery
                // The recovery screen animates unless the balls are out and an existing recovery
                // timer has already run down. Example: zero balls, a timer set, and
                // GetRecoveryLeftTime(-1) returning 0 means no animation and no reward ad load. If
                // no timer exists yet, one is started now and saved.
                var recoveryShouldAnimate = true;
                if (UserDataUtil.GetRemainNum() <= 0) {
                    if (UserDataUtil.HasRecoveryTime()) {
                        if (UserDataUtil.GetRecoveryLeftTime(-1) <= 0) {
                            recoveryShouldAnimate = false;
                        }
                    } else {
                        UserDataUtil.SetRecoverTime(UserDataUtil.UnixTimestamp());
                        UserDataUtil.Save();
                    }
                }
                if (recoveryShouldAnimate) {
                    m_RequiredRewardPracement = AdsController.Placement.RecoverBall;
                    SingletonManager.AdsController.Load(m_RequiredRewardPracement);
                }

                viewInfo.tapToStart.SetActive(false);
                viewInfo.flatNotify.SetActive(false);
                viewInfo.hud.SetActive(false);
                viewInfo.result.SetActive(true);

                scriptInfo.resultControll.ShowRecovery(UserDataUtil.GetRecoveryTime(), stageId, this.m_Difficulty, recoveryShouldAnimate);

                // Clears both flags so a tap made on an earlier screen does not immediately
                // trigger GetFree or the cart.
                isGetFreeClicked = false;
                isGoCartClicked = false;
                #endregion
                break;
            }
            case GameState.GetFree: {
                #region GetFree
                // When no reward ad is ready it falls back to Recovery, which redoes that screen's
                // setup.
                if (SingletonManager.AdsController.IsReadyToShowReward()) {
                    SingletonManager.AdsController.ShowReward();
                } else {
                    ChangeState(GameState.Recovery);
                }
                #endregion
                break;
            }

            case GameState.WaitingToOpening: {
                #region WaitingToOpening
                viewInfo.btnTitle.SetActive(true);
                viewInfo.tapToStart.SetActive(false);
                viewInfo.flatNotify.SetActive(false);
                viewInfo.hud.SetActive(true);
                viewInfo.result.SetActive(false);
                viewInfo.trophyProgress.SetActive(false);

                // Each attempt starts with no ad plans. With one ball or fewer left, only the ball
                // reward is prepared; otherwise an unlock reward may be prepared and the result
                // interstitial lottery runs.
                m_bLotResultAds = false;
                m_RequiredRewardPracement = AdsController.Placement.None;
                if (UserDataUtil.GetRemainNum() <= 1) {
                    m_RequiredRewardPracement = AdsController.Placement.RecoverBall;
                    SingletonManager.AdsController.Load(m_RequiredRewardPracement);
                } else {
                    if (UserDataUtil.CanUnlockNext(this.stageId, this.m_Difficulty)) {
                        m_RequiredRewardPracement = AdsController.Placement.UnlockLevel;
                        SingletonManager.AdsController.Load(m_RequiredRewardPracement);
                    }
                    m_bLotResultAds = LotShouldShowAds(UserDataUtil.GetSkipedResultAdsNum());
                    if (m_bLotResultAds) {
                        SingletonManager.AdsController.Load(AdsController.Placement.Result);
                    }
                }

                // The skip count rises on every opening, before any ad is shown; backing out to
                // the title before play takes this increment back in GoToTitleScene.
                UserDataUtil.SetSkipedResultAdsNum(UserDataUtil.GetSkipedResultAdsNum() + 1);
                UserDataUtil.UpdateLastPlayedAt();
                // Reschedules the reminder on every attempt, so its time counts from the latest
                // play.
                this.ScheduleRecoveryNotification();
                UserDataUtil.Save();

                // Update waits until this passes 0.2 s before starting the opening.
                waitTime = 0.0f;
                #endregion
                break;
            }

            case GameState.Opening: {
                // Cleared first, so only a tap made during the opening can skip it.
                isDisplayClicked = false;
                scriptInfo.camaraControll.PlayOpening(scriptInfo.stageConfig.OpeneingTime);
                break;
            }

            case GameState.WaitingToStart: {
                #region WaitingToStart
                // The notice appears only if the device is not level at entry;
                // UpdateStateWaitingToStart keeps it in step after that.
                if (scriptInfo.inputManager.IsFlat()) {
                    isFlat = true;
                } else {
                    viewInfo.flatNotify.SetActive(true);
                    isFlat = false;
                }
                SetPhysicsEnabled(true);
                // Input stays paused from Start through the opening and resumes only here.
                scriptInfo.inputManager.Resume();

                // Clears taps left over from the opening, so the tap that skipped it does not also
                // start play.
                isStartClicked = false;
                isDisplayClicked = false;
                isTitleClicked = false;
                waitTime = 0.0f;
                #endregion
                break;
            }

            case GameState.Playing: {
                viewInfo.btnTitle.SetActive(false);
                viewInfo.trophyProgress.SetActive(true);
                // A fresh record for this attempt; Clear or Dead replaces it with the saved
                // outcome.
                resultData = new ResultData(stageId, m_Difficulty);
                scriptInfo.goal.Reset();
                // The ball's physics runs only from here; Dead makes it kinematic again to freeze
                // it.
                viewInfo.player.GetComponent<Rigidbody>().isKinematic = false;
                scriptInfo.playerControll.Play();
                scriptInfo.recordingManager.StartRecording();

                // Report Firebase Analytics
                UnityEngine.Analytics.Experimental.AnalyticsEvent.LevelStart(SocialWrapper.GetLeaderBoardId(this.stageId, m_Difficulty));
                FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelStart, FirebaseAnalytics.ParameterLevel, SocialWrapper.GetLeaderBoardId(this.stageId, m_Difficulty));
                break;
            }

            case GameState.Clear: {
                #region Clear
                // クリア時にバイブレーション
                Handheld.Vibrate();

                // BGMを変更
                if (this.m_Difficulty != Difficulty.Hard) {
                    // Hard keeps its stage music after a clear; the other difficulties switch to
                    // the clear track at its fixed volume.
                    SingletonManager.SoundManagerInstance.PlayBgm(m_ClearBgm, true, m_ClearBgmVolume);
                }

                // 記録の保存
                this.resultData = UserDataUtil.SetLevelClear(this.stageId, m_Difficulty, this.elapsedTimeCounter);
                // GamecenterやPlayGamesを利用している場合はスコアを報告する
                SingletonManager.SocialWrapperInstance.ReportScore(this.stageId, m_Difficulty, this.elapsedTimeCounter);

                // Every achievement in the saved result is reported as progress.
                foreach (var _achievement in this.resultData.achievements) {
                    SingletonManager.SocialWrapperInstance.ReportProgress(_achievement.achievementId);
                }

                // Report Firebase Analytics
                UnityEngine.Analytics.Experimental.AnalyticsEvent.LevelComplete(SocialWrapper.GetLeaderBoardId(this.stageId, m_Difficulty));

                // The level end event carries the level, the recorded time as score, success 1, a
                // trophy flag of 0 or 1, and one achievement parameter per achievement earned.
                List<Parameter> _levelCompleteParams = new List<Parameter>();
                _levelCompleteParams.Add(new Parameter(FirebaseAnalytics.ParameterLevel, SocialWrapper.GetLeaderBoardId(this.stageId, m_Difficulty)));
                _levelCompleteParams.Add(new Parameter(FirebaseAnalytics.ParameterScore, this.resultData.time));
                _levelCompleteParams.Add(new Parameter(FirebaseAnalytics.ParameterSuccess, 1L));
                _levelCompleteParams.Add(new Parameter("trophy", this.resultData.gotTrophy ? 1L : 0L));
                foreach (var _achievement in this.resultData.achievements) {
                    _levelCompleteParams.Add(new Parameter(FirebaseAnalytics.ParameterAchievementId, _achievement.achievementId));
                }
                FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelEnd, _levelCompleteParams.ToArray());

                // Update moves on to ResultAds once more than 0.1 s has passed.
                waitTime = 0.0f;
                #endregion
                break;
            }

            case GameState.Dead: {
                #region Dead
                // Freezes the ball and pauses input before the failure is saved.
                viewInfo.player.GetComponent<Rigidbody>().isKinematic = true;
                scriptInfo.inputManager.Pause();

                SingletonManager.SoundManagerInstance.StopBgmWithFadeout();

                #region resultData
                // The failure is saved with the elapsed time, and any achievements the save
                // returns are forwarded as progress.
                this.resultData = UserDataUtil.SetLevelFail(stageId, m_Difficulty, elapsedTimeCounter);
                foreach (var _achievement in resultData.achievements) {
                    SingletonManager.SocialWrapperInstance.ReportProgress(_achievement.achievementId);
                }

                // Report Firebase Analytics
                UnityEngine.Analytics.Experimental.AnalyticsEvent.LevelFail(SocialWrapper.GetLeaderBoardId(this.stageId, m_Difficulty));
                // Failure events send only the level and success 0, with no score or trophy.
                List<Parameter> _levelCompleteParams = new List<Parameter>();
                _levelCompleteParams.Add(new Parameter(FirebaseAnalytics.ParameterLevel, SocialWrapper.GetLeaderBoardId(this.stageId, m_Difficulty)));
                _levelCompleteParams.Add(new Parameter(FirebaseAnalytics.ParameterSuccess, 0L));
                FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelEnd, _levelCompleteParams.ToArray());
                #endregion

                waitTime = 0.0f;
                #endregion
                break;
            }
            case GameState.ResultAds: {
                // Saves before a possible interstitial. If the lottery drew no ad or none is
                // ready, m_bShowingResultAds stays false and the next Update goes straight to
                // Result.
                UserDataUtil.Save();
                if (m_bLotResultAds && SingletonManager.AdsController.IsReadyToShowInterstitial()) {
                    SingletonManager.AdsController.ShowInterstitial();
                    viewInfo.hud.SetActive(false);
                    m_bShowingResultAds = true;
                }
                break;
            }
            case GameState.Result: {
                scriptInfo.playerControll.Stop();

                viewInfo.hud.SetActive(false);
                viewInfo.result.SetActive(true);
                // A reward button is enabled only when this attempt's placement matches it and a
                // reward ad is ready now; the last argument tells the screen whether a result ad
                // was drawn.
                scriptInfo.resultControll.Show(resultData, UserDataUtil.GetRemainNum(), UserDataUtil.GetRecoveryTime(),
                    m_RequiredRewardPracement == AdsController.Placement.RecoverBall && SingletonManager.AdsController.IsReadyToShowReward(),
                    m_RequiredRewardPracement == AdsController.Placement.UnlockLevel && SingletonManager.AdsController.IsReadyToShowReward(),
                    m_bLotResultAds
                );
                // The banner loaded for the result screen is cleared in OnDestroy.
                SingletonManager.AdsController.Load(AdsController.Placement.ResultBanner);

                break;
            }
            case GameState.UnlockNext: {
                if (SingletonManager.AdsController.IsReadyToShowReward()) {
                    SingletonManager.AdsController.ShowReward();
                } else {
                    // Without a ready ad the state parks in None, and the result screen stays as
                    // it is.
                    ChangeState(GameState.None);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Escape asks for the title on any frame, and Update then skips the state step for that frame.
    /// GoToTitleScene itself ignores the request during play and the ad states.
    /// </summary>
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            GoToTitleScene();
            return;
        }

        switch (state) {
            case GameState.Result:
            case GameState.Recovery: {
                // Both screens react to the same taps, checked in order: GetFree first, then the
                // cart, then, on Recovery only, the finished recovery animation.
                if (isGetFreeClicked) {
                    ChangeState(GameState.GetFree);
                } else if (isGoCartClicked) {
                    // The static flag is set before the title scene loads, and the state parks in
                    // None so this branch does not run again.
                    TitleManager.doShowCart = true;
                    SceneManager.LoadScene("Scene/Title");
                    ChangeState(GameState.None);
                } else if (state == GameState.Recovery && scriptInfo.resultControll.IsRecoveryDone()) {
                    // A finished recovery animation grants a ball, saves it, and parks the state
                    // in None.
                    UserDataUtil.RecoveryBall();
                    UserDataUtil.Save();
                    ChangeState(GameState.None);
                }
                break;
            }
            case GameState.GetFree: {
                // Waits for the reward ad to finish. A ball is granted and the skip count reset
                // only when the ad reports a reward, and either way the recovery screen is
                // rebuilt.
                if (SingletonManager.AdsController.IsCompletedReward()) {
                    if (SingletonManager.AdsController.IsRewarded()) {
                        UserDataUtil.RecoveryBall();
                        UserDataUtil.SetSkipedResultAdsNum(0);
                        UserDataUtil.Save();
                    }
                    ChangeState(GameState.Recovery);
                }
                break;
            }
            case GameState.ResultAds: {
                // Waits for the interstitial to complete before Result; the skip count resets only
                // when one was actually shown.
                if (m_bShowingResultAds) {
                    if (SingletonManager.AdsController.IsCompletedInterstitial()) {
                        UserDataUtil.SetSkipedResultAdsNum(0);
                        UserDataUtil.Save();

                        ChangeState(GameState.Result);
                    }
                } else {
                    ChangeState(GameState.Result);
                }
                break;
            }
            case GameState.WaitingToOpening: {
                // Counts up until waitTime exceeds 0.2 s; the frame after that starts the opening.
                if (this.waitTime <= 0.2f) {
                    this.waitTime += Time.deltaTime;
                } else {
                    this.ChangeState(GameState.Opening);
                    break;
                }
                break;
            }
            case GameState.Opening: {
                this.UpdateStateOpening();
                break;
            }
            case GameState.UnlockNext: {
                // A rewarded unlock saves the next level and calls OnNextClick to reload the
                // scene; the ChangeState(None) below still runs, since the scene load only
                // completes on a later frame.
                if (SingletonManager.AdsController.IsCompletedReward()) {
                    if (SingletonManager.AdsController.IsRewarded()) {
                        UserDataUtil.UnlockNextLevel(stageId, m_Difficulty);
                        UserDataUtil.SetSkipedResultAdsNum(0);
                        UserDataUtil.Save();
                        OnNextClick();
                    }
                    ChangeState(GameState.None);
                }

                break;
            }
            case GameState.Playing: {
                UpdateStatePlaying();
                break;
            }
            case GameState.WaitingToStart: {
                UpdateStateWaitingToStart();
                break;
            }
            // Clear and Dead check the 0.1 s threshold before adding the frame time, so the change
            // to ResultAds happens on the frame after the threshold is crossed.
            case GameState.Clear:
                if (this.waitTime > 0.1f) {
                    this.ChangeState(GameState.ResultAds);
                }
                this.waitTime += Time.deltaTime;
                break;
            case GameState.Dead:
                if (this.waitTime > 0.1f) {
                    this.ChangeState(GameState.ResultAds);
                }
                this.waitTime += Time.deltaTime;
                break;
        }
    }

    /// <summary>
    /// A title tap leaves the opening alone while the title scene loads. Otherwise the opening ends
    /// on its own, or a display tap forces the camera to its end first.
    /// </summary>
    void UpdateStateOpening() {
        if (isTitleClicked) {
            return;
        }
        if (scriptInfo.camaraControll.IsOpeningCompleted()) {
            ChangeState(GameState.WaitingToStart);
        } else if (isDisplayClicked) {
            scriptInfo.camaraControll.ForceCompleteOpening();
            ChangeState(GameState.WaitingToStart);
        }
    }

    /// <summary>
    /// The device must read level for more than 0.1 s without a break; tilting away resets the
    /// timer and shows the notice. Coming back to level first needs more than 0.1 s since the last
    /// reset, then another 0.1 s of level, before play starts. A start tap begins play regardless
    /// of tilt.
    /// </summary>
    void UpdateStateWaitingToStart() {
        if (isTitleClicked) {
            return;
        }
        if (!isFlat && scriptInfo.inputManager.IsFlat() && waitTime > 0.1f) {
            viewInfo.flatNotify.SetActive(false);
            waitTime = 0.0f;
            isFlat = true;
        } else if (isFlat && !scriptInfo.inputManager.IsFlat()) {
            viewInfo.flatNotify.SetActive(true);
            waitTime = 0.0f;
            isFlat = false;
        }
        if (isFlat && waitTime > 0.1f) {
            isStartClicked = true;
        }
        if (isStartClicked) {
            viewInfo.flatNotify.SetActive(false);
            ChangeState(GameState.Playing);
        }

        waitTime += Time.deltaTime;
    }

    void UpdateStatePlaying() {
        // Adds whole milliseconds per frame and drops the fraction. Example: a 0.0167 s frame
        // gives 16.7, which floors to 16 ms.
        elapsedTimeCounter += Mathf.FloorToInt(Time.deltaTime * 1000);
        if (elapsedTimeCounter >= MAX_ELAPSED_TIME) {
            elapsedTimeCounter = MAX_ELAPSED_TIME;
        }

        // The goal is checked before the dead box, so a frame where both happen counts as a clear.
        if (scriptInfo.goal.IsPlayerDetected()) {
            ChangeState(GameState.Clear);
        } else if (IsDead()) {
            ChangeState(GameState.Dead);
        }

        // elapsedTimeCounter / 1000 is integer division, so 1999 ms shows as 1.
        int curTimeSec = Mathf.FloorToInt(elapsedTimeCounter / 1000);
        if (lastTimeSec != curTimeSec) {
            viewInfo.timeSec.text = curTimeSec.ToString();
            lastTimeSec = curTimeSec;
        }
        // トロフィー表示とタイムアップ
        scriptInfo.trophyControl.SetTime(elapsedTimeCounter, trophyTime);
    }

    public bool IsDead() {
        return !viewInfo.deadBox.bounds.Contains(viewInfo.player.transform.position);
    }

    public void OnDisplayClick() {
        isDisplayClicked = true;
    }

    public void OnStartClick() {
        isStartClicked = true;
    }

    /// <summary>
    /// Both retry handlers reload the current scene, which creates a new GameManager with the same
    /// static stage and difficulty.
    /// </summary>
    public void OnRetryClick() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    public void OnTryClick() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Ignored while playing and during ResultAds and GetFree. Before play begins, it undoes the
    /// skip-count increment from WaitingToOpening, floored at zero, so backing out does not bring a
    /// result ad closer.
    /// </summary>
    public void GoToTitleScene() {
        if (state == GameState.Playing || state == GameState.ResultAds || state == GameState.GetFree) {
            return;
        }
        if (state == GameState.WaitingToOpening || state == GameState.Opening || state == GameState.WaitingToStart) {
            UserDataUtil.SetSkipedResultAdsNum(Mathf.Max(UserDataUtil.GetSkipedResultAdsNum() - 1, 0));
            UserDataUtil.Save();
        }
        // Set before the load so the Opening and WaitingToStart updates stop advancing while the
        // title scene loads.
        isTitleClicked = true;
        SceneManager.LoadScene("Scene/Title");
    }

    public void OnGetFreeClick() {
        isGetFreeClicked = true;
    }
    public void OnGoCartClick() {
        isGoCartClicked = true;
    }

    public void OnReplayClick() {
        scriptInfo.recordingManager.PlayLastRecording();
    }

    private void SetPhysicsEnabled(bool flg) {
    }

    /// <summary>
    /// Decides whether this attempt may end with a result interstitial. Example: an uncleared stage
    /// 7 on Normal with a skip count of 4 passes both early checks and returns 4 &gt;= 4, which is
    /// true; the same stage numbered 3 returns false.
    /// </summary>
    private bool LotShouldShowAds(int skippedAdsNum) {
        // 広告削除していたら絶対に出さない
        if (UserDataUtil.IsNoAdsAndInfiniteBalls()) {
            return false;
        }

        // 初回クリアの時は出さない ただし5ステージより後は関係なし
        if (!UserDataUtil.IsCleared(stageId) && stageId <= 5 && m_Difficulty == Difficulty.Normal) {
            return false;
        }

        return skippedAdsNum >= MIN_SKIP_RESULT_ADS_NUM;
    }

    public void OnUnlockNextClick() {
        ChangeState(GameState.UnlockNext);
    }

    /// <summary>
    /// After the last level it wraps to the first level of the next difficulty by adding 1 to the
    /// enum. Example: stage MAX_LEVEL on Normal becomes MIN_LEVEL on Hard.
    /// </summary>
    public void OnNextClick() {
        int nextStageId = stageId;
        GameManager.Difficulty nextDifficulty = this.m_Difficulty;
        if (nextStageId >= Constant.MAX_LEVEL) {
            nextStageId = Constant.MIN_LEVEL;
            nextDifficulty = nextDifficulty + 1;
        } else {
            nextStageId++;
        }
        queryStageId = nextStageId;
        queryDifficulty = nextDifficulty;

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    /// <summary>
    /// A ball id of 0 or less leaves the saved ball unchanged.
    /// </summary>
    public void OnNewBallClose(int ballId) {
        if (ballId > 0) {
            UserDataUtil.SetBallId(ballId);
        }
    }
    /// <summary>
    /// Replaces the pending reminder with one set NOTIFICATION_SECONDS from now. The message is a
    /// random localized line framed on both sides by the same three random emoji. Skipped when
    /// IsNoAdsAndInfiniteBalls is true.
    /// </summary>
    private void ScheduleRecoveryNotification() {
        if (UserDataUtil.IsNoAdsAndInfiniteBalls()) {
            return;
        }
        string[] _texts = new string[] {
            SingletonManager.LocalizationManagerInstance.GetLocalizedValue("notification-recovery-1"),
            SingletonManager.LocalizationManagerInstance.GetLocalizedValue("notification-recovery-2"),
            SingletonManager.LocalizationManagerInstance.GetLocalizedValue("notification-recovery-3"),
        };
        string[] _emojis = new string[] {
            "⚽",
            "⚾",
            "⚪",
            "⚫",
            "🏀",
            "🏐",
            "🏈",
            "🏉",
            "🎾",
            "🎱",
            "🔮",
            "🔴",
            "🔵"
        };
        string _mixEmojis = string.Empty;
        // Three draws, with repeats allowed; Random.Range with int arguments excludes its upper
        // bound, so every index is in range.
        for (int i = 0; i < 3; i++) {
            int _index = UnityEngine.Random.Range(0, _emojis.Length);
            _mixEmojis += _emojis[_index];
        }

        string _message = _mixEmojis + _texts[UnityEngine.Random.Range(0, _texts.Length)] + _mixEmojis;

        LocalNotification.Cancel();

        var _time = UserDataUtil.UnixTimestamp() + Constant.NOTIFICATION_SECONDS;
        Debug.Log(_time);
        Debug.Log(_message);
        LocalNotification.Notify(_time, "Play TENKYU!", _message);
    }
}
