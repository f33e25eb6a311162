using UnityEngine;

/// <summary>
/// Turns the stage transform around the ball so that the stage follows the device tilt, reading the
/// gyro attitude or, when the gyro reports disabled, low-pass filtered acceleration.
/// </summary>
public class InputManager : MonoBehaviour {
  private bool m_bGyroSupport;

  private Transform playerTransform;
  private Transform stageTransform;

  private const float LowPassKernelWidthInSeconds = 0.1f;
  private Vector3 lowPassValue = Vector3.zero;
  private bool isPaused;

  void Start() {
    Input.gyro.enabled = true;
    playerTransform = GameManager.GetInstance().viewInfo.player.transform;
    stageTransform = GameManager.GetInstance().viewInfo.stage.transform;

    m_bGyroSupport = Input.gyro.enabled;

    if (!m_bGyroSupport) {
      lowPassValue = Input.acceleration;
    }

    Debug.Log("Gyro:" + m_bGyroSupport);
  }

  public void Pause () {
    isPaused = true;
  }

  public void Resume () {
    isPaused = false;
  }

  void FixedUpdate() {
    if (isPaused) {
      return;
    }
    //fetch gyro quaternion and mirror the front to back component
    Quaternion tiltFB = Input.gyro.attitude;
    // Swaps the y and z components and negates x, y and z, mapping the device attitude onto the
    // stage's axes.
    Quaternion correctedTilt = new Quaternion (-tiltFB.x, -tiltFB.z, -tiltFB.y, tiltFB.w);

    Vector3 rotation = correctedTilt.eulerAngles;

    //If gyro not supported, fallback to input.accelerometer
    if (!m_bGyroSupport) {
      // Moves about fixedDeltaTime / 0.1 of the way toward the new reading each step; with a 0.02
      // s fixed step that is a fifth.
      lowPassValue = Vector3.Lerp (lowPassValue, Input.acceleration, Time.fixedDeltaTime / LowPassKernelWidthInSeconds);
      // Acceleration components lie roughly in -1..1, so multiplying by 90 gives angles of about
      // -90..90 degrees before the clamp.
      rotation = new Vector3 (lowPassValue.y, -lowPassValue.z, -lowPassValue.x) * 90.0f;
    }

    //Add Z rotation clamping
    rotation.x = Mathf.Clamp (Mathf.DeltaAngle (0, rotation.x), -45.0f, 45.0f);
    // Yaw is dropped, so turning the device flat on a table never spins the stage.
    rotation.y = 0f;
    rotation.z = Mathf.Clamp (Mathf.DeltaAngle (0, rotation.z), -45.0f, 45.0f);

    correctedTilt = Quaternion.Euler (rotation);

    // This is the rotation still needed to reach the target tilt from the stage's current
    // rotation.
    Quaternion q = correctedTilt * Quaternion.Inverse (stageTransform.rotation);
    Vector3 axis = new Vector3 (Mathf.DeltaAngle (0, q.eulerAngles.x), Mathf.DeltaAngle (0, q.eulerAngles.y), Mathf.DeltaAngle (0, q.eulerAngles.z));

    // Each axis of the remaining rotation is capped at 3, so a large tilt change is applied over
    // several steps.
    axis.x = Mathf.Clamp (axis.x, -3.0f, 3.0f);
    axis.y = Mathf.Clamp (axis.y, -3.0f, 3.0f);
    axis.z = Mathf.Clamp (axis.z, -3.0f, 3.0f);

    // The angle grows with the remaining error but never passes it, so the stage settles on the
    // target instead of overshooting: at a 0.02 s step, 180 * 0.02 = 3.6 times the error is capped
    // to the error itself.
    stageTransform.RotateAround (playerTransform.position, axis, Mathf.Min (180.0f * axis.magnitude * Time.fixedDeltaTime, axis.magnitude));
  }

  void RotateRigidBodyAroundPointBy (Rigidbody rb, Vector3 origin, Vector3 axis, float angle) {
    Quaternion q = Quaternion.AngleAxis (angle, axis);// get the desired rotation
    rb.MovePosition (q * (rb.transform.position - origin) + origin);// rotate the GameObject to that direction

    rb.MoveRotation (rb.transform.rotation * q);
  }

  /// <summary>
  /// Determines if is flat.
  /// </summary>
  /// <returns><c>true</c> if is flat; otherwise, <c>false</c>.</returns>
  public bool IsFlat () {
    Quaternion tiltFB = Input.gyro.attitude;
    Quaternion correctedTilt = new Quaternion (-tiltFB.x, -tiltFB.z, -tiltFB.y, tiltFB.w);
    Quaternion q;
    q = correctedTilt * Quaternion.Inverse (Quaternion.Euler (Vector3.zero));
    Vector3 axis = new Vector3 (Mathf.DeltaAngle (0, q.eulerAngles.x), Mathf.DeltaAngle (0, q.eulerAngles.y), Mathf.DeltaAngle (0, q.eulerAngles.z));

    if (Mathf.Abs (axis.x) > 25.0f) {
      return false;
    }

    if (Mathf.Abs (axis.z) > 25.0f) {
      return false;
    }

    return true;
  }
}
