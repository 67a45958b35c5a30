/*
 * Builds random 11-character base-62 identifiers from a 64-bit random number.
 */
using System;
using System.Text;

namespace CynoNor.Utilities;

internal static class Uid
{
    private const string Base62Chars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
    private static volatile Random _shared = Random.Shared;

    /// <summary>
    /// Pads to 11 digits, enough for any ulong since 62^11 exceeds 2^64.
    /// </summary>
    public static string New() =>
        EncodeBase62(((ulong)_shared.Next(int.MinValue, int.MaxValue) << 32) | (uint)_shared.Next()).PadLeft(11, '0');

    private static string EncodeBase62(ulong num)
    {
        if (num == 0) return Base62Chars[0].ToString();

        var sb = new StringBuilder();

        for (; num > 0; num /= 62)
        {
            var rem = (int)(num % 62);
            sb.Append(Base62Chars[rem]);
        }

        // Digits are produced least significant first, so the copy is reversed: 125 yields "1"
        // then "2", giving "21".
        return string.Create(sb.Length, sb, static (span, s) =>
        {
            s.CopyTo(0, span, s.Length);
            span.Reverse();
        });
    }
}
