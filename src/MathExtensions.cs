/*
 * Static helpers for 2D vector angles, z-clearing, Vector2/Vector3 conversion and long rounding
 * and comparison.
 */
using System;
using UnityEngine;

public static class MathExtensions
{
    public static float Angle2D(Vector3 a, Vector3 b)
    {
        // Angle of the direction from a to b, from VectorAngle2D.
        return VectorAngle2D(b - a);
    }

    public static long CeilToLong(double value)
    {
        // Rounds toward positive infinity before casting: 2.1 gives 3 and -2.1 gives -2.
        return (long)Math.Ceiling(value);
    }

    public static Vector3 ClearZ(Vector3 v)
    {
        v.z = 0;
        return v;
    }

    public static long Max(long value1, long value2)
    {
        return value1 >= value2 ? value1 : value2;
    }

    public static long Min(long value1, long value2)
    {
        return value1 >= value2 ? value2 : value1;
    }

    public static Vector2 ToVector2(Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    public static Vector3 ToVector3(Vector2 v)
    {
        return new Vector3(v.x, v.y);
    }

    /// <summary>
    /// Returns the angle in radians within [0, 2π). For example, (-1, 1) gives -π/4 + π = 3π/4 and
    /// (1, -1) gives -π/4 + 2π = 7π/4.
    /// </summary>
    public static float VectorAngle2D(Vector3 v)
    {
        float angle;
        // Atan alone only covers (-π/2, π/2), so the branches below move the result into the
        // correct quadrant. When x is 0, y/x becomes ±infinity, giving π/2 or, after adding 2π,
        // 3π/2.
        angle = Mathf.Atan(v.y / v.x);

        if (v.x < 0)
        {
            angle += Mathf.PI;
        }
        else
        {
            if (v.y < 0)
            {
                angle += 2 * Mathf.PI;
            }
        }
        return angle;
    }
}
