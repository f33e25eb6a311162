/*
 * Represents one cell of the ball-selection list. Awake finds its child views by name and sets the
 * localized header, SetParams fills them in for one ball, and a click raises OnCellClick with that
 * ball's id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SelectBallCell : MonoBehaviour
{
    public struct ViewInfo
    {
		public Text header;
		public Text condition;
		public Button button;
		public GameObject player;
    }

	public delegate void CellClick(int ballId);
	public event CellClick OnCellClick;

    private ViewInfo m_ViewInfo;
    private int m_BallId;

    void Awake()
    {
		m_ViewInfo.header = transform.Find("header").GetComponent<Text>();
		m_ViewInfo.condition = transform.Find("condition").GetComponent<Text>();
		m_ViewInfo.button = transform.Find("Button").GetComponent<Button>();
		m_ViewInfo.player = transform.Find("player").gameObject;

		SingletonManager.LocalizationManagerInstance.SetTextStyle(m_ViewInfo.condition);
		SingletonManager.LocalizationManagerInstance.SetTextStyle(m_ViewInfo.header);
		m_ViewInfo.header.text = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("selectball-header");
    }

	public void SetParams(int ballId, string condText, bool bUnlock)
	{
		m_BallId = ballId;

		// The header shows only while the ball is locked, and the button accepts clicks only once
		// it is unlocked.
		m_ViewInfo.header.gameObject.SetActive(!bUnlock);
		m_ViewInfo.condition.text = condText;
		m_ViewInfo.button.interactable = bUnlock;

		Material mat = null;
		// While locked, ball ids 61 and 62 get the shared hidden material instead of their own
		// per-id material.
		if (!bUnlock && (ballId == 61 || ballId == 62))
		{
			mat = Resources.Load(string.Format("Player/PlayerHidden")) as Material;
		}
		else
		{
			mat = Resources.Load(string.Format("Player/Player{0}", ballId)) as Material;
		}

		// Every mesh renderer under the player object gets the same material.
		foreach (MeshRenderer r in m_ViewInfo.player.GetComponentsInChildren<MeshRenderer>())
		{
			r.material = mat;
		}
	}

	public void OnClick ()
	{
		OnCellClick(m_BallId);
	}
}
