/*
 * Reads length-prefixed strings from a binary stream. ReadStr takes a one-byte length from 0 to
 * 255, and ReadStr16 takes a little-endian Int16 length. The bytes are decoded as UTF-8 here,
 * whatever encoding the constructor was given.
 */
using System.IO;
using System.Text;
using SevenZip.Compression.LZMA;

namespace UnityBase.Util
{
    public class BReader : BinaryReader
    {
        public BReader(Stream input, Encoding encoding) : base(input, encoding)
        {
        }

        public virtual string ReadStrByLen(int len)
        {
            return ReadStrByBytes(this.ReadBytes(len));
        }

        public virtual string ReadStrByBytes(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        public virtual string ReadStr()
        {
            return ReadStrByLen(this.ReadByte());
        }

        public virtual string ReadStr16()
        {
            return ReadStrByLen(this.ReadInt16());
        }
    }
}
