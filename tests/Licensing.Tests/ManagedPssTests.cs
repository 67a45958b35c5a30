/*
 * Signs data with the platform RSA using PSS and SHA-512, then checks that ManagedPss verifies it
 * from the public key alone and rejects a one-bit change or a different key.
 */
using System.Security.Cryptography;
using CynoNor.Licensing.ManagedRsa;

namespace Licensing.Tests;

public class ManagedPssTests
{
    [Fact]
    public void VerifySignature_AcceptsPssSha512_AndRefusesAChangedByteOrAnotherKey()
    {
        using var rsa = RSA.Create(2048);
        using var other = RSA.Create(2048);
        var data = "payload to sign"u8.ToArray();
        var signature = rsa.SignData(data, HashAlgorithmName.SHA512, RSASignaturePadding.Pss);
        var key = rsa.ExportParameters(false);

        Assert.True(ManagedPss.VerifySignature(key, data, signature));

        var changed = (byte[])data.Clone();
        // Flipping the lowest bit of the first byte is enough to break verification.
        changed[0] ^= 1;
        Assert.False(ManagedPss.VerifySignature(key, changed, signature));
        Assert.False(ManagedPss.VerifySignature(other.ExportParameters(false), data, signature));
    }
}
