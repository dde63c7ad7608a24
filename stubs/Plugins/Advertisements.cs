// Stand-in for the ad service SDK: ads are always "shown" at once with a result a host or test can set.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool initialized = true, ready = true;
        public static ShowResult result = ShowResult.Finished;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => EngineHost.Resetting += () =>
        {
            initialized = ready = true;
            result = ShowResult.Finished;
        };

        public static bool isInitialized => initialized;

        public static bool IsReady(string placementId = null) => ready;

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine($"[ads] rewarded video shown: {result}");
            options?.resultCallback?.Invoke(result);
        }
    }
}
