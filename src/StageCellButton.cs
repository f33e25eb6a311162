/*
 * Represents one stage button in a level grid. Awake finds its child views by name and hides all
 * three difficulty backgrounds. SetParams stores the level and difficulty, sets the trophy and
 * star, shows that difficulty's background only when the stage is freely playable, and applies the
 * lock state. A click raises OnStageClick with the stored values, so SetParams must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StageCellButton : MonoBehaviour
{
    /// <summary>
    /// None means playable. Locked shows a lock and is not clickable. Unlockable shows an unlock
    /// mark and stays clickable.
    /// </summary>
    public enum LockStatus
    {
        None,
        Locked,
        Unlockable,
    }

    public delegate void StageClick(int level, GameManager.Difficulty difficulty);
    public event StageClick OnStageClick;

    public struct ViewInfo
    {
        public Text name;
        public Image trophy;
        public Image star;
        public GameObject locked;
        public GameObject unlockable;
        public GameObject bgNormal;
        public GameObject bgHard;
        public GameObject bgExpert;
        public Button button;
    }

    private ViewInfo m_ViewInfo;
    private int m_Level;
    private GameManager.Difficulty m_Difficulty;

    void Awake()
    {
        m_ViewInfo.name = transform.Find("name").GetComponent<Text>();
        m_ViewInfo.trophy = transform.Find("trophy").GetComponent<Image>();
        m_ViewInfo.star = transform.Find("star").GetComponent<Image>();
        m_ViewInfo.locked = transform.Find("lock").gameObject;
        m_ViewInfo.unlockable = transform.Find("unlock").gameObject;
        m_ViewInfo.bgNormal = transform.Find("bgNormal").gameObject;
        m_ViewInfo.bgHard = transform.Find("bgHard").gameObject;
        m_ViewInfo.bgExpert = transform.Find("bgExpert").gameObject;
        m_ViewInfo.button = GetComponent<Button>();
        m_ViewInfo.bgNormal.SetActive(false);
        m_ViewInfo.bgHard.SetActive(false);
        m_ViewInfo.bgExpert.SetActive(false);
    }

    /// <summary>
    /// Only the background that matches the given difficulty is touched. The other two keep
    /// whatever state they had, which after Awake is hidden.
    /// </summary>
    public void SetParams(int level, GameManager.Difficulty difficulty, bool bClear, bool bTrophy, LockStatus lockStatus)
    {
        m_Level = level;
        m_Difficulty = difficulty;
        m_ViewInfo.trophy.enabled = bTrophy;
        m_ViewInfo.star.enabled = bClear;

        // A background shows only for LockStatus.None, so Locked and Unlockable cells keep it
        // hidden.
        var bSelectable = (lockStatus == LockStatus.None);
        switch (difficulty)
        {
            case GameManager.Difficulty.Normal:
                m_ViewInfo.bgNormal.SetActive(bSelectable);
                break;
            case GameManager.Difficulty.Hard:
                m_ViewInfo.bgHard.SetActive(bSelectable);
                break;
            case GameManager.Difficulty.Expert:
                m_ViewInfo.bgExpert.SetActive(bSelectable);
                break;
        }

        SetLockStatus(lockStatus);
    }


    private void SetLockStatus(LockStatus lockStatus)
    {
        // Both locked states blank the level label, and only the playable state shows the number;
        // level 7, for example, displays "7". Any value outside the enum takes the playable
        // branch.
        switch (lockStatus)
        {
            case LockStatus.Locked:
                {
                    m_ViewInfo.locked.SetActive(true);
                    m_ViewInfo.unlockable.SetActive(false);
                    m_ViewInfo.name.text = string.Empty;
                    m_ViewInfo.button.interactable = false;
                }
                break;

            case LockStatus.Unlockable:
                {
                    m_ViewInfo.locked.SetActive(false);
                    m_ViewInfo.unlockable.SetActive(true);
                    m_ViewInfo.name.text = string.Empty;
                    m_ViewInfo.button.interactable = true;
                }
                break;

            case LockStatus.None:
            default:
                {
                    m_ViewInfo.locked.SetActive(false);
                    m_ViewInfo.unlockable.SetActive(false);
                    m_ViewInfo.name.text = string.Format("{0}", m_Level);
                    m_ViewInfo.button.interactable = true;
                }
                break;
        }
    }

    /// <summary>
    /// Raises the event with the values stored by the most recent SetParams.
    /// </summary>
    public void OnClick ()
    {
        OnStageClick(m_Level, m_Difficulty);
    }
}
