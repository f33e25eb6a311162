/*
 * Plays music and sound effects through two AudioSources that Start adds to its own GameObject, so
 * every method here needs Start to have run. Each new clip stops the previous one on the same
 * source.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    // AudioSource
    AudioSource bgm;
    AudioSource se;

    private bool isFadeout;

    void Start()
    {
        bgm = gameObject.AddComponent<AudioSource>();
        se = gameObject.AddComponent<AudioSource>();
    }

    public void PlaySe(AudioClip clip, float volume = 1f)
    {
        se.Stop();
        se.clip = clip;
        se.loop = false;
        se.volume = volume;
        se.Play();
    }

    public void PlayBgm(AudioClip clip, bool loop, float volume = 1f)
    {
        bgm.Stop();
        // Starting a new track cancels any fade in progress, so Update does not keep lowering the
        // new clip's volume.
        isFadeout = false;
        bgm.clip = clip;
        bgm.loop = loop;
        bgm.volume = volume;
        bgm.Play();
    }

    public bool IsPlayingSameAudioClip(AudioClip clip)
    {
        // Reports false for a track that is fading out, even while it is still audible.
        return (bgm.isPlaying && clip == bgm.clip && !isFadeout);
    }

    public void SetVolumeRate(float rate)
    {
        bgm.volume = bgm.volume * rate;
    }

    void Update()
    {
        if (isFadeout)
        {
            if (bgm.volume > 0)
            {
                // The fade removes 0.5 volume per second, so from 1 it reaches 0 after about two
                // seconds and then stops.
                bgm.volume -= Time.deltaTime * 0.5f;
            }
            else
            {
                bgm.Stop();
                isFadeout = false;
            }
        }
    }

    public void StopBgmWithFadeout()
    {
        isFadeout = true;
    }

    public void StopBgm()
    {
        bgm.Stop();
    }

    public void PauseBgm()
    {
        bgm.Pause();
    }

    public void ResumeBgm()
    {
        bgm.Play();
    }

    public void SetBgmEnabled(bool enabled)
    {
        bgm.enabled = enabled;
    }

    public void SetSeEnabled(bool enabled)
    {
        se.enabled = enabled;
    }
}
