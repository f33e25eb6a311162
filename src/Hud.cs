/*
 * Hides the timer, trophy progress and title button on request. HideHud only sets a flag; on the
 * next frame, Update deactivates the three children that Start found by name, then clears the
 * flag. The request is honoured even if it arrives before Start, since Update first runs after
 * Start.
 */
using UnityEngine;

public class Hud : MonoBehaviour {
    private struct ViewInfo {
        public GameObject Time;
        public GameObject TrophyProgress;
        public GameObject btnTitle;
    }
    private ViewInfo viewInfo;

    private bool requiredHide = false;

    // Use this for initialization
    void Start () {
        viewInfo.Time = transform.Find("Time").gameObject;
        viewInfo.TrophyProgress = transform.Find("TrophyProgress").gameObject;
        viewInfo.btnTitle = transform.Find("btnTitle").gameObject;
    }
	
    // Update is called once per frame
    void Update () {
		if (this.requiredHide) {
            viewInfo.btnTitle.SetActive(false);
            viewInfo.Time.SetActive(false);
            viewInfo.TrophyProgress.SetActive(false);
            this.requiredHide = false;
        }
	}

    public void HideHud() {
        this.requiredHide = true;
    }
}
