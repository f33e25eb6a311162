using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message dialog.
/// </summary>
public class MessageDialog : MonoBehaviour {
  private bool isShowing;

  /// <summary>
  /// Use this for initialization
  /// </summary>
  private void Start () {
    this.gameObject.SetActive (false);
    this.isShowing = false;
  }

  /// <summary>
  /// Show the specified message.
  /// </summary>
  /// <param name="message">Message.</param>
  public void Show(string message) {
    // Applies the localized font on every show, because the text changes each time.
    var text = transform.Find ("Window/Text").GetComponent<Text>();
    SingletonManager.LocalizationManagerInstance.SetTextStyle(text);
    text.text = message;
    this.gameObject.SetActive (true);
    this.isShowing = true;
  }

  /// <summary>
  /// Raises the close event.
  /// </summary>
  public void OnClose() {
    this.gameObject.SetActive (false);
    this.isShowing = false;
  }

  /// <summary>
  /// Determines if is showing.
  /// </summary>
  /// <returns><c>true</c> if is showing; otherwise, <c>false</c>.</returns>
  public bool IsShowing() {
    return this.isShowing;
  }

  /// <summary>
  /// Escape closes the dialog only while it is showing.
  /// </summary>
  private void Update() {
    if (IsShowing() && Input.GetKeyDown (KeyCode.Escape)) {
      OnClose ();
    }
  }
}
