using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Runs the start's scene with the keys, clicks and frames of the typed commands, and keeps what
/// the game prints (sounds, browser calls). PlayerPrefs live in a file of the test's own.
/// </summary>
public sealed class Play : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();

    public readonly Host Host = new Host();
    public readonly string PrefsFile;

    public Play(string prefs = "", int seed = 1, string prefsFile = null)
    {
        PrefsFile = prefsFile ?? Path.GetTempFileName();
        if (prefsFile == null)
            File.WriteAllText(PrefsFile, prefs);
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
        Console.SetOut(output);
        UnityEngine.Random.InitState(seed);
        Scene.Build();
        Host.Wait(0.1f);
    }

    public string Output { get { return output.ToString(); } }

    public string Screen { get { return Host.Show(); } }

    public static FKGameManager Game { get { return GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKGameManager>(); } }

    public static FKInterface Interface { get { return GameObject.FindGameObjectWithTag("Interface").GetComponent<FKInterface>(); } }

    public static FKInputs Inputs { get { return LevelRoot.Instance.GetComponent<FKInputs>(); } }

    public static GameObject Ball { get { return GameObject.FindGameObjectWithTag("Ball"); } }

    public static TimeSource Master { get { return TimeManager.Instance.MasterSource; } }

    /// <summary>Clicks the mode's button and plays through the tutorial popup until the first shot can be aimed.</summary>
    public void StartGame(string button = "btCollege")
    {
        Host.Click(button);
        Host.Wait(0.5f);
        if (!Host.Click("btPlayPopup"))
            Host.Click("btPlayTutorial");
        Host.Wait(2.5f);
    }

    /// <summary>Turns the aim to the angle with the arrow keys.</summary>
    public void Aim(float angle)
    {
        float turn = angle - Inputs.CurrentShootAngle;
        if (Mathf.Abs(turn) >= 0.75f)
            Host.Hold(turn > 0 ? "right" : "left", Mathf.Abs(turn) / 37.5f);
    }

    /// <summary>Holds space to charge, releases it to kick, and waits for the shot to end.</summary>
    public void Kick(float hold = 0.45f, float wait = 5f)
    {
        Host.Hold("space", hold);
        Host.Wait(wait);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(PrefsFile);
    }
}
