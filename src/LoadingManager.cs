/*
 * Runs start-up work behind a loading bar, one step per frame, then loads the Title scene. Update
 * uses a frame counter to pick the step and fills the bar with smoothed frame time accumulated
 * over 1.5 seconds. isCompleted ends all work once the app quits or the scene load is requested.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class LoadingManager : MonoBehaviour {
  private ViewInfo viewInfo;
  private int count;
  private const float LOADING_TIME = 1.5f;
  private float elapsedTime;
  private bool isCompleted;

  private struct ViewInfo {
    public Image loadingBar;
  }

  private void Awake() {
    Application.targetFrameRate = 30;
  }

	// Use this for initialization
	private void Start () {
    Debug.unityLogger.logEnabled = false;
    viewInfo.loadingBar = GameObject.Find ("ProgressBar/LoadingBar").GetComponent<Image> ();
    SetProgressBar(0.0f);

    if (ViewHelper.IsMatchedIPhoneXScreenSize ()) {
      ViewHelper.MoveRectTransform (GameObject.Find("btnInfo"), ViewHelper.IPHONE_X_OFFSET_X, 0);
    }
  }
	
	// Update is called once per frame
	private void Update () {
    if (isCompleted) {
      return;
    }

    if (Input.GetKeyDown(KeyCode.Escape)) {
      isCompleted = true;
      Application.Quit ();
      return;
    }

    // Frame 0 loads user data, which the language lookup in frame 2 reads, so the steps must stay
    // in this counter order.
    if (count == 0) {
      UserDataUtil.Load ();
    } else if (count == 1) {
      SingletonManager.SocialWrapperInstance.Auth ();
    } else if (count == 2) {
      StartCoroutine (SingletonManager.LocalizationManagerInstance.LoadLocalizedText (UserDataUtil.GetLanguage()));
    } else if (count == 3) {
      LocalNotification.Register();
      LocalNotification.ClearAll();

    } else if (count == 4) {
      FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAppOpen);
    }

    SetProgressBar (elapsedTime / LOADING_TIME);
    // Both 1.5 seconds and step 4 must be done. count rises only after this check, so the step-4
    // event is always logged before the scene loads.
    if (elapsedTime >= LOADING_TIME && count >= 4) {
      SceneManager.LoadScene ("Title");
      isCompleted = true;
      return;
    }

    count++;
    elapsedTime += Time.smoothDeltaTime;
  }

  void SetProgressBar(float amount) {
    viewInfo.loadingBar.fillAmount = amount;
  }

  public void OnInfoClick() {
    Application.OpenURL (SingletonManager.LocalizationManagerInstance.GetLocalizedValue ("twitter-url"));

  }
}
