// A stand-in for the Unity engine: its value types and small helpers, only the members the game's
// scripts call.
using System;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3 (float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 up => new Vector3 (0, 1);
    public static Vector3 down => new Vector3 (0, -1);
    public static Vector3 forward => new Vector3 (0, 0, 1);

    public float magnitude => MathF.Sqrt (x * x + y * y + z * z);

    public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator * (Vector3 a, float f) => new Vector3 (a.x * f, a.y * f, a.z * f);

    public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp (t, 0, 1);

    /// <summary>
    /// Unity's Vector3 text also shows z; this stub prints only x and y, each to two decimals.
    /// </summary>
    public override string ToString () => $"({x:0.00}, {y:0.00})";
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion (0, 0, 0, 1);

    static Quaternion Axis (float degrees, float ax, float ay, float az)
    {
        float half = degrees * MathF.PI / 360, s = MathF.Sin (half);
        return new Quaternion (ax * s, ay * s, az * s, MathF.Cos (half));
    }

    /// <summary>Rotates about z, then x, then y, as Unity does.</summary>
    public static Quaternion Euler (float x, float y, float z) => Axis (y, 0, 1, 0) * Axis (x, 1, 0, 0) * Axis (z, 0, 0, 1);
    public static Quaternion Euler (Vector3 e) => Euler (e.x, e.y, e.z);

    public static float Dot (Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

    internal Quaternion inverse => new Quaternion (-x, -y, -z, w);

    public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator * (Quaternion q, Vector3 v)
    {
        Quaternion r = q * new Quaternion (v.x, v.y, v.z, 0) * q.inverse;
        return new Vector3 (r.x, r.y, r.z);
    }
}

public struct Color
{
    public float r, g, b, a;

    public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color white => new Color (1, 1, 1);
    public static Color black => new Color (0, 0, 0);

    public static Color Lerp (Color from, Color to, float t)
    {
        t = Math.Clamp (t, 0, 1);
        return new Color (from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
    }
}

public static class Mathf
{
    public static float Abs (float f) => Math.Abs (f);
    public static int CeilToInt (float f) => (int)Math.Ceiling (f);
}

public static class Random
{
    static readonly System.Random random = new System.Random ();

    /// <summary>An int from min up to max, max excluded.</summary>
    public static int Range (int min, int max) => random.Next (min, max);
}

public static class Debug
{
    public static void Log (object message) => Console.WriteLine (message);
}

[AttributeUsage (AttributeTargets.Field)]
public class HideInInspector : Attribute { }
