/*
 * Computes SHA-1 over content that can arrive across separate instances. The state is the five
 * hash words h, a 64-byte buffer holding `cached` pending bytes, and the total length. Append
 * fills the buffer and compresses each full block. Finish sends the padding through Append itself,
 * so padding follows the same block path. To resume, keep Hash, the total length, Cached and
 * CacheBytes and pass them to the next constructor. Before Finish, Hash is the running chaining
 * value, not a digest of the content.
 */
using System;
using System.Buffers.Binary;
using System.Numerics;

namespace LanneDor.MELTANIA.BusinessObjects
{
    /// <summary>
    /// SHA-1 that can be resumed: Hash (the five hash words as hex), the total length and the bytes
    /// not yet hashed (CacheBytes, fewer than 64) are handed back to the next instance, so content
    /// appended over several requests gets the SHA-1 of the whole.
    /// </summary>
    public class SHA1Helper
    {
        /// <summary>
        /// These are the SHA-1 initial hash words, used unless the constructor gets a saved hash.
        /// </summary>
        private readonly uint[] h = { 0x67452301, 0xEFCDAB89, 0x98BADCFE, 0x10325476, 0xC3D2E1F0 };
        private readonly byte[] block = new byte[64];
        /// <summary>
        /// Bytes in block not yet compressed; between calls this is always 0 to 63.
        /// </summary>
        private int cached;
        /// <summary>
        /// Total bytes appended. Finish turns it into the bit length, so a resumed instance needs
        /// the exact total from before.
        /// </summary>
        private ulong length;

        /// <summary>All null/0 starts a new hash; otherwise the state handed back by an earlier instance.</summary>
        public SHA1Helper(string sha1, ulong totalLength, int cacheLength, string cacheBase64)
        {
            if (!string.IsNullOrEmpty(sha1))
            {
                // Expects 40 hex characters. Invalid hex throws here, and fewer than 20 bytes
                // makes the read below throw.
                var words = Convert.FromHexString(sha1);
                for (int i = 0; i < 5; i++)
                {
                    h[i] = BinaryPrimitives.ReadUInt32BigEndian(words.AsSpan(i * 4));
                }
            }

            length = totalLength;
            if (cacheLength > 0)
            {
                // cacheBase64 must decode to at least cacheLength bytes, and a cacheLength above
                // 64 does not fit the block, so CopyTo throws.
                Convert.FromBase64String(cacheBase64).AsSpan(0, cacheLength).CopyTo(block);
                cached = cacheLength;
            }
        }

        public string Hash
        {
            get
            {
                var bytes = new byte[20];
                for (int i = 0; i < 5; i++)
                {
                    BinaryPrimitives.WriteUInt32BigEndian(bytes.AsSpan(i * 4), h[i]);
                }

                // Gives 40 lower-case hex characters, the form the constructor reads back.
                return Convert.ToHexStringLower(bytes);
            }
        }

        public int Cached => cached;

        /// <summary>
        /// Returns a copy, so a caller's changes do not touch the pending buffer.
        /// </summary>
        public byte[] CacheBytes => block.AsSpan(0, cached).ToArray();

        public void Append(byte[] data, int offset, int count)
        {
            length += (ulong)count;
            while (count > 0)
            {
                // Example: with cached 60 and count 10, n is 4, which fills the block and
                // compresses it; the next pass copies the remaining 6.
                int n = Math.Min(64 - cached, count);
                Buffer.BlockCopy(data, offset, block, cached, n);
                cached += n;
                offset += n;
                count -= n;
                if (cached == 64)
                {
                    Compress();
                    cached = 0;
                }
            }
        }

        /// <summary>Pads the content and gives its SHA-1 as lower-case hex.</summary>
        public string Finish()
        {
            // Example: with cached 10, padding is 54 bytes and ends the block at 64. With cached
            // 60 it is 68 bytes and ends at 128, so two blocks are compressed.
            var padding = new byte[(cached < 56 ? 64 : 128) - cached];
            padding[0] = 0x80;
            // The bit length must be taken before Append, because Append then adds the padding to
            // length. Multiplying by 8 wraps modulo 2^64.
            BinaryPrimitives.WriteUInt64BigEndian(padding.AsSpan(padding.Length - 8), length * 8);
            Append(padding, 0, padding.Length);
            return Hash;
        }

        private void Compress()
        {
            var w = new uint[80];
            // The first 16 schedule words are the block read big-endian.
            for (int i = 0; i < 16; i++)
            {
                w[i] = BinaryPrimitives.ReadUInt32BigEndian(block.AsSpan(i * 4));
            }

            for (int i = 16; i < 80; i++)
            {
                // The remaining 64 words are the SHA-1 message expansion.
                w[i] = BitOperations.RotateLeft(w[i - 3] ^ w[i - 8] ^ w[i - 14] ^ w[i - 16], 1);
            }

            uint a = h[0], b = h[1], c = h[2], d = h[3], e = h[4];
            // 80 rounds in four groups of 20, each group with its own function and constant.
            for (int i = 0; i < 80; i++)
            {
                uint f, k;
                if (i < 20)
                {
                    f = (b & c) | (~b & d);
                    k = 0x5A827999;
                }
                else if (i < 40)
                {
                    f = b ^ c ^ d;
                    k = 0x6ED9EBA1;
                }
                else if (i < 60)
                {
                    f = (b & c) | (b & d) | (c & d);
                    k = 0x8F1BBCDC;
                }
                else
                {
                    f = b ^ c ^ d;
                    k = 0xCA62C1D6;
                }

                uint t = BitOperations.RotateLeft(a, 5) + f + e + k + w[i];
                e = d;
                d = c;
                c = BitOperations.RotateLeft(b, 30);
                b = a;
                a = t;
            }

            // uint additions wrap modulo 2^32, as SHA-1 requires.
            h[0] += a;
            h[1] += b;
            h[2] += c;
            h[3] += d;
            h[4] += e;
        }
    }
}
