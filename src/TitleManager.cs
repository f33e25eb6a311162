/*
 * Runs the title screen. Start loads user data, finds the UI objects, builds a grid of stage cell
 * buttons with one per level and difficulty, and applies the saved settings. Refresh sets each
 * cell's lock, clear and trophy state from UserDataUtil and updates the totals. Update runs a
 * small state machine that waits for a rewarded ad to finish before unlocking the single
 * unlockable stage, and maps Escape to the current view. Opening a stage shows StageSelect, whose
 * play event starts loading the Level scene in the background and activates it only when a
 * whiteout fade completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SocialConnector;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TitleManager : MonoBehaviour {
    /// <summary>
    /// Grid spacing in canvas units: each stage cell is placed 120 to the right of the previous
    /// one, and each wrapped row 120 below the last.
    /// </summary>
    private const float CELL_OFFSET_X = 120f;
    private const float CELL_OFFSET_Y = 120f;
    private const float CELL_WIDTH = 120f;

    /// <summary>
    /// Read only by Start: when true, Start resets it to false and clicks the cart button, so the
    /// screen opens on the cart view.
    /// </summary>
    public static bool doShowCart = false;

    public AudioClip bgm;
    public float volume = 1f;

    /// <summary>
    /// Anchored position of the first cell; every wrapped row restarts at this x, plus the screen
    /// offset when the matched screen size applies.
    /// </summary>
    private readonly Vector2 CELL_INIT_POS = new Vector2(185f, -120f);
    /// <summary>
    /// Starts at GameManager.FIX_WIDTH, but Start replaces it with this object's RectTransform
    /// width before building the grid, so the row wrap test uses the real canvas width.
    /// </summary>
    private float SCREEN_WIDTH = GameManager.FIX_WIDTH;

    private enum State {
        None,
        UnlockDialog,
        Unlock,
    }

    public struct ViewInfo {
        public Image whiteout;
        public Text txtSettingReplay;
        public Text txtSettingBgm;
        public Text txtSettingSe;
        public Text clearNum;
        public Text trophyNum;
        public GameObject goBtnCart;
        public GameObject goBtnLeaderboard;
        public GameObject goBtnSetting;
        public GameObject goButtons;
        public GameObject goNewBall;
        public GameObject goBtnBall;
        public Animator animator;
        public Dropdown ddLanguage;
    }

    private enum ViewType {
        Title,
        Cart,
        Settting,
        Credit,
    }

    /// <summary>
    /// Update acts only on None and Unlock; Unlock is held while a rewarded ad plays for a stage
    /// unlock.
    /// </summary>
    private State state;
    /// <summary>
    /// Decides what Escape does in Update; each view transition method sets it together with its
    /// animator trigger.
    /// </summary>
    private ViewType viewType;

    private StageSelect m_StageSelect;
    private MessageDialog messageDialog;
    private AsyncOperation m_AsyncScene;

    /// <summary>
    /// m_Level is the level of the last opened stage cell, m_UnlockingLevel is the stage whose ad
    /// is playing, and m_UnlockableLevel is the one stage UserDataUtil currently offers for
    /// unlocking.
    /// </summary>
    private int m_Level, m_UnlockingLevel, m_UnlockableLevel;
    private GameManager.Difficulty m_UnlockableDifficulty = GameManager.Difficulty.Normal;
    private GameManager.Difficulty m_UnlockingDifficulty = GameManager.Difficulty.Normal;
    private CartControl cartControl;

    private ViewInfo viewInfo;

    /// <summary>
    /// Set when a scene load starts, and blocks further stage and play clicks so that a second load
    /// cannot start.
    /// </summary>
    private bool m_IsInLoading;
    /// <summary>
    /// Only ever set to true, so the ad-ready Refresh in Update runs at most once for the life of
    /// this component.
    /// </summary>
    private bool isShowingUnlockButton;

    /// <summary>
    /// Keyed by Constant.GetLevelId(level, difficulty) and filled once in Start with one button per
    /// level and difficulty; Refresh and ShowLock index it directly and expect every key to exist.
    /// </summary>
    private Dictionary<int, StageCellButton> m_StageCellButtonMap = new Dictionary<int, StageCellButton>();

    void Awake()
    {
        // 端末のFPSを設定する
        Application.targetFrameRate = 30;
    }

    // Use this for initialization
    void Start() {
        state = State.None;

        // User data must be loaded before any code below reads settings, lock, clear or trophy
        // state.
        UserDataUtil.Load();
        m_IsInLoading = false;
        viewType = ViewType.Title;
        messageDialog = transform.Find("TitleView/MessageDialog").GetComponent<MessageDialog>();
        m_StageSelect = transform.Find("TitleView/StageSelect").GetComponent<StageSelect>();
        cartControl = transform.Find("CartView").GetComponent<CartControl>();

        m_StageSelect.OnPlayClick += OnPlayClick;

        RectTransform rectTransform = GetComponent<RectTransform>();
        SCREEN_WIDTH = rectTransform.sizeDelta.x;

        viewInfo.goButtons = GameObject.Find("TitleView/ScrollView/Viewport/Buttons");
        viewInfo.whiteout = GameObject.Find("whiteout").GetComponent<Image>();
        viewInfo.txtSettingBgm = GameObject.Find("txtSettingBgm").GetComponent<Text>();
        viewInfo.txtSettingSe = GameObject.Find("txtSettingSe").GetComponent<Text>();
        viewInfo.goBtnCart = GameObject.Find("btnCart");
        viewInfo.goBtnLeaderboard = GameObject.Find("btnLeaderboard");
        viewInfo.goBtnSetting = GameObject.Find("btnSetting");
        viewInfo.goBtnBall = GameObject.Find("btnBall");
        viewInfo.animator = GetComponent<Animator>();
        viewInfo.ddLanguage = GameObject.Find("ddLanguage").GetComponent<Dropdown>();
        viewInfo.goNewBall = GameObject.Find("new");
        viewInfo.trophyNum = GameObject.Find("TitleView/ScrollView/Viewport/Buttons/TrophyNum/text").GetComponent<Text>();
        viewInfo.clearNum = GameObject.Find("TitleView/ScrollView/Viewport/Buttons/ClearNum/text").GetComponent<Text>();

        viewInfo.goBtnCart.SetActive(false);

        // 難易度付きステージ作成
        float posX = CELL_INIT_POS.x;
        float posY = CELL_INIT_POS.y;
        if (ViewHelper.IsMatchedIPhoneXScreenSize()) {
            posX += ViewHelper.IPHONE_X_OFFSET_X;
        }
        // Adds one cell per difficulty and level, left to right, and starts a new row once x comes
        // within 60 of the right edge. Example: with a width of 720 the test is posX >= 660, so
        // cells sit at x 185, 305, 425 and 545; the next x, 665, triggers a wrap, so four cells
        // fit in each row.
        foreach (GameManager.Difficulty difficulty in System.Enum.GetValues(typeof(GameManager.Difficulty))) {
            for (int level = Constant.MIN_LEVEL; level <= Constant.MAX_LEVEL; level++) {
                var cell = (GameObject)Resources.Load("Title/btnCell");
                var go = Instantiate(cell, viewInfo.goButtons.transform, false);
                var stageCellButton = go.GetComponent<StageCellButton>();
                var levelId = Constant.GetLevelId(level, difficulty);
                m_StageCellButtonMap[levelId] = stageCellButton;
                stageCellButton.OnStageClick += OnStageClick;
                RectTransform t = go.GetComponent<RectTransform>();
                t.anchoredPosition = new Vector3(posX, posY, 0f);

                posX += CELL_OFFSET_X;
                if (posX >= SCREEN_WIDTH - 60) {
                    posX = CELL_INIT_POS.x;
                    posY -= CELL_OFFSET_Y;
                    if (ViewHelper.IsMatchedIPhoneXScreenSize()) {
                        posX += ViewHelper.IPHONE_X_OFFSET_X;
                    }
                }
            }
        }

        // Sets the scroll content height to the rows used plus one cell height. Example: eight
        // cells at four per row leave posY at -360 after the last wrap; it becomes -480 here,
        // giving a height of 480.
        posY -= CELL_OFFSET_Y;
        RectTransform rectTransformButtons = viewInfo.goButtons.GetComponent<RectTransform>();
        Vector2 sizeDelta = rectTransformButtons.sizeDelta;
        sizeDelta.y = Math.Abs(posY);
        rectTransformButtons.sizeDelta = sizeDelta;

        // 各種トグル作成
        SetTxtSettingReplay(UserDataUtil.GetReplayEnabled());
        SetTxtSettingBgm(UserDataUtil.GetBgmEnabled());
        SetTxtSettingSe(UserDataUtil.GetSeEnabled());

        // iPhonePlatformじゃない場合はTrophy表示なし
        if (!SingletonManager.SocialWrapperInstance.IsSupported()) {
            viewInfo.goBtnLeaderboard.SetActive(false);
        }

        // New表示
        viewInfo.goNewBall.SetActive(UserDataUtil.HasNewBall());

        // Requests the UnlockLevel ad early; the State.None branch of Update waits for it to
        // become ready before showing the unlockable cell.
        SingletonManager.AdsController.Load(AdsController.Placement.UnlockLevel);

        // iPhoneXの場合は移動
        if (ViewHelper.IsMatchedIPhoneXScreenSize()) {
            ViewHelper.MoveRectTransform(viewInfo.goBtnCart, ViewHelper.IPHONE_X_OFFSET_X, 0f);
            ViewHelper.MoveRectTransform(viewInfo.goBtnBall, ViewHelper.IPHONE_X_OFFSET_X, 0f);
            ViewHelper.MoveRectTransform(viewInfo.goBtnLeaderboard, ViewHelper.IPHONE_X_OFFSET_X, 0f);
            ViewHelper.MoveRectTransform(viewInfo.goBtnSetting, ViewHelper.IPHONE_X_OFFSET_X, 0f);
        }

        // Refresh depends on the map built above to draw every cell and the two totals.
        Refresh();

        // Leaves the music running without restarting it when the same clip is already playing.
        if (!SingletonManager.SoundManagerInstance.IsPlayingSameAudioClip(bgm)) {
            SingletonManager.SoundManagerInstance.PlayBgm(bgm, true, volume);
        }

        if (doShowCart) {
            doShowCart = false;
            // Invoking onClick runs the button's handlers exactly as a tap would.
            viewInfo.goBtnCart.GetComponent<Button>().onClick.Invoke();
        }

        // Rebuilds the language list from UserDataUtil.LANGUAGES and selects the entry whose code
        // matches the saved language; if no entry matches, the first one stays selected.
        viewInfo.ddLanguage.options.Clear();
        viewInfo.ddLanguage.value = 0;
        foreach(UserDataUtil.LanguageInfo info in UserDataUtil.LANGUAGES) {
            viewInfo.ddLanguage.options.Add(new Dropdown.OptionData(info.name));
            if (info.code == UserDataUtil.GetLanguage()) {
                viewInfo.ddLanguage.value = info.index;
            }
        }
    }

    /// <summary>
    /// True only for the single stage UserDataUtil reports as unlockable, and only while that stage
    /// is still closed and a rewarded ad is ready to show.
    /// </summary>
    private bool CanUnlock(int level, GameManager.Difficulty difficulty)
    {
        if (UserDataUtil.IsOpened(level, difficulty)) {
            return false;
        }
        return SingletonManager.AdsController.IsReadyToShowReward() && (m_UnlockableLevel == level) && (m_UnlockableDifficulty == difficulty);
    }

    /// <summary>
    /// Reads the unlockable stage again, then gives each cell its state and counts totals. An
    /// opened cell gets None; a closed one gets Unlockable when CanUnlock holds, otherwise Locked.
    /// With 3 stages cleared out of 40 cells, the clear label reads "3 / 40".
    /// </summary>
    void Refresh()
    {
        Debug.Log("Refresh");
        // Fills both fields by ref, so CanUnlock below compares against the current unlockable
        // stage.
        UserDataUtil.GetUnlockableLevel(ref m_UnlockableLevel, ref m_UnlockableDifficulty);

        int totalTrophyCount = 0;
        int totalClearCount = 0;
        int totalCount = 0;
        foreach (GameManager.Difficulty difficulty in System.Enum.GetValues(typeof(GameManager.Difficulty))) {
            for (int level = Constant.MIN_LEVEL; level <= Constant.MAX_LEVEL; level++) {
                var levelId = Constant.GetLevelId(level, difficulty);
                var cell = m_StageCellButtonMap[levelId];
                StageCellButton.LockStatus lockStatus = (UserDataUtil.IsOpened(level, difficulty) ? StageCellButton.LockStatus.None : (CanUnlock(level, difficulty) ? StageCellButton.LockStatus.Unlockable : StageCellButton.LockStatus.Locked));
                bool isCleared = UserDataUtil.IsCleared(level, difficulty);
                bool isTrophy = UserDataUtil.GetHasTrophy(level, difficulty);

                cell.SetParams(level, difficulty, isCleared, isTrophy, lockStatus);
                if (isCleared) {
                    totalClearCount++;
                }
                if (isTrophy) {
                    totalTrophyCount++;
                }
                totalCount++;
            }
        }
        viewInfo.trophyNum.text = string.Format("{0} / {1}", totalTrophyCount, totalCount);
        viewInfo.clearNum.text = string.Format("{0} / {1}", totalClearCount, totalCount);
    }

    /// <summary>
    /// Redraws one cell without a full Refresh, using only Locked or None and never Unlockable.
    /// </summary>
    private void ShowLock(int level, GameManager.Difficulty difficulty, bool isLock)
    {
        var levelId = Constant.GetLevelId(level, difficulty);
        var cell = m_StageCellButtonMap[levelId];
        StageCellButton.LockStatus lockStatus = (isLock ? StageCellButton.LockStatus.Locked : StageCellButton.LockStatus.None);
        cell.SetParams(level, difficulty, UserDataUtil.IsCleared(level, difficulty), UserDataUtil.GetHasTrophy(level, difficulty), lockStatus);
    }

    /// <summary>
    /// Formats milliseconds as seconds with three decimals: 12345 gives "12.345", and 5 gives
    /// "0.005".
    /// </summary>
    private string GetTimeString(int time)
    {
        return string.Format("{0:D1}.{1:D3}", Mathf.FloorToInt(time / 1000), Mathf.FloorToInt(time % 1000));
    }

    // Update is called once per frame
    void Update() {

        switch (state) {
        // Polls the ad until it completes. Only a granted reward unlocks the stage, resets the
        // skipped-ads count and saves. Either way, the unlocking and unlockable fields are
        // cleared, state returns to None, and the music paused in OnUnlockStageSelect resumes.
        case State.Unlock:
            if (SingletonManager.AdsController.IsCompletedReward()) {
                if (SingletonManager.AdsController.IsRewarded()) {
                    UserDataUtil.UnlockLevel(m_UnlockingLevel, m_UnlockingDifficulty);
                    UserDataUtil.SetSkipedResultAdsNum(0);
                    UserDataUtil.Save();
                    ShowLock(m_UnlockingLevel, m_UnlockingDifficulty, false);
                }
                m_UnlockingLevel = 0;
                m_UnlockableLevel = 0;
                m_UnlockingDifficulty = GameManager.Difficulty.Normal;
                m_UnlockableDifficulty = GameManager.Difficulty.Normal;
                state = State.None;
                SingletonManager.SoundManagerInstance.ResumeBgm();
            }
            break;
        case State.None:
            // Refreshes once, when a rewarded ad first becomes ready, so the unlockable cell
            // appears without waiting for another Refresh.
            if (!isShowingUnlockButton && SingletonManager.AdsController.IsReadyToShowReward()) {
                Refresh();
                isShowingUnlockButton = true;
            }
            break;
        }

        // Escape acts only when neither the message dialog nor a cart dialog is showing; it quits
        // from the title and otherwise steps back one view.
        if (Input.GetKeyDown(KeyCode.Escape) && !messageDialog.IsShowing() && !cartControl.IsDialogShowing()) {
            switch (viewType) {
            case ViewType.Title:
                Application.Quit();
                break;
            case ViewType.Cart:
                OnCartToTitleClick();
                break;
            case ViewType.Settting:
                OnSettingToTitleClick();
                break;
            case ViewType.Credit:
                OnCreditToSettingClick();
                break;
            }
            return;
        }
    }

    /// <summary>
    /// Starts the reward ad only for the current unlockable stage and only when an ad is ready; in
    /// every other case nothing changes and state stays None.
    /// </summary>
    private void OnUnlockStageSelect(int level, GameManager.Difficulty difficulty)
    {
        if (level != m_UnlockableLevel || difficulty != m_UnlockableDifficulty) {
            return;
        }

        if (SingletonManager.AdsController.IsReadyToShowReward()) {
            SingletonManager.AdsController.ShowReward();
            SingletonManager.SoundManagerInstance.PauseBgm();
            m_UnlockingLevel = level;
            m_UnlockingDifficulty = difficulty;
            state = State.Unlock;
        }
    }

    /// <summary>
    /// Clicks are ignored during an unlock or a scene load. The unlockable cell goes to the ad
    /// flow, and other closed cells do nothing. An opened cell is stored in m_Level and shown in
    /// StageSelect with its best time, trophy and clear flags.
    /// </summary>
    public void OnStageClick(int level, GameManager.Difficulty difficulty)
    {
        if (state != State.None) {
            return;
        }
        if (m_IsInLoading) {
            return;
        }
        if (level == m_UnlockableLevel && difficulty == m_UnlockableDifficulty) {
            OnUnlockStageSelect(level, difficulty);
            return;
        }
        if (!UserDataUtil.IsOpened(level, difficulty)) {
            return;
        }
        m_Level = level;
        m_StageSelect.Open(level, difficulty, UserDataUtil.GetStageBestTime(level, difficulty), UserDataUtil.GetHasTrophy(level, difficulty), UserDataUtil.IsCleared(level, difficulty));
    }

    public void OnPlayClick(int level, GameManager.Difficulty difficulty) {
        if (m_IsInLoading) {
            return;
        }
        // Uses m_Level, stored by the last OnStageClick, together with the difficulty that
        // StageSelect passes in.
        TransitToGameScene(m_Level, difficulty);
    }

    private void TransitToGameScene(int level, GameManager.Difficulty difficulty) {
        // These static fields carry the chosen stage and difficulty into the Level scene.
        GameManager.queryStageId = level;
        GameManager.queryDifficulty = difficulty;

        float time = 0.5f;
        // Moving the whiteout to the last sibling draws it above the rest of the view during the
        // fade.
        viewInfo.whiteout.transform.SetAsLastSibling();
        // Tweens from 0 to 1 over 0.5 seconds; iTween calls OnUpdate and OnComplete on this object
        // by name, so renaming them stops the fade and the scene switch.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", time,
            "easetype", iTween.EaseType.linear,
            "onupdate", "OnUpdate",
            "oncomplete", "OnComplete",
            "oncompletetarget", gameObject));

        m_AsyncScene = SceneManager.LoadSceneAsync("Level");
        // The scene loads in the background but does not activate until OnComplete allows it, so
        // the fade finishes before the switch.
        m_AsyncScene.allowSceneActivation = false;
        m_IsInLoading = true;
    }

    /// <summary>
    /// Applies the tweened value as the whiteout alpha, from clear at 0 to opaque at 1.
    /// </summary>
    private void OnUpdate(float value) {
        Color c = viewInfo.whiteout.color;
        c.a = value;
        viewInfo.whiteout.color = c;
    }
    private void OnComplete() {
        m_AsyncScene.allowSceneActivation = true;
    }

    /// <summary>
    /// Each toggle flips its saved flag, saves immediately and updates its label.
    /// </summary>
    public void OnToggleReplayClick() {
        bool before = UserDataUtil.GetReplayEnabled();
        bool after = !before;
        UserDataUtil.SetReplayEnabled(after);
        UserDataUtil.Save();
        SetTxtSettingReplay(after);
    }

    public void OnToggleBgmClick() {
        bool before = UserDataUtil.GetBgmEnabled();
        bool after = !before;
        UserDataUtil.SetBgmEnabled(after);
        UserDataUtil.Save();
        SetTxtSettingBgm(after);
    }

    public void OnToggleSeClick() {
        bool before = UserDataUtil.GetSeEnabled();
        bool after = !before;
        UserDataUtil.SetSeEnabled(after);
        UserDataUtil.Save();
        SetTxtSettingSe(after);
    }

    /// <summary>
    /// Saves the index before loading text, so ChangeLanguage reads the new language through
    /// GetLanguage.
    /// </summary>
    public void OnLanguageChange(int index) {
        UserDataUtil.SetLanguage(index);
        UserDataUtil.Save();
        StartCoroutine(ChangeLanguage());
    }

    /// <summary>
    /// Waits for the localized text to finish loading before Refresh redraws the cells.
    /// </summary>
    private IEnumerator ChangeLanguage() {
        yield return StartCoroutine(SingletonManager.LocalizationManagerInstance.LoadLocalizedText(UserDataUtil.GetLanguage()));
        Refresh();
    }

    /// <summary>
    /// Opens the leaderboard only when the player is signed in; otherwise shows the localized
    /// "error-gamecenter" message.
    /// </summary>
    public void OnLeaderboardClick() {
        if (SingletonManager.SocialWrapperInstance.IsAuthed()) {
            SingletonManager.SocialWrapperInstance.ShowLeaderboardUI();
        } else {
            string message = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("error-gamecenter");
            messageDialog.Show(message);
        }
    }

    /// <summary>
    /// Builds the share text from the localized title and hash strings joined by a space, and adds
    /// the localized URL and the bundled share.png.
    /// </summary>
    public void OnShareClick() {
        string text = string.Empty;
        text += SingletonManager.LocalizationManagerInstance.GetLocalizedValue("game-share_title");
        text += " ";
        text += SingletonManager.LocalizationManagerInstance.GetLocalizedValue("game-share_hash");
        string url = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("game-share_url");

        string img = Application.streamingAssetsPath + "/share.png";

        StartCoroutine(Share(text, url, img));
        AnalyticsEvent.SocialShare(ShareType.None, SocialNetwork.None);
    }

    /// <summary>
    /// Reads the image through WWW, which can read from the streamingAssets path, then writes its
    /// bytes to a file in the temporary cache so the share call receives a plain file path. Each
    /// share overwrites that file.
    /// </summary>
    private IEnumerator Share(string text, string url, string streamAssetsImagePath) {
        using (var www = new WWW(streamAssetsImagePath)) {
            yield return www;
            // A failed read shares nothing rather than an empty image.
            if (!string.IsNullOrEmpty(www.error)) {
                yield break;
            }
            string imagePath = Application.temporaryCachePath + "/shareimage.png";
            File.WriteAllBytes(imagePath, www.bytes);

            SocialConnector.SocialConnector.Share(text, url, imagePath);
        }
    }

    /// <summary>
    /// Each view switch sets its animator trigger and viewType together, so Escape in Update
    /// matches the view on screen.
    /// </summary>
    public void OnTitleToCartClick() {
        viewInfo.animator.SetTrigger("TitleToCart");
        viewType = ViewType.Cart;
        AnalyticsEvent.StoreOpened(StoreType.Premium);
    }

    public void OnCartToTitleClick() {
        // Refreshes the grid before showing the title again, so the cells reflect any user data
        // changed while the cart view was open.
        Refresh();
        viewInfo.animator.SetTrigger("CartToTitle");
        viewType = ViewType.Title;
    }

    public void OnTitleToSettingClick() {
        viewInfo.animator.SetTrigger("TitleToSetting");
        viewType = ViewType.Settting;
    }

    public void OnSettingToTitleClick() {
        viewInfo.animator.SetTrigger("SettingToTitle");
        viewType = ViewType.Title;
    }

    public void OnSettingToCreditClick() {
        viewInfo.animator.SetTrigger("SettingToCredit");
        viewType = ViewType.Credit;
    }

    public void OnCreditToSettingClick() {
        viewInfo.animator.SetTrigger("CreditToSetting");
        viewType = ViewType.Settting;
    }

    public void OnEveryplayClick()
    {
    }

    private void SetTxtSettingReplay(bool enabled) {
    }

    /// <summary>
    /// Shows ON or OFF and passes the flag to the sound manager; Start calls this with the saved
    /// value so the music matches the setting from the start.
    /// </summary>
    private void SetTxtSettingBgm(bool enabled) {
        if (enabled) {
            viewInfo.txtSettingBgm.text = "ON";
        }else {
            viewInfo.txtSettingBgm.text = "OFF";
        }
        SingletonManager.SoundManagerInstance.SetBgmEnabled(enabled);
    }

    private void SetTxtSettingSe(bool enabled) {
        if (enabled) {
            viewInfo.txtSettingSe.text = "ON";
        }
        else {
            viewInfo.txtSettingSe.text = "OFF";
        }
        SingletonManager.SoundManagerInstance.SetSeEnabled(enabled);
    }
    
    public void OnInfoClick() {
        Application.OpenURL(SingletonManager.LocalizationManagerInstance.GetLocalizedValue("twitter-url"));
    }

    /// <summary>
    /// Loads SelectBall synchronously, without the fade used for the Level scene.
    /// </summary>
    public void OnBallClick() {
        SceneManager.LoadScene("SelectBall");
    }

    public void OnReviewClick()
    {
        string reviewUrl = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("review-url-android");
        Application.OpenURL(reviewUrl);
    }
}
