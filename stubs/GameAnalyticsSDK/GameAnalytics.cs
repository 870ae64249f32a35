// Stand-in for the GameAnalytics SDK: keeps the events it was sent.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>The events sent, as "name" or "name=value".</summary>
        public static readonly List<string> Events = new List<string>();

        public static void Initialize() { IsInitialized = true; }
        public static void NewDesignEvent(string eventName) { Events.Add(eventName); }
        public static void NewDesignEvent(string eventName, float eventValue) { Events.Add(eventName + "=" + eventValue); }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Events.Add("business:" + itemId + ":" + amount + currency);
        }
    }
}
