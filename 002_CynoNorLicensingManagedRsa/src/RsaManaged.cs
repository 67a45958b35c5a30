/*
 * Holds an RSA public key as unsigned big-endian integers and applies the raw public operation,
 * returning a result left-padded to the fixed 256-byte size that ManagedPss relies on.
 */
using System;
using System.Security.Cryptography;
using System.Numerics;

namespace CynoNor.Licensing.ManagedRsa
{
    internal class RsaManaged
    {
        BigInteger n, e;

        /// <summary>
        /// Both exponent and modulus must be present, or a CryptographicException is thrown.
        /// </summary>
        public RsaManaged(RSAParameters parameters)
        {
            if (parameters.Exponent == null)
            {
                throw new CryptographicException("Missing Exponent");
            }

            if (parameters.Modulus == null)
            {
                throw new CryptographicException("Missing Modulus");
            }

            e = new BigInteger(parameters.Exponent, isUnsigned: true, isBigEndian: true);
            n = new BigInteger(parameters.Modulus, isUnsigned: true, isBigEndian: true);
        }

        public int KeySize
        {
            get
            {
                return 2048;
            }
        }

        public byte[] EncryptValue(byte[] rgb)
        {
            // Computes rgb^e mod n, with rgb read as an unsigned big-endian number, then sizes it
            // to KeySize >> 3 = 256 bytes.
            var decrypted = BigInteger.ModPow(new BigInteger(rgb, isUnsigned: true, isBigEndian: true), e, n);
            return GetPaddedValue(decrypted, (KeySize >> 3));
        }

        byte[] GetPaddedValue(BigInteger value, int length)
        {
            byte[] decrypted = value.ToByteArray(isUnsigned: true, isBigEndian: true);
            // A 255-byte value gets one leading zero byte; a value already at or above length
            // comes back unchanged.
            if (decrypted.Length >= length)
            {
                return decrypted;
            }
            byte[] padded = new byte[length];
            Buffer.BlockCopy(decrypted, 0, padded, length - decrypted.Length, decrypted.Length);
            // clear the intermediate buffer
            Array.Clear(decrypted, 0, decrypted.Length);
            return padded;
        }
    }
}
