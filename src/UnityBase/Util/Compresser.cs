/*
 * LZMA compression with a header the data carries with it. CompressBytes writes the coder
 * properties, then the uncompressed length as 8 bytes, then the compressed data, and Decompress
 * reads the same layout back.
 */
using System.IO;
using SevenZip.Compression.LZMA;

namespace UnityBase.Util
{
    public class Compresser
    {

        public virtual byte[] CompressBytes(byte[] bytes)
        {
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                using (MemoryStream oms = new MemoryStream())
                {
                    Encoder encoder = new Encoder();
                    encoder.WriteCoderProperties(oms);
                    // BitConverter uses the machine's byte order, so both sides must share it; on
                    // little-endian hosts the length is stored low byte first.
                    byte[] ba = System.BitConverter.GetBytes(ms.Length);
                    oms.Write(ba, 0, 8);
                    //开始压缩 到 内存流
                    encoder.Code(ms, oms, ms.Length, -1, null);
                    oms.Flush();
                    oms.Close();
                    ms.Close();
                    // MemoryStream.ToArray still works after Close, so the result is read after
                    // both streams are closed.
                    return oms.ToArray();
                }
            }
        }

        #region 解压

        public virtual byte[] Decompress(byte[] bytes)
        {
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                using (MemoryStream oms = new MemoryStream())
                {
                    //创建解码器
                    Decoder decoder = new Decoder();

                    // Five property bytes, matching what WriteCoderProperties wrote.
                    byte[] properties = new byte[5];
                    ms.Read(properties, 0, 5);
                    //解码器的属性
                    byte[] fileLengthBytes = new byte[8];
                    ms.Read(fileLengthBytes, 0, 8);
                    //输出文件字节大小
                    long fileLength = System.BitConverter.ToInt64(fileLengthBytes, 0);
                    //设置解码器属性
                    decoder.SetDecoderProperties(properties);
                    //开始解压
                    decoder.Code(ms, oms, ms.Length, fileLength, null);
                    oms.Flush();
                    oms.Close();
                    ms.Close();
                    return oms.ToArray();
                }
            }
        }
        #endregion
    }
}
