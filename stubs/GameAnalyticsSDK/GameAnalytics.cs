// Stand-in for the GameAnalytics SDK: sends nothing, records the events it is given (the GA* enums are in src).
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public class DesignEvent { public string eventName; public float value; public override string ToString() { return eventName + " " + value; } }

        public static bool Initialized { get; private set; }
        public static readonly List<DesignEvent> DesignEvents = new List<DesignEvent>();

        public static void Initialize() { Initialized = true; }
        public static void NewDesignEvent(string eventName, float eventValue) { DesignEvents.Add(new DesignEvent { eventName = eventName, value = eventValue }); }
    }
}
