/*
 * Holds an event's id, timestamp and description as strings, each defaulting to empty.
 */
namespace UmengGameAnalyticsSDK
{
    public class EventInfo
    {
        public string eventId = "";

        public string timestamp = "";

        public string eventDes = "";
    }
}
