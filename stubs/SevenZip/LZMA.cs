// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA Encoder/Decoder: hands the work on to SharpCompress's LZMA.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}

namespace SevenZip.Compression.LZMA
{
    class Progress : SharpCompress.Compressors.LZMA.ICodeProgress
    {
        readonly SevenZip.ICodeProgress m_Progress;
        public Progress(SevenZip.ICodeProgress progress) { m_Progress = progress; }
        public void SetProgress(long inSize, long outSize) => m_Progress.SetProgress(inSize, outSize);
    }

    /// <summary>Raw LZMA with the default settings; the properties are the standard 5 bytes (lc/lp/pb, dictionary size).</summary>
    public class Encoder
    {
        readonly LzmaEncoderProperties m_Props = new LzmaEncoderProperties();

        public void WriteCoderProperties(Stream outStream)
        {
            using (var probe = new LzmaStream(m_Props, false, new MemoryStream()))
                outStream.Write(probe.Properties, 0, probe.Properties.Length);
        }

        /// <summary>Compresses inSize bytes (all that is left when negative) of inStream onto outStream, without an end marker.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            var packed = new MemoryStream();
            long start = inStream.Position;
            using (var lzma = new LzmaStream(m_Props, false, packed))
            {
                var buffer = new byte[1 << 16];
                long left = inSize < 0 ? long.MaxValue : inSize;
                int n;
                while (left > 0 && (n = inStream.Read(buffer, 0, (int)System.Math.Min(buffer.Length, left))) > 0)
                {
                    lzma.Write(buffer, 0, n);
                    left -= n;
                }
            }
            var bytes = packed.ToArray();
            outStream.Write(bytes, 0, bytes.Length);
            progress?.SetProgress(inStream.Position - start, bytes.Length);
        }
    }

    public class Decoder
    {
        readonly SharpCompress.Compressors.LZMA.Decoder m_Decoder = new SharpCompress.Compressors.LZMA.Decoder();

        public void SetDecoderProperties(byte[] properties) => m_Decoder.SetDecoderProperties(properties);

        /// <summary>Decompresses outSize bytes (to the end marker when -1) from inStream onto outStream.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            if (outSize == 0) return;   // SharpCompress reads a size of 0 as "unknown"
            m_Decoder.Code(inStream, outStream, inSize, outSize, progress == null ? null : new Progress(progress));
        }
    }
}
