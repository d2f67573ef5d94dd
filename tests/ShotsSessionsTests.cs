/*
 * Plays whole games through Play to check scoring, the back plane, misses, bonuses, the halftime
 * scene, the clock and the end pages. Assertions read three sources: the text dump from
 * Play.Screen, the sound lines printed to Play.Output, and the FSM states of scene objects. Each
 * test builds its own Play inside a using block, so the prefs file and the console redirection are
 * undone per test, and prefs strings such as "pro=1" seed saved progress. Most tests reach a state
 * by asserting that repeated Hit calls succeed, and every test ends by requiring
 * Engine.ExceptionCount to be zero.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Jobs 5 to 10: hits, the back plane, misses, bonuses, the session and the reward page.</summary>
public class ShotsSessionsTests
{
    /// <summary>
    /// Counts how often this ball entry appears in the screen dump; the brackets are escaped
    /// because a bare "[1]" would be read as a regex character class.
    /// </summary>
    static int BallsShown(Play play)
    {
        return Regex.Matches(play.Screen, "mcBallAnimClass \\[1\\]").Count;
    }

    [Fact]
    public void TargetHitScoresCelebratesAndGrowsTheCombo()
    {
        using (Play play = new Play())
        {
            play.StartGame();
            // The target is read once before the kick so the piece and referee checks below look
            // at the same object that was shown.
            FKTarget target = Play.Target;
            play.AimAt(target.transform.position);
            // Holds space directly instead of calling Shoot, because Shoot would wait for the next
            // PrepareShot and the celebration texts would be gone.
            play.Host.Hold("space", 0.45f);
            // If the score never reaches 100 within 3 s, the loop gives up and the assertions
            // below fail.
            play.WaitUntil(() => play.Screen.Contains("tfScore: 100"), 3f);

            string screen = play.Screen;
            Assert.Contains("tfText: GREAT SHOT!", screen);
            Assert.Contains("tfText: 100", screen);
            Assert.Contains("tfCombo: X2", screen);
            // The struck target's piece must carry a Rigidbody after the hit.
            Assert.NotNull(target.transform.Find("Pieces/Piece_1").GetComponent<Rigidbody>());
            Assert.Equal(RefereeAnim.State.TargetHit, GameObject.Find("Referee").GetComponent<RefereeAnim>().FSMState);
            play.Host.Wait(1.5f);
            Assert.True(GameObject.Find("Rocket2").GetComponent<ParticleSystem>().isPlaying);
            // Names ending in an underscore match any suffix, since Contains only needs the
            // "sound: name" prefix.
            foreach (string sound in new[] { "crashPoints", "crowdExult_", "okKicks_", "fireworks", "fireworks_burst_1", "fireworks_burst_2" })
                Assert.Contains("sound: " + sound, play.Output);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void BackPlaneGivesNoPointsResetsTheComboAndRepeatsTheShot()
    {
        using (Play play = new Play())
        {
            play.StartGame();
            // One clean hit first, so the back-plane shot has a score of 100 and a combo of X2 to
            // leave unchanged or clear.
            Assert.True(play.Hit());
            Assert.Contains("tfCombo: X2", play.Screen);

            // Aims 2 units along z beside the target centre; with a 0.45 s charge the ball must
            // land on the back plane.
            play.AimAt(Play.Target.transform.position + new Vector3(0f, 0f, 2f));
            play.Shoot(0.45f);
            Assert.Equal(FKBall.HitTypes.backPlane, play.LastHit);
            string screen = play.Screen;
            Assert.Contains("tfScore: 100", screen);
            // "tfCombo:" followed by a line break means the combo field is now empty.
            Assert.Contains("tfCombo:\n", screen);
            // The session count stays at 2/10 because the shot is repeated rather than counted.
            Assert.Contains("tfSession: 2/10", screen);
            Assert.True(Play.Game.IsRepeatShot);
            // Still 3 balls: the back plane costs no ball, unlike the misses below.
            Assert.Equal(3, Play.Game.GetBalls());
            Assert.Contains("sound: noten_", play.Output);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    /// <summary>Each miss, from the shot whose spot allows it: the flyer, the line, a ball lost, the shot repeated with the aim kept.</summary>
    [Theory]
    [InlineData(1, 0, -16f, 0f, "OUT! BALL LOST", "badKicksLeft_1")]
    [InlineData(1, 0, 16f, 0f, "OUT! BALL LOST", "badKicksRight_1")]
    [InlineData(1, 2, -16f, 0f, "OUT! BALL LOST", "badKicksLeft_2")]
    [InlineData(3, 3, 16f, 0f, "OUT! BALL LOST", "badKicksRight_2")]
    [InlineData(1, 0, 0f, 3.25f, "TOO SHORT! BALL LOST", "post")]
    public void MissLosesABallAndRepeatsTheShotWithTheAimKept(int seed, int hitsFirst, float angle, float postSide, string flyer, string sound)
    {
        // The seed and the hitsFirst hits set the shot spot; a nonzero postSide aims at a point 7
        // up and postSide along z from the door centre, otherwise the aim turns to the given
        // angle.
        using (Play play = new Play("", seed))
        {
            play.StartGame();
            for (int i = 0; i < hitsFirst; ++i)
                Assert.True(play.Hit());
            int balls = Play.Game.GetBalls();
            int shown = BallsShown(play);
            if (postSide != 0f)
                play.AimAt(Scene.DoorPosition + new Vector3(0f, 7f, postSide));
            else
                play.Aim(angle);
            // The angle is recorded so the repeated shot can be checked to keep exactly this aim.
            float aim = Play.Inputs.CurrentShootAngle;
            // Output is snapshotted so the sound check looks only at lines printed after this
            // point.
            string before = play.Output;

            play.Host.Hold("space", 0.5f);
            play.WaitUntil(() => play.Screen.Contains(flyer), 4f);
            Assert.Contains("tfText: " + flyer, play.Screen);
            // Called with no charge only to reuse Shoot's follow-and-wait until the next shot can
            // be aimed.
            play.Shoot(0f);

            // The trailing line break makes this an exact sound name, so "badKicksLeft_1" cannot
            // match "badKicksLeft_12".
            Assert.Contains("sound: " + sound + "\n", play.Output.Substring(before.Length));
            Assert.Equal(balls - 1, Play.Game.GetBalls());
            Assert.Equal(shown - 1, BallsShown(play));
            Assert.Contains("tfBallsLabel: FAILS LEFT", play.Screen);
            // The miss does not advance the session: it shows hitsFirst + 1, the same shot again.
            Assert.Contains("tfSession: " + (hitsFirst + 1) + "/10", play.Screen);
            Assert.True(Play.Game.IsRepeatShot);
            Assert.Equal(aim, Play.Inputs.CurrentShootAngle);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    /// <summary>College's fifth shot offers time; Pro's third offers a ball, or time at full lives.</summary>
    [Theory]
    [InlineData("", "btCollege", 4, false, "BonusTime")]
    [InlineData("pro=1\nfirstTutorialShown=1\n", "btPro", 2, true, "BonusBall")]
    [InlineData("pro=1\nfirstTutorialShown=1\n", "btPro", 2, false, "BonusTime")]
    public void BonusShowsAtTheTargetAndGivesTimeOrABall(string prefs, string mode, int hitsFirst, bool loseABall, string bonus)
    {
        using (Play play = new Play(prefs))
        {
            play.StartGame(mode);
            // In Pro, kicking at 16 degrees first loses a ball, so the bonus offered is a ball; at
            // full lives it is time instead.
            if (loseABall)
            {
                play.Aim(16f);
                play.Shoot(0.45f);
            }
            for (int i = 0; i < hitsFirst; ++i)
                Assert.True(play.Hit());
            Assert.Equal(loseABall ? 2 : 3, Play.Game.GetBalls());
            // Waits 1 s for the bonus object to move onto the target.
            play.Host.Wait(1f);
            GameObject shown = GameObject.Find(bonus);
            Assert.Equal(Play.Target.bonusAnchor.position, shown.transform.position);
            Assert.True(shown.transform.Find("Gfx").gameObject.activeInHierarchy);

            // Adds the master clock's total to the remaining countdown, so time passing during the
            // Hit cancels out and only added bonus seconds raise the sum; the check below needs
            // more than 14.9 of them.
            float time = Play.Game.GameplayTime + Play.Master.TotalTime;
            // The height passed is the anchor's height above the target, so Hit aims at the anchor
            // and counts success by an "on bonus hit" line.
            Assert.True(play.Hit(Play.Target.bonusAnchor.position.y - Play.Target.transform.position.y));
            if (bonus == "BonusBall")
            {
                Assert.Equal(3, Play.Game.GetBalls());
                Assert.Contains("sound: extraBonusBall_", play.Output);
            }
            else
            {
                Assert.True(Play.Game.GameplayTime + Play.Master.TotalTime > time + 14.9f);
                Assert.Contains("sound: bonusTime", play.Output);
            }
            // Once taken, the bonus object is put back at the origin.
            Assert.Equal(Vector3.zero, shown.transform.position);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void HalfwayCutSceneFollowsTheFifthHitThenPlayGoesOn()
    {
        using (Play play = new Play())
        {
            play.StartGame();
            for (int i = 0; i < 4; ++i)
                Assert.True(play.Hit());
            // The fifth kick is done by hand so the halfway scene can be caught while it plays.
            play.AimAt(Play.Target.transform.position);
            play.Host.Hold("space", 0.45f);
            FKCameraManager camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<FKCameraManager>();
            play.WaitUntil(() => camera.CamState == FKCameraManager.CamStates.halfTime, 6f);
            Assert.Equal(HolderAnim.State.HalfTime, GameObject.Find("Holder").GetComponent<HolderAnim>().FSMState);
            Assert.Contains("tfText: HALFWAY THROUGH!", play.Screen);
            float clock = Play.Game.GameplayTime;
            play.Host.Wait(2f);
            // The countdown must stay exactly frozen for these 2 s of the cut scene.
            Assert.Equal(clock, Play.Game.GameplayTime);
            play.Host.Wait(1.5f);
            Assert.Equal(FKGameManager.GameStates.PrepareShot, Play.Game.GameState);
            // Play resumes on the sixth shot.
            Assert.Contains("tfSession: 6/10", play.Screen);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void ClockRunsDownHurriesTurnsRedAndEndsTheGameSadly()
    {
        using (Play play = new Play())
        {
            play.StartGame();
            // The clock starts in the 02:2x range; the regex allows any second digit.
            Assert.Matches("tfTime: 02:2[0-9]", play.Screen);
            // Runs up to 130 s of 0.02 s frames (6500 steps) until fewer than 29 s remain.
            play.WaitUntil(() => Play.Game.GameplayTime < 29f, 130f);
            Assert.Contains("sound: left30Secs_", play.Output);
            Assert.Contains("tfTime: 00:2", play.Screen);
            play.WaitUntil(() => Play.Game.GameplayTime < 10f, 30f);
            // Below 10 s the time moves to the red field.
            Assert.Contains("tfTimeRed: 00:0", play.Screen);
            play.WaitUntil(() => Play.Game.GameOverType != FKGameManager.GameOverTypes.None, 15f);
            // One more short wait lets the kicker and holder switch to their sad states.
            play.Host.Wait(0.1f);
            Assert.Equal(FKGameManager.GameOverTypes.Timeout, Play.Game.GameOverType);
            Assert.Equal(KickerAnim.State.Sad, GameObject.Find("Kicker").GetComponent<KickerAnim>().FSMState);
            Assert.Equal(HolderAnim.State.Sad, GameObject.Find("Holder").GetComponent<HolderAnim>().FSMState);
            play.Host.Wait(3f);
            // The in-game page stays for 3 s, and the reward page follows within a further 0.5 s.
            Assert.Equal(FKInterface.IngamePage, Play.Interface.State);
            play.Host.Wait(0.5f);
            Assert.Equal(FKInterface.RewardPage, Play.Interface.State);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void LosingEveryBallEndsTheGameSadlyAndATieIsNoRecord()
    {
        string total = null;
        foreach (bool again in new[] { false, true })
        {
            // The second round seeds the saved College best with the first round's total, so an
            // identical game only ties it.
            using (Play play = new Play(again ? "colts=" + total + "\n" : ""))
            {
                play.StartGame();
                // One aim is enough for all three kicks because each miss keeps the aim.
                play.Aim(16f);
                for (int i = 0; i < 3; ++i)
                    play.Shoot(0.45f);
                play.Host.Wait(1.5f);
                Assert.Equal(FKGameManager.GameOverTypes.NoBalls, Play.Game.GameOverType);
                Assert.Equal(KickerAnim.State.Sad, GameObject.Find("Kicker").GetComponent<KickerAnim>().FSMState);
                Assert.Contains("sound: endBallsGameOver_", play.Output);
                play.WaitUntil(() => Play.Interface.State == FKInterface.RewardPage, 5f);
                string screen = play.Screen;
                Assert.Contains("tfBallsSavedScore: 0", screen);
                total = Regex.Match(screen, "tfTotalScore: (\\d+)").Groups[1].Value;
                Assert.Contains("tfBestScore: " + total, screen);
                // The record line appears only in the first round; a tie with the saved best is no
                // record.
                Assert.Equal(!again, screen.Contains("tfRecord:\n"));
                Assert.DoesNotContain("mcGoldPlate", screen);
                Assert.Equal(0, Engine.ExceptionCount);
            }
        }
    }

    /// <summary>Winning College unlocks Pro, winning Pro unlocks Endurance: the reward page, the gold plate, the saved progress, then back to the start page.</summary>
    [Theory]
    [InlineData("", "btCollege", 10, "PRO MODE UNLOCKED!", "pro=1", "colts=", "btPro [up]")]
    [InlineData("pro=1\nfirstTutorialShown=1\n", "btPro", 12, "ENDURANCE MODE UNLOCKED!", "endur=1", "prots=", "btEndurance [up]")]
    public void WinningShowsTheRewardUnlocksTheNextModeAndSaves(string prefs, string mode, int shots, string unlocked, string unlockKey, string bestKey, string startButton)
    {
        using (Play play = new Play(prefs))
        {
            play.StartGame(mode);
            for (int i = 0; i < shots; ++i)
                Assert.True(play.Hit());
            Assert.Equal(FKGameManager.GameOverTypes.Finished, Play.Game.GameOverType);
            Assert.Equal(KickerAnim.State.Happy, GameObject.Find("Kicker").GetComponent<KickerAnim>().FSMState);
            Assert.Contains("sound: winGameOver_", play.Output);
            // The lowest possible score, 100 per hit.
            int score = shots * 100;
            int balls = Play.Game.GetBalls();
            // Remaining seconds are truncated and then scaled, e.g. 47.8 s gives 47 × 10 = 470.
            int timeBonus = (int)Play.Game.GameplayTime * 10;
            play.WaitUntil(() => Play.Interface.State == FKInterface.RewardPage, 5f);

            string screen = play.Screen;
            // The total is the time bonus plus 200 per ball plus the shown score, e.g. 470 + 3 ×
            // 200 + 1000 = 2070.
            int total = timeBonus + balls * 200 + int.Parse(Regex.Match(screen, "tfCurrentScore: (\\d+)").Groups[1].Value);
            Assert.True(int.Parse(Regex.Match(screen, "tfCurrentScore: (\\d+)").Groups[1].Value) >= score);
            Assert.Contains("tfTimeSavedScore: " + timeBonus, screen);
            Assert.Contains("tfBallsSavedScore: " + balls * 200, screen);
            Assert.Contains("tfTotalScore: " + total, screen);
            Assert.Contains("tfBestScore: " + total, screen);
            Assert.Contains("tfRecord:\n", screen);
            Assert.Contains("tfUnlockMode: " + unlocked, screen);
            // The prefs file on disk must already hold the unlock key and the best total under the
            // mode's key.
            string saved = File.ReadAllText(play.PrefsFile);
            Assert.Contains(unlockKey, saved);
            Assert.Contains(bestKey + total, saved);

            // Space leaves the reward page, and the newly unlocked mode's button shows as up on
            // the start page.
            play.Host.Press("space");
            Assert.Equal(FKInterface.StartPage, Play.Interface.State);
            Assert.Contains(startButton, play.Screen);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}
