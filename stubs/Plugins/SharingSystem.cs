// Stand-in for the screenshot-sharing plug-in: the screenshot is a blank texture of the screen's size.
using System;
using UnityEngine;

namespace AppAdvisory.SharingSystem
{
    public static class VSSHARE
    {
        public static event Action<Texture2D> OnScreenshotTaken;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => EngineHost.Resetting += () => OnScreenshotTaken = null;

        public static void DOTakeScreenShot() => OnScreenshotTaken?.Invoke(new Texture2D(Screen.width, Screen.height));

        public static void DOOpenScreenshotButton() => Console.WriteLine("[share] screenshot share button shown");
    }
}
