/*
 * End-to-end tests that run the whole game through Play: its Host clicks buttons, presses or holds
 * keys and waits. Screen gives a text dump of the shown clips, each with a frame label or number
 * in brackets, followed by its text fields. Output logs level loads, sounds and browser calls.
 * Play takes saved progress as prefs text, or a prefs file to read back. Every test ends by
 * checking Engine.ExceptionCount, so an exception counted during play fails the test even though
 * play went on.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Jobs 11 to 20: Pro and Endurance, pause, quit, help, sound, portal links, saved progress, the living level, cheat keys.</summary>
public class ModesMenusTests
{
    /// <summary>
    /// Saved progress with both Pro and Endurance unlocked, one key=value per line, as the prefs
    /// file holds them.
    /// </summary>
    const string Unlocked = "pro=1\nendur=1\n";

    /// <summary>
    /// A missing object fails with a NullReferenceException rather than an assertion.
    /// </summary>
    static Animation Anim(string name) { return GameObject.Find(name).GetComponent<Animation>(); }

    /// <summary>
    /// A bonus counts as shown when its Gfx child is active; a missing Gfx child throws.
    /// </summary>
    static bool Shown(string bonus) { return GameObject.Find(bonus).transform.Find("Gfx").gameObject.active; }

    /// <summary>
    /// Regex.Escape makes dots, quotes and brackets in part match literally; the result is the
    /// number of non-overlapping matches.
    /// </summary>
    static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

    /// <summary>The sound managers' and the announcer's sources.</summary>
    static AudioSource[] GameSources
    {
        // Found by reflection: each non-public instance field of type AudioSource on the two
        // managers. Private fields of a base class and sources held in arrays or lists are not
        // returned, so such sources go unchecked.
        get
        {
            GameObject managers = GameObject.FindGameObjectWithTag("GameManagers");
            return new object[] { managers.GetComponent<FKSoundsManager>(), managers.GetComponent<FKSpeakerSoundsManager>() }
                .SelectMany(o => o.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Where(f => f.FieldType == typeof(AudioSource)).Select(f => (AudioSource)f.GetValue(o))).ToArray();
        }
    }

    [Fact]
    public void ProLoadsLevel2ForTwelveShotsAndThreeMinutes()
    {
        using (Play play = new Play(Unlocked))
        {
            // With Unlocked, the Pro button is shown on its up frame.
            Assert.Contains("btPro [up]", play.Screen);
            play.StartGame("btPro");
            // Choosing Pro loads the level_2 scene and goes straight to the ingame page, on shot 1
            // of 12.
            Assert.Contains("LOAD LEVEL FINITAlevel_2", play.Output);
            Assert.Equal("level_2", Application.loadedLevelName);
            Assert.Equal(FKInterface.IngamePage, Play.Interface.State);
            Assert.Contains("tfSession: 1/12", play.Screen);
            // A range rather than 180: the clock may have run up to three seconds by the time
            // StartGame returns.
            Assert.InRange(Play.Game.GameplayTime, 177f, 180f);
            // Level 11, the first of Pro's list, is a moving double target.
            FKLevelsManager.LevelSetup setup = GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<FKLevelsManager>().CurrentLevelSetup;
            Assert.Equal(FKLevelsManager.LevelSetup.TargetShapes.VerDouble, setup.TargetShape);
            Assert.Equal(0.5f, setup.Speed);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void EnduranceGivesHalfAMinutePlusTenAndAHalfAHitAndFinishesAfterTenShots(bool whileAiming)
    {
        using (Play play = new Play(Unlocked))
        {
            play.StartGame("btEndurance");
            // Endurance plays as the Infinite game type, and the session counter shows no total (1
            // followed by a newline, not 1/12).
            Assert.Equal(FKGameManager.GameTypes.Infinite, Play.Game.GameType);
            Assert.Contains("tfSession: 1\n", play.Screen);
            Assert.InRange(Play.Game.GameplayTime, 27f, 30f);

            // Clock and master time are read before the hit so that the time the hit took can be
            // taken off. For example, if the clock read 28 and the hit took 2.3 s, it must then
            // read 28 - 2.3 + 10.5 = 36.2, to one decimal.
            float clock = Play.Game.GameplayTime, master = Play.Master.TotalTime;
            Assert.True(play.Hit());
            Assert.Contains("tfScore: 100", play.Screen);
            Assert.Equal(clock - (Play.Master.TotalTime - master) + 10.5f, Play.Game.GameplayTime, 1);
            Assert.Contains("tfSession: 2\n", play.Screen);

            // Shots 3 to 10 go by; only the fifth and the tenth offer a bonus.
            for (int shot = 3; shot <= 10; ++shot)
            {
                // Each shot is started by message rather than kicked, with 0.8 s for a bonus to
                // appear; from 3 to 10, only 5 and 10 give shot % 5 == 0.
                Play.Game.SendMessage("NewShot", false);
                play.Host.Wait(0.8f);
                Assert.Equal(shot % 5 == 0, Shown("BonusTime") || Shown("BonusBall"));
            }
            Assert.Contains("tfSession: 10\n", play.Screen);

            // The clock runs out while a missed ball is in the air, or while aiming: ten shots make it a finished game.
            play.Aim(16f);
            play.Host.Wait(Play.Game.GameplayTime - 1f);
            if (whileAiming)
                play.Host.Wait(1.5f);
            else
                play.Shoot(0.45f);
            play.WaitUntil(() => Play.Interface.State == FKInterface.RewardPage, 8f);
            Assert.Equal(FKGameManager.GameOverTypes.Finished, Play.Game.GameOverType);
            Assert.Equal(KickerAnim.State.Happy, GameObject.Find("Kicker").GetComponent<KickerAnim>().FSMState);
            Assert.Equal(FKInterface.RewardPage, Play.Interface.State);
            string screen = play.Screen;
            Assert.Contains("tfLevelLabel: ENDURANCE", screen);
            Assert.Contains("tfTimeSavedLabel: SESSIONS", screen);
            Assert.Contains("tfTimeSavedTime: 9", screen);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Theory]
    [InlineData("p", "p")]
    [InlineData("btPause", "btPlayPopup")]
    [InlineData("btPause", "btPlay")]
    public void PauseStopsTimeInputAndFlyersUntilResumed(string pause, string resume)
    {
        using (Play play = new Play())
        {
            // Keys go through Press; buttons go through Click, which must return true for the
            // button to count as hit.
            System.Action<string> press = key => { if (key == "p") play.Host.Press(key); else Assert.True(play.Host.Click(key)); };
            play.StartGame();
            press(pause);
            string screen = play.Screen;
            Assert.Contains("mcPopupIngame [paused]", screen);
            Assert.Contains("tfPopup: GAME PAUSED", screen);
            Assert.Contains("btPlay [", screen);
            Assert.DoesNotContain("btPause [", screen);
            Assert.True(Play.Master.IsPaused);
            // Everything that could move while paused is read here and compared after half a
            // second each of holding right and space, which would turn the aim and kick.
            float total = Play.Master.TotalTime, clock = Play.Game.GameplayTime, angle = Play.Inputs.CurrentShootAngle;
            string time = Regex.Match(screen, @"tfTime: \S+").Value;
            play.Host.Hold("right", 0.5f);
            play.Host.Hold("space", 0.5f);
            Assert.Equal(total, Play.Master.TotalTime);
            Assert.Equal(clock, Play.Game.GameplayTime);
            Assert.Contains(time, play.Screen);
            Assert.Equal(angle, Play.Inputs.CurrentShootAngle);
            Assert.Equal(FKGameManager.GameStates.PrepareShot, Play.Game.GameState);

            press(resume);
            play.Host.Wait(0.1f);
            screen = play.Screen;
            Assert.False(Play.Master.IsPaused);
            Assert.True(Play.Master.TotalTime > total);
            Assert.DoesNotContain("mcPopupIngame", screen);
            Assert.Contains("btPause [", screen);
            Assert.DoesNotContain("btPlay [", screen);

            // A hit's flyers hold their frame while paused.
            play.Aim(0f);
            // Space is held for 0.45 s at an aim of 0 to score a hit, then up to 4 s are given for
            // the GREAT SHOT! flyer.
            Input.SetKey("space", true);
            play.Host.Wait(0.45f);
            Input.SetKey("space", false);
            play.WaitUntil(() => play.Screen.Contains("GREAT SHOT!"), 4f);
            press(pause);
            // The flyer's entry with its frame number: the same text after 0.5 s paused shows it
            // held that frame, and its absence 0.1 s after resuming shows it moved on.
            string flyer = Regex.Match(play.Screen, @"mcSvolazClass \[\d+\]").Value;
            Assert.NotEqual("", flyer);
            play.Host.Wait(0.5f);
            Assert.Contains(flyer, play.Screen);
            press(resume);
            play.Host.Wait(0.1f);
            Assert.DoesNotContain(flyer, play.Screen);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void QuitAsksNoGoesBackYesStopsSoundsAndReturnsToTheStartPage()
    {
        using (Play play = new Play())
        {
            play.StartGame();
            Assert.True(play.Host.Click("btQuit"));
            Assert.Contains("mcPopupIngame [quit]", play.Screen);
            Assert.Contains("tfPopup: QUIT THE GAME?", play.Screen);
            Assert.True(Play.Master.IsPaused);
            Assert.True(play.Host.Click("btNo"));
            Assert.DoesNotContain("mcPopupIngame", play.Screen);
            Assert.False(Play.Master.IsPaused);
            Assert.Equal(FKInterface.IngamePage, Play.Interface.State);

            // The crowd loop is checked as playing first, so the later check shows that Yes
            // stopped it.
            Assert.Contains(GameSources, s => s.isPlaying && s.clip.name == "crowdGeneric");
            play.Host.Click("btQuit");
            Assert.True(play.Host.Click("btYes"));
            Assert.Equal(FKInterface.StartPage, Play.Interface.State);
            Assert.Equal(FKGameManager.GameStates.WaitStart, Play.Game.GameState);
            Assert.False(Play.Master.IsPaused);
            Assert.Contains("tfLabel: COLLEGE", play.Screen);
            Assert.DoesNotContain("mcIngameClass", play.Screen);
            Assert.Equal(new[] { "offgameMusic" }, GameSources.Where(s => s.isPlaying).Select(s => s.clip.name));
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void HelpOnTheStartPageIngameAndOnTheRewardPage()
    {
        // Only Endurance is unlocked, so help is reached from its game and then from its reward
        // page.
        using (Play play = new Play("endur=1\n"))
        {
            Assert.True(play.Host.Click("btHelp"));
            Assert.Contains("mcOffgameClass [help]", play.Screen);
            // On the start page, help turns the offgame clip to its help frame with a BACK button;
            // BACK turns it back without leaving the start page.
            Assert.Contains("btBack [up]\n    tfLabel: BACK", play.Screen);
            Assert.True(play.Host.Click("btBack"));
            Assert.DoesNotContain("mcOffgameClass [help]", play.Screen);
            Assert.Equal(FKInterface.StartPage, Play.Interface.State);

            play.Host.Click("btEndurance");
            play.Host.Wait(0.5f);
            // 0.5 s after Endurance is chosen, the help button is on a frame other than up, and it
            // is up again 2.5 s after the popup's play button.
            Assert.Contains("btHelp [gh]", play.Screen);
            play.Host.Click("btPlayPopup");
            play.Host.Wait(2.5f);
            Assert.Contains("btHelp [up]", play.Screen);
            // Ingame, help is a popup with the instructions, and it keeps master time paused until
            // its play button is pressed.
            Assert.True(play.Host.Click("btHelp"));
            Assert.Contains("mcPopupIngame [help]", play.Screen);
            Assert.Contains("tfInstructions: PRESS AND HOLD", play.Screen);
            Assert.True(Play.Master.IsPaused);
            play.Host.Click("btPlayPopup");
            Assert.False(Play.Master.IsPaused);

            // Waiting out the whole clock plus 3.5 s ends the game on the reward page; help there
            // goes back to the reward page, not to the start page.
            play.Host.Wait(Play.Game.GameplayTime + 3.5f);
            Assert.Equal(FKInterface.RewardPage, Play.Interface.State);
            Assert.True(play.Host.Click("btHelp"));
            Assert.Contains("mcOffgameClass [help]", play.Screen);
            Assert.Contains("tfLabel: BACK", play.Screen);
            Assert.True(play.Host.Click("btBack"));
            Assert.Contains("mcOffgameClass [reward]", play.Screen);
            Assert.Equal(FKInterface.RewardPage, Play.Interface.State);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void SoundOffSilencesSoundsAndMusicSoundOnPlaysTheMusicAgain()
    {
        using (Play play = new Play())
        {
            play.Host.Click("btCollege");
            play.Host.Wait(0.5f);
            Assert.Contains(GameSources, s => s.isPlaying && s.clip.name == "intro");
            // Clicking the sound-on button turns both sounds and music off and swaps it for the
            // sound-off button.
            Assert.True(play.Host.Click("btSoundOn"));
            Assert.False(SoundsManager.Instance.SoundsActive);
            Assert.False(SoundsManager.Instance.MusicActive);
            Assert.Contains("btSoundOff [", play.Screen);
            Assert.DoesNotContain("btSoundOn [", play.Screen);
            // Once the click and the announcer's line have ended, nothing plays: neither the
            // crowd nor the looping intro music, nor the sounds of play starting.
            play.Host.Wait(1.6f);
            // Output is marked here so that only what is logged from the start of play on is
            // searched.
            int before = play.Output.Length;
            play.Host.Click("btPlayPopup");
            play.Host.Wait(2.5f);
            Assert.Empty(GameSources.Where(s => s.isPlaying).Select(s => s.clip.name));
            Assert.DoesNotContain("sound:", play.Output.Substring(before));

            Assert.True(play.Host.Click("btSoundOff"));
            Assert.True(SoundsManager.Instance.SoundsActive);
            Assert.True(SoundsManager.Instance.MusicActive);
            Assert.Contains("sound: crowdGeneric", play.Output.Substring(before));
            Assert.Contains(GameSources, s => s.isPlaying && s.loop && s.clip.name == "crowdGeneric");
            Assert.Contains("btSoundOn [", play.Screen);
            Assert.DoesNotContain("btSoundOff [", play.Screen);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Theory]
    [InlineData("btMoreGames")]
    [InlineData("mcNorronor")]
    public void MoreGamesAndTheLogoOpenThePortal(string button)
    {
        using (Play play = new Play())
        {
            // Both the button and the logo open the portal and leave the start page as it was;
            // counting, rather than Contains, catches a second window opened by one click.
            Assert.True(play.Host.Click(button));
            Assert.Equal(1, Count(play.Output, "browser: window.open('http://www.games-portal.example','_blank')"));
            Assert.Equal(FKInterface.StartPage, Play.Interface.State);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void ProgressIsReadBackAfterARestart()
    {
        using (Play first = new Play("pro=1\n"))
        {
            first.StartGame("btPro");
            // Three kicks at aim 16 with a 0.45 s hold, then up to 6 s for the reward page.
            for (int i = 0; i < 3; ++i)
            {
                first.Aim(16f);
                first.Shoot(0.45f);
            }
            first.WaitUntil(() => Play.Interface.State == FKInterface.RewardPage, 6f);
            Assert.Equal(FKInterface.RewardPage, Play.Interface.State);
            // The best must be above zero, so the saved prots line checked below carries a real
            // score.
            int best = Play.Interface.PlayerData.GetProTotalScore();
            Assert.True(best > 0);
            string saved = File.ReadAllText(first.PrefsFile);
            // Each line is matched with its newline so a key can't pass as the start of a longer
            // value: prots=12 followed by a newline is not found in prots=120.
            foreach (string line in new[] { "pro=1", "cl=1", "firstTutorialShown=1", "prots=" + best })
                Assert.Contains(line + "\n", saved);

            // The second run reads the file the first one wrote, so the level_2 load before any
            // click, the Pro button on its up frame and the same best all come from it.
            using (Play second = new Play(prefsFile: first.PrefsFile))
            {
                Assert.Contains("LOAD LEVEL FINITAlevel_2", second.Output);
                Assert.Equal("level_2", Application.loadedLevelName);
                Assert.Contains("btPro [up]", second.Screen);
                Assert.Equal(best, Play.Interface.PlayerData.GetProTotalScore());
                second.Host.Click("btPro");
                second.Host.Wait(0.5f);
                Assert.Contains("mcPopupTutorialSmall", second.Screen);
                Assert.DoesNotContain("mcPopupIngame", second.Screen);
                Assert.Equal(0, Engine.ExceptionCount);
            }
        }
    }

    [Fact]
    public void FlagsBannersRefereeHolderAndLoudspeakerLiveWhileThePlayerWaits()
    {
        using (Play play = new Play())
        {
            play.Host.Click("btCollege");
            float start = Play.Master.TotalTime;
            Animation flag = Anim("FlagLeft");
            Assert.True(flag.IsPlaying("flag_mid"));
            Assert.Equal(0.4f, flag["flag_mid"].speed);
            play.Host.Wait(0.5f);
            play.Host.Click("btPlayPopup");
            play.Host.Wait(2.5f);
            // College's first level blows at 1: the slow clip at 0.9 + 0.5 a unit.
            Assert.Equal("1", Regex.Match(play.Screen, @"tfSpeed: (\d+)").Groups[1].Value);
            foreach (string side in new[] { "FlagLeft", "FlagRight" })
            {
                Assert.True(Anim(side).IsPlaying("flag_slow"));
                Assert.Equal(1.4f, Anim(side)["flag_slow"].speed, 3);
            }

            Material banner = Play.Game.bannersMaterials[0];
            Animation referee = Anim("Referee"), holder = Anim("Holder");
            // The first time, in master seconds since the College click, at which each event is
            // seen; -1 until then.
            float bannerMoved = -1f, bannerHalf = -1f, hurryUp = -1f, loudSpeaker = -1f;
            bool variation = false, idleAfterVariation = false;
            // heard marks how much of Output has been read, so each sound line is looked at in
            // exactly one step.
            int heard = play.Output.Length;
            while (Play.Master.TotalTime - start < 41f)
            {
                play.Host.Wait(0.02f);
                float t = Play.Master.TotalTime - start;
                string said = play.Output.Substring(heard);
                heard = play.Output.Length;
                if (bannerMoved < 0 && banner.mainTextureOffset.x > 0f)
                    bannerMoved = t;
                // Compared exactly, so the offset has to stop on 0.5 at some step.
                if (bannerHalf < 0 && banner.mainTextureOffset.x == 0.5f)
                    bannerHalf = t;
                if (hurryUp < 0 && said.Contains("sound: hurryUp_"))
                {
                    hurryUp = t;
                    Assert.True(holder.IsPlaying("hurryUp"));
                }
                if (loudSpeaker < 0 && said.Contains("sound: loudSpeaker_"))
                    loudSpeaker = t;
                bool varying = referee.IsPlaying("idle1_variation") || referee.IsPlaying("idle2_variation");
                // A return to idle1 or idle2 counts only after a variation has been seen.
                idleAfterVariation |= variation && !varying && (referee.IsPlaying("idle1") || referee.IsPlaying("idle2"));
                variation |= varying;
                Assert.Equal(RefereeAnim.State.Idle, GameObject.Find("Referee").GetComponent<RefereeAnim>().FSMState);
            }
            // The banner starts moving 5 to 10 s in and takes 0.8 to 0.86 s to reach 0.5. The
            // holder's hurry-up comes 10.5 to 15 s in, and the loudspeaker comes by 40 s.
            Assert.InRange(bannerMoved, 5f, 10f);
            Assert.InRange(bannerHalf - bannerMoved, 0.8f, 0.86f);
            Assert.InRange(hurryUp, 10.5f, 15f);
            Assert.InRange(loudSpeaker, 15f, 40f);
            Assert.True(variation && idleAfterVariation);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void ProTargetBuildsUpScrollsAndMovesAndItsFlagFollowsTheWind()
    {
        using (Play play = new Play("pro=1\n"))
        {
            play.Host.Click("btPro");
            play.Host.Wait(0.5f);
            play.Host.Click("btPlayPopup");
            GameObject target = GameObject.Find("TargetVerDouble");
            Transform pieces = target.transform.Find("Pieces");
            // Right after the popup's play button the last piece has scale zero; after 1 s every
            // piece is full size.
            Assert.Equal(Vector3.zero, pieces.GetChild(pieces.childCount - 1).localScale);
            play.Host.Wait(1f);
            Material material = pieces.GetChild(0).GetComponent<Renderer>().material;
            // m03 is the x translation of the _Transform matrix held by the first piece's
            // material.
            float shift = material.GetMatrix("_Transform").m03;
            Vector3 position = target.transform.position;
            for (int n = 0; n < pieces.childCount; ++n)
                Assert.Equal(Vector3.one, pieces.GetChild(n).localScale);
            play.Host.Wait(0.5f);
            // In 0.5 s the scroll moves 0.125, and the target moves 0.25 (level 11's Speed of 0.5
            // over 0.5 s) without changing x.
            Assert.Equal(0.125f, material.GetMatrix("_Transform").m03 - shift, 2);
            Assert.Equal(0.25f, Vector3.Distance(position, target.transform.position), 2);
            Assert.Equal(position.x, target.transform.position.x, 3);

            // Level 11 blows at 5: the mid clip at 0.4 + 0.5 a unit over 4, plus up to 0.15; the
            // flag faces the wind's side.
            FKLevelsManager.LevelSetup setup = GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<FKLevelsManager>().CurrentLevelSetup;
            Assert.Contains("tfSpeed: 5", play.Screen);
            Animation flag = Anim("FlagRight");
            Assert.True(flag.IsPlaying("flag_mid"));
            // At wind 5, one unit over 4, the speed is 0.4 + 0.5 = 0.9, and up to 1.05 with the
            // extra.
            Assert.InRange(flag["flag_mid"].speed, 0.9f, 1.05f);
            // A wind direction above 3 turns the flag half a turn about y, which makes the
            // rotation's y ±1; otherwise y stays 0.
            Assert.Equal(setup.WindDirection > 3 ? 1f : 0f, Mathf.Abs(flag.transform.rotation.y), 3);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void KeyOneSlowsMasterTimeToATenthAndKeyTwoRestoresIt()
    {
        using (Play play = new Play())
        {
            play.StartGame();
            play.Host.Press("1");
            Assert.Equal(0.1f, Play.Master.TimeMultiplier);
            Assert.Equal(0.002f, Play.Master.DeltaTime, 5);
            float clock = Play.Game.GameplayTime;
            play.Host.Wait(1f);
            // Host.Wait(1f) takes only 0.1 off the clock at a tenth of master speed, so Wait
            // counts unscaled time.
            Assert.Equal(clock - 0.1f, Play.Game.GameplayTime, 3);
            play.Host.Press("2");
            Assert.Equal(1f, Play.Master.TimeMultiplier);
            Assert.Equal(0.02f, Play.Master.DeltaTime, 5);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}
