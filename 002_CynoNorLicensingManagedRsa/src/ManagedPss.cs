/*
 * Verifies an RSA-PSS signature for a 2048-bit key, using SHA-512 for the message hash and for
 * MGF1, with a 64-byte salt. VerifySignature runs the signature through RsaManaged, checks the
 * trailer and top bit, unmasks the data block, checks the padding, rebuilds the salted hash and
 * compares it with the stored one.
 */
using System;
using System.Security.Cryptography;

namespace CynoNor.Licensing.ManagedRsa
{
    internal static class ManagedPss
    {
        const int hLen = 64;
        const int sLen = 64;
        const int saltLen = 64;
        const int mgfhLen = 64;

        public static bool VerifySignature(RSAParameters parameters, byte[] data, byte[] signature)
        {
            // EM is 8 + 64 + 64 = 136 bytes: 8 zero bytes, the 64-byte message hash at offset 8,
            // then room for the salt.
            byte[] EM = new byte[8 + hLen + sLen];
            using (var sha512 = SHA512.Create())
            {
                sha512
                    .ComputeHash(data)
                    .CopyTo(EM, EM.Length - hLen - sLen);

                var rsa = new RsaManaged(parameters);
            
                byte[] DB = rsa.EncryptValue(signature);

                int emBits = 2047;
                int last = DB.Length - 1;
                int temp = 0xff;

                // With a 256-byte DB and emBits 2047, the shift is 2048 - 2047 = 1, so mask is
                // 0x7f and the first byte's top bit must be clear.
                int mask = (int)((uint) temp >> ((8 * DB.Length) - emBits));

                if (DB[last] != 0xbc || DB[0] != (DB[0] & mask))
                {
                    return false;
                }

                // The stored hash sits at DB[191..254]; MGF1 over it yields 191 bytes that unmask
                // everything before it.
                byte[] maskedDBM = MaskGeneratorFunction(DB, DB.Length - hLen - 1, hLen, DB.Length - hLen - 1);

                for (int i = 0; i != maskedDBM.Length; i++)
                {
                    DB[i] ^= maskedDBM[i];
                }

                DB[0] &= (byte)mask;
                // Bytes 0..125 must be zero and byte 126 must be the 0x01 separator, which leaves
                // bytes 127..190 as the 64-byte salt.
                for (int i = 0; i != DB.Length - hLen - sLen - 2; i++)
                {
                    if (DB[i] != 0)
                    {
                        ClearBlock(DB);
                        return false;
                    }
                }
                if (DB[DB.Length - hLen - sLen - 2] != 1)
                {
                    ClearBlock(DB);
                    return false;
                }

                Array.Copy(DB, DB.Length - hLen - sLen - 1, EM, EM.Length - sLen, sLen);
                using var sha512_2 = SHA512.Create();
                // Hashes all 136 bytes of EM (zeros, message hash, salt); the result then
                // overwrites the salt area so it can be compared with DB[191..254].
                sha512_2.TransformFinalBlock(EM, 0, EM.Length);

                sha512_2.Hash.CopyTo(EM, EM.Length - hLen);

                int off = DB.Length - hLen - 1;

                for (int i = EM.Length - hLen; i != EM.Length; i++)
                {
                    if ((DB[off] ^ EM[i]) != 0)
                    {
                        ClearBlock(EM);
                        ClearBlock(DB);
                        return false;
                    }
                    off++;
                }

                return true;
            }
        }

        // mask generator function, as described in PKCS1v2.
        private static byte[] MaskGeneratorFunction(byte[] Z, int zOff, int zLen, int length)
        {
            byte[] mask = new byte[length];
            byte[] C = new byte[4];
            int counter = 0;
            using var sha512 = SHA512.Create();

            // For 191 bytes, counters 0 and 1 fill 128 bytes and the tail step takes the first 63
            // bytes of the counter-2 hash.
            for (; counter < (length / hLen); counter++)
            {
                ItoOSP(counter, C);
                sha512.TransformBlock(Z, zOff, zLen, null, 0);
                sha512.TransformFinalBlock(C, 0, C.Length);
                sha512.Hash.CopyTo(mask, counter * hLen);
            }

            if (counter * hLen < length)
            {
                ItoOSP(counter, C);
                sha512.TransformBlock(Z, zOff, zLen, null, 0);
                sha512.TransformFinalBlock(C, 0, C.Length);
                Array.Copy(sha512.Hash, 0, mask, counter * hLen, mask.Length - (counter * hLen));
            }

            return mask;
        }

        // int to octet string.
        static void ItoOSP(int i, byte[] sp)
        {
            // Writes the counter big-endian, so 2 becomes 00 00 00 02.
            sp[0] = (byte)((uint)i >> 24);
            sp[1] = (byte)((uint)i >> 16);
            sp[2] = (byte)((uint)i >> 8);
            sp[3] = (byte)((uint)i >> 0);
        }

        // clear possible sensitive data
        static void ClearBlock(byte[] block)
        {
            Array.Clear(block, 0, block.Length);
        }
        
        /// <summary>
        /// Returns the SHA-256 of data as uppercase hex pairs joined by hyphens.
        /// </summary>
        public static string GetHash(byte[] data)
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(data));
        }
    }
}
