// One test a job of shared/JOBS.md, then the rules they rest on, through the start's scenes.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// All tests share the engine's static state, so the assembly turns off parallel runs. Each test
/// starts with Load, which replaces the whole scene.
/// </summary>
public class GameTests
{
    static PlayerVehicle P1 => Scenes.vehicles[0];
    static PlayerVehicle P2 => Scenes.vehicles[1];

    /// <summary>
    /// Unlike the start's Run, this ignores Engine.quit, which stays true once the title test has
    /// called ExitGame.
    /// </summary>
    static void Run (int frames)
    {
        for (int i = 0; i < frames; i++)
            Engine.Frame ();
    }

    /// <summary>
    /// The key counts as just pressed only in the first of these frames.
    /// </summary>
    static void Hold (int frames, KeyCode key)
    {
        Engine.Press (key);
        Run (frames);
        Engine.Release (key);
    }

    /// <summary>
    /// Registers on every call, since any test may run first. timeScale is set to 1 so each test
    /// starts at normal speed. The scene is built at the end of the first frame and started in the
    /// second.
    /// </summary>
    static void Load (string scene)
    {
        Scenes.Register ();
        Time.timeScale = 1;
        SceneManager.LoadScene (scene);
        Run (2);
    }

    /// <summary>Puts the player's cursor on the tile with the command and holds the action key.</summary>
    static void Command (int player, int command, int frames)
    {
        // The set-up test shows every command 0 to 7 on exactly one tile, so First finds one.
        Scenes.cursors[player].pathCurrent = Scenes.tiles[player].First (t => t.intFunction == command);
        Hold (frames, player == 0 ? KeyCode.Space : KeyCode.RightControl);
    }

    static string Output (Action act)
    {
        var text = new StringWriter ();
        TextWriter console = Console.Out;
        Console.SetOut (text);
        act ();
        Console.SetOut (console);
        return text.ToString ();
    }

    /// <summary>
    /// Copies keep the prefab's name, and the inactive prefab itself is never found.
    /// </summary>
    static Transform[] Explosions => Object.FindObjectsOfType<SpriteRenderer> ().Where (r => r.gameObject.name == "Explosion").Select (r => r.transform).ToArray ();

    static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;

    /// <summary>Presses the key until the cursor is off its tile; a shake may draw a zero offset.</summary>
    static bool Shaken (GearMain cursor, KeyCode key)
    {
        for (int i = 0; i < 5; i++)
        {
            Hold (1, key);
            // The 0.5 threshold is far beyond the 0.01 that a settled cursor stays within.
            if (Distance (cursor.transform.position, cursor.pathCurrent.transform.position) > 0.5f)
                return true;
        }
        return false;
    }

    [Fact]
    public void TitleResetsTheTallyAndItsButtonsWork ()
    {
        // Set to 3 so the reset done by loading the title can be seen.
        ResultMultiplayer.playerVictories1 = 3;
        Load (Scenes.Title);
        Assert.Equal ((0, 0), (ResultMultiplayer.playerVictories1, ResultMultiplayer.playerVictories2));
        Scenes.title.ToggleObjectActivity (Scenes.help);
        Assert.True (Scenes.help.activeSelf);
        string said = Output (Scenes.title.EasterEgg);
        Assert.Contains ("easter egg", said);
        Assert.Contains ("Logo plays shake", said);
        Assert.Contains ("button press", Output (Scenes.title.ExitGame));
        // quit stays set for the remaining tests; only the start's loop checks it.
        Assert.True (Engine.quit);
        Assert.Contains ("button press", Output (() => Scenes.title.GoToScene (Scenes.Match)));
        // One frame is enough, because the requested load is built at the end of it.
        Run (1);
        Assert.Equal (Scenes.Match, SceneManager.GetActiveScene ().name);
    }

    [Fact]
    public void MatchSetUpShowsOneLevelAndEightCommandsOnEachBoard ()
    {
        Load (Scenes.Match);
        Assert.Single (Scenes.levels.groupLevel, level => level.activeSelf);
        foreach (GearPath[] tiles in Scenes.tiles)
        {
            // Sorted, the functions run -1 to 7: one blank tile and each of the eight commands
            // once.
            Assert.Equal (Enumerable.Range (-1, 9), tiles.Select (t => t.intFunction).OrderBy (f => f));
            Assert.All (tiles, t => Assert.Equal (t.intFunction < 0 ? null : "icon " + t.intFunction, t.imageFunctionIcon.sprite?.name));
            Assert.All (new[] { tiles[4].pathU, tiles[4].pathD, tiles[4].pathL, tiles[4].pathR }, Assert.NotNull);
            // Each link that exists leads to a tile whose opposite link comes back; the ?? t lets
            // a missing link pass.
            Assert.All (tiles, t => Assert.True ((t.pathU?.pathD ?? t) == t && (t.pathD?.pathU ?? t) == t && (t.pathL?.pathR ?? t) == t && (t.pathR?.pathL ?? t) == t));
        }
    }

    [Fact]
    public void EachCursorMovesOnItsOwnBoardAndShakesTowardNoTile ()
    {
        Load (Scenes.Match);
        // From the centre: W goes to top, A to top-left, S to left and D back to centre. Player
        // 2's cursor must not move until its own arrow key is pressed.
        var moves = new[] { (KeyCode.W, KeyCode.UpArrow, "top"), (KeyCode.A, KeyCode.LeftArrow, "top-left"), (KeyCode.S, KeyCode.DownArrow, "left"), (KeyCode.D, KeyCode.RightArrow, "centre") };
        foreach ((KeyCode first, KeyCode second, string tile) in moves)
        {
            string before = Scenes.cursors[1].pathCurrent.gameObject.name;
            Hold (1, first);
            Assert.Equal ((tile, before), (Scenes.cursors[0].pathCurrent.gameObject.name, Scenes.cursors[1].pathCurrent.gameObject.name));
            Hold (1, second);
            Assert.Equal (tile, Scenes.cursors[1].pathCurrent.gameObject.name);
        }
        GearMain cursor = Scenes.cursors[0];
        Hold (1, KeyCode.W);
        Run (60);
        // W on the top row shakes the cursor off its tile without changing the tile; a second
        // later it is back within 0.01.
        Assert.True (Shaken (cursor, KeyCode.W));
        Assert.Equal ("top", cursor.pathCurrent.gameObject.name);
        Run (60);
        Assert.True (Distance (cursor.transform.position, cursor.pathCurrent.transform.position) < 0.01f);
    }

    /// <summary>Player 1's speed up the screen once the command has been held for 2.5 s.</summary>
    static float Speed (int command)
    {
        Command (0, command, 150);
        float y = P1.transform.position.y;
        Command (0, command, 1);
        return (P1.transform.position.y - y) * 60;
    }

    [Fact]
    public void HeldCommandsDriveTurnAndReverseUpToTheSpeedCap ()
    {
        Load (Scenes.Match);
        // The spinner level is switched off so its spikes cannot reach the vehicle; the pillars at
        // x = ±3 are off its path.
        Scenes.levels.groupLevel[1].SetActive (false);
        // Command 3 (forward fast) tops out near 2.5 units a second, and the slow commands 2 and 4
        // near half that.
        Assert.InRange (Speed (3), 2.5f, 2.61f);
        Assert.True (P1.audioSourceEngineLoop.isPlaying);
        // After half a second without input, the vehicle has stopped and its engine sound is off.
        Run (30);
        float y = P1.transform.position.y;
        Run (1);
        Assert.Equal (y, P1.transform.position.y);
        Assert.False (P1.audioSourceEngineLoop.isPlaying);
        Assert.InRange (Speed (5), -2.61f, -2.5f);
        Run (30);
        Assert.InRange (Speed (2), 1.25f, 1.31f);
        Run (30);
        Assert.InRange (Speed (4), -1.31f, -1.25f);
        // Turning left for 90 frames points up along -x, a 90 degree turn. Turning right for 45
        // frames then leaves it at 45 degrees, with up.x = -0.707.
        Command (0, 0, 90);
        Assert.Equal (-1, P1.transform.up.x, 3);
        Command (0, 1, 45);
        Assert.Equal (-0.707f, P1.transform.up.x, 3);

        GearMain cursor = Scenes.cursors[0];
        // The tile with intFunction below 0 is the blank one. The action key there only shakes the
        // cursor, which is back on the tile within 30 frames.
        cursor.pathCurrent = Scenes.tiles[0].First (t => t.intFunction < 0);
        Run (60);
        Assert.True (Shaken (cursor, KeyCode.Space));
        Hold (30, KeyCode.Space);
        Assert.True (Distance (cursor.transform.position, cursor.pathCurrent.transform.position) < 0.1f);
    }

    [Fact]
    public void RocketHitsTheOtherVehicleAndTheShieldShowsForASecond ()
    {
        Load (Scenes.Match);
        // Player 2 fires (command 6) from y = 4 facing down. The rocket starts 0.7 ahead at y =
        // 3.3, turned the same way as the vehicle.
        Assert.Contains ("shot", Output (() => Command (1, 6, 1)));
        Rocket rocket = Assert.Single (Object.FindObjectsOfType<Rocket> ());
        Assert.Equal (3.3f, rocket.transform.position.y, 3);
        Assert.Equal (P2.transform.rotation, rocket.transform.rotation);
        // At 6 units a second the rocket covers 0.1 a frame. It touches player 1 when the centres
        // are 0.5 apart, at y = -3.5, after 68 frames.
        Run (80);
        Assert.Equal ((4, 1), (P1.hitpointsCurrent, Explosions.Length));
        Assert.True (Distance (Explosions[0].position, P1.transform.position) < 0.6f);
        Assert.Empty (Object.FindObjectsOfType<Rocket> ());

        // The shield (command 7) is still up 56 frames later and gone 6 frames after that.
        Command (0, 7, 1);
        Run (55);
        Assert.True (P1.objectShield.activeSelf);
        Run (6);
        Assert.False (P1.objectShield.activeSelf);
    }

    [Fact]
    public void RocketDeflectsOnlyOffAShieldFacingWithin120DegreesAndExplodesOnAnythingElse ()
    {
        Load (Scenes.Match);
        // Player 1's rocket flies up at 0 degrees. Player 2, still at its start rotation of 180,
        // raises a shield 20 frames later and is hit anyway.
        Command (0, 6, 1);
        Run (20);
        Command (1, 7, 1);
        Run (60);
        Assert.Equal (4, P2.hitpointsCurrent);

        Load (Scenes.Match);
        // At 100 degrees the shield deflects the rocket, which then hits player 1: player 1 drops
        // to 4 and player 2 keeps 5.
        P2.transform.rotation = Quaternion.Euler (0, 0, 100);
        Command (0, 6, 1);
        Run (20);
        Command (1, 7, 1);
        Assert.Contains ("deflect", Output (() => Run (60)));
        Run (90);
        Assert.Equal ((5, 4), (P2.hitpointsCurrent, P1.hitpointsCurrent));

        Load (Scenes.Match);
        // Pillars on. Player 1 at (3, -2) fires straight up at the pillar at (3, 0); the rocket
        // reaches it about 7 frames later and explodes.
        Scenes.levels.groupLevel[0].SetActive (true);
        P1.transform.position = new Vector3 (3, -2);
        Command (0, 6, 1);
        Run (20);
        Assert.Single (Explosions);
        Assert.Empty (Object.FindObjectsOfType<Rocket> ());
    }

    [Fact]
    public void CooldownsRefuseASecondRocketOrShieldTooSoon ()
    {
        Load (Scenes.Match);
        // The second shot, one frame after the first, is refused.
        Command (0, 6, 1);
        Command (0, 6, 1);
        Assert.Single (Object.FindObjectsOfType<Rocket> ());
        // Two seconds later a shot is accepted again, and the single rocket found is the new one.
        Run (120);
        Command (0, 6, 1);
        Assert.Single (Object.FindObjectsOfType<Rocket> ());

        // A second shield is refused 1.5 s after the first and accepted about 6.5 s after it.
        Command (1, 7, 1);
        Run (90);
        Command (1, 7, 1);
        Assert.False (P2.objectShield.activeSelf);
        Run (300);
        Command (1, 7, 1);
        Assert.True (P2.objectShield.activeSelf);
    }

    [Fact]
    public void SpikesHitOnEachEntrySpinnersTurnAndEndSpikesCloseIn ()
    {
        Load (Scenes.Match);
        Scenes.levels.groupLevel[0].SetActive (false);
        Scenes.levels.groupLevel[1].SetActive (true);
        // In 30 frames the spike turns 60 degrees about the origin, which is 120 degrees a second.
        Spike spike = Object.FindObjectsOfType<Spike> ()[0];
        Vector3 start = spike.transform.position;
        Run (30);
        Assert.True (Distance (Quaternion.Euler (0, 0, 60) * start, spike.transform.position) < 0.01f);

        // Entering the spike costs one hitpoint and leaves an explosion near the vehicle.
        P1.transform.position = spike.transform.position;
        Run (3);
        Assert.Equal ((4, 1), (P1.hitpointsCurrent, Explosions.Length));
        Assert.True (Distance (Explosions[0].position, P1.transform.position) < 0.7f);
        // Stepping off for a frame and back counts as a new entry, so the spike hits again.
        P1.transform.position = new Vector3 (0, -4);
        Run (1);
        P1.transform.position = spike.transform.position;
        Run (1);
        Assert.Equal (3, P1.hitpointsCurrent);

        P1.transform.position = new Vector3 (0, -4);
        // The end ring closes in from radius 8 and has stopped at 3 after 700 frames.
        Scenes.timer.objectEndTime.SetActive (true);
        Run (700);
        Assert.All (Scenes.timer.objectEndTime.GetComponentsInChildren<Spike> (), s => Assert.InRange (s.transform.localPosition.magnitude, 2.98f, 3f));
    }

    [Fact]
    public void HitsLowerAndFlashTheGaugeAndAtZeroTheVehicleDarkensAndIgnoresAll ()
    {
        Load (Scenes.Match);
        Color initial = P1.imageHitpointGauge.color;
        // A hit flips the gauge's green from 0.8 to 0.2, which fades back within a second, and
        // leaves the gauge filled to 4 of 5.
        P1.TakeDamage ();
        Assert.Equal (1 - initial.g, P1.imageHitpointGauge.color.g, 3);
        Run (60);
        Assert.Equal (0.8f, P1.imageHitpointGauge.fillAmount, 3);
        Assert.Equal (initial.g, P1.imageHitpointGauge.color.g, 2);
        for (int i = 0; i < 4; i++)
            P1.TakeDamage ();
        Assert.All (P1.GetComponentsInChildren<SpriteRenderer> (), r => Assert.Equal (0.2f, r.color.g, 3));

        Vector3 position = P1.transform.position;
        Quaternion rotation = P1.transform.rotation;
        // At zero hitpoints, all eight commands held for 30 frames each change nothing.
        for (int command = 0; command < 8; command++)
            Command (0, command, 30);
        Assert.Equal ((position, rotation), (P1.transform.position, P1.transform.rotation));
        Assert.False (P1.objectShield.activeSelf);
        Assert.Empty (Object.FindObjectsOfType<Rocket> ());

        // With the spinner on and the vehicle moved onto a spike, there is no hit below zero and
        // no explosion.
        Scenes.levels.groupLevel[1].SetActive (true);
        P1.transform.position = Object.FindObjectsOfType<Spike> ()[0].transform.position;
        Run (1);
        Assert.Equal ((0, 0), (P1.hitpointsCurrent, Explosions.Length));
    }

    [Fact]
    public void TimerCountsDownFlashesUnder15AndEndsInClosingSpikes ()
    {
        Load (Scenes.Match);
        Assert.Equal ("60", Scenes.timer.textTimer.text);
        Assert.False (Scenes.timer.objectEndTime.activeSelf);
        // 45.5 s pass, leaving 14.5, which is shown rounded up as 15. The next 12 frames show both
        // colours.
        Run (45 * 60 + 30);
        Assert.Equal ("15", Scenes.timer.textTimer.text);
        var colours = Enumerable.Range (0, 12).Select (_ => { Run (1); return Scenes.timer.textTimer.color.r; }).Distinct ();
        Assert.Equal (new[] { 0f, 1f }, colours.OrderBy (r => r));
        // Running 15 s more goes past zero: the timer stops at 0 and the end spikes come in.
        Run (15 * 60);
        Assert.Equal (("0", 0f), (Scenes.timer.textTimer.text, Scenes.timer.timer));
        Assert.True (Scenes.timer.objectEndTime.activeSelf);
    }

    /// <summary>
    /// The loser takes five hits. If other is given, it takes five hits 30 frames later, which
    /// still counts as a draw. The 240 frames let the result appear.
    /// </summary>
    static void Win (PlayerVehicle loser, PlayerVehicle other = null)
    {
        for (int i = 0; i < 5; i++)
            loser.TakeDamage ();
        Run (30);
        for (int i = 0; other != null && i < 5; i++)
            other.TakeDamage ();
        Run (240);
    }

    [Fact]
    public void ResultNamesTheWinnerOrADrawAndRestartKeepsTheTally ()
    {
        // Loading the title first zeroes the tally.
        Load (Scenes.Title);
        Load (Scenes.Match);
        P2.TakeDamage ();
        Win (P2);
        Assert.Equal (("PLAYER 1 WINS!", "1 : 0", 1f), (Scenes.result.textResultHeader.text, Scenes.result.textResultScore.text, Time.timeScale));
        Assert.True (Scenes.result.imageResultWindow.gameObject.activeSelf);
        Assert.Equal (new Color (0, 0, 0, 0.8f), Scenes.result.imageResultWindow.color);

        // Restart rebuilds the match with full hitpoints and keeps the tally.
        Scenes.result.MatchRestart ();
        Run (2);
        Assert.Equal (5, P2.hitpointsCurrent);
        Win (P1);
        Assert.Equal (("PLAYER 2 WINS!", "1 : 1"), (Scenes.result.textResultHeader.text, Scenes.result.textResultScore.text));

        // A plain match load also keeps the tally, and a draw scores for neither player.
        Load (Scenes.Match);
        Win (P1, P2);
        Assert.Equal (("DRAW!", "1 : 1"), (Scenes.result.textResultHeader.text, Scenes.result.textResultScore.text));
        Scenes.result.MatchEnd ();
        Run (1);
        Assert.Equal (Scenes.Title, SceneManager.GetActiveScene ().name);
    }

    [Fact]
    public void HoldingEscapeOverTwoSecondsLeavesForTheTitle ()
    {
        Load (Scenes.Match);
        // 110 frames is under two seconds. The frame between the holds lets the release be seen,
        // so the two holds do not add up.
        Hold (110, KeyCode.Escape);
        Run (1);
        Hold (110, KeyCode.Escape);
        Run (1);
        Assert.Equal (Scenes.Match, SceneManager.GetActiveScene ().name);
        // 125 frames, just over two seconds, leaves the match. The title is active at once,
        // because the load is built at the end of the frame.
        Hold (125, KeyCode.Escape);
        Assert.Equal (Scenes.Title, SceneManager.GetActiveScene ().name);
    }
}
