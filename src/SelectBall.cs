/*
 * Builds the ball-selection screen. For each achievement entry it creates a cell from a prefab
 * under the "Content" container, gives the cell the reward ball id, a localized condition text and
 * the unlock state, and lays the cells out in a horizontal row. Tapping an unlocked cell stores
 * that ball id, saves user data and returns to the Title scene. The back button saves and returns
 * without changing the ball.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SelectBall : MonoBehaviour
{
	/// <summary>
	/// This is the x position of the first cell. Each later cell sits OFFSET_X further to the
	/// right.
	/// </summary>
	private float INIT_X = 200f;
   	private float OFFSET_X = 360;

	// Use this for initialization
	void Start ()
	{		
		var container = GameObject.Find("Content");
		var btnBack = GameObject.Find("btnBack");

		var curX = INIT_X;
		// On iPhone X sized screens, the back button and the whole row of cells move right by the
		// same offset.
		if (ViewHelper.IsMatchedIPhoneXScreenSize())
		{
			ViewHelper.MoveRectTransform(btnBack, ViewHelper.IPHONE_X_OFFSET_X, 0f);
			curX = INIT_X + ViewHelper.IPHONE_X_OFFSET_X; 
		}

		foreach(var data in Constant.ACHIEVEMENT_DATA_LIST)
		{
			GameObject prefab = Resources.Load("Title/SelectBallCell") as GameObject;
			var cell = GameObject.Instantiate(prefab, container.transform, false);

			var script = cell.GetComponent<SelectBallCell>();
			
			var bUnlock = UserDataUtil.IsUnlockBall(data.rewardBallId);
			script.SetParams(data.rewardBallId, GetConditionText(data, bUnlock), bUnlock);
			script.OnCellClick += OnCellClick;

			RectTransform rect = script.GetComponent<RectTransform>();
			// With three entries and no shift, the cells land at x = 200, 560 and 920, which
			// leaves curX at 1280.
			rect.anchoredPosition = new Vector3(curX, 0f, 0f);

			curX += OFFSET_X;
		}

		var containerRect = container.GetComponent<RectTransform>();
		var sizeDelta = containerRect.sizeDelta;
		// The content width is the position after the last cell minus 150. For three entries that
		// is 1280 − 150 = 1130, so the scroll range ends just past the last cell.
		sizeDelta.x = curX - 150;
		containerRect.sizeDelta = sizeDelta;

		UserDataUtil.SetLastSelectBallAt();
	}

	private string GetConditionText(Constant.AchievementData data, bool bUnlock)
	{
		// Count-based conditions put param1 into their localized template. The two question
		// conditions show their own text only once unlocked and a shared hidden text before that.
		// Any other condition gives an empty string.
		switch(data.condition)
		{
		case Constant.AchievementCondition.None:
			return string.Empty;
		case Constant.AchievementCondition.NormalLevelClear:
			return string.Format(SingletonManager.LocalizationManagerInstance.GetLocalizedValue("achievement-normal_level_clear"), data.param1);
		case Constant.AchievementCondition.HardLevelClear:
			return string.Format(SingletonManager.LocalizationManagerInstance.GetLocalizedValue("achievement-hard_level_clear"), data.param1);
		case Constant.AchievementCondition.ExpertLevelClear:
			return string.Format(SingletonManager.LocalizationManagerInstance.GetLocalizedValue("achievement-expert_level_clear"), data.param1);
		case Constant.AchievementCondition.TotalPlayNum:
			return string.Format(SingletonManager.LocalizationManagerInstance.GetLocalizedValue("achievement-play_num"), data.param1);
		case Constant.AchievementCondition.TotalTrophyNum:
			return string.Format(SingletonManager.LocalizationManagerInstance.GetLocalizedValue("achievement-trophy_num"), data.param1);
		case Constant.AchievementCondition.Question_109:
			if (bUnlock)  return string.Format(SingletonManager.LocalizationManagerInstance.GetLocalizedValue("achievement-question_109"));
			else return string.Format(SingletonManager.LocalizationManagerInstance.GetLocalizedValue("achievement-hidden"));
		case Constant.AchievementCondition.Question_00:
			if (bUnlock)  return string.Format(SingletonManager.LocalizationManagerInstance.GetLocalizedValue("achievement-question_00"));
			else return string.Format(SingletonManager.LocalizationManagerInstance.GetLocalizedValue("achievement-hidden"));
		}

		return string.Empty;
	}

	private void OnCellClick(int id)
	{
		UserDataUtil.SetBallId(id);
		UserDataUtil.Save();
		
		
		SceneManager.LoadScene("Title");
	}

	public void OnBackClick()
	{
		UserDataUtil.Save();
		SceneManager.LoadScene("Title");
	}
}
