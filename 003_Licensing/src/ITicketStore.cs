/*
 * Keeps app license tickets and library license tickets in two separate keyed collections, each
 * supporting lookup, listing, saving and removal by key.
 */
using System.Collections.Generic;

#nullable enable

internal interface ITicketStore
{
    AppLicenseTicket? GetLicense(string key);
    LibraryLicenseTicket? GetTicket(string key);
    IReadOnlyCollection<AppLicenseTicket> GetLicenses();
    IReadOnlyCollection<LibraryLicenseTicket> GetTickets();
    void SaveLicense(string key, AppLicenseTicket ticket);
    void SaveTicket(string key, LibraryLicenseTicket ticket);
    void RemoveLicense(string key);
    void RemoveTicket(string key);
}
