// Stands in for the Unity engine and is not Unity: the vector and maths types that the scripts call,
// written from their calls. Rotations are about z only, as a 2D game turns things.
namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero => new Vector2(0, 0);
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator *(float d, Vector2 a) => a * d;
    public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

    public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

    public override string ToString() => $"({x:F2}, {y:F2})";
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : new Vector3(0, 0, 0);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public static Vector3 Cross(Vector3 a, Vector3 b) =>
        new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        Vector3 toTarget = target - current;
        float distance = toTarget.magnitude;
        return distance <= maxDistanceDelta ? target : current + toTarget * (maxDistanceDelta / distance);
    }

    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion
{
    internal float angle; // degrees about z, anticlockwise

    public static Quaternion Euler(float x, float y, float z) => new Quaternion { angle = z };
    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

    public static Quaternion operator *(Quaternion a, Quaternion b) => Euler(0, 0, a.angle + b.angle);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        float radians = q.angle * Mathf.PI / 180;
        return new Vector3(v.x * Mathf.Cos(radians) - v.y * Mathf.Sin(radians), v.x * Mathf.Sin(radians) + v.y * Mathf.Cos(radians), v.z);
    }
}

public static class Mathf
{
    public const float PI = MathF.PI;
    public static float Sign(float f) => f >= 0 ? 1 : -1;
    public static float Abs(float f) => MathF.Abs(f);
    public static float Clamp(float value, float min, float max) => MathF.Max(min, MathF.Min(max, value));
    public static float Acos(float f) => MathF.Acos(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Sin(float f) => MathF.Sin(f);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
}

public static class Random
{
    private static readonly System.Random generator = new System.Random();
    /// <summary>
    /// NextDouble stays below 1, so max is never returned, while Unity's float Range can return it.
    /// </summary>
    public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
}

public struct Rect
{
    /// <summary>
    /// The arguments are dropped, so this Rect holds no position or size, unlike Unity's.
    /// </summary>
    public Rect(float x, float y, float width, float height) { }
}

public struct Color
{
    /// <summary>
    /// These are never assigned, so all four hold the same default value, whereas in Unity each is
    /// its own colour.
    /// </summary>
    public static Color white, red, green, cyan;
}
