/*
 * Represents the detail panel for one stage. It shows the level name, record, trophy, star and
 * difficulty, colors the play button by difficulty, and loads a short leaderboard for the stage.
 * The leaderboard callbacks only fill two lists and raise a flag; Update then writes the ranking
 * text once and clears the flag. Play raises OnPlayClick with the values from the last Open, and
 * close just hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;

public class StageSelect : MonoBehaviour
{
    public delegate void PlayClick(int level, GameManager.Difficulty difficulty);
    public event PlayClick OnPlayClick;

    public struct ViewInfo
    {
        public Text name;
        public Text record;
        public Image trophy;
        public Image star;
        public Text difficulty;
        public GameObject play;
        public Button playButton;
        public Text rankingRank;
        public Text rankingName;
        public Text rankingRecord;
        public GameObject loading;
    }

    private ViewInfo m_ViewInfo;
    private int m_Level;
    private GameManager.Difficulty m_Difficulty = GameManager.Difficulty.Normal;

    public ColorBlock m_NormalColor;
    public ColorBlock m_HardColor;
    public ColorBlock m_ExpertColor;

    private List<IScore> m_RankingScores = new List<IScore>();
    private List<IUserProfile> m_RankingUsers = new List<IUserProfile>();
    /// <summary>
    /// The user-profile callback sets this flag. The next Update reads it and draws the ranking
    /// once from m_RankingScores and m_RankingUsers.
    /// </summary>
    private bool m_bShouldDisplayRanking;
    /// <summary>
    /// Holds the leaderboard id of the latest request. Results with a different id are dropped, so
    /// a slower earlier request cannot fill the panel for another stage.
    /// </summary>
    private string m_LoadingLeaderbosrdId = string.Empty;

    void Awake()
    {
        m_ViewInfo.name = transform.Find("name").GetComponent<Text>();
        m_ViewInfo.record = transform.Find("record").GetComponent<Text>();
        m_ViewInfo.trophy = transform.Find("trophy").GetComponent<Image>();
        m_ViewInfo.star = transform.Find("star").GetComponent<Image>();
        m_ViewInfo.difficulty = transform.Find("difficulty").GetComponent<Text>();
        m_ViewInfo.play = transform.Find("play").gameObject;
        m_ViewInfo.loading = transform.Find("loading").gameObject;
        m_ViewInfo.rankingRank = transform.Find("rankingRank").GetComponent<Text>();
        m_ViewInfo.rankingName = transform.Find("mask/rankingName").GetComponent<Text>();
        m_ViewInfo.rankingRecord = transform.Find("rankingRecord").GetComponent<Text>();
        m_ViewInfo.playButton = m_ViewInfo.play.GetComponent<Button>();

        // The panel starts hidden, and Open activates it.
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (m_bShouldDisplayRanking == false)
        {
            return;
        }

        DisplayRanking(m_RankingScores, m_RankingUsers);

        m_bShouldDisplayRanking = false;
    }

    public void Open(int level, GameManager.Difficulty difficulty, int record, bool bTrophy, bool bClear)
    {
        m_Level = level;
        m_Difficulty = difficulty;
        // The record text appears only for cleared stages.
        m_ViewInfo.record.text = bClear ? ViewHelper.FormatRecord(record) : string.Empty;
        // Pads the level to two characters, so level 5 gives "LEVEL 5" and level 12 gives
        // "LEVEL12".
        m_ViewInfo.name.text = string.Format(@"LEVEL{0,2:D}", level);
        m_ViewInfo.trophy.enabled = bTrophy;
        m_ViewInfo.star.enabled = bClear;
        m_ViewInfo.difficulty.text = Constant.GetDifficultyName(difficulty);
        switch (difficulty)
        {
            case GameManager.Difficulty.Normal:
            default:
                m_ViewInfo.playButton.colors = m_NormalColor;
                break;
            
            case GameManager.Difficulty.Hard:
                m_ViewInfo.playButton.colors = m_HardColor;
                break;
            
            case GameManager.Difficulty.Expert:
                m_ViewInfo.playButton.colors = m_ExpertColor;
                break;
        }
        
        gameObject.SetActive(true);
        
        LoadLeaderBoard(level, difficulty);
    }

    private void LoadLeaderBoard(int level, GameManager.Difficulty difficulty)
    {
        var scoreId = SocialWrapper.GetScoreId(level, difficulty);

        // The ranking area is blanked first. If any check below returns early, the panel shows no
        // ranking and no loading indicator.
        m_ViewInfo.loading.SetActive(false);
        m_ViewInfo.rankingRank.text = string.Empty;
        m_ViewInfo.rankingName.text = string.Empty;
        m_ViewInfo.rankingRecord.text = string.Empty;

        if (SingletonManager.SocialWrapperInstance.IsSupported() == false)
        {
            return;
        }

        if (SingletonManager.SocialWrapperInstance.IsAuthed() == false)
        {
            return;
        }

        if (SocialWrapper.IsLeaderboardTarget(level, difficulty) == false)
        {
            return;
        }

        // Loading shows only when the platform is supported, the user is signed in and the stage
        // has a leaderboard.
        m_ViewInfo.loading.SetActive(true);

        ILeaderboard leaderboard = UnityEngine.Social.CreateLeaderboard();
        leaderboard.id = scoreId;

        // The lists are emptied before each request, so a new ranking never mixes with the
        // previous stage's entries.
        m_RankingScores.Clear();
        m_RankingUsers.Clear();

        m_LoadingLeaderbosrdId = scoreId;

        leaderboard.LoadScores(result =>
        {
            if (result == false)
            {
                return;
            }

            if (m_LoadingLeaderbosrdId != leaderboard.id)
            {
                return;
            }

            var ids = new List<string>();

            var index = 0;
            bool bInclude = false;
            // Keeps at most the first three scores and their user ids, and notes whether the local
            // user is among them.
            foreach (IScore score in leaderboard.scores)
            {
                index++;

                m_RankingScores.Add(score);
                ids.Add(score.userID);

                if (score.userID == Social.localUser.id)
                {
                    bInclude = true;
                }

                if (index >= 3)
                {
                    break;
                }
            }

            // If the local user is outside the top three but has a rank, their own score is added.
            // For example, ranks 1, 2 and 3 plus 17 give four rows, with 17 last after the
            // ascending rank sort.
            if (bInclude == false && leaderboard.localUserScore.rank > 0)
            {
                m_RankingScores.Add(leaderboard.localUserScore);
            }

            m_RankingScores.Sort((a, b) =>
            {
                return (a.rank - b.rank);
            });

            // ソートした順番通り IUserProfile取ってくる
            Social.LoadUsers(ids.ToArray(), userProfileArray =>
            {
                foreach (var d in userProfileArray)
                {   
                    m_RankingUsers.Add(d);
                }
                // The local user's profile is added because its id is not requested when it falls
                // outside the top three. This lets DisplayRanking find its name.
                m_RankingUsers.Add(Social.localUser);

                m_bShouldDisplayRanking = true;
            });
        });
    }

    private void DisplayRanking(List<IScore> scores, List<IUserProfile> users)
    {
        m_ViewInfo.loading.SetActive(false);

        var rankTextBuilder = new System.Text.StringBuilder();
        var recordTextBuilder = new System.Text.StringBuilder();
        var nameTextBuilder = new System.Text.StringBuilder();
        // Builds three parallel text blocks for rank, record and name, one line per score in list
        // order so the rows line up. The local user's lines are wrapped in a color tag, and names
        // are quoted.
        foreach (var score in scores)
        {
            var bPersonal = (Social.localUser.id == score.userID);
            var record = ViewHelper.FormatLeaderboardRecord(score.value);

            if (bPersonal)
            {
                rankTextBuilder.AppendFormat(@"<color=#67ADC1FF>{0}</color>   :
", score.rank);
                recordTextBuilder.Append(@"<color=#67ADC1FF>").Append(record).Append(@"</color>
");
            }
            else
            {
                rankTextBuilder.AppendFormat(@"{0}   :
", score.rank);
                recordTextBuilder.Append(record).Append(@"
");
            }

            // A score whose user id matches no loaded profile gets an empty name.
            var userName = string.Empty;
            foreach (var user in users)
            {
                if (score.userID == user.id)
                {
                    userName = user.userName;
                    break;
                }
            }
            if (Social.localUser.id == score.userID)
            {
                nameTextBuilder.Append(@"<color=#67ADC1FF>""").Append(userName).Append(@"""</color>
");
            }
            else
            {
                nameTextBuilder.Append(@"""").Append(userName).Append(@"""
");
            }
        }

        m_ViewInfo.rankingRank.text = rankTextBuilder.ToString();
        m_ViewInfo.rankingRecord.text = recordTextBuilder.ToString();
        m_ViewInfo.rankingName.text = nameTextBuilder.ToString();
    }

    public void OnClick()
    {
        // Uses the level and difficulty stored by the most recent Open.
        OnPlayClick(m_Level, m_Difficulty);
    }

    public void OnCloseClick()
    {
        gameObject.SetActive(false);
    }
}
