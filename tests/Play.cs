using System;
using System.IO;
using pumpkin.display;
using pumpkin.swf;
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

    /// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
    public void WaitUntil(Func<bool> condition, float seconds = 10f)
    {
        for (int i = 0; i < seconds * 50 && !condition(); ++i)
            Host.Wait(0.02f);
    }

    /// <summary>The target the level shows, found by its place above the pitch.</summary>
    public static FKTarget Target
    {
        get
        {
            foreach (string shape in new[] { "VerDouble", "VerSingle", "HorDouble", "Cube" })
            {
                GameObject target = GameObject.Find("Target" + shape);
                if (target.transform.position.y > 0f)
                    return target.GetComponent<FKTarget>();
            }
            return null;
        }
    }

    /// <summary>Turns the aim toward a point, as the angle from the line to the door.</summary>
    public void AimAt(Vector3 point)
    {
        Vector3 spot = Ball.transform.position;
        float toDoor = Mathf.Atan2(Scene.DoorPosition.x - spot.x, Scene.DoorPosition.z - spot.z) * Mathf.Rad2Deg;
        float toPoint = Mathf.Atan2(point.x - spot.x, point.z - spot.z) * Mathf.Rad2Deg;
        float angle = toPoint - toDoor;
        Aim(angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle);
    }

    /// <summary>What the last Shoot hit.</summary>
    public FKBall.HitTypes LastHit;

    /// <summary>
    /// Kicks and follows the ball; returns where it crossed the goal line (or its last place), and
    /// waits until the next shot can be aimed or the game is over.
    /// </summary>
    public Vector3 Shoot(float hold)
    {
        Host.Hold("space", hold);
        Vector3 crossing = Ball.transform.position;
        for (int i = 0; i < 250 && Ball.transform.position.x > Scene.DoorPosition.x + 0.3f; ++i)
        {
            crossing = Ball.transform.position;
            Host.Wait(0.02f);
        }
        Host.Wait(0.1f);
        LastHit = Ball.GetComponent<FKBall>().HitType;
        WaitUntil(() => Game.GameState == FKGameManager.GameStates.PrepareShot || Game.GameOverType != FKGameManager.GameOverTypes.None, 12f);
        return crossing;
    }

    /// <summary>
    /// Hits the shown target (or a point above it) as a player would: aims at it, kicks, and after
    /// each miss of the target in the goal corrects the aim and charge by where the ball crossed.
    /// </summary>
    public bool Hit(float height = 0f, int tries = 8)
    {
        FKTarget target = Target;
        Vector3 goal = target.transform.position + Vector3.up * height;
        Vector3 aim = goal;
        Vector3 spot = Ball.transform.position;
        float distance = new Vector2(spot.x - Scene.DoorPosition.x, spot.z - Scene.DoorPosition.z).magnitude;
        // Starts above a bonus, since a ball too high is caught by the back plane and costs nothing.
        float hold = (distance < 21f ? 0.35f : distance < 26f ? 0.39f : 0.5f) + height * 0.11f;
        for (int i = 0; i < tries; ++i)
        {
            AimAt(aim);
            int heard = Output.Length;
            Vector3 crossing = Shoot(hold);
            bool hit = height > 0f ? Output.IndexOf("on bonus hit", heard, StringComparison.Ordinal) >= 0 : LastHit == FKBall.HitTypes.target;
            if (hit)
                return true;
            aim.z -= crossing.z - goal.z;
            hold += Mathf.Clamp((goal.y - crossing.y) / 20f, -0.05f, 0.05f);
        }
        return false;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(PrefsFile);
    }
}
