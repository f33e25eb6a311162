/*
 * Shows how much of a stage's trophy time remains as a draining progress bar. SetTime sets the
 * target fill, and Update copies it to the bar at most once every 0.2 seconds. When the target
 * reaches zero, the image is dimmed and updates stop for good.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrophyControl : MonoBehaviour {

    private GameObject goProgressBar;
    private GameObject goImage;
    private Image imgProgressBar;
    private bool done;

    private const float STEP = 0.2f;
    private float delta = 0f; 

    private float amount = 1f;

    // Use this for initialization
    void Start () {
        goImage = GameObject.Find("Image");
        goProgressBar = GameObject.Find("ProgressBar");
        imgProgressBar = goProgressBar.GetComponent<Image>();
        imgProgressBar.fillAmount = 1f;
        done = false;
        delta = 0;
    }

    /// <summary>
    /// The fill is the fraction of time left: a trophyTime of 30000 with 12000 elapsed gives 0.6,
    /// and any time past trophyTime gives 0.
    /// </summary>
    public void SetTime(int elapsedTime, int trophyTime) {
        int restTime = trophyTime - elapsedTime;
        if (restTime < 0) {
            amount = 0f;
        } else {
            amount =  (float) restTime / trophyTime;
        }
    }

    void Update () {
        if (done) {
            return;
        }

        delta += Time.deltaTime;
        if (delta < STEP) {
            return;
        }
        delta = 0f;
        
        // Skips the write when the bar already shows the target within 0.001.
        if ( Mathf.Abs(amount - imgProgressBar.fillAmount) < 0.001f ) {
            return;
        }

        if (amount <= 0f) {
            goImage.GetComponent<Image>().color = new Color(0, 0, 0, 0.36f);
            done = true;
        }
        imgProgressBar.fillAmount = amount;
    }
}
