using UnityEngine;

/// <summary>
/// A time source that can be paused and scaled; its DeltaTime is 0 while paused.
/// </summary>
public class TimeSource
{
    protected float totalTime;
    protected float deltaTime;
    protected bool paused;
    protected float timeMultiplier = 1f;

    public float TotalTime
    {
        get { return totalTime; }
    }

    public float DeltaTime
    {
        get { return deltaTime; }
    }

    public bool IsPaused
    {
        get { return paused; }
    }

    public float TimeMultiplier
    {
        get { return timeMultiplier; }
        set { timeMultiplier = value; }
    }

    /// <summary>
    /// The level is told with OnPause only when the source was running.
    /// </summary>
    public void Pause()
    {
        if (!paused)
        {
            paused = true;
            LevelRoot.Instance.BroadcastMessage("OnPause", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Resume()
    {
        if (paused)
        {
            paused = false;
            LevelRoot.Instance.BroadcastMessage("OnResume", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Tick(float engineDeltaTime)
    {
        deltaTime = paused ? 0f : engineDeltaTime * timeMultiplier;
        totalTime += deltaTime;
    }
}

/// <summary>
/// Owns the master time source; its Update must run before the other scripts' Update.
/// </summary>
public class TimeManager : MonoBehaviour
{
    public static TimeManager Instance;

    protected TimeSource masterSource = new TimeSource();

    public TimeSource MasterSource
    {
        get { return masterSource; }
    }

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        masterSource.Tick(Time.deltaTime);
    }
}
