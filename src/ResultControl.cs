/*
 * Drives the end-of-stage result screen. Start caches every child object by path, fills localized
 * button labels and fonts, and hides the panels. Show then fills the times, picks whether Next or
 * Unlock is offered, opens a new-ball dialog for achievement rewards, and plays the success or
 * fail animation. On a failed run with remainNum at zero or below, or through ShowRecovery, the
 * recovery panel opens and Update counts the recharge down each frame until Retry returns. Closing
 * the new-ball dialog raises OnNewBallClose with the awarded ball id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Resultcontrol.
/// </summary>
public class ResultControl : MonoBehaviour {
  /// <summary>
  /// Handler type for OnNewBallClose. It receives the id of the ball shown in the new-skin dialog.
  /// </summary>
  public delegate void NewBallClose (int ballId);

  /// <summary>
  /// Stages whose clear can trigger a review request. A stage must be present and mapped to true,
  /// and every listed entry is true.
  /// </summary>
  readonly Dictionary<int, bool> REVIEW_STAGE_MAP = new Dictionary<int, bool> () {
    { 5, true }, { 10, true }, { 15, true }, { 20, true }, { 24, true },
  };

  private ViewInfo viewInfo;
  /// <summary>
  /// Passed to UserDataUtil.GetRecoveryLeftTime each frame to get the seconds still left. It is set
  /// only by _ShowRecovery.
  /// </summary>
  private int recoveryTime;
  /// <summary>
  /// While false, Update runs the recovery countdown; true stops it. It starts true, so nothing
  /// counts down before a recovery is shown.
  /// </summary>
  private bool isRecoveryDone;

  /// <summary>
  /// Ball id awarded by the last OpenNewBall call, reported when that dialog is closed.
  /// </summary>
  private int m_BallId;
  /// <summary>
  /// Whether the current recovery may offer the free-ball button once a rewarded ad is ready.
  /// </summary>
  private bool m_bRecoveryBall;

  // New Ball Dialog close callback
  public event NewBallClose OnNewBallClose;

  /// <summary>
  /// These references are found once in Start by child path. Show, ShowRecovery and the countdown
  /// in Update rely on them, so Start must run before those.
  /// </summary>
  private struct ViewInfo {
    public GameObject ui;
    public GameObject txtSuccess;
    public GameObject txtFailure;
    public GameObject goBestTime;
    public GameObject goTrophyTime;
    public GameObject txtTime;
    public GameObject goRemainNum;
    public GameObject txtNewRecord;
    public Text txtRemainSecond;
    public Text txtGetFree;
    public Text txtGoCart;
    public Text txtRetry;
    public Text txtUnlockNext;
    public Text txtNext;
    public Text txtChooseLevel;
    public Text txtRemainNum;
    public Text txtBestTime;
    public Text txtTrophyTime;

    public GameObject imgTrophy;
    public GameObject btnChooseLevel;
    public GameObject btnRetry;
    public GameObject success;
    public GameObject btnNext;
    public GameObject failure;
    public GameObject btnUnlockNext;
    public GameObject recovery;
    public GameObject btnGetFree;
    public GameObject btnGoCart;
    public GameObject remainSecond;
    public GameObject newSkin;
    public GameObject player;

    public Image progress;
    public Animator animator;
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="ResultControl"/> class.
  /// </summary>
  public ResultControl() {
    // Set here as well, so Update stays idle even before Start has run.
    this.isRecoveryDone = true;
  }

  /// <summary>
  /// Start this instance.
  /// </summary>
  void Start() {
    viewInfo.ui = transform.Find("ui").gameObject;
    viewInfo.txtSuccess = transform.Find("txtSuccess").gameObject;
    viewInfo.txtFailure = transform.Find("txtFailure").gameObject;
    viewInfo.goBestTime = transform.Find("ui/txtBestTime").gameObject;
    viewInfo.txtBestTime = viewInfo.goBestTime.GetComponent<Text> ();
    viewInfo.btnChooseLevel = transform.Find("ui/btnChooseLevel").gameObject;
    viewInfo.goTrophyTime = transform.Find("ui/txtTrophyTime").gameObject;
    viewInfo.txtTrophyTime = viewInfo.goTrophyTime.GetComponent<Text>();
    viewInfo.btnRetry= transform.Find("ui/btnRetry").gameObject;
    viewInfo.btnNext = transform.Find("ui/btnNext").gameObject;
    viewInfo.btnUnlockNext = transform.Find ("ui/btnUnlock").gameObject;

    viewInfo.animator = GetComponent<Animator>();

    viewInfo.txtChooseLevel = this.transform.Find("ui/btnChooseLevel/Text").GetComponent<Text>();
    viewInfo.txtRetry = this.transform.Find("ui/btnRetry/Text").GetComponent<Text>();
    viewInfo.txtNext = this.transform.Find("ui/btnNext/Text").GetComponent<Text>();
    viewInfo.txtUnlockNext = this.transform.Find("ui/btnUnlock/Text").GetComponent<Text>();

    viewInfo.success = this.transform.Find("ui/success").gameObject;
    viewInfo.txtNewRecord = this.transform.Find("ui/success/txtNewRecord").gameObject;
    viewInfo.txtTime = this.transform.Find("ui/success/txtClearTime").gameObject;
    viewInfo.imgTrophy = this.transform.Find ("ui/success/imgTrophy").gameObject;

    viewInfo.failure = this.transform.Find("ui/failure").gameObject;
    viewInfo.goRemainNum = this.transform.Find("ui/txtRemainNum").gameObject;
    viewInfo.txtRemainNum = viewInfo.goRemainNum.GetComponent<Text> ();
    viewInfo.recovery = this.transform.Find("ui/recovery").gameObject;
    viewInfo.btnGetFree = this.transform.Find ("ui/recovery/btnGetFree").gameObject;
    viewInfo.txtGetFree = this.transform.Find ("ui/recovery/btnGetFree/txtGetFree").GetComponent<Text> ();

    viewInfo.remainSecond = this.transform.Find ("ui/recovery/txtRemainSecond").gameObject;
    viewInfo.txtRemainSecond = viewInfo.remainSecond.GetComponent<Text>();
    viewInfo.progress = this.transform.Find("ui/recovery/Progress").GetComponent<Image> ();
    viewInfo.btnGoCart = this.transform.Find ("ui/recovery/btnGoCart").gameObject;
    viewInfo.txtGoCart = this.transform.Find ("ui/recovery/btnGoCart/txtGoCart").GetComponent<Text> ();

    viewInfo.newSkin = this.transform.Find ("dialog/NewSkin").gameObject;
    viewInfo.player = this.transform.Find ("dialog/NewSkin/SelectBallCell/player").gameObject;

    // These labels are read from the localization table, so it must be loaded first. Otherwise
    // each label shows the missing-text string.
    viewInfo.txtGetFree.text = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("recovery-get_free");
    viewInfo.txtGoCart.text = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("recovery-go_cart");
    this.isRecoveryDone = true;

    viewInfo.ui.SetActive (false);
    viewInfo.txtSuccess.SetActive (false);
    viewInfo.txtFailure.SetActive (false);
    viewInfo.success.SetActive(false);
    viewInfo.failure.SetActive(false);
    viewInfo.recovery.SetActive (false);
    viewInfo.newSkin.SetActive (false);

    // Set string
    viewInfo.txtChooseLevel.text = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("result-choose_level_btn");
    viewInfo.txtRetry.text = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("result-retry_btn");
    viewInfo.txtNext.text = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("result-next_btn");
    viewInfo.txtUnlockNext.text = SingletonManager.LocalizationManagerInstance.GetLocalizedValue("result-unlock_next_btn");

    // Set font
    var loc = SingletonManager.LocalizationManagerInstance;
    loc.SetTextStyle (viewInfo.txtChooseLevel);
    loc.SetTextStyle (viewInfo.txtRetry);
    loc.SetTextStyle (viewInfo.txtNext);
    loc.SetTextStyle (viewInfo.txtUnlockNext);
    loc.SetTextStyle (viewInfo.txtRemainNum);
    loc.SetTextStyle (viewInfo.txtGetFree);
    loc.SetTextStyle (viewInfo.txtGoCart);
    loc.SetTextStyle (viewInfo.txtRemainSecond);
    // Time displays use the fixed ASCII font while other labels use the language's font. Both
    // fonts are loaded together with the localization data.
    loc.SetTextStyleAscii (viewInfo.txtBestTime);
    loc.SetTextStyleAscii (viewInfo.txtTrophyTime);
  }

  /// <summary>
  /// Update this instance.
  /// </summary>
  void Update () {
    if (isRecoveryDone) {
      return;
    }
    // Checked every frame until the ad becomes ready. Once the button is active, the check is
    // skipped.
    if (m_bRecoveryBall && !viewInfo.btnGetFree.activeSelf) {
      if (SingletonManager.AdsController.IsReadyToShowReward()) {
        viewInfo.btnGetFree.SetActive (true);
      }
    }

    int remain = UserDataUtil.GetRecoveryLeftTime(this.recoveryTime);
    // Clamped so the label and bar never show a negative count once the recharge has passed.
    if (remain < 0) {
      remain = 0;
    }

    this.viewInfo.txtRemainSecond.text = string.Format(SingletonManager.LocalizationManagerInstance.GetLocalizedValue("recovery-recharge_sec"), remain);
    // The float cast keeps the fraction: with remain at half of Constant.RECOVERY_SECONDS the bar
    // is half full, where integer division would give zero.
    this.viewInfo.progress.fillAmount = remain / (float)Constant.RECOVERY_SECONDS;

    // On reaching zero, the free and cart buttons are hidden and Retry returns. The done flag then
    // stops further updates.
    if (remain <= 0) {
      viewInfo.btnRetry.SetActive (true);
      viewInfo.btnGetFree.SetActive (false);
      viewInfo.btnGoCart.SetActive (false);
      this.isRecoveryDone = true;
    }
  }

  public bool IsRecoveryDone() {
    return this.isRecoveryDone;
  }

  /// <summary>
  /// Opens recovery outside a fresh result. It first shows the trophy time and the stored best
  /// time, hides the success and failure captions, and resets the animator to idle.
  /// </summary>
  public void ShowRecovery(int time, int stageId, GameManager.Difficulty difficulty, bool bRecoverBall) {
    int trophyTime = Constant.GetTrophyRecord (stageId, difficulty);
    this.viewInfo.txtTrophyTime.text = this.GetTimeString (trophyTime);
    int bestTime = UserDataUtil.GetStageBestTime (stageId, difficulty);
    // A best time of zero or less means no record yet, so the placeholder is shown.
    this.viewInfo.txtBestTime.text = bestTime > 0 ? this.GetTimeString (bestTime) : " ---.---";

    this.viewInfo.txtSuccess.SetActive(false);
    this.viewInfo.txtFailure.SetActive(false);
    this.viewInfo.animator.SetTrigger ("idle");

    _ShowRecovery(time, bRecoverBall);
  }

  /// <summary>
  /// Shared by ShowRecovery and a failed Show. It starts the countdown and hides every action
  /// button, so only Update brings Get Free and Retry back.
  /// </summary>
  private void _ShowRecovery(int time, bool bRecoverBall) {
    this.recoveryTime = time;
    this.isRecoveryDone = false;
    m_bRecoveryBall = bRecoverBall;

    viewInfo.btnGetFree.SetActive (false);

    viewInfo.btnRetry.SetActive (false);
    viewInfo.btnNext.SetActive (false);
    viewInfo.btnUnlockNext.SetActive (false);
    viewInfo.goRemainNum.SetActive (false);
    viewInfo.btnGoCart.SetActive (false);

    viewInfo.recovery.SetActive (true);
    // Moving this object to first sibling makes the screen draw beneath its UI siblings.
    this.transform.SetAsFirstSibling();
  }

  /// <summary>
  /// Show the specified result and remainNum.
  /// </summary>
  /// <param name="result">Result.</param>
  /// <param name="remainNum">Remain time.</param>
  public void Show(GameManager.ResultData result, int remainNum, int recoveryTime, bool bRecoverBall, bool bUnlockLevel, bool bLotResultAd) {
    this.transform.SetAsFirstSibling();

    int trophyTime = Constant.GetTrophyRecord (result.stageId, result.difficulty);

    this.viewInfo.txtTrophyTime.text = this.GetTimeString (trophyTime);
    // Picks a plural key by count and fills the number in: remainNum 1 uses "result-remain_one", 0
    // uses "_zero" and 3 uses "_other".
    viewInfo.txtRemainNum.text = string.Format (SingletonManager.LocalizationManagerInstance.GetLocalizedValue ("result-remain", remainNum), remainNum);
    viewInfo.goRemainNum.SetActive(false);

    // Branches are checked in order. The last stage on Expert offers neither button, an already
    // opened next stage offers Next, otherwise bUnlockLevel offers Unlock, and otherwise neither
    // is shown.
    if (result.stageId >= Constant.MAX_LEVEL && result.difficulty == GameManager.Difficulty.Expert) {
      viewInfo.btnUnlockNext.SetActive (false);
      viewInfo.btnNext.SetActive (false);
    } else if (UserDataUtil.IsOpenedNext (result.stageId, result.difficulty)) {
      viewInfo.btnUnlockNext.SetActive (false);
      viewInfo.btnNext.SetActive (true);
    } else if(bUnlockLevel) {
      viewInfo.btnUnlockNext.SetActive (true);
      viewInfo.btnNext.SetActive (false);
    } else {
      viewInfo.btnUnlockNext.SetActive (false);
      viewInfo.btnNext.SetActive (false);
    }

    if (result.achievements != null && result.achievements.Count > 0) {
      // Keeps the highest reward ball id across all achievements and skips ones without data.
      // Rewards 3 and 7 give 7, and 0 means no dialog opens.
      int ballId = 0;
      foreach (var achievement in result.achievements) {
        var achievementData = Constant.GetAchievementData (achievement.achievementId);
        if (achievementData != null) {
          if (achievementData.Value.rewardBallId > ballId) {
            ballId = achievementData.Value.rewardBallId;
          }
        }
      }

      if (ballId > 0) {
        OpenNewBall (ballId);
      }
    }

    if (result.isCleared) {
      this.viewInfo.txtTime.SetActive (true);
      // The best time falls back to this run's time when no earlier best is stored.
      this.viewInfo.txtBestTime.text = this.GetTimeString (result.best > 0 ? result.best : result.time);
      this.viewInfo.goBestTime.SetActive (true);
      this.viewInfo.txtNewRecord.SetActive (result.isNewRecord);
      this.viewInfo.txtTime.GetComponent<Text> ().text = this.GetTimeString (result.time);
      this.viewInfo.imgTrophy.SetActive (result.gotTrophy);
      this.viewInfo.success.SetActive (true);
      this.viewInfo.animator.SetTrigger ("success");
    } else {
      this.viewInfo.txtBestTime.text = result.best > 0 ? this.GetTimeString (result.best) : " ---.---";
      // Recovery opens only when balls are not infinite and none remain, for example remainNum 0.
      // The failure panel is shown either way.
      if (!UserDataUtil.IsNoAdsAndInfiniteBalls () && remainNum <= 0) {
        this._ShowRecovery (recoveryTime, bRecoverBall);
      }
      this.viewInfo.failure.SetActive (true);
      this.viewInfo.animator.SetTrigger ("fail");
    }

    // A review is requested only on a clear of a mapped stage, such as 5 or 24, and only when
    // bLotResultAd is false.
    if (bLotResultAd == false && result.isCleared && this.REVIEW_STAGE_MAP.ContainsKey (result.stageId) && this.REVIEW_STAGE_MAP [result.stageId]) {
      // レビュー要求
      SingletonManager.ReviewManagerInstance.RequestReview ();
    }
  }

  /// <summary>
  /// Gets the time string.
  /// </summary>
  /// <returns>The time string.</returns>
  /// <param name="time">Time.</param>
  private string GetTimeString(int time) {
    return ViewHelper.FormatRecord (time);
  }

  /// <summary>
  /// Loads the material Player/Player{id}, for example Player/Player7 for id 7, applies it to every
  /// mesh of the preview ball and shows the dialog.
  /// </summary>
  private void OpenNewBall(int ballId) {
    m_BallId = ballId;
    Material ballMaterial = (Material) Resources.Load (string.Format ("Player/Player{0}", ballId));
    foreach (MeshRenderer mesh in viewInfo.player.GetComponentsInChildren<MeshRenderer>()) {
      mesh.material = ballMaterial;
    }
    viewInfo.newSkin.SetActive (true);

  }

  public void OnCloseNewBallClick () {
    // A handler must be attached to OnNewBallClose beforehand, since the event is raised directly.
    // The handler runs before the dialog is hidden.
    OnNewBallClose (this.m_BallId);
    viewInfo.newSkin.SetActive (false);
  }
}
