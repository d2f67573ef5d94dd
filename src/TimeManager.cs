using UnityEngine;

/// <summary>
/// A time source that can be paused and scaled; its DeltaTime is 0 while paused.
/// </summary>
public class TimeSource
{
    protected float totalTime;
    protected float deltaTime;
    protected int pauseCount;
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
        get { return pauseCount > 0; }
    }

    public float TimeMultiplier
    {
        get { return timeMultiplier; }
        set { timeMultiplier = value; }
    }

    /// <summary>
    /// Pauses are counted: the level is told with OnPause when the count leaves 0 and with
    /// OnResume when it comes back to 0. A Resume with nothing paused does nothing.
    /// </summary>
    public void Pause()
    {
        if (pauseCount++ == 0)
        {
            LevelRoot.Instance.BroadcastMessage("OnPause", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Resume()
    {
        if (pauseCount > 0 && --pauseCount == 0)
        {
            LevelRoot.Instance.BroadcastMessage("OnResume", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Tick(float engineDeltaTime)
    {
        deltaTime = IsPaused ? 0f : engineDeltaTime * timeMultiplier;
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
