using System.Collections.Generic;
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
    protected List<AudioSource> musicSources = new List<AudioSource>();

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
    /// Turning music off stops every source given to PlayMusicSource (the intro may still loop on
    /// one while the crowd plays on another); turning it on plays musicClip on the latest again.
    /// </summary>
    public bool MusicActive
    {
        get { return musicActive; }
        set
        {
            musicActive = value;
            if (!musicActive)
            {
                foreach (AudioSource source in musicSources)
                {
                    if (source != null)
                    {
                        source.Stop();
                    }
                }
            }
            else if (musicSource != null)
            {
                musicSource.clip = musicClip;
                musicSource.Play();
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
        if (!musicSources.Contains(source))
        {
            musicSources.Add(source);
        }
        if (musicActive)
        {
            source.Play();
        }
    }
}
