/*
 * Converts license tickets to and from a binary layout on a stream the caller owns. The layout is
 * an Int32 version of 1, then the strings in declaration order as length-prefixed UTF-8, then two
 * Int64 Unix-second timestamps using -1 for none. Each reader must take fields in the order its
 * writer emits them, because the layout has no field names. Neither reader nor writer is disposed,
 * so the stream stays open for the caller.
 */
using System;
using System.IO;
using CynoNor.Licensing;

static class TicketSerializer
{
    public static AppLicenseTicket ReadAppTicket(Stream stream)
    {
        var reader = new BinaryReader(stream);
        var version = reader.ReadInt32();
        // Both ticket kinds write version 1, so this check cannot tell an app ticket from a
        // library ticket.
        if (version != 1)
            throw new LicenseException(Strings.TicketVersionInvalid);
        var result = new AppLicenseTicket
        {
            Identifier = reader.ReadString(),
            Subject = reader.ReadString(),
            Audience = reader.ReadString(),
            ValidUntil = ReadTimestamp(reader),
            BuildExpiresAt = ReadTimestamp(reader)
        };
        return result;
    }
    
    public static void WriteAppTicket(AppLicenseTicket ticket, Stream stream)
    {
        var writer = new BinaryWriter(stream);
        writer.Write(1);
        writer.Write(ticket.Identifier ?? "");
        writer.Write(ticket.Subject ?? "");
        writer.Write(ticket.Audience ?? "");
        // The conditional widens the int -1 to long, so both branches write eight bytes, which
        // ReadTimestamp reads back with ReadInt64.
        writer.Write(ticket.ValidUntil.HasValue ? ticket.ValidUntil.Value.ToUnixTimeSeconds() : -1);
        writer.Write(ticket.BuildExpiresAt.HasValue ? ticket.BuildExpiresAt.Value.ToUnixTimeSeconds() : -1);
        writer.Flush();
    }

    public static LibraryLicenseTicket ReadLibTicket(Stream stream)
    {
        var reader = new BinaryReader(stream);
        var version = reader.ReadInt32();
        if (version != 1)
            throw new LicenseException(Strings.TicketVersionInvalid);
        var result = new LibraryLicenseTicket
        {
            Identifier = reader.ReadString(),
            Subject = reader.ReadString(),
            ValidUntil = ReadTimestamp(reader),
            BuildExpiresAt = ReadTimestamp(reader)
        };
        return result;
    }

    public static void WriteLibTicket(LibraryLicenseTicket ticket, Stream stream)
    {
        var writer = new BinaryWriter(stream);
        writer.Write(1);
        writer.Write(ticket.Identifier ?? "");
        writer.Write(ticket.Subject ?? "");
        writer.Write(ticket.ValidUntil.HasValue ? ticket.ValidUntil.Value.ToUnixTimeSeconds() : -1);
        writer.Write(ticket.BuildExpiresAt.HasValue ? ticket.BuildExpiresAt.Value.ToUnixTimeSeconds() : -1);
        writer.Flush();
    }

    private static DateTimeOffset? ReadTimestamp(BinaryReader reader)
    {
        var seconds = reader.ReadInt64();
        // Any negative count reads as null, not only -1, so a time before 1970 passed to a writer
        // comes back as null.
        return seconds >= 0 ? DateTimeOffset.FromUnixTimeSeconds(seconds) : null;
    }
}
