using UnityEngine;

/// <summary>
/// Moves the level's camera along the stage's rail at the opening, always looking at the target.
/// </summary>
public class CameraControl : MonoBehaviour
{
    // GameManager sets these from the stage's StageConfig.
    public Transform[] lookPath;
    public Transform lookTarget;

    private float m_OpeningTime;
    private float m_ElapsedTime;
    private bool m_bPlaying;
    private bool m_bCompleted;

    /// <summary>
    /// Runs the camera from the rail's first point to its last in the given seconds.
    /// </summary>
    public void PlayOpening(float time)
    {
        m_OpeningTime = time;
        m_ElapsedTime = 0f;
        m_bCompleted = false;
        m_bPlaying = true;
        MoveOnPath(0f);
    }

    public bool IsOpeningCompleted()
    {
        return m_bCompleted;
    }

    /// <summary>
    /// Skips the rest of the opening: the camera goes to the rail's end, looking at the target.
    /// </summary>
    public void ForceCompleteOpening()
    {
        MoveOnPath(1f);
        m_bPlaying = false;
        m_bCompleted = true;
    }

    void Update()
    {
        if (!m_bPlaying)
        {
            return;
        }

        m_ElapsedTime += Time.deltaTime;
        float percent = (m_OpeningTime > 0f) ? Mathf.Clamp01(m_ElapsedTime / m_OpeningTime) : 1f;
        MoveOnPath(percent);
        if (percent >= 1f)
        {
            m_bPlaying = false;
            m_bCompleted = true;
        }
    }

    private void MoveOnPath(float percent)
    {
        iTween.PutOnPath(transform, lookPath, percent);
        transform.LookAt(lookTarget);
    }
}
