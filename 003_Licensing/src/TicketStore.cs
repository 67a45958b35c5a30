/*
 * Keeps license tickets as one file per key in a single directory. Each file is named by a hash of
 * the key plus an extension that separates app tickets from library tickets. Lookups, saves and
 * removals rebuild that name from the key, so the key must be given exactly as when saved. Listing
 * reads every file with the right extension, and because names are hashes it returns tickets
 * without their keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

class TicketStore : ITicketStore
{
    private readonly string _storageDirectory;

    private const string AppTicketExtension = ".appticket";
    private const string LibTicketExtension = ".libticket";
    
    public TicketStore(string directory)
    {
        // A null directory selects a fixed folder under the user's local application data; only
        // the save methods create it.
        _storageDirectory
            = directory ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CynoNor", "Licensing", "Tickets", "v2");
    }

    private static string GetStorageName(string key, string extension)
    {
        // Base64 of a 32-byte SHA-256 digest is 44 characters ending in '=' and may contain '/',
        // which would split the path. Both become '_', giving a 44-character name plus the
        // extension; '+' stays.
        return GetSHA256HashString(key).Replace('/','_').Replace('=','_') + extension;
    }
    
    private static string GetSHA256HashString(string str)
    {
        var data = Encoding.UTF8.GetBytes(str);
        using var sha256 = SHA256.Create();
        return Convert.ToBase64String(sha256.ComputeHash(data));
    }

    public AppLicenseTicket GetLicense(string appBundleIdentifier)
    {
        var filename = Path.Combine(_storageDirectory, GetStorageName(appBundleIdentifier, AppTicketExtension));
        // A missing file yields null, but a wrong version or short content lets the read exception
        // reach the caller.
        if (!File.Exists(filename))
            return null;
        using var stream = File.OpenRead(filename);
        return TicketSerializer.ReadAppTicket(stream);
    }

    public LibraryLicenseTicket GetTicket(string appIdentifier)
    {
        var filename = Path.Combine(_storageDirectory, GetStorageName(appIdentifier, LibTicketExtension));
        if (!File.Exists(filename))
            return null;
        using var stream = File.OpenRead(filename);
        return TicketSerializer.ReadLibTicket(stream);
    }

    public IReadOnlyCollection<AppLicenseTicket> GetLicenses()
    {
        if (!Directory.Exists(_storageDirectory))
            return Array.Empty<AppLicenseTicket>();

        // Unreadable files are skipped silently, and ToArray runs the reads here so each stream is
        // closed before returning.
        return Directory.EnumerateFiles(_storageDirectory, "*" + AppTicketExtension, System.IO.SearchOption.TopDirectoryOnly).Select(ticket =>
        {
            try
            {
                using var stream = File.OpenRead(ticket);
                return TicketSerializer.ReadAppTicket(stream);
            }
            catch 
            {
                return null;
            }
        }).Where(ticket => ticket != null).ToArray()!;
    }

    public IReadOnlyCollection<LibraryLicenseTicket> GetTickets()
    {
        if (!Directory.Exists(_storageDirectory))
            return Array.Empty<LibraryLicenseTicket>();

        return Directory.EnumerateFiles(_storageDirectory, "*" + LibTicketExtension, System.IO.SearchOption.TopDirectoryOnly).Select(ticket =>
        {
            try
            {
                using var stream = File.OpenRead(ticket);
                return TicketSerializer.ReadLibTicket(stream);
            }
            catch
            {
                return null;
            }
        }).Where(ticket => ticket != null).ToArray()!;        
    }

    public void SaveLicense(string appBundleIdentifier, AppLicenseTicket ticket)
    {
        // The directory may not exist yet; creating it does nothing when it already does.
        Directory.CreateDirectory(_storageDirectory);
        var filename = Path.Combine(_storageDirectory, GetStorageName(appBundleIdentifier, AppTicketExtension));
        // FileMode.Create truncates an existing file, so saving under the same key replaces the
        // earlier ticket.
        using var stream = File.Open(filename, FileMode.Create, FileAccess.Write);
        TicketSerializer.WriteAppTicket(ticket, stream);
    }
    
    public void SaveTicket(string appIdentifier, LibraryLicenseTicket ticket)
    {
        Directory.CreateDirectory(_storageDirectory);
        var filename = Path.Combine(_storageDirectory, GetStorageName(appIdentifier, LibTicketExtension));
        using var stream = File.Open(filename, FileMode.Create, FileAccess.Write);
        TicketSerializer.WriteLibTicket(ticket, stream);
    }

    public void RemoveLicense(string appBundleIdentifier)
    {
        var filename = Path.Combine(_storageDirectory, GetStorageName(appBundleIdentifier, AppTicketExtension));
        // Removing a key that has no file, or before the directory exists, does nothing.
        if(File.Exists(filename))
            File.Delete(filename);
    }

    public void RemoveTicket(string appIdentifier)
    {
        var filename = Path.Combine(_storageDirectory, GetStorageName(appIdentifier, LibTicketExtension));
        if(File.Exists(filename))
            File.Delete(filename);        
    }
}
