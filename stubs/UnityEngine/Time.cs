/*
 * Stand-in for the engine's Time: game time advances by the frame step the host gives EngineHost.RunFrame.
 */
namespace UnityEngine
{
    public static class Time
    {
        internal static double _time; // kept in double so long runs do not drift

        public static float deltaTime { get; private set; }

        internal static void Advance(float step)
        {
            deltaTime = step;
            _time += step;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            _time = 0;
        }
    }
}
