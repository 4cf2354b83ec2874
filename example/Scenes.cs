// The game's two scenes, built in code from the real classes, with their fields wired as a scene
// file would wire them. Sprites and clips are blank placeholders.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene in code and keeps references that the host and the tests read. Each build
/// overwrites these fields, and objects of an earlier scene stay reachable through them after that
/// scene is cleared.
/// </summary>
public static class Scenes
{
    public const string Title = "title", Match = "match";
    /// <summary>
    /// Index i is row i / 3 and column i % 3 of a board.
    /// </summary>
    public static readonly string[] TileNames = { "top-left", "top", "top-right", "left", "centre", "right", "bottom-left", "bottom", "bottom-right" };

    public static TitleScreen title;
    public static GameObject help;
    public static PlayerVehicle[] vehicles;
    public static GearMain[] cursors;
    public static GearPath[][] tiles;
    public static LevelRandomizer levels;
    public static LevelTimer timer;
    public static ResultMultiplayer result;

    /// <summary>
    /// Must run before any scene is loaded, because the engine looks the builder up by name at load
    /// time. Registering again just replaces the entries.
    /// </summary>
    public static void Register ()
    {
        Engine.Register (Title, BuildTitle);
        Engine.Register (Match, BuildMatch);
    }

    /// <summary>
    /// The parent is set while the object is still at the origin. Setting localPosition afterwards
    /// makes x and y relative to the parent.
    /// </summary>
    static T Add<T> (string name, GameObject parent = null, float x = 0, float y = 0) where T : Component, new ()
    {
        var go = new GameObject (name);
        go.transform.parent = parent?.transform;
        go.transform.localPosition = new Vector3 (x, y);
        return go.AddComponent<T> ();
    }

    static AudioClip Clip (string name) => new AudioClip { name = name };

    /// <summary>
    /// A trigger on either side of a pair makes the engine send OnTriggerEnter2D instead of
    /// OnCollisionEnter2D.
    /// </summary>
    static void Collider (Component owner, float radius, bool isTrigger = false)
    {
        CircleCollider2D circle = owner.gameObject.AddComponent<CircleCollider2D> ();
        circle.radius = radius;
        circle.isTrigger = isTrigger;
    }

    /// <summary>A spike whose down axis points at its parent's origin.</summary>
    static void AddSpike (GameObject parent, GameObject explosion, float radius, float degrees)
    {
        float angle = degrees * System.MathF.PI / 180;
        // The spike is placed at the given radius in the direction given by degrees,
        // counterclockwise from the parent's x axis.
        Spike spike = Add<Spike> ("Spike", parent, radius * System.MathF.Cos (angle), radius * System.MathF.Sin (angle));
        // Turning by degrees - 90 points the spike's up outward. At 0 degrees it stands at
        // (radius, 0) with up (1, 0), so its down axis faces the centre.
        spike.transform.localRotation = Quaternion.Euler (0, 0, degrees - 90);
        spike.objectParticleDetonate = explosion;
        Collider (spike, 0.3f, true);
    }

    static void BuildTitle ()
    {
        title = Add<TitleScreen> ("Title");
        title.audioSourceEffect = title.gameObject.AddComponent<AudioSource> ();
        title.clipButtonPress = Clip ("button press");
        title.clipEasterEgg = Clip ("easter egg");
        title.easterEggShake = Add<Animator> ("Logo");
        // A root object, hidden until the title toggles it.
        help = new GameObject ("Help panel");
        help.SetActive (false);
    }

    static void BuildMatch ()
    {
        var prefabs = new GameObject ("Prefabs");
        // Kept inactive, so the templates below get no frames and no contacts. Copies go to the
        // root with their own active flag, so they are live.
        prefabs.SetActive (false);
        GameObject explosion = Add<SpriteRenderer> ("Explosion", prefabs).gameObject;
        Rocket rocket = Add<Rocket> ("Rocket", prefabs);
        rocket.moveSpeed = 6;
        rocket.objectParticleDetonate = explosion;
        rocket.audioSourceEffect = rocket.gameObject.AddComponent<AudioSource> ();
        rocket.clipDeflect = Clip ("deflect");
        Collider (rocket, 0.1f);

        vehicles = new PlayerVehicle[2];
        cursors = new GearMain[2];
        tiles = new GearPath[2][];
        for (int p = 0; p < 2; p++)
        {
            // Player 1 starts at (0, -4) facing up and player 2 at (0, 4) turned 180 degrees, so
            // the two face each other.
            PlayerVehicle vehicle = vehicles[p] = Add<PlayerVehicle> ("Player " + (p + 1), null, 0, p == 0 ? -4 : 4);
            vehicle.transform.rotation = Quaternion.Euler (0, 0, 180 * p);
            vehicle.gameObject.tag = "player";
            Collider (vehicle, 0.4f);
            vehicle.objectRocketPrefab = rocket.gameObject;
            vehicle.imageHitpointGauge = Add<Image> ("Gauge " + (p + 1));
            vehicle.imageHitpointGauge.color = new Color (0.2f, 0.8f, 0.2f);
            vehicle.objectShield = Add<SpriteRenderer> ("Shield", vehicle.gameObject).gameObject;
            vehicle.objectShield.SetActive (false);
            vehicle.audioSourceEngineLoop = Add<AudioSource> ("Engine " + (p + 1), vehicle.gameObject);
            vehicle.audioSourceEffect = vehicle.gameObject.AddComponent<AudioSource> ();
            vehicle.clipShoot = Clip ("shot");
            vehicle.clipItem = Clip ("item");
            Add<SpriteRenderer> ("Body", vehicle.gameObject);

            GearStartup board = Add<GearStartup> ("Board " + (p + 1), null, p == 0 ? -300 : 300);
            // One icon per command index 0 to 7; the tests expect each tile's icon to be named
            // after its intFunction.
            board.spriteGearFunction = new Sprite[8];
            for (int i = 0; i < 8; i++)
                board.spriteGearFunction[i] = new Sprite { name = "icon " + i };
            board.listPathWithRandomizedFunctions = new List<GearPath> ();
            GearPath[] row = tiles[p] = new GearPath[9];
            for (int i = 0; i < 9; i++)
            {
                // x is -100, 0, 100 by column and y is 100, 0, -100 by row, so i = 5 ("right")
                // lands at (100, 0).
                GearPath tile = row[i] = Add<GearPath> (TileNames[i], board.gameObject, i % 3 * 100 - 100, 100 - i / 3 * 100);
                tile.imageFunctionIcon = Add<Image> ("Icon", tile.gameObject);
                board.listPathWithRandomizedFunctions.Add (tile);
                // Only the right and down links are wired here. The match test expects every link
                // to have its reverse once the scene is running.
                if (i % 3 > 0)
                    row[i - 1].pathR = tile;
                if (i >= 3)
                    row[i - 3].pathD = tile;
            }

            GearMain cursor = cursors[p] = Add<GearMain> ("Cursor " + (p + 1));
            cursor.playerVehicle = vehicle;
            cursor.intPlayerNumber = p;
            // Cursors start on the centre tile, index 4, which has a neighbour on each side.
            cursor.pathCurrent = row[4];
            cursor.transform.position = row[4].transform.position;
        }

        levels = Add<LevelRandomizer> ("Levels");
        var pillars = new GameObject ("Level with pillars");
        // Two solid pillars of radius 0.5 at x = -3 and x = 3, clear of the x = 0 line the
        // vehicles start on.
        foreach (float x in new[] { -3f, 3f })
            Collider (Add<SpriteRenderer> ("Pillar", pillars, x, 0), 0.5f);
        var spinnerLevel = new GameObject ("Level with a spinner");
        Spinner spinner = Add<Spinner> ("Spinner", spinnerLevel);
        // Two spikes on opposite sides of the spinner, each 2.5 from its centre.
        AddSpike (spinner.gameObject, explosion, 2.5f, 0);
        AddSpike (spinner.gameObject, explosion, 2.5f, 180);
        // The tests rely on this order: index 0 is the pillars and index 1 the spinner.
        levels.groupLevel = new List<GameObject> { pillars, spinnerLevel };

        timer = Add<LevelTimer> ("Timer");
        timer.textTimer = Add<Text> ("Timer text");
        timer.objectEndTime = new GameObject ("End of time");
        // A ring of eight spikes, 45 degrees apart at radius 8, each pointing at the ring's
        // centre.
        for (int i = 0; i < 8; i++)
            AddSpike (timer.objectEndTime, explosion, 8, i * 45);

        result = Add<ResultMultiplayer> ("Result");
        // Uses the same array as vehicles, so the result reads the same two vehicles.
        result.arrayVehicle = vehicles;
        result.imageResultWindow = Add<Image> ("Result window");
        // Starts fully transparent; the tests see alpha 0.8 once a result is shown.
        result.imageResultWindow.color = new Color (0, 0, 0, 0);
        result.textResultHeader = Add<Text> ("Header", result.imageResultWindow.gameObject);
        result.textResultScore = Add<Text> ("Score", result.imageResultWindow.gameObject);
    }
}
