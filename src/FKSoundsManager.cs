/*
 * Creates nine AudioSources in Awake and plays the assigned clips on them through
 * SoundsManager.Instance, with one source per kind of sound. Most in-game effects play only while
 * ingameSoundsEnabled is set by EnableIngameSounds, while the interface, post and music calls play
 * regardless. Update fades the intro music out after FadeIntro. Outside the WaitStart game state,
 * it also plays a loudspeaker clip on a timer re-armed with a random interval.
 */
using UnityEngine;

public class FKSoundsManager : MonoBehaviour
{
	public AudioClip 			popup;

	public AudioClip 			click;

	public AudioClip 			crashPoints;

	public AudioClip 			bonusBall;

	public AudioClip 			bonusTime;

	/// <summary>
	/// Indexed by Random.Range(0, 2), so only the first two entries are used; crowdExult,
	/// crowdNoPoints and loudSpeaker are read the same way.
	/// </summary>
	public AudioClip[] 			crowdBallOut;

	public AudioClip 			crowdClap;

	/// <summary>
	/// Indexed by combo number minus one, so combo 1 plays the first clip.
	/// </summary>
	public AudioClip[] 			crowdCombo;

	public AudioClip[] 			crowdExult;

	public AudioClip 			crowdGeneric;

	public AudioClip[] 			crowdNoPoints;

	public AudioClip		 	fireworks;

	public AudioClip 			intro;

	/// <summary>
	/// Indexed by Random.Range(0, 3), so the first three clips are used.
	/// </summary>
	public AudioClip[] 			kickBall;

	public AudioClip[] 			loudSpeaker;

	public AudioClip 			offgameMusic;

	public AudioClip 			post;

    public AudioClip            highFive;

	protected float				fadeStartTime = -1;

	protected AudioSource 		musicSource;

    protected AudioSource 		logSource;

	protected AudioSource 		bgSource;

	protected AudioSource 		bonusSource;

	protected AudioSource 		comboSource;

	protected AudioSource 		crowdSource;

	protected AudioSource 		speakerSource;

	protected AudioSource 		fireworksSource;

	protected AudioSource 		postSource;

	protected float 			fadeSource;

	protected float 			fadeTarget;

	protected float 			bgStartPitch;

	protected bool				firstTime = true;

    protected FKInterface       fkInterface;

	/// <summary>
	/// TotalTime at which the loudspeaker timer was armed, or -1 while disarmed.
	/// </summary>
	protected float 			loudTimer;

	/// <summary>
	/// Seconds between loudspeaker clips: 20 before the first arming, then 15 to 40 per arming.
	/// </summary>
	protected float 			loudInterval;

	/// <summary>
	/// False until EnableIngameSounds(true) is called, so the gated effects start silent.
	/// </summary>
	protected bool 				ingameSoundsEnabled;

	protected FKGameManager gameManager;

	// play a popup sound
	void PlayPopup()
	{
		logSource.clip = popup;
		SoundsManager.Instance.PlaySource(logSource);
	}
	
	// play a click sound
	void PlayClick()
	{
		logSource.clip = click;
		SoundsManager.Instance.PlaySource(logSource);
	}
	
	// crash the points
	void PlayCrashPoints()
	{
		if(ingameSoundsEnabled)
		{
			logSource.clip = crashPoints;
			SoundsManager.Instance.PlaySource(logSource);
		}
	}
	
	// play the sound FX for the bonus ball
	void PlayBonusBall()
	{
		if(ingameSoundsEnabled)
		{
			bonusSource.clip = bonusBall;
			SoundsManager.Instance.PlaySource(bonusSource);
		}
	}
	
	// play a time bonus
	void PlayBonusTime()
	{
		if(ingameSoundsEnabled)
		{
			bonusSource.clip = bonusTime;
			SoundsManager.Instance.PlaySource(bonusSource);
		}
	}
	
	// kick the ball 3d hit target
	void PlayKickBall()
	{
		if(ingameSoundsEnabled)
		{
			logSource.clip = kickBall[Random.Range(0,3)];
			SoundsManager.Instance.PlaySource(logSource);
		}
	}

    void PlayHighFive()
    {
        if (ingameSoundsEnabled)
        {
            logSource.clip = highFive;
            SoundsManager.Instance.PlaySource(logSource);
        }
    }

	// play the crown ball out sound
	void PlayCrowdBallOut()
	{
		if(ingameSoundsEnabled)
		{
			crowdSource.clip = crowdBallOut[Random.Range(0,2)];
			SoundsManager.Instance.PlaySource(crowdSource);
		}
	}
	
	// play the crowd's extremely excited sound
	void PlayCrowdExult()
	{
		if(ingameSoundsEnabled)
		{
			crowdSource.clip = crowdExult[Random.Range(0,2)];
			SoundsManager.Instance.PlaySource(crowdSource);
		}
	}
	
	// play the crown  no points in the ball out sound
	void PlayCrowdNoPoints()
	{
		if(ingameSoundsEnabled)
		{
			crowdSource.clip = crowdNoPoints[Random.Range(0,2)];
			SoundsManager.Instance.PlaySource(crowdSource);
		}
	}

	void PlayFireworksSounds()
	{
		if(ingameSoundsEnabled)
		{
			fireworksSource.clip = fireworks;
			SoundsManager.Instance.PlaySource(fireworksSource);
		}
	}

	// Choose a combo sound based on the combo number
	void PlayCrowdCombo(int n)
	{
		if(ingameSoundsEnabled)
		{
			comboSource.clip = crowdCombo[n-1];
			SoundsManager.Instance.PlaySource(comboSource);
		}
	}
	
	void PlayCrowdClap(int n)
	{
		if(ingameSoundsEnabled)
		{
			// Combos below 6 never clap; from 6 up, the clap plays on about half of the calls.
			if(n < 6) return;
			
			if(Random.Range(0,2) == 1)
			{
				crowdSource.clip = crowdClap;
				SoundsManager.Instance.PlaySource(crowdSource);
			}
		}
	}
	
	void PlayPost()
	{
		postSource.clip = post;
		SoundsManager.Instance.PlaySource(postSource);
	}
	
	void PlayIntro()
	{
		musicSource.clip = intro;
		musicSource.loop = true;
        SoundsManager.Instance.musicClip = intro;
        SoundsManager.Instance.PlayMusicSource(musicSource);
	}
	
	void PlayLoudSpeaker()
	{
		if(ingameSoundsEnabled)
		{
			speakerSource.clip = loudSpeaker[Random.Range(0,2)];
			SoundsManager.Instance.PlaySource(speakerSource);
			
			// Disarming here lets the StartLoudTimer call in Update re-arm with a fresh interval.
			ResetTimer();
		}
	}
	
	void PlayOffgameMusic()
	{
        // Restarts only when the source is silent or playing another clip, so repeated calls do
        // not restart the looping off-game music.
        if (bgSource.isPlaying && (bgSource.clip != offgameMusic) || !bgSource.isPlaying)
		{
			bgSource.clip = offgameMusic;
			bgSource.loop = true;
            SoundsManager.Instance.musicClip = offgameMusic;
            SoundsManager.Instance.PlayMusicSource(bgSource);
        }
	}
	
	void StopMusicSource()
	{
		musicSource.Stop();
	}
	
	void PlayBgSound()
	{
		bgSource.clip = crowdGeneric;
		bgSource.loop = true;
        SoundsManager.Instance.musicClip = crowdGeneric;
        SoundsManager.Instance.PlayMusicSource(bgSource);
        Debug.Log("music source" + musicSource.clip);
	}
	
	void StopAllSources()
	{
		bgSource.Stop();
		logSource.Stop();
		bonusSource.Stop();
		comboSource.Stop();
		crowdSource.Stop();
		speakerSource.Stop();
		fireworksSource.Stop();
		postSource.Stop();
	}
	
	protected bool fadeIntro = false;
	
	/// <summary>
	/// Cancels a fade and restores full volume, since a finished fade leaves musicSource at 0.
	/// </summary>
	void OnReset()
	{
		fadeIntro = false;
		
		musicSource.volume = 1;
	}

	void Awake()
	{
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.volume = 1f;
		musicSource.playOnAwake = false;
		musicSource.loop = true;
		
		bgSource = gameObject.AddComponent<AudioSource>();
		// The background loop plays at half the volume of the other sources.
		bgSource.volume = 0.5f;
		bgSource.playOnAwake = false;
		bgSource.loop = true;
		
		logSource = gameObject.AddComponent<AudioSource>();
		logSource.playOnAwake = false;
		logSource.volume = 1f;
		
		bonusSource = gameObject.AddComponent<AudioSource>();
		bonusSource.playOnAwake = false;
		bonusSource.volume = 1f;
		
		comboSource = gameObject.AddComponent<AudioSource>();
		comboSource.playOnAwake = false;
		comboSource.volume = 1f;
		
		crowdSource = gameObject.AddComponent<AudioSource>();
		crowdSource.playOnAwake = false;
		crowdSource.volume = 1f;
		
		speakerSource = gameObject.AddComponent<AudioSource>();
		speakerSource.playOnAwake = false;
		speakerSource.volume = 1f;
		
		fireworksSource = gameObject.AddComponent<AudioSource>();
		fireworksSource.playOnAwake = false;
		fireworksSource.volume = 1f;
		
		postSource = gameObject.AddComponent<AudioSource>();
		postSource.playOnAwake = false;
		postSource.volume = 1f;

		loudTimer 			 = -1;

		loudInterval 		 = 20;
		
		// Looks up the game manager once; Update reads its GameState every frame.
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKGameManager>();
	}
	
	void EnableIngameSounds(bool state)
	{
		ingameSoundsEnabled = state;
	}
	
	void FadeIntro()
	{
		fadeIntro = true;
	}
	
	void Update()
	{
		// The master time source drives both the fade and the loudspeaker timer.
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		if(fadeIntro)
		{
			// Drops 0.29 per second of master time, so a fade from full volume lasts about 3.4
			// seconds before the music stops.
			float volume = musicSource.volume - (deltaTime * 0.29f);
			if(volume <= 0)
			{
				volume = 0;
				fadeIntro = false;
				StopMusicSource();
			}
			
			musicSource.volume = volume;
		}
		
		// if its not playing
		if(gameManager.GameState == FKGameManager.GameStates.WaitStart) return;
		
		// play the laoudspeaker at regular intervals
		
		float time = TimeManager.Instance.MasterSource.TotalTime;
		
		// if its time to play a new ad
		if((time - loudTimer) >= loudInterval)
		{
			// With loudTimer at -1 and the initial interval of 20, the first clip is due once
			// TotalTime reaches 19. Once the timer is armed and in-game sounds are off,
			// PlayLoudSpeaker leaves it armed and StartLoudTimer changes nothing. The check then
			// stays true every frame until sounds are enabled.
			PlayLoudSpeaker();
			
			// start a new timer
			StartLoudTimer();
		}
	}
	
	/// <summary>
	/// Leaves an armed timer untouched; only a disarmed (-1) timer gets a new start time and
	/// interval.
	/// </summary>
	public void StartLoudTimer()
	{
		// if not already active, start the timer
		if(loudTimer < 0)
		{
			loudTimer 			 = TimeManager.Instance.MasterSource.TotalTime;
			
			// Float bounds give an interval of 15 to 40 seconds.
			loudInterval 		 = Random.Range(15f,40f);
		}
	}
	
	void ResetTimer()
	{
		loudTimer = -1;
	}
}
