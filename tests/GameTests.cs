/*
 * Plays the game through Host.Run's text commands and checks what Host.Screen reports, along with
 * the bike's position and rotation and saved settings. Each test starts from reset static state
 * and the main menu. A "wait" of s seconds runs 50·s frames, and "touch" delivers a contact to
 * both the bike and the first active object with the given tag. Worked figures below follow from
 * the bike's default power 20 and torque 300 and the engine's fixed 0.02 s step.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the scenes that example/ registers and plays through its commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every one; the statics
    /// it clears would otherwise carry over within the process.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Input.acceleration = new Vector3(0, 0, 0);
        Motorcycle_Controller.crash = Motorcycle_Controller.crashed = false;
        Teleport.isTeleport = false;
        Host.Start();
    }

    /// <summary>
    /// Returns the screen after the last command only.
    /// </summary>
    static Dictionary<string, string> Run(params string[] lines)
    {
        foreach (string line in lines)
            Host.Run(line);
        return Host.Screen();
    }

    /// <summary>
    /// The first active Player-tagged object is the bike in play, never the inactive prefab.
    /// </summary>
    static Vector3 Bike() => GameObject.FindGameObjectWithTag("Player").transform.position;

    static float Rotation() => GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody2D>().rotation;

    static string Stars(Dictionary<string, string> screen) => screen["star1"] + " " + screen["star2"] + " " + screen["star3"];

    [Fact]
    public void PickingALevelStartsTheGameAtIt()
    {
        // SelectLevel takes a zero-based index, so 2 shows Level 3, and Difficulty 1 is labelled
        // Medium.
        Dictionary<string, string> screen = Run("set Difficulty 1", "SelectLevel 2");
        Assert.Equal("GameMenu", screen["scene"]);
        Assert.Equal("Level 3 | Medium", screen["levelText"]);
    }

    [Theory]
    [InlineData(0, 0, "GameBasicSimple GameMenuSimple", false, true)]
    [InlineData(1, 1, "GameBasicSimple GameMenuAccel", true, false)]
    [InlineData(0, 2, "GameBasicSimple GameMenuSimple", false, false)]
    public void ALevelStartsWithItsBikePanelAndCheckpoints(int input, int difficulty, string panels, bool normal, bool hard)
    {
        // Level index 4 sits at y 400; InputControl 1 swaps GameMenuSimple for GameMenuAccel, and
        // the rows show which checkpoints each difficulty keeps.
        Assert.Equal(panels, Run("set InputControl " + input, "set Difficulty " + difficulty, "SelectLevel 4")["panels"]);
        Assert.Equal(new Vector3(0, 400, 0), Bike());
        // Among the twelve level clones, only the chosen level's finish stays active.
        Assert.Single(GameObject.FindGameObjectsWithTag("Finish"));
        Assert.Equal(normal, GameObject.FindGameObjectWithTag("CheckpointNormal") != null);
        Assert.Equal(hard, GameObject.FindGameObjectWithTag("CheckpointHard") != null);
    }

    [Fact]
    public void ThrottleBrakeAndLeanRideTheBike()
    {
        // Each frame adds 20 × 0.02 = 0.4 to the velocity before the move, so after 50 frames x is
        // 0.008 × (1 + … + 50) = 10.2.
        Run("SelectLevel 0", "ButtonThrottle true", "wait 1");
        float x = Bike().x;
        Assert.True(x > 5);
        Run("ButtonThrottle false", "ButtonBrake true", "wait 1");
        // The brake zeroes the velocity in FixedUpdate before each move, so x stays put.
        Assert.Equal(x, Bike().x);
        // Torque 300 adds 6 to the angular velocity each frame, so after n frames the rotation is
        // 0.06·n(n+1): 360 is passed near frame 77, and 100 frames give 606, one flip and 100
        // points.
        Assert.Equal("100", Run("ButtonLeft true", "wait 2")["scoreText"]);
        Assert.True(Rotation() > 360);
    }

    [Fact]
    public void InTiltModeTheTiltLeansTheBike()
    {
        // In tilt mode the lean is minus the tilt and the buttons are ignored, so a tilt of 1
        // turns the bike to a negative rotation.
        Run("set InputControl 1", "SelectLevel 0", "ButtonLeft true", "tilt 1", "wait 1");
        Assert.True(Rotation() < 0);
    }

    [Fact]
    public void TheClockRunsWhilePlayingAndStopsWhilePaused()
    {
        Assert.StartsWith("00:02", Run("SelectLevel 0", "wait 2")["timeText"]);
        // The five paused seconds add nothing, because with timeScale 0 the step is 0, so 2 + 1 =
        // 3 seconds show.
        Assert.StartsWith("00:03", Run("TurnOnPauseMenu", "wait 5", "ResumePauseMenu", "wait 1")["timeText"]);
    }

    [Fact]
    public void PauseFreezesAndSilencesTheGameAndResumeRestoresIt()
    {
        Dictionary<string, string> screen = Run("SelectLevel 0", "TurnOnPauseMenu");
        // Pausing shows only the pause panel and sets the volume to 0.
        Assert.Equal("PauseMenu 0", screen["panels"] + " " + screen["volume"]);
        Assert.Equal(0, Time.timeScale);
        screen = Run("ResumePauseMenu");
        Assert.Equal("GameBasicSimple GameMenuSimple 1", screen["panels"] + " " + screen["volume"]);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ACrashAfterACheckpointRespawnsThereAndCosts100()
    {
        // The checkpoint at x 30 becomes the respawn point; the clock counts the 1 + 3.1 seconds,
        // and the crash takes 100 off a score of 0.
        Dictionary<string, string> screen = Run("SelectLevel 0", "touch CheckpointHard", "wait 1", "touch Ground", "wait 3.1");
        Assert.Equal(new Vector3(30, 0, 0), Bike());
        Assert.Equal("-100", screen["scoreText"]);
        Assert.StartsWith("00:04", screen["timeText"]);
    }

    [Fact]
    public void ACrashRebuildsTheLevelAndTheBikeAtTheStartAfterThreeSeconds()
    {
        Run("SelectLevel 0", "ButtonThrottle true", "wait 1");
        GameObject ground = GameObject.FindGameObjectWithTag("Ground");
        // 2.9 seconds is 145 frames, short of the three-second respawn; 0.2 seconds more makes
        // 155.
        Run("touch Ground", "wait 2.9");
        Assert.NotEqual(0, Bike().x);
        Dictionary<string, string> screen = Run("wait 0.2");
        Assert.Equal(new Vector3(0, 0, 0), Bike());
        Assert.StartsWith("00:00", screen["timeText"]);
        // The level is rebuilt, so the ground is a new object, and at difficulty 0 the normal
        // checkpoint stays absent.
        Assert.NotSame(ground, GameObject.FindGameObjectWithTag("Ground"));
        Assert.Null(GameObject.FindGameObjectWithTag("CheckpointNormal"));
        Run("ButtonThrottle true", "wait 1");
        Assert.True(Bike().x > 5);
        // After a crash cut short by Restart, the new run still crashes and respawns at the start.
        Run("touch Ground", "wait 1", "TurnOnPauseMenu", "ButtonRestart", "ButtonThrottle true", "wait 1", "touch Ground", "wait 3.1");
        Assert.Equal(new Vector3(0, 0, 0), Bike());
    }

    [Fact]
    public void ATeleportRebuildsTheBikeThreeBelowTheExit()
    {
        // Level index 1 puts the exit at (60, 105), and one frame later the bike stands at (60,
        // 102).
        Run("SelectLevel 1", "touch Teleport", "wait 0.02");
        Assert.Equal(new Vector3(60, 102, 0), Bike());
    }

    [Fact]
    public void TheFinishShowsTheRunItsStarsAndItsRewardThreeSecondsLater()
    {
        // Two seconds of leaning give one flip, or 100 points; the ground contact after the finish
        // is no crash, and 2.9 seconds is still before the finish screen.
        Dictionary<string, string> screen = Run("set Difficulty 2", "SelectLevel 0", "ButtonLeft true", "wait 2", "touch Finish", "touch Ground", "wait 2.9");
        Assert.Equal("GameBasicSimple GameMenuSimple", screen["panels"]);
        screen = Run("wait 0.2");
        Assert.Equal("FinishMenu", screen["panels"]);
        Assert.Equal("Level 1", screen["FinishlevelText"]);
        Assert.StartsWith("00:02", screen["FinishtimeText"]);
        Assert.Equal("100", screen["FinishscoreText"]);
        Assert.Equal("6100", screen["FinishsumScoreText"]);
        Assert.Equal("Get 2 Stars: Be faster than 87 sec | Get 3 Stars: Be faster than 67 sec", screen["FinishstarsDetailsText"]);
        Assert.Equal("yellow yellow yellow", Stars(screen));
        // Finishing level index 0 raises the unlock to 2.
        Assert.Equal(2, PlayerPrefs.GetInt("Unlocklevel", 1));
        // The finish screen freezes time and silences sound, as the pause does.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("0", screen["volume"]);
        Assert.False(Motorcycle_Controller.crash);
    }

    [Fact]
    public void TheRewardedVideoDoublesTheSum()
    {
        Assert.Equal("shown", Run("SelectLevel 0", "touch Finish", "wait 3.1")["doubleAdsButton"]);
        Dictionary<string, string> screen = Run("ShowRewardedAds");
        Assert.Equal("4000", screen["FinishsumScoreText"]);
        Assert.Equal("hidden", screen["doubleAdsButton"]);
    }

    [Theory]
    [InlineData("ButtonRestart", "GameMenu")]
    [InlineData("ButtonMenu", "MainMenu")]
    public void RestartAndMenuPayTheSumAndLoadTheirScene(string button, string scene)
    {
        // Either button pays the 2000 sum into MyMoney and restores time and volume.
        Dictionary<string, string> screen = Run("SelectLevel 0", "touch Finish", "wait 3.1", button);
        Assert.Equal(scene + " 1", screen["scene"] + " " + screen["volume"]);
        Assert.Equal(2000, PlayerPrefs.GetInt("MyMoney", 0));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void NextLevelSetsUpTheFollowingLevelAndTheLastEndsTheGame()
    {
        // NextLevel starts level index 1 at y 100, with a fresh clock.
        Dictionary<string, string> screen = Run("SelectLevel 0", "touch Finish", "wait 3.1", "NextLevel", "wait 1.1");
        Assert.Equal("Level 2 | Easy", screen["levelText"]);
        Assert.StartsWith("00:01", screen["timeText"]);
        Assert.Equal(new Vector3(0, 100, 0), Bike());
        Run("TurnOnPauseMenu", "ButtonMenu", "SelectLevel 0", "touch Finish", "wait 3.1");
        // Only one 2000 payment has been made, and finishing level index 0 again leaves the unlock
        // at 2.
        Assert.Equal(2000, PlayerPrefs.GetInt("MyMoney", 0));
        Assert.Equal(2, PlayerPrefs.GetInt("Unlocklevel", 1));
        // After the last level, index 11, NextLevel shows Congratulation instead of a level.
        Assert.Equal("Congratulation", Run("ButtonMenu", "SelectLevel 11", "touch Finish", "wait 3.1", "NextLevel")["panels"]);
        screen = Run("TapToContinue");
        Assert.Equal("MainMenu 1", screen["scene"] + " " + screen["volume"]);
        // A run begun after returning to the menu starts its clock from zero.
        Assert.StartsWith("00:01", Run("SelectLevel 0", "wait 1")["timeText"]);
    }

    [Theory]
    [InlineData(0, "1 on")]
    [InlineData(1, "0 muted")]
    public void SoundAndMusicFollowTheirSettings(int setting, string sound)
    {
        // Setting 0 leaves the volume at 1 and the music on; setting 1 gives volume 0 and muted
        // music.
        Dictionary<string, string> screen = Run("set AudioActive " + setting, "set MusicActive " + setting, "SelectLevel 0");
        Assert.Equal(sound, screen["volume"] + " " + screen["music"]);
    }

    [Theory]
    [InlineData(0, 60, "yellow yellow yellow", "2000")]
    [InlineData(1, 80, "yellow yellow white", "3000")]
    [InlineData(2, 100, "yellow white white", "5000")]
    public void TheSumAddsTimeStarsAgainstTheTargetAndDifficultyStars(int difficulty, int seconds, string stars, string sum)
    {
        // Each row pairs a difficulty and a finish time with the stars and sum shown; for example,
        // 60 seconds at difficulty 0 earns three stars and 2000.
        Dictionary<string, string> screen = Run("set Difficulty " + difficulty, "SelectLevel 0", "wait " + seconds, "touch Finish", "wait 3.1");
        Assert.Equal(stars, Stars(screen));
        Assert.Equal(sum, screen["FinishsumScoreText"]);
    }

    [Fact]
    public void TheClockShowsMinutesSecondsAndHundredthsWithoutHours()
    {
        Run("SelectLevel 0");
        MethodInfo format = typeof(GameMenu).GetMethod("TimeFormatScript", BindingFlags.Instance | BindingFlags.NonPublic);
        // 3725.5 seconds is 62 minutes 5.5 seconds; with no hours field the minutes show 62 mod 60
        // = 2, giving 02:05:50.
        Assert.Equal("02:05:50", format.Invoke(Object.FindObjectOfType<GameMenu>(), new object[] { 3725.5f }));
    }
}
