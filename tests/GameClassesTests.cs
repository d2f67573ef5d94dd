/*
 * Checks the game's own classes without the menus: an FSMObject's enter, exec and exit calls, a
 * TimeSource's counted pauses and multiplier, and StringUtils' time text. Parallel runs are turned
 * off for the whole assembly because each test resets and drives the same static Engine.
 */
using DALTETEC.Core;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Rules of the game's own classes that the jobs rest on.</summary>
public class GameClassesTests
{
    class PauseListener : MonoBehaviour
    {
        public int pauses;
        public int resumes;

        void OnPause() { pauses++; }

        void OnResume() { resumes++; }
    }

    static PauseListener MakeLevel()
    {
        Engine.Reset();
        GameObject root = new GameObject("LevelRoot");
        root.AddComponent<TimeManager>();
        root.AddComponent<LevelRoot>();
        return root.AddComponent<PauseListener>();
    }

    [Fact]
    public void StateSetAgainRunsExitThenEnterAndExecGetsMasterTime()
    {
        MakeLevel();
        Engine.Frame();
        Engine.Frame();
        string log = "";
        float execTime = -1f;
        FSMObject fsm = new FSMObject();
        // Two frames of 0.02 ran before this, so exec sees a master TotalTime of 0.04. Setting
        // state 1 while already in it runs exit and then enter again, as the log shows.
        fsm.AddState(1, (s, t) => log += "enter1 ", (s, t) => execTime = t, (s, t) => log += "exit1 ");
        fsm.AddState(2, null, null, null);
        fsm.State = 1;
        fsm.State = 1;
        fsm.Update();
        fsm.State = 2;
        fsm.Update();
        Assert.Equal("enter1 exit1 enter1 exit1 ", log);
        Assert.Equal(TimeManager.Instance.MasterSource.TotalTime, execTime);
        Assert.Equal(0.04f, execTime, 4);
    }

    [Fact]
    public void CountedPausesKeepTotalTimeAndTellTheLevelOnce()
    {
        PauseListener listener = MakeLevel();
        TimeSource master = TimeManager.Instance.MasterSource;
        master.TimeMultiplier = 0.5f;
        Engine.Frame();
        Assert.Equal(0.01f, master.DeltaTime, 5);
        master.Pause();
        master.Pause();
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(0f, master.DeltaTime);
        Assert.Equal(0.01f, master.TotalTime, 5);
        Assert.Equal(1, listener.pauses);
        master.Resume();
        Engine.Frame();
        Assert.True(master.IsPaused);
        Assert.Equal(0, listener.resumes);
        Assert.Equal(0.01f, master.TotalTime, 5);
        // Two Resumes for the one Pause still held leave no debt: the single Pause after them
        // pauses again and tells the level a second time.
        master.Resume();
        master.Resume();
        Engine.Frame();
        Assert.Equal(1, listener.resumes);
        Assert.Equal(0.02f, master.TotalTime, 5);
        master.Pause();
        Assert.Equal(2, listener.pauses);
    }

    [Theory]
    [InlineData(150f, "02:30")]
    [InlineData(9.5f, "00:09")]
    [InlineData(-3f, "00:00")]
    public void MillisecondsToTimeTakesSeconds(float seconds, string shown)
    {
        Assert.Equal(shown, StringUtils.MillisecondsToTime(seconds, false));
    }
}
