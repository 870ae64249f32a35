// Stand-in for the Anti-Cheat Toolkit's detectors. ObscuredCheatingDetector calls its callback when
// ObscuredPrefs finds a stored value altered outside the game; InjectionDetector finds nothing here.
using System;

namespace CodeStage.AntiCheat.Detectors
{
    public static class ObscuredCheatingDetector
    {
        static Action callback;

        public static bool IsRunning { get { return callback != null; } }

        public static void StartDetection(Action callback)
        {
            ObscuredCheatingDetector.callback = callback;
        }

        public static void StopDetection()
        {
            callback = null;
        }

        public static void Dispose()
        {
            callback = null;
        }

        internal static void Report()
        {
            callback?.Invoke();
        }
    }

    public static class InjectionDetector
    {
        static Action<string> callback;

        public static void StartDetection(Action<string> callback)
        {
            InjectionDetector.callback = callback;
        }

        public static void Dispose()
        {
            callback = null;
        }
    }
}
