using UnityEngine;

/// <summary>
/// Global sound and music switches. Sources are played through it so they stay silent while
/// sound or music is off.
/// </summary>
public class SoundsManager : MonoBehaviour
{
    protected static SoundsManager instance;

    public AudioClip musicClip;

    protected bool soundsActive = true;
    protected bool musicActive = true;
    protected AudioSource musicSource;

    /// <summary>
    /// Made on first use, on an object of its own.
    /// </summary>
    public static SoundsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("SoundsManager").AddComponent<SoundsManager>();
            }
            return instance;
        }
    }

    public bool SoundsActive
    {
        get { return soundsActive; }
        set { soundsActive = value; }
    }

    /// <summary>
    /// Turning music off stops the music source; turning it on plays musicClip on it again.
    /// </summary>
    public bool MusicActive
    {
        get { return musicActive; }
        set
        {
            musicActive = value;
            if (musicSource == null)
            {
                return;
            }
            if (musicActive)
            {
                musicSource.clip = musicClip;
                musicSource.Play();
            }
            else
            {
                musicSource.Stop();
            }
        }
    }

    public void PlaySource(AudioSource source)
    {
        if (soundsActive)
        {
            source.Play();
        }
    }

    public void PlayMusicSource(AudioSource source)
    {
        musicSource = source;
        if (musicActive)
        {
            source.Play();
        }
    }
}
