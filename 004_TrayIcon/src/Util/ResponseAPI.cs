/*
 * Holds the envelope of an API reply read by Newtonsoft.Json: date, status, message and message
 * key as strings, with Result left untyped as whatever Newtonsoft.Json builds for an object
 * property.
 */
using Newtonsoft.Json;
using System;

namespace TrayIcon.Util
{
    public class ResponseAPI
    {
        [JsonProperty("DateTime")]
        public string DateTime { get; private set; }

        [JsonProperty("Status")]
        public string Status { get; private set; }

        [JsonProperty("Msg")]
        public string Msg { get; private set; }

        [JsonProperty("MsgKey")]
        public string MsgKey { get; private set; }

        [JsonProperty("Result")]
        public object Result { get; private set; }
    }
}
