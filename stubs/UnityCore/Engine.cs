// Stand-in for the Unity engine's global services: Time, Random, Debug, Application, Screen, AudioListener, SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double t, fixedT, fixedAcc, levelLoad;
        internal static int frames;
        internal static bool inFixed;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Outside fixed steps this is always the fixed 1/60 s frame step, while Unity measures the
        /// real duration of the last frame.
        /// </summary>
        public static float deltaTime => inFixed ? fixedDeltaTime : EngineHost.FrameTime;
        public static float unscaledDeltaTime => deltaTime;
        public static float time => (float)(inFixed ? fixedT : t);
        public static float unscaledTime => time;
        public static float fixedTime => (float)fixedT;
        public static float timeSinceLevelLoad => (float)(t - levelLoad);
        /// <summary>
        /// This is simulated time that only advances with each step, whereas in Unity it is real
        /// elapsed time since startup.
        /// </summary>
        public static float realtimeSinceStartup => (float)t;
        public static int frameCount => frames;
        internal static void Reset() { t = fixedT = fixedAcc = levelLoad = 0; frames = 0; inFixed = false; fixedDeltaTime = 0.02f; }
    }

    public static class Random
    {
        static uint x, y, z, w;
        static Random() => InitState(Environment.TickCount);

        public static void InitState(int seed)
        {
            x = (uint)seed;
            y = x * 1812433253u + 1u;
            z = y * 1812433253u + 1u;
            w = z * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = x ^ (x << 11);
            x = y; y = z; z = w;
            return w = w ^ (w >> 19) ^ t ^ (t >> 8);
        }

        public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) return max + 1 + (int)(Next() % (uint)(min - max));
            return min + (int)(Next() % (uint)(max - min));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine("[log] " + message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.Error.WriteLine("[warning] " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message)
        {
            var s = message?.ToString() ?? "Null";
            EngineHost.ErrorLog.Add(s);
            Console.Error.WriteLine("[error] " + s);
        }
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception)
        {
            EngineHost.ErrorLog.Add($"{exception.GetType().Name}: {exception.Message}");
            Console.Error.WriteLine("[error] " + exception);
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always true here; Unity returns false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static string lastOpenedURL { get; set; }
        /// <summary>
        /// Records and prints the URL instead of opening it, as Unity does.
        /// </summary>
        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Console.WriteLine("Opening URL: " + url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable fixed sizes here; Unity's width and height are read-only and report the current
        /// window.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => EngineHost.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = EngineHost.ActiveScene };
    }
}
