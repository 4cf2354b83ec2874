// A stand-in for the Unity engine: scene loads, only the members the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name;
}

public static class SceneManager
{
    internal static readonly Dictionary<string, Action> builders = new ();
    internal static string active, pending;

    /// <summary>The load happens at the end of the frame.</summary>
    public static void LoadScene (string name) => pending = name;

    public static Scene GetActiveScene () => new Scene { name = active };
}
