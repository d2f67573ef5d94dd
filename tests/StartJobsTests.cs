/*
 * Checks the start page, the locked modes, the start of a College game and the aim, charge and
 * kick controls, each in a fresh Play with empty prefs. Tests drive the game through Host clicks,
 * key presses and timed waits, then assert on the screen dump, the printed output and component
 * states, ending with zero engine exceptions.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 4: the start page, locked modes, a College game starting, aiming and kicking.</summary>
public class StartJobsTests
{
    [Fact]
    public void StartShowsLoadingThenStartPageWithOffgameMusic()
    {
        // The Play constructor has already built the scene and run 0.1 s, so the start page should
        // be showing.
        using (Play play = new Play())
        {
            string screen = play.Screen;
            Assert.Equal(FKInterface.StartPage, Play.Interface.State);
            Assert.Contains("LOAD LEVEL FINITAlevel_1", play.Output);
            // The unlocked mode shows as tfLabel, while locked modes show as tfLabelGhost.
            foreach (string label in new[] { "tfLabel: COLLEGE", "tfLabelGhost: PRO", "tfLabelGhost: ENDURANCE", "tfLabel: MORE GAMES", "btHelp [up]", "btSoundOn [up]" })
                Assert.Contains(label, screen);
            Assert.Contains("sound: offgameMusic", play.Output);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void LockedModesShowTheirUnlockHintAndGoNowhere()
    {
        using (Play play = new Play())
        {
            play.Host.Click("btPro");
            Assert.Contains("tfUnlock: WIN COLLEGE MODE TO UNLOCK", play.Screen);
            play.Host.Click("btEndurance");
            Assert.Contains("tfUnlock: WIN PRO MODE TO UNLOCK", play.Screen);
            // After a second on the page, nothing has loaded: the start page and level_1 remain.
            play.Host.Wait(1f);
            Assert.Equal(FKInterface.StartPage, Play.Interface.State);
            Assert.Equal("level_1", Application.loadedLevelName);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CollegeGameStartsFromTheTutorialPopupOrSpace(bool withSpace)
    {
        using (Play play = new Play())
        {
            play.Host.Click("btCollege");
            play.Host.Wait(1f);
            Assert.Equal(FKInterface.IngamePage, Play.Interface.State);
            Assert.Contains("mcPopupIngame [help]", play.Screen);
            Assert.Contains("tfInstructions: PRESS AND HOLD", play.Screen);
            Assert.Equal(FKCameraManager.CamStates.slideshow, GameObject.FindGameObjectWithTag("MainCamera").GetComponent<FKCameraManager>().CamState);
            // The game waits on the tutorial popup before any shot can be prepared.
            Assert.Equal(FKGameManager.GameStates.WaitStart, Play.Game.GameState);

            // Both paths must start the game: the space key and the popup's play button.
            if (withSpace)
                play.Host.Press("space");
            else
                play.Host.Click("btPlayPopup");
            play.Host.Wait(0.1f);
            Assert.Equal(HolderAnim.State.Prepare, GameObject.Find("Holder").GetComponent<HolderAnim>().FSMState);
            play.Host.Wait(1.5f);

            Assert.Equal(FKGameManager.GameStates.PrepareShot, Play.Game.GameState);
            Assert.DoesNotContain("mcPopupIngame", play.Screen);
            Assert.Contains("tfSession: 1/10", play.Screen);
            Assert.Contains("tfTime: 02:2", play.Screen);
            // Starting once writes the tutorial flag to the prefs file, which StartGame depends
            // on.
            Assert.Contains("firstTutorialShown=1", System.IO.File.ReadAllText(play.PrefsFile));
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void ArrowsAimSpaceChargesAndReleaseKicksTheBallTowardTheDoor()
    {
        using (Play play = new Play())
        {
            play.StartGame();
            play.Aim(0f);
            play.Host.Hold("right", 1f);
            // At the 37.5 degrees per second that Aim assumes, a 1 s hold would turn past 16, so
            // this checks the turn stops at exactly 16.
            Assert.Equal(16f, Play.Inputs.CurrentShootAngle);
            play.Aim(0f);
            // Aim skips turns under 0.75 degrees, so the result may sit anywhere in that band.
            Assert.InRange(Play.Inputs.CurrentShootAngle, -0.75f, 0.75f);

            Vector3 spot = Play.Ball.transform.position;
            // The key is set directly so charging can be read while space is still held.
            Input.SetKey("space", true);
            play.Host.Wait(0.4f);
            Assert.True(Play.Inputs.IsCharging);
            Assert.InRange(Play.Inputs.ShootCharge, 0.4f, 0.6f);
            Input.SetKey("space", false);
            play.Host.Wait(0.1f);
            Assert.Equal(KickerAnim.State.Kick, GameObject.Find("Kicker").GetComponent<KickerAnim>().FSMState);
            // The ball has not moved yet when the kick animation starts.
            Assert.Equal(spot, Play.Ball.transform.position);

            play.Host.Wait(1.5f);
            Assert.Contains("sound: kickBall", play.Output);
            // The door lies toward lower x, so a kicked ball must travel more than 5 units that
            // way.
            Assert.True(Play.Ball.transform.position.x < spot.x - 5f);
            Assert.NotEqual(Vector3.zero, Play.Ball.GetComponent<ConstantForce>().force);
            Assert.Equal(FKCameraManager.CamStates.follow, GameObject.FindGameObjectWithTag("MainCamera").GetComponent<FKCameraManager>().CamState);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}
