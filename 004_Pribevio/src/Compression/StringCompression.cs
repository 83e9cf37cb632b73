/*
 * Turns a string into Base64 text of its compressed bytes and back. The string is encoded as
 * UTF-16 little-endian bytes and compressed with GZip or Deflate, and the result is
 * Base64-encoded; decompression reverses these steps. CompressString and DecompressString report
 * failure through their bool result and write the exception to the console instead of throwing.
 * The overloads without an algorithm compress with GZip, and the matching decompression also tries
 * Deflate.
 */
using System;
using System.Text;
using System.IO.Compression;
using System.IO;

namespace Pribevio.Compression
{
    /// <summary>
    /// Summary description for StringCompression.
    /// </summary>
    public class StringCompression
    {
        /// <summary>
        /// UTF-16 little-endian with no byte-order mark: "AB" gives the bytes 41 00 42 00.
        /// </summary>
        public static byte[] UnicodeStringToByteArray( string str )
        {
            System.Text.UnicodeEncoding encoding = new System.Text.UnicodeEncoding( );
            return encoding.GetBytes( str );
        }

        public static string ByteArrayToUnicodeString( byte[] str_arr )
        {
            System.Text.UnicodeEncoding encoding = new System.Text.UnicodeEncoding( );
            return encoding.GetString( str_arr );
        }

        /// <summary>
        /// Tries GZip first, then Deflate, so text from either compression overload can be read
        /// without knowing which one made it. If both fail, out_string is "" from the last attempt.
        /// </summary>
        public static bool DecompressString( string in_string, out string out_string )
        {
            bool res= DecompressString( in_string, out out_string, CompressionAlgorithm.GZip );
            if( !res )
            {
                res= DecompressString( in_string, out out_string, CompressionAlgorithm.Deflate );
            }

            return res;
        }

        public static bool DecompressString( string in_string, out string out_string,CompressionAlgorithm alg )
        {
            bool res= false;
            // Stays the input only for an unknown algorithm; each branch sets it to "" before
            // decoding, so a failed attempt leaves "".
            out_string= in_string;

            switch( alg )
            {
                case CompressionAlgorithm.GZip:
                    try
                    {
                        out_string= "";
                        byte[] buffer = new byte[4096];
                        byte[] gzBuffer = Convert.FromBase64String(in_string);
                        MemoryStream ms = new MemoryStream(gzBuffer);
                        GZipStream zip = new GZipStream(ms, CompressionMode.Decompress);
                        MemoryStream unpacked = new MemoryStream();
                        int read;

                        // Reads at most 8 bytes per call; the bytes are decoded once at the end, so
                        // a char or surrogate pair split between two reads stays whole.
                        while( (read= zip.Read(buffer, 0, 8))>0 )
                        {
                            unpacked.Write( buffer, 0, read );
                        }
                        // The bytes are decoded as UTF-16 to match UnicodeStringToByteArray, which
                        // encoded them before compression.
                        out_string= Encoding.Unicode.GetString( unpacked.ToArray() );
                        zip.Close( );
                        res= true;

                    }
                    catch( Exception ex )
                    {
                        Console.WriteLine(ex);
                        res= false;
                    }
                    break;

                case CompressionAlgorithm.Deflate:
                    try
                    {
                        out_string= "";
                        Byte[] buffer = new Byte[4096];
                        byte[] gzBuffer = Convert.FromBase64String(in_string);
                        MemoryStream ms = new MemoryStream(gzBuffer);
                        DeflateStream zip = new DeflateStream(ms, CompressionMode.Decompress);
                        MemoryStream unpacked = new MemoryStream();
                        int read;

                        while( (read= zip.Read(buffer, 0, 8))>0 )
                        {
                            unpacked.Write( buffer, 0, read );
                        }
                        out_string= Encoding.Unicode.GetString( unpacked.ToArray() );
                        zip.Close( );
                        res= true;

                    }
                    catch( Exception ex )
                    {
                        Console.WriteLine(ex);
                        res= false;
                    }
                    break;
			}

			return res;
        }

 
        /// <summary>
        /// Uses GZip; ControlToXml calls the three-argument overload with Deflate instead.
        /// </summary>
        public static bool CompressString( string in_string, out string out_string )
        {
            return CompressString( in_string, out out_string, CompressionAlgorithm.GZip );
        }

        public static bool CompressString( string in_string, out string out_string, CompressionAlgorithm alg  )
        {
            bool res= false;
            // On failure, or for an unknown algorithm, out_string keeps the input text and the
            // result is false.
            out_string= in_string;

            switch( alg )
            {
                case CompressionAlgorithm.GZip:
                    try
                    {
                        MemoryStream ms = new MemoryStream();
                        Stream ssMemoryDump = new GZipStream(ms, CompressionMode.Compress);
                        byte[] in_arr= UnicodeStringToByteArray( in_string );
                        ssMemoryDump.Write(in_arr, 0, in_arr.Length);
                        // Closing the compressing stream writes the final compressed block into
                        // ms; ToArray still works on the MemoryStream after it is closed.
                        ssMemoryDump.Close();

                        // convert back to string
                        byte[] result_arr = ms.ToArray();
                        // Base64 turns the compressed bytes into text that can be stored as a
                        // string.
                        out_string = System.Convert.ToBase64String(result_arr);
                        res= true;
                    }
                    catch( Exception ex )
                    {
                        Console.WriteLine(ex);
                        res= false;
                    }
                    break;

                case CompressionAlgorithm.Deflate:
                    try
                    {
                        MemoryStream ms = new MemoryStream();
                        Stream ssMemoryDump = new DeflateStream(ms, CompressionMode.Compress);
                        byte[] in_arr= UnicodeStringToByteArray( in_string );
                        ssMemoryDump.Write(in_arr, 0, in_arr.Length);
                        ssMemoryDump.Close();

             
                        // convert back to string
                        byte[] result_arr = ms.ToArray();
                        out_string = System.Convert.ToBase64String(result_arr);
                        res= true;
                    }
                    catch( Exception ex )
                    {
                        Console.WriteLine(ex);
                        res= false;
                    }
                    break;
            }

            return res;
        }
    }
}
