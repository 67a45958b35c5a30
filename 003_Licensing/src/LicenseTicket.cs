/*
 * Holds two immutable ticket records, an app one with an extra Audience and a library one; strings
 * default to empty and null times mean the value is absent.
 */
using System;

class AppLicenseTicket
{
    public string Identifier { get; init; } = "";
    public string Subject { get; init; } = "";
    
    public string Audience { get; init; } = "";
    
    public DateTimeOffset? ValidUntil { get; init; }  
    public DateTimeOffset? BuildExpiresAt { get; init; }  
}

class LibraryLicenseTicket
{
    public string Identifier { get; init; } = "";
    public string Subject { get; init; } = "";
    public DateTimeOffset? ValidUntil { get; init; }  
    public DateTimeOffset? BuildExpiresAt { get; init; }  
}
