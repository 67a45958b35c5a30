/*
 * Returns a library license ticket for an online key, using a cached copy from the ticket store
 * when it is still usable and otherwise posting the key to the ticket service and caching the
 * parsed reply. ResolveTicket chooses between the cache and the network, RequestTicket maps the
 * XML reply onto a ticket, and RequestXml performs the POST and turns transport, XML and service
 * errors into LicenseException.
 */
using System;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using CynoNor.Licensing;
using CynoNor.Licensing.Task;

#nullable enable

/// <summary>
/// Gets an online license ticket and caches it in the ticket store
/// </summary>
internal class TicketResolver
{
    private LicensingParameters _parameters;
    private readonly ITicketStore _store;

    public TicketResolver(LicensingParameters parameters)
    {
        _parameters = parameters;
        // The store location comes from TicketsPath as given.
        _store = new TicketStore(_parameters.TicketsPath);
    }

    public LibraryLicenseTicket ResolveTicket(string key, bool force = false)
    {
        LibraryLicenseTicket? ticket = null;

        // Any error while reading the store is treated as having no cached ticket.
        if (!force)
        {
            try
            {
                ticket = _store.GetTicket(key);
            }
            catch
            {
            }
        }

        if (ticket != null)
        {
            // Before ValidUntil, the cached ticket is returned without contacting the service.
            if (ticket.ValidUntil > _parameters.Now)
            {
                // Not Expired
                return ticket;
            }

            // Between ValidUntil and BuildExpiresAt, a failed request falls back to the old
            // ticket; past BuildExpiresAt, or when ValidUntil equals Now exactly, the request
            // below has no fallback and its errors propagate.
            if (ticket.BuildExpiresAt > _parameters.Now && ticket.ValidUntil < _parameters.Now)
            {
                // Expired but inside of grace period
                // requery now, but fall back to the cached ticket
                try
                {
                    ticket = RequestTicket(key);
                }
                catch
                {
                }

                return ticket;
            }
        }

        return RequestTicket(key);
    }

    private LibraryLicenseTicket RequestTicket(string key)
    {
        const string acceptHeader = "application/xml";

        var xml = RequestXml(key, acceptHeader);

        // A missing element defaults to 0, the Unix epoch, so that ticket is already expired; a
        // non-numeric value makes long.Parse throw.
        var ticket = new LibraryLicenseTicket
        {
            Identifier = xml.Root?.Element("SdkKey")?.Value,
            Subject = xml.Root?.Element("RuntimeKey")?.Value,
            BuildExpiresAt = DateTimeOffset.FromUnixTimeSeconds(long.Parse(xml.Root?.Element("ExpiresAt")?.Value ?? "0")),
            ValidUntil = DateTimeOffset.FromUnixTimeSeconds(long.Parse(xml.Root?.Element("RequeryAt")?.Value ?? "0"))
        };

        // Saved under the same packed key that ResolveTicket later looks up.
        _store.SaveTicket(key, ticket);

        return ticket;
    }

    private XDocument RequestXml(string key, string acceptHeader)
    {
        try
        {
            var client = new WebClient();
            client.Headers["Accept"] = acceptHeader;
            var data = new System.Collections.Specialized.NameValueCollection
            {
                { "key", key },
            };

            // TrimEnd avoids a double slash when TicketUrl ends with '/' and ApiPath starts with
            // one.
            var response = client.UploadValues(
                _parameters.TicketUrl.TrimEnd('/') + _parameters.ApiPath,
                "POST",
                data);

            var s = Encoding.UTF8.GetString(response);

            var doc = XDocument.Parse(s);
            var message = doc.Root?.Element("ErrorMessage")?.Value;

            // An ErrorMessage element means the service refused the key, even though the HTTP call
            // itself succeeded.
            if (message != null)
            {
                throw new LicenseException(Strings.FormatTaskOnlineTicketPortalError(message));
            }

            return doc;
        }
        catch (WebException ex)
        {
            // Only transport and XML errors are wrapped here; the LicenseException thrown above
            // passes through unchanged.
            throw new LicenseException(Strings.FormatTaskOnlineTicketHttpError(ex.Status.ToString()), ex);
        }
        catch (XmlException ex)
        {
            throw new LicenseException(Strings.TaskOnlineTicketResponseInvalid, ex);
        }
    }
}
