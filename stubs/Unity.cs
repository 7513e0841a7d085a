// Stand-in for the parts of UnityEngine that the mod calls.
using System;

namespace UnityEngine;

public class MonoBehaviour { }

public static class Random
{
    static readonly System.Random random = new();

    public static int Range(int min, int max) => random.Next(min, max);

    /// <summary>
    /// Always below 1 here; Unity's Random.value can also give 1.
    /// </summary>
    public static float value => (float)random.NextDouble();
}

public static class Mathf
{
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Max(0f, Math.Min(1f, t));
}

public struct Color(float r, float g, float b)
{
    public float r = r, g = g, b = b;
}

public struct Vector2(float x, float y)
{
    public float x = x, y = y;
}
