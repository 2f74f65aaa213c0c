// Stand-in for BestHTTP's zlib GZipStream: (de)compresses gzip data with System.IO.Compression.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BestHTTP.Decompression.Zlib
{
    /// <summary>
    /// Static here, unlike BestHTTP's Stream-derived GZipStream, so it cannot be constructed or
    /// wrapped around a stream; UncompressString is its only member.
    /// </summary>
    public static class GZipStream
    {
        public static string UncompressString(byte[] compressed)
        {
            using (var input = new System.IO.Compression.GZipStream(new MemoryStream(compressed), CompressionMode.Decompress))
            using (var reader = new StreamReader(input, Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
