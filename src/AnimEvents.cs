/*
 * Plays the particle systems and audio sources from the inspector-set arrays whose GameObject name
 * equals the given string; sounds are played through SoundsManager.Instance.PlaySource.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimEvents : MonoBehaviour {

	void Awake () 
	{
	}

    public void PlayEmitter (string name)
    {
        // Every match is played, so duplicate names trigger all of them, and an unmatched name
        // does nothing.
        foreach (ParticleSystem emitter in emitters)
        {
            if (emitter.name == name)
            	emitter.Play();
        }
    }

    public void PlaySound (string name)
    {
        foreach (AudioSource audioSource in audioSources)
        {
            if (audioSource.name == name)
            	SoundsManager.Instance.PlaySource(audioSource);
        }
    }
	
    public ParticleSystem[] emitters;
    public AudioSource[] audioSources;
}
