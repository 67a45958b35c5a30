/*
 * Holds one notification record read from JSON by Newtonsoft.Json. Each property binds to the key
 * of the same name, and the private setters leave outside code able only to read the values.
 */
using Newtonsoft.Json;

namespace TrayIcon.Util
{
    public class NotificationItem
    {
        [JsonProperty("Timestamp")]
        public string Timestamp { get; private set; }

        [JsonProperty("Title")]
        public string Title { get; private set; }

        [JsonProperty("Description")]
        public string Description { get; private set; }

        [JsonProperty("Obs")]
        public string Obs { get; private set; }

        [JsonProperty("ID")]
        public int ID { get; private set; }

        [JsonProperty("Status")]
        public int Status { get; private set; }
    }
}
