/*
 * Math helpers on long values (random, rounding to long, min/max/clamp) and the quadratic Bezier
 * curve used by the moving objects.
 */
using System;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Utils
{
    public static class MathA
    {
        private static readonly System.Random RandomGenerator = new System.Random();

        /// <summary>
        /// Random value from min to max, both included.
        /// </summary>
        public static long Random(long min, long max)
        {
            return RandomGenerator.NextInt64(min, max + 1);
        }

        public static long Ceil(double value)
        {
            return (long)Math.Ceiling(value);
        }

        public static long Floor(double value)
        {
            return (long)Math.Floor(value);
        }

        public static long Round(double value)
        {
            return (long)Math.Round(value);
        }

        public static long Min(long a, long b)
        {
            return a < b ? a : b;
        }

        public static long Max(long a, long b)
        {
            return a > b ? a : b;
        }

        public static long Clamp(long value, long min, long max)
        {
            return value < min ? min : value > max ? max : value;
        }

        /// <summary>
        /// Point at t (0 to 1) of the quadratic Bezier curve from p0 to p2 with control point p1.
        /// </summary>
        public static Vector2 Bezier(Vector2 p0, Vector2 p1, Vector2 p2, float t)
        {
            return Vector2.Lerp(Vector2.Lerp(p0, p1, t), Vector2.Lerp(p1, p2, t), t);
        }

        public static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            return Vector3.Lerp(Vector3.Lerp(p0, p1, t), Vector3.Lerp(p1, p2, t), t);
        }
    }
}
