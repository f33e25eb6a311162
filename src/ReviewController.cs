/*
 * Shows a delayed rate-the-app prompt and records the player's answer. ShowIfNeed does nothing
 * when UserDataUtil reports the review as done; otherwise it activates the object, hides the
 * window and reveals it two seconds later. Rate, Never and Escape each store a status, save user
 * data and deactivate the object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Review controller.
/// </summary>
public class ReviewController : MonoBehaviour {
  private bool isShowing;
	private GameObject window;

  /// <summary>
  /// Use this for initialization
  /// </summary>
  void Start () {
    var txtDescription = transform.Find ("Window/txtDescription").GetComponent<Text>();
    var txtRate = transform.Find("Window/btnRate/txtRate").GetComponent<Text>();
    var txtNever =  transform.Find("Window/btnNever/txtNever").GetComponent<Text>();
 
    txtDescription.text = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("review-desc");
    txtRate.text = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("review-rate_btn");
    txtNever.text = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("review-never_btn");

    window = transform.Find ("Window").gameObject;
    this.isShowing = false;
  }

  public bool ShowIfNeed() {
    if (UserDataUtil.IsReviewDone ()) {
      return false;
    }

    this.gameObject.SetActive (true);
    // Found here as well, since Start has not run yet when the object was inactive.
    window = transform.Find ("Window").gameObject;
    window.SetActive (false);

    // Invoke finds ShowWindow by name, so renaming that method breaks the delay. isShowing stays
    // false until the window appears.
    Invoke ("ShowWindow", 2f);

    return true;
  }

  private void ShowWindow() {
    window.SetActive (true);
    this.isShowing = true;
  }

  public void OnBtnRate() {
    string url = SingletonManager.LocalizationManagerInstance.GetLocalizedValue ("review-url-android");

    // Rating stores status 1 and declining stores status 2, and each is saved straight away.
    UserDataUtil.SetReviewStatus (1);
    UserDataUtil.Save ();
    Application.OpenURL (url);
    this.gameObject.SetActive (false);
    this.isShowing = false;
  }

  public void OnBtnNever() {
    UserDataUtil.SetReviewStatus (2);
    UserDataUtil.Save ();
    this.gameObject.SetActive (false);
    this.isShowing = false;
  }

  void Update() {
    // Update runs whenever the object is active, so Escape declines even during the two-second
    // wait.
    if (Input.GetKeyDown (KeyCode.Escape)) {
      this.OnBtnNever ();
    }
  }

  public bool IsShowing() {
    return this.isShowing;
  }
}
