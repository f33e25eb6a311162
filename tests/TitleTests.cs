// Jobs 1 to 6 and 13 to 15 of JOBS.md: the boot, the title screen, ball select, the save, decorations.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TitleTests : LevelTest
{
    private static TitleManager Title { get { return GameObject.Find("Canvas").GetComponent<TitleManager>(); } }

    // Normal 1..30, then Hard and Expert, as the grid lays them out.
    private static StageCellButton[] Cells
    {
        get { return GameObject.Find("TitleView/ScrollView/Viewport/Buttons").GetComponentsInChildren<StageCellButton>(); }
    }

    /// <summary>
    /// Reads the child's own activeSelf flag, so a parent being hidden does not change the result;
    /// the child named must exist under the cell.
    /// </summary>
    private static bool Shown(Component cell, string child) { return cell.transform.Find(child).gameObject.activeSelf; }

    /// <summary>
    /// The stage detail popup: it is opened by clicking an open cell and closed by its close
    /// button.
    /// </summary>
    private static StageSelect Panel { get { return GameObject.Find("TitleView/StageSelect").GetComponent<StageSelect>(); } }

    [Fact]
    public void BootLoadsTheSaveAndItsLanguageThenOpensTitle()
    {
        // The save is written first with language "ja" and ball 12, and FreshUserData follows, so
        // the values asserted after boot have to come through the Loading scene reading that save.
        UserDataUtil.Load();
        UserDataUtil.SetLanguage("ja");
        UserDataUtil.SetBallId(12);
        UserDataUtil.Save();
        FreshUserData();

        SceneManager.LoadScene("Loading");
        Frames(3);
        var bar = GameObject.Find("ProgressBar/LoadingBar").GetComponent<Image>();
        // The fill is sampled after three frames, so the later check proves the bar grew during
        // the 1.3 s run and passed 0.8 while the Loading scene was still active.
        float early = bar.fillAmount;
        Host.Run(1.3f);
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Assert.True(bar.fillAmount > early && bar.fillAmount > 0.8f);
        // The info button's effect is only visible as the "OpenURL:" line the host writes to
        // Output.
        GameObject.Find("LoadingManager").GetComponent<LoadingManager>().OnInfoClick();
        Assert.Contains("OpenURL: https://example.com/info", Output.ToString());
        // Another 0.3 s is enough for the switch, so Title opens somewhere between 1.3 s and 1.6 s
        // after the load starts.
        Host.Run(0.3f);

        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Equal(12, UserDataUtil.GetBallId());
        // Both strings come from the "ja" language stored in the save, not from the host's system
        // language.
        Assert.Equal("NotoSansJP-Regular", Loc("font"));
        Assert.Equal("端末を水平に持つとスタートします", Loc("game-flat_notify"));
    }

    [Fact]
    public void EscapeWhileLoadingQuits()
    {
        SceneManager.LoadScene("Loading");
        Frames(2);
        // Escape during loading requests quit, and even after 3 s, well past the normal boot time,
        // the scene stays on Loading.
        Host.PressKey(KeyCode.Escape);
        Host.Run(3f);
        Assert.True(Host.QuitRequested);
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StageGridShowsEachCellFromTheSave()
    {
        ClearNormal(5);
        // Level 1 is cleared again with a time of 1000, on top of the clears from ClearNormal, so
        // only cells[0] earns a trophy and cells[1] does not.
        UserDataUtil.SetLevelClear(1, GameManager.Difficulty.Normal, 1000);
        UserDataUtil.Save();
        Boot();

        StageCellButton[] cells = Cells;
        Assert.Equal(90, cells.Length);
        Assert.True(cells[0].transform.Find("trophy").GetComponent<Image>().enabled);
        Assert.False(cells[1].transform.Find("trophy").GetComponent<Image>().enabled);
        Assert.True(cells[4].transform.Find("star").GetComponent<Image>().enabled);
        // Normal 6 opens after 5, Normal 7 can be opened by an ad, the rest are locked.
        Assert.Equal("6", Text(cells[5].gameObject, "name"));
        Assert.False(Shown(cells[5], "lock") || Shown(cells[5], "unlock"));
        Assert.True(Shown(cells[5], "bgNormal"));
        Assert.True(Shown(cells[6], "unlock") && !Shown(cells[6], "lock"));
        Assert.True(Shown(cells[7], "lock") && !cells[7].GetComponent<Button>().interactable);
        Assert.True(Shown(cells[30], "lock"));
        // The counts show the repeat clear of level 1 is not counted twice: one trophy, but still
        // five clears out of 90.
        Assert.Equal("1 / 90", Text(GameObject.Find("Buttons"), "TrophyNum/text"));
        Assert.Equal("5 / 90", Text(GameObject.Find("Buttons"), "ClearNum/text"));
    }

    [Fact]
    public void StagePanelOpensForAnOpenCellAndPlayStartsTheLevel()
    {
        ClearNormal(1);
        Boot();
        // Cells[2] is Normal 3, which stays closed after one clear, so clicking it must not open
        // the panel.
        Cells[2].OnClick();
        Assert.False(Panel.gameObject.activeSelf);

        Cells[0].OnClick();
        Assert.True(Panel.gameObject.activeSelf);
        Assert.Equal("LEVEL 1", Text(Panel.gameObject, "name"));
        Assert.Equal("20.01", Text(Panel.gameObject, "record"));
        Assert.Equal("NORMAL", Text(Panel.gameObject, "difficulty"));
        // With only the ClearNormal time on record, level 1 shows the star but not the trophy.
        Assert.True(Panel.transform.Find("star").GetComponent<Image>().enabled);
        Assert.False(Panel.transform.Find("trophy").GetComponent<Image>().enabled);
        Panel.OnCloseClick();
        Assert.False(Panel.gameObject.activeSelf);

        // With this flag set, the cell at index 32 opens the panel although only Normal 1 is
        // cleared.
        UserDataUtil.SetNoAdsAndInfiniteBalls(true);
        Cells[32].OnClick();
        Assert.Equal("LEVEL 3", Text(Panel.gameObject, "name"));
        // The cell at index 32 reads "LEVEL 3" and "EXPERT", while the query it sends below is
        // GameManager.Difficulty.Hard.
        Assert.Equal("EXPERT", Text(Panel.gameObject, "difficulty"));
        Assert.Equal(Panel.m_HardColor.normalColor, Panel.transform.Find("play").GetComponent<Button>().colors.normalColor);
        // The record is empty because no time is stored for this stage.
        Assert.Equal(string.Empty, Text(Panel.gameObject, "record"));

        Panel.OnClick();
        var whiteout = GameObject.Find("whiteout").GetComponent<Image>();
        Frames(8);
        // After eight frames the whiteout is partway through its fade and the scene has not
        // changed yet; the Level scene is loaded only within the next 0.5 s.
        Assert.InRange(whiteout.color.a, 0.2f, 0.8f);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Host.Run(0.5f);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        // The stage and difficulty reach the Level scene through static query fields on
        // GameManager.
        Assert.Equal(3, GameManager.queryStageId);
        Assert.Equal(GameManager.Difficulty.Hard, GameManager.queryDifficulty);
    }

    [Fact]
    public void UnlockableCellOpensItsStageForTenMinutesWhenTheAdIsWatched()
    {
        ClearNormal(3);
        Boot();
        // With three Normal clears no cell offers the ad unlock; after five clears, Normal 7
        // (index 6) does.
        Assert.True(Cells.All(c => !Shown(c, "unlock")));

        ClearNormal(5);
        Load("Title");
        Assert.True(Shown(Cells[6], "unlock"));
        // The next reward ad will close without being watched: music pauses while it runs and
        // comes back two frames later, but stage 7 stays closed and keeps its unlock mark.
        Host.NextRewardUnwatched = true;
        Cells[6].OnClick();
        Assert.False(Bgm.isPlaying);
        Frames(2);
        Assert.True(Bgm.isPlaying);
        Assert.False(UserDataUtil.IsOpened(7, GameManager.Difficulty.Normal));
        Assert.True(Shown(Cells[6], "unlock"));

        Load("Title");
        // This time the ad is watched, so the cell switches to the open background, and the unlock
        // is read back from the saved data.
        Cells[6].OnClick();
        Frames(2);
        Assert.True(Bgm.isPlaying);
        Assert.True(Shown(Cells[6], "bgNormal") && !Shown(Cells[6], "unlock"));
        FreshUserData();
        UserDataUtil.Load();
        Assert.True(UserDataUtil.IsUnlocked(7, GameManager.Difficulty.Normal));
        Assert.Equal(0, UserDataUtil.GetSkipedResultAdsNum());
    }

    [Fact]
    public void SettingsToggleSoundAndChangeTheLanguage()
    {
        Boot();
        Title.OnToggleBgmClick();
        Title.OnToggleSeClick();
        Title.OnToggleReplayClick();
        Assert.Equal("OFF", GameObject.Find("txtSettingBgm").GetComponent<Text>().text);
        Assert.Equal("OFF", GameObject.Find("txtSettingSe").GetComponent<Text>().text);
        Assert.False(Bgm.enabled);
        // The sound effect source is private, so it is read by reflection through Field.
        Assert.False(((AudioSource)Field(SingletonManager.SoundManagerInstance, "se")).enabled);

        var languages = GameObject.Find("ddLanguage").GetComponent<Dropdown>();
        // Five labels are offered and English (value 0) is selected by default.
        Assert.Equal(new[] { "English", "日本語", "簡體中文 ", "繁體中文", "한국어 " }, languages.options.Select(o => o.text));
        Assert.Equal(0, languages.value);
        Title.OnLanguageChange(4);
        Frames(3);
        Assert.Equal("NotoSansKR-Regular", Loc("font"));
        // Index 5 is past the last of the five options; the font stays Korean afterward.
        Title.OnLanguageChange(5);
        Frames(3);
        Assert.Equal("NotoSansKR-Regular", Loc("font"));

        FreshUserData();
        UserDataUtil.Load();
        // All three toggles were switched off, and after a reload every one of them reads as
        // disabled.
        Assert.False(UserDataUtil.GetBgmEnabled() || UserDataUtil.GetSeEnabled() || UserDataUtil.GetReplayEnabled());
        Assert.Equal("ko", UserDataUtil.GetLanguage());
    }

    [Fact]
    public void TitleViewsEscapeAndExtras()
    {
        ClearNormal(5);
        Boot();
        var animator = GameObject.Find("Canvas").GetComponent<Animator>();
        // The leaderboard button is hidden here, while the "new" badge is shown after five Normal
        // clears.
        Assert.False(GameObject.Find("btnLeaderboard").activeSelf);
        Assert.True(GameObject.Find("new").activeSelf);

        Title.OnTitleToSettingClick();
        Title.OnSettingToCreditClick();
        Assert.Equal("SettingToCredit", Host.LastTrigger(animator));
        // Each Escape steps back one view and fires the matching animator trigger: Credit to
        // Setting, then Setting to Title.
        Host.PressKey(KeyCode.Escape);
        Frames(1);
        Assert.Equal("CreditToSetting", Host.LastTrigger(animator));
        Host.PressKey(KeyCode.Escape);
        Frames(1);
        Assert.Equal("SettingToTitle", Host.LastTrigger(animator));
        Title.OnTitleToCartClick();
        Host.PressKey(KeyCode.Escape);
        Frames(1);
        Assert.Equal("CartToTitle", Host.LastTrigger(animator));

        Title.OnLeaderboardClick();
        Assert.Equal(Loc("error-gamecenter"), Text(GameObject.Find("TitleView/MessageDialog"), "Window/Text"));
        // While the message dialog is open, Escape closes it instead of requesting quit.
        Host.PressKey(KeyCode.Escape);
        Frames(1);
        Assert.False(Host.QuitRequested);
        Assert.False(GameObject.Find("TitleView/MessageDialog").activeSelf);

        Title.OnShareClick();
        Frames(1);
        Assert.Contains("Share: " + Loc("game-share_title") + " " + Loc("game-share_hash") + " | " + Loc("game-share_url"), Output.ToString());
        // Sharing copies share.png from streaming assets into the temporary cache, and the copy
        // must match byte for byte.
        string copy = Path.Combine(Application.temporaryCachePath, "shareimage.png");
        Assert.Equal(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "share.png")), File.ReadAllBytes(copy));
        Title.OnReviewClick();
        Assert.Contains("OpenURL: " + Loc("review-url-android"), Output.ToString());

        // With no view or dialog left open, Escape on the title requests quit.
        Host.PressKey(KeyCode.Escape);
        Frames(1);
        Assert.True(Host.QuitRequested);
        Title.OnBallClick();
        Frames(1);
        Assert.Equal("SelectBall", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BallSelectListsEachAchievementBallAndSavesTheChoice()
    {
        ClearNormal(5);
        Boot();
        Load("SelectBall");
        SelectBallCell[] cells = GameObject.Find("Content").GetComponentsInChildren<SelectBallCell>();
        // There is one cell for each entry in ACHIEVEMENT_DATA_LIST.
        Assert.Equal(Constant.ACHIEVEMENT_DATA_LIST.Count, cells.Length);
        Assert.Equal(string.Format(Loc("achievement-normal_level_clear"), 5), Text(cells[1].gameObject, "condition"));
        Assert.Equal(Loc("achievement-hidden"), Text(cells[17].gameObject, "condition"));
        Assert.Equal("PlayerHidden", cells[17].transform.Find("player").GetComponent<MeshRenderer>().material.name);
        // After five Normal clears, cells[1] is selectable and cells[2] is not.
        Assert.True(cells[1].transform.Find("Button").GetComponent<Button>().interactable);
        Assert.False(cells[2].transform.Find("Button").GetComponent<Button>().interactable);
        // Having entered ball select, no new ball is flagged any longer.
        Assert.False(UserDataUtil.HasNewBall());

        cells[1].OnClick();
        Frames(2);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.False(GameObject.Find("new").activeSelf);
        FreshUserData();
        UserDataUtil.Load();
        // Choosing cells[1] stores ball id 11 along with a nonzero selection time, and the choice
        // is still there after a reload.
        Assert.Equal(11, UserDataUtil.GetBallId());
        Assert.True(UserDataUtil.GetLastSelectBallAt() > 0);

        Load("SelectBall");
        // Back returns to Title without making a choice.
        GameObject.Find("SelectBall").GetComponent<SelectBall>().OnBackClick();
        Frames(1);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SaveDataComesBackOnANewStart()
    {
        // With no save yet, the defaults apply: 15 remaining, ball 1, BGM on, and the Korean font
        // taken from the system language.
        Host.SystemLanguage = SystemLanguage.Korean;
        Boot();
        Assert.Equal(15, UserDataUtil.GetRemainNum());
        Assert.Equal(1, UserDataUtil.GetBallId());
        Assert.Equal("ON", GameObject.Find("txtSettingBgm").GetComponent<Text>().text);
        Assert.Equal("NotoSansKR-Regular", Loc("font"));
        // The save file does not exist until Save is called.
        Assert.False(File.Exists(SavePath));

        Title.OnToggleBgmClick();
        Title.OnLanguageChange(1);
        UserDataUtil.SetLevelClear(1, GameManager.Difficulty.Normal, 3000);
        UserDataUtil.Save();
        // The BGM setting is not written under the literal "bgm_enabled", yet it still survives
        // the restart below.
        Assert.DoesNotContain("bgm_enabled", File.ReadAllText(SavePath));

        // Resetting the host, clearing user data and registering the layout again simulate a new
        // start that has only the file on disk.
        Host.Reset();
        FreshUserData();
        Layout.Register();
        Boot();
        Assert.Equal("OFF", GameObject.Find("txtSettingBgm").GetComponent<Text>().text);
        Assert.False(Bgm.enabled);
        // Language index 1 was chosen before the save, and it overrides the Korean system language
        // on the next start.
        Assert.Equal("NotoSansJP-Regular", Loc("font"));
        Assert.Equal(3000, UserDataUtil.GetStageBestTime(1, GameManager.Difficulty.Normal));
        Assert.True(Shown(Cells[1], "bgNormal"));
    }

    [Fact]
    public void DecorationsHoldLandscapeAndStarsPulseAndTurn()
    {
        Boot();
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
        Transform star = GameObject.Find("Star").transform;
        float scale = star.localScale.x, turn = star.localRotation.eulerAngles.z;
        Frames(1);
        // Each frame the star's scale stays between 0 and 0.2 and changes, which is the pulse.
        Assert.InRange(star.localScale.x, 0f, 0.2f);
        Assert.NotEqual(scale, star.localScale.x);
        // The star turns 1 degree per frame, wrapping at 90; for example, 89.5 becomes 0.5.
        Assert.Equal((turn + 1f) % 90f, star.localRotation.eulerAngles.z, 2);
    }
}
