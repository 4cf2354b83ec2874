// A stand-in for the Unity engine: assets, sound, animation, 2D colliders and UI, only the members
// the game's scripts call. Sound and animation are devices: each prints one line of what it plays.
using System;

namespace UnityEngine;

public class Sprite : Object { }

public class AudioClip : Object { }

public class SpriteRenderer : Component
{
    public Color color = Color.white;
}

public class AudioSource : Component
{
    public bool isPlaying { get; private set; }

    public void Play ()
    {
        isPlaying = true;
        Console.WriteLine ($"sound: {gameObject.name} starts");
    }

    public void Stop ()
    {
        isPlaying = false;
        Console.WriteLine ($"sound: {gameObject.name} stops");
    }

    public void PlayOneShot (AudioClip clip) => Console.WriteLine ($"sound: {clip.name}");
}

public class Animator : Component
{
    public void Play (string state) => Console.WriteLine ($"animation: {gameObject.name} plays {state}");
}

public class Collider2D : Component
{
    public bool isTrigger;
}

public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;
}

public class Collision2D
{
    public GameObject gameObject { get; internal set; }
}
