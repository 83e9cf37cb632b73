/*
 * Names the two compression formats a caller can pick: GZip or Deflate.
 */
namespace Pribevio.Compression
{
    public enum CompressionAlgorithm { GZip, Deflate }
}
