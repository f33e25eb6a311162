/*
 * Every recording method has an empty body, and IsSupported always returns false, reporting
 * recording as unavailable.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordingManager : MonoBehaviour {
	/// <summary>
  /// Use this for initialization
  /// </summary>
  void Start () {
  }

  public void StartRecording () {
  }

  public void StopRecording (int level, int time, bool result) {
  }

  public void PlayLastRecording() {
  }

  public void ShowSharingModal() {
  }

  public bool IsSupported() {
    return false;
  }
}
