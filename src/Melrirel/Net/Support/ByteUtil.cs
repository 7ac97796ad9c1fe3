using System;
using System.Collections.Generic;

namespace Melrirel.Net.Support
{
    /// <summary>
    /// Builds a frame byte by byte. Values go in little-endian order. With an escaper, every byte
    /// put with escape = true is written as the escaper returns it, e.g. c0 → 7d e0.
    /// </summary>
    public class ByteUtil
    {
        private List<byte> buffer = new List<byte>();
        private Func<byte, byte[]> escaper;

        public ByteUtil(Func<byte, byte[]> escaper)
        {
            this.escaper = escaper;
        }

        public ByteUtil Put(byte input, bool escape = true)
        {
            if (escape && escaper != null)
                buffer.AddRange(escaper(input));
            else
                buffer.Add(input);
            return this;
        }

        /// <summary>
        /// Puts exactly fixedLength bytes: longer input is cut, shorter input is padded with zeros.
        /// </summary>
        public ByteUtil Put(byte[] input, int fixedLength)
        {
            for (int i = 0; i < fixedLength; i++)
            {
                Put(i < input.Length ? input[i] : (byte)0);
            }
            return this;
        }

        public ByteUtil PutNull(int length)
        {
            for (int i = 0; i < length; i++)
            {
                Put((byte)0);
            }
            return this;
        }

        public ByteUtil PutShort(short input)
        {
            return Put((byte)input).Put((byte)(input >> 8));
        }

        public ByteUtil PutInt(int input)
        {
            return Put((byte)input).Put((byte)(input >> 8)).Put((byte)(input >> 16)).Put((byte)(input >> 24));
        }

        public byte[] ToArray()
        {
            return buffer.ToArray();
        }
    }
}
