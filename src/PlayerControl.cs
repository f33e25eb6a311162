/*
 * Plays a looping rolling sound for the ball, disabled when the sound-effect setting is off. Each
 * frame it sets the sound's volume from the Rigidbody speed and its stereo pan from the ball's
 * horizontal screen position.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour {

  public AudioClip rollingClip;
  public AudioClip hitClip;

  private AudioSource rollingSound;
  private Rigidbody rBody;
  private float screenCenter;

  /// <summary>
  /// Use this for initialization
  /// </summary>
  void Start () {
    rollingSound = gameObject.AddComponent<AudioSource>();
    rollingSound.loop = true;
    rollingSound.playOnAwake = false;
    rollingSound.clip = this.rollingClip;

    rBody = this.GetComponent<Rigidbody> ();

    screenCenter = Screen.width/2;
    this.rollingSound.enabled = UserDataUtil.GetSeEnabled();
  }

  /// <summary>
  /// Play this instance.
  /// </summary>
  public void Play() {
    if (this.rollingSound.enabled) {
      this.rollingSound.Play ();
    }
  }

  /// <summary>
  /// Stop this instance.
  /// </summary>
  public void Stop() {
    if (this.rollingSound.enabled) {
      this.rollingSound.Stop ();
    }
  }

  /// <summary>
  /// Sets the volume.
  /// </summary>
  /// <param name="volume">Volume.</param>
  public void SetVolume(float volume) {
    this.rollingSound.volume = volume;
  }

  /// <summary>
  /// Update is called once per frame
  /// </summary>
  void Update () {
    float speed = rBody.velocity.magnitude;
    Vector2 pos = Camera.main.WorldToScreenPoint(transform.position);
    // Maps screen x to -1 at the left edge, 0 at the centre and 1 at the right. On a
    // 1000-pixel-wide screen, x = 750 gives (750 - 500) / 500 = 0.5.
    float pan = (pos.x - screenCenter)/screenCenter;

    if (this.isGrounded()) {
      // Below speed 5 the gain is halved, so speed 4 gives 0.2, speed 5 jumps to 0.5, and speed 10
      // or more gives full volume.
      if(speed < 5) {
        rollingSound.volume = Mathf.Clamp(speed * 0.05f, 0, 1);
      } else {
        rollingSound.volume = Mathf.Clamp(speed * 0.1f, 0, 1);
      }
    } else {
      rollingSound.volume = 0;
    }

    rollingSound.panStereo = pan;

  }

  private bool isGrounded() {
    // The ball counts as grounded when any collider lies within 2 units below its position.
    return Physics.Raycast(transform.position, Vector3.down, 2);
  }
}
