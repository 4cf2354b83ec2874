// The start: does the engine's part and no more. It registers the scenes, loads the title, then
// reads lines from standard input: keys held together and a number of frames ("Space 30",
// "wait 120"), or "click NAME" for a UI button. After each line it prints what a player would see.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Indexed by a tile's intFunction; Command turns any index outside 0 to 7 into "none".
string[] commands = { "turn left", "turn right", "forward slow", "forward fast", "reverse slow", "reverse fast", "fire rocket", "shield" };
// Explosions already printed: Show reports an explosion object only the first time its Add
// succeeds.
var explosions = new HashSet<GameObject> ();
// Holds the tiles array whose boards were printed last. BuildMatch makes a new array each time, so
// the boards print once for each match built.
object boardsShown = null;

Scenes.Register ();
SceneManager.LoadScene (Scenes.Title);
// Loads wait until the end of a frame. The first frame only builds the title, at its end, and the
// second runs its behaviours' Awake, Start and Update.
Run (2);
Show ();
string line;
// The loop ends at end of input or once Application.Quit has set Engine.quit.
while (!Engine.quit && (line = Console.ReadLine ()) != null)
{
    // "Space  30" gives ["Space", "30"]. A blank line gives no words and is skipped without
    // printing.
    string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    if (words[0] == "click")
        Click (words.Length > 1 ? words[1] : "");
    else
        Hold (words);
    Show ();
}

void Run (int frames)
{
    for (int i = 0; i < frames && !Engine.quit; i++)
        Engine.Frame ();
}

void Hold (string[] words)
{
    int frames = 1;
    // A trailing number is the frame count and is cut off, so "Space 30" holds Space for 30
    // frames. A single word keeps frames at 1, so "30" alone is read as a key.
    if (words.Length > 1 && int.TryParse (words[^1], out frames))
        words = words[..^1];
    var keys = new List<KeyCode> ();
    // "wait" is dropped, so "wait 120" runs 120 frames with nothing held.
    foreach (string word in words.Where (w => w != "wait"))
    {
        // IsDefined is needed because Enum.TryParse also accepts digits, which give KeyCode values
        // with no key behind them.
        if (!Enum.TryParse (word, true, out KeyCode key) || !Enum.IsDefined (key))
        {
            Console.WriteLine ($"unknown key {word}");
            // One unknown word cancels the whole line: nothing is pressed and no frame runs.
            return;
        }
        keys.Add (key);
    }
    // All keys go down before the first frame, so they are held together. GetKeyDown is true for
    // them only in that first frame.
    keys.ForEach (Engine.Press);
    Run (frames);
    keys.ForEach (Engine.Release);
}

// What a UI button does; a click lasts two frames, so a scene it loads has started.
void Click (string button)
{
    // The short-circuit keeps Scenes.result from being read on the title, since that field is set
    // only once a match is built.
    bool onTitle = SceneManager.GetActiveScene ().name == Scenes.Title;
    bool onResult = !onTitle && Scenes.result.imageResultWindow.gameObject.activeSelf;
    // Only help and logo get the press sound here; the tests show that GoToScene and ExitGame play
    // it themselves.
    if (onTitle && (button == "help" || button == "logo"))
        Scenes.title.audioSourceEffect.PlayOneShot (Scenes.title.clipButtonPress);
    if (onTitle && button == "play")
        Scenes.title.GoToScene (Scenes.Match);
    else if (onTitle && button == "help")
        Scenes.title.ToggleObjectActivity (Scenes.help);
    else if (onTitle && button == "logo")
        Scenes.title.EasterEgg ();
    else if (onTitle && button == "exit")
        Scenes.title.ExitGame ();
    else if (onResult && button == "restart")
        Scenes.result.MatchRestart ();
    else if (onResult && button == "title")
        Scenes.result.MatchEnd ();
    else
    {
        Console.WriteLine ($"no button {button} here");
        return;
    }
    // The first frame builds a requested scene at its end, and the second lets its behaviours
    // start.
    Run (2);
}

void Show ()
{
    string scene = SceneManager.GetActiveScene ().name;
    Console.WriteLine ($"[{scene}]");
    if (scene == Scenes.Title)
    {
        Console.WriteLine ($"buttons: play, help, logo, exit; help panel {(Scenes.help.activeSelf ? "shown" : "hidden")}");
        return;
    }
    // This is a reference comparison. It is true after each new match and never on the title,
    // which returns above.
    if (boardsShown != Scenes.tiles)
    {
        boardsShown = Scenes.tiles;
        for (int p = 0; p < 2; p++)
        {
            Console.WriteLine ($"board of player {p + 1}:");
            for (int r = 0; r < 3; r++)
                Console.WriteLine ("  " + string.Join (" | ", Scenes.tiles[p].Skip (r * 3).Take (3).Select (t => Command (t.intFunction).PadRight (12))));
        }
    }
    for (int p = 0; p < 2; p++)
    {
        PlayerVehicle vehicle = Scenes.vehicles[p];
        GearPath tile = Scenes.cursors[p].pathCurrent;
        Vector3 up = vehicle.transform.up;
        // Gives degrees counterclockwise from screen up. Up (0, 1) gives 0, up (-1, 0) gives 90,
        // and player 2's start (0, -1) gives 180. Adding 360 before % 360 brings negative angles
        // into 0 to 360.
        float heading = (MathF.Atan2 (-up.x, up.y) * 180 / MathF.PI + 360) % 360;
        Console.WriteLine ($"player {p + 1}: cursor on {tile.gameObject.name} ({Command (tile.intFunction)}), vehicle at {vehicle.transform.position} heading {heading:0} deg, " +
            $"hitpoints {vehicle.hitpointsCurrent}/{vehicle.hitpointsMaximum}, shield {(vehicle.objectShield.activeSelf ? "up" : "down")}");
    }
    foreach (Rocket rocket in UnityEngine.Object.FindObjectsOfType<Rocket> ())
        Console.WriteLine ($"rocket at {rocket.transform.position}");
    // The Explosion prefab sits under the inactive Prefabs object, so only copies are found. Add
    // filters out the ones already printed.
    foreach (GameObject boom in UnityEngine.Object.FindObjectsOfType<SpriteRenderer> ().Select (r => r.gameObject).Where (o => o.name == "Explosion" && explosions.Add (o)))
        Console.WriteLine ($"explosion at {boom.transform.position}");
    // The red channel tells the two colours apart; Text starts black.
    Console.WriteLine ($"timer: {Scenes.timer.textTimer.text} in {(Scenes.timer.textTimer.color.r > 0.5f ? "white" : "black")}{(Scenes.timer.objectEndTime.activeSelf ? ", time is up: the spikes close in" : "")}");
    if (Scenes.result.imageResultWindow.gameObject.activeSelf)
        Console.WriteLine ($"{Scenes.result.textResultHeader.text} {Scenes.result.textResultScore.text} (buttons: restart, title)");
}

string Command (int function) => function >= 0 && function < commands.Length ? commands[function] : "none";
