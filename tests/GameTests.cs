/*
 * Drives the game through text commands sent to Host.Run ("load", "wait", "call", "post", "move")
 * and checks the result by finding scene objects by name, reading UI text, PlayerPrefs and the
 * CarParkGameRule singleton. The constructor resets shared state before every test, and Play
 * stores the level and car in user data before loading the Game scene. Each test then types
 * commands in order and asserts on what the scene shows, so a test's waits are what let timed
 * effects finish before the next check.
 */
using System;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test starts the example as a new player would and types its commands.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test and no test
    /// sees prefs, tweens, time scale, level or money left by another.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        DOTween.KillAll();
        // Pausing, failing and crashing leave the time scale at 0 or 0.5, which would stall every
        // "wait" in the next test.
        Time.timeScale = 1;
        var user = Main.Sington().GetUserData();
        user.nowlevel = 1;
        user.money = 0;
        Host.Start();
    }

    /// <summary>
    /// Commands run strictly in the given order, one Host.Run per line.
    /// </summary>
    static void Run(params string[] lines)
    {
        foreach (var line in lines)
            Host.Run(line);
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so this also reports hidden panels as absent.
    /// </summary>
    static bool Active(string name) => GameObject.Find(name) != null;
    /// <summary>
    /// Throws if the object is missing or has no Text component, which fails the test.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
    static CarParkGameRule Rule => CarParkGameRule.single;

    /// <summary>
    /// Level and car must be set before "load Game", since the scene spawns the matching level and
    /// bus clones; the 2.5 s wait lets the start sequence remove BlackMask.
    /// </summary>
    static void Play(int level, string car = "Bus1")
    {
        Main.Sington().GetUserData().nowlevel = level;
        Main.Sington().GetUserData().nowcar = car;
        Run("load Game", "wait 2.5");
    }

    [Fact]
    public void LevelStartLoadsLevelBusClockAndScore()
    {
        Play(1);
        Assert.True(Active("Level1(Clone)") && Active("Bus1(Clone)") && Active("Ctrl1") && !Active("BlackMask"));
        // Reads as score 0 of a 400 target, clock 00:57, best time 00:45 and the music track name.
        Assert.Equal("0/400 $ 00:57 00:45 GameMusic", Text("Score") + " " + Text("Time") + " " + Text("BestTime") + " " + Text("Music"));
        Assert.Equal(2, Rule.missionCount);
    }

    [Fact]
    public void ClockPassesStarsThenTimesOut()
    {
        Play(1);
        // Setting the clock to 16 s passes the second star but not the third, shown as BestTime
        // 00:15. The time-out message comes 16 s later, and the Fail panel a second after that
        // with time stopped and the engine off.
        Run("call CarParkGameRule time 16", "wait 0.1");
        Assert.True(Active("BestStar2") && !Active("BestStar3") && Text("BestTime") == "00:15");
        Run("wait 16");
        Assert.True(Text("ShowInfo") == "Time Out!" && !Active("Fail"));
        Run("wait 1");
        Assert.True(Active("Fail") && Active("BestStar3") && Time.timeScale == 0 && !Rule.userCar.engineRunning);
    }

    [Fact]
    public void EditorLevelCountsUp()
    {
        // Without Play, EditorLevel makes the clock count up, so after waiting it lies in a range
        // rather than counting down.
        Run("load Game", "call CarParkGameRule EditorLevel true", "wait 2");
        Assert.InRange(Rule.time, 2.5f, 3.5f);
    }

    [Fact]
    public void ScoringReachesTargetAndWins()
    {
        // Zero stored stars on level 1 means the win pays for all three stars as new, giving the
        // StarBonus of 300.
        Main.Sington().GetNowLevelData(1).nowStars = 0;
        Play(1);
        // One call adds 200, half of the 400 target, and shows "200$ x 1".
        Assert.True(Rule.AddScore());
        Assert.Equal("200/400 $ 200$ x 1", Text("Score") + " " + Text("Addscore"));
        Run("call CarParkGameRule AddScore", "wait 2.1");
        Assert.True(Active("Star3") && Text("StarBonus") == "300" && Main.Sington().GetNowLevelData(2).isunlcok);
        // Money started at 0 in the constructor, so the displayed total must equal the whole
        // balance.
        Assert.Equal(Main.Sington().GetUserData().money, int.Parse(Text("TotalBonus")));
        Run("wait 2.5");
        Assert.True(Active("winOverButton"));
    }

    [Fact]
    public void WinPaysNewStarsAtThePlayedLevelsRatesAndTheLastLevelCompletes()
    {
        // With one star already held on level 2, only two new stars are paid: 2 x 120 gives 240.
        Main.Sington().GetNowLevelData(2).nowStars = 1;
        Play(2, "Bus2");
        Run("call CarParkGameRule AddScore", "call CarParkGameRule AddScore", "wait 2.1");
        Assert.Equal("240 x2    x120", Text("StarBonus") + " " + Text("StarInfo"));
        Assert.EndsWith("x3", Text("TimeInfo"));
        int money = Main.Sington().GetUserData().money;
        Play(3);
        // Level 3 is the last; NowScore 800 then AddScore must still end with the win button and
        // more money.
        Run("call CarParkGameRule NowScore 800", "call CarParkGameRule AddScore", "wait 4.5");
        Assert.True(Active("winOverButton") && Main.Sington().GetUserData().money > money);
    }

    [Fact]
    public void BoardingReturnsControlAndOpensTheFinalPointAndParkingTakesIt()
    {
        Play(1);
        // The first BusPeopleGoInOver only gives control back; the second opens the FinalPoint and
        // shows Tip2 after about a second.
        Run("call RCCCarControllerV2 canControl false", "post BusPeopleGoInOver");
        Assert.True(Rule.userCar.canControl && !Active("FinalPoint"));
        Run("post BusPeopleGoInOver", "wait 1.1");
        Assert.True(Active("FinalPoint") && Active("Tip2(Clone)"));
        // Parking switches to Camera2 and takes control away.
        Run("post ParkComplete");
        Assert.True(Rule.followCamera.nowCamera == "Camera2" && !Rule.userCar.canControl);
    }

    [Fact]
    public void CrashFailsInSlowMotionAndAFailedLevelStaysFailed()
    {
        Play(1);
        // A crash plays in slow motion at 0.5 with the Dead camera and a cleared info line; the
        // crash message and Fail panel follow about 2 s later.
        Run("call CarParkGameRule time 1", "post OutSide", "wait 2.9");
        Assert.True(Rule.followCamera.nowCamera == "Dead" && Time.timeScale == 0.5f && Rule.uiCtrl.infoText.text == "");
        Run("wait 2.2");
        Assert.True(Text("ShowInfo") == "Your vehicle crashed!" && Active("Fail"));
        // After a reset the clock is nearly empty, so a crash after it has run out still reads
        // "Time Out!": once failed, the level stays failed.
        Run("call CarParkGameRule OnReset", "wait 2.5", "call CarParkGameRule time 0.01", "wait 0.1", "post OutSide", "wait 4");
        Assert.Equal("Time Out!", Text("ShowInfo"));
    }

    [Fact]
    public void CheckpointsRecordAndResetTheBus()
    {
        Play(1);
        // Recording a checkpoint shows ResetAnim and enables the reset button. A later reset
        // returns the bus to z 3 on Camera3 with control off.
        Run("move Bus1(Clone) 1 0 3", "call CarParkGameRule RecoverNowCarPosition");
        Assert.True(Active("ResetAnim") && Rule.resetPlayButton.interactable);
        Run("move Bus1(Clone) 5 0 9", "call CarParkGameRule ResetPlayerCarPosition");
        var bus = Rule.userCar.transform;
        Assert.True(bus.position.z == 3 && Rule.followCamera.nowCamera == "Camera3" && !Rule.userCar.canControl);
        // RecoverNowCheckPosition with the Checkpoint object moves the stored point to z 30.
        Run("wait 1.1", "call CarParkGameRule RecoverNowCheckPosition Checkpoint", "call CarParkGameRule ResetPlayerCarPosition");
        Assert.True(bus.position.z == 30);
    }

    [Fact]
    public void CamerasCycleAndSwapTheFirstPersonView()
    {
        Play(1);
        Run("call CarParkGameRule CameraNextChange", "wait 0.4");
        Assert.True(Active("Inside") && !Active("Outside") && !Active("BusInfoShow") && Rule.busObjects.firstcamer.enabled);
        Run("call CarParkGameRule CameraNextChange", "wait 0.5");
        Assert.True(Active("Outside") && Active("BusInfoShow"));
        // With control off, the fourth change still lands on Camera1 and saves its index 0 under
        // NowCamera.
        Run("call CarParkGameRule CameraNextChange", "call RCCCarControllerV2 canControl false", "call CarParkGameRule CameraNextChange");
        Assert.True(Rule.followCamera.nowCamera == "Camera1" && PlayerPrefs.GetInt("NowCamera", -1) == 0);
    }

    [Fact]
    public void PauseStopsTimeUnlessTheBusIsOutOfControl()
    {
        Play(1);
        Run("call CarParkGameRule ShowPause");
        Assert.True(Active("Pause") && Time.timeScale == 0 && Rule.gameState == GameState.暂停);
        Run("call CarParkGameRule HidePause", "wait 0.2");
        Assert.True(Time.timeScale == 1 && Rule.gameState == GameState.普通);
        // When control is off, ShowPause shows nothing.
        Run("wait 1", "call RCCCarControllerV2 canControl false", "call CarParkGameRule ShowPause");
        Assert.False(Active("Pause"));
    }

    [Fact]
    public void LeavingGoesThroughLoading()
    {
        // Each case names the member called, the level played, the scene expected and the stored
        // level afterwards. For example, OnNextLevel from 1 goes to Garage with level 2, from 2 to
        // SceneSelect keeping 2, and from 3 to Cover.
        var cases = new[] { ("OnMenu", 1, "Cover", 1), ("OnLevelSelect", 1, "Garage", 1), ("OnReset", 1, "Game", 1),
            ("OnNextLevel", 1, "Garage", 2), ("OnNextLevel", 2, "SceneSelect", 2), ("OnNextLevel", 3, "Cover", 3) };
        foreach (var (member, level, scene, nextLevel) in cases)
        {
            Play(level);
            Run("call CarParkGameRule ShowPause", "call CarParkGameRule " + member, "wait 0.1");
            // Leaving after ShowPause must restore the time scale to 1.
            Assert.Equal((1f, scene, nextLevel), (Time.timeScale, Application.loadedLevelName, Main.Sington().GetUserData().nowlevel));
        }
    }

    [Fact]
    public void InterludeShowsTheBlackBackgroundForItsTime()
    {
        Play(1);
        // A 1 s interlude keeps BlackBg up at 0.9 s and removes it by 1.1 s.
        Run("call CarParkGameRule PlayInterlude 1", "wait 0.9");
        Assert.True(Active("BlackBg"));
        Run("wait 0.2");
        Assert.False(Active("BlackBg"));
    }

    [Fact]
    public void SoundAndMusicSettingsMuteAndShowOnTheToggles()
    {
        Run("call Cover OnSetting");
        Assert.True(Active("Setting"));
        Run("call Cover OnSetting", "wait 0.5");
        Assert.False(Active("Setting"));
        // Sound off and music on must survive reloading Cover as toggle states. Turning music off
        // then leaves both volumes at 0.
        Run("call Cover OnSound false", "call Cover OnMusic true", "load Cover", "wait 0.1");
        Assert.True(!GameObject.Find("Sound").GetComponent<Toggle>().isOn && GameObject.Find("Music").GetComponent<Toggle>().isOn);
        Run("call Cover OnMusic false");
        Assert.True(PersistentAudioSettings.MixerVolume == 0 && PersistentAudioSettings.MusicVolume == 0);
    }

    [Fact]
    public void FirstPlayOpensHelpThenSceneSelect()
    {
        // Prefs were cleared, so the first OnPlayer goes to Help and the second to SceneSelect,
        // while OnHelp always opens Help.
        Run("call Cover OnPlayer", "wait 2.1");
        Assert.Equal("Help", Application.loadedLevelName);
        Run("load Cover", "call Cover OnPlayer", "wait 2.1");
        Assert.Equal("SceneSelect", Application.loadedLevelName);
        Run("load Cover", "call Cover OnHelp", "wait 2.1");
        Assert.Equal("Help", Application.loadedLevelName);
    }

    [Fact]
    public void CoinsFollowTheMoneyAndOpenTheShop()
    {
        Main.Sington().GetUserData().money = 50;
        Run("wait 0.5");
        Assert.Equal("50", Text("CoinsText"));
        Run("call Coins OnShop", "wait 2.1");
        Assert.Equal("Shop", Application.loadedLevelName);
    }

    [Fact]
    public void ControlChoiceMovesTheMarkerAndSetsTheGameLayout()
    {
        Assert.True(Active("Mark1") && !Active("Mark2"));
        // Choose3 stores the zero-based index 2 as CtrlType, and the Game scene then shows Ctrl3.
        Run("call CtrlChoose Choose3");
        Assert.True(Active("Mark3") && !Active("Mark1") && PlayerPrefs.GetInt("CtrlType") == 2);
        Play(1);
        Assert.True(Active("Ctrl3") && !Active("Ctrl1"));
    }

    [Fact]
    public void ExitDialogClosesOpensMoreGamesOrQuits()
    {
        Run("call ExitGame No");
        Assert.False(Active("ExitGame"));
        Run("load Cover", "call ExitGame ShowMoreGames");
        Assert.False(Active("ExitGame"));
        Run("load Cover", "call ExitGame Yes");
        Assert.True(Application.quitRequested);
        // Cleared so later tests do not see a quit request.
        Application.quitRequested = false;
    }

    [Fact]
    public void PassengerStandsOnTheGroundAndWalksThePoints()
    {
        Play(1);
        var people = GameObject.Find("DancePeople").transform;
        Assert.Equal("(3.00, 0.00, 10.00)", people.position.ToString());
        Run("call DancePeople WalkToTarget Stop1");
        // Starting at (3, 0, 10), walking toward Stop1 puts the passenger at (0, 0, 14) in
        // IdleWalk; after 7 s it reaches point 3 past x 4.
        Assert.Equal("IdleWalk (0.00, 0.00, 14.00)", people.GetComponent<Animator>().state + " " + people.position);
        Run("wait 7");
        Assert.True(people.GetComponent<DancePeople>().nowPoint == 3 && people.position.x > 4);
        Run("move DancePeople 6 0 10", "call DancePeople WalkToTarget Stop1");
        // Moved to (6, 0, 10), a new walk resets nowPoint to 1 without moving it.
        Assert.Equal("1 (6.00, 0.00, 10.00)", people.GetComponent<DancePeople>().nowPoint + " " + people.position);
        Run("call DancePeople walkToTarget false", "call DancePeople isWait true", "wait 0.1");
        // While waiting and not walking, the passenger turns to a facing whose x/z ratio is 0.6.
        Assert.Equal(0.6, people.forward.x / people.forward.z, 3);
        // Console output is captured so the played clip name can be matched against either girl
        // clip.
        var (console, output) = (Console.Out, new StringWriter());
        Console.SetOut(output);
        Run("call DancePeople PlayTaxiAudio");
        Console.SetOut(console);
        Assert.Matches("DancePeople plays TaxiAudio_girl[12]", output.ToString());
    }

    [Fact]
    public void ColorDoorLoopsRedGreenYellow()
    {
        Run("load Game");
        var material = GameObject.Find("ColorDoor").GetComponent<Renderer>().material;
        // Cumulative waits of 0.3, 0.6, 0.87 and 1.2 s expect red, green, yellow and red again.
        // Each expected colour is halved, and a summed channel difference under 0.05 passes.
        foreach (var (wait, color) in new[] { ("0.3", Color.red), ("0.3", Color.green), ("0.27", Color.yellow), ("0.33", Color.red) })
        {
            Run("wait " + wait);
            Color c = material.color, e = color * 0.5f;
            Assert.True(Math.Abs(c.r - e.r) + Math.Abs(c.g - e.g) + Math.Abs(c.b - e.b) < 0.05f, c.ToString());
        }
    }

    [Fact]
    public void CameraFollowsTheBusWithItsSettings()
    {
        Play(1, "Bus2");
        var camera = GameObject.Find("Main Camera").transform;
        Assert.Equal("(0.00, 4.00, -9.00)", camera.position.ToString());
        Run("move Bus2(Clone) 2 0 5", "wait 0.1");
        // The camera keeps the bus offset (0, 4, -9): a bus at (2, 0, 5) gives (2, 4, -4). Camera2
        // changes that offset to (0, 10, -12), giving (2, 10, -7).
        Assert.Equal("(2.00, 4.00, -4.00)", camera.position.ToString());
        Run("call SmoothFollow ChangeCameraByName Camera2", "wait 0.1");
        Assert.Equal("(2.00, 10.00, -7.00)", camera.position.ToString());
    }
}
