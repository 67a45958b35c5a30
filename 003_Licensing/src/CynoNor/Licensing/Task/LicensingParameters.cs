/*
 * Settings shared by the licensing task and the ticket resolver; the task fills in a null ApiPath
 * or PubKey, and Now calls the replaceable clock each time it is read.
 */
using System;

#nullable enable

namespace CynoNor.Licensing.Task
{
    public record LicensingParameters
    {
        public LicensingParameters()
        {
            TicketUrl = "https://tickets.example";
            DateTimeProvider = () => DateTimeOffset.UtcNow;
        }

        public string? ApiPath { get; set; }
        public string? PubKey { get; set; }
        public string? TicketsPath { get; set; }
        public string? TicketUrl { get; set; }
        public Func<DateTimeOffset> DateTimeProvider { get; set; }
        public DateTimeOffset Now => DateTimeProvider();
    }
}
