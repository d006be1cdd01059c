/*
 * Thin static wrappers over SevenZipNET that pack a folder into an archive or unpack all entries
 * or wildcard-matched entries of one. Both extract methods throw ArgumentException when the
 * archive file is missing. The compress method has no such check. DatFileDecompression.Set7zPath
 * sets SevenZipBase.Path7za before its calls here.
 */
using System;

namespace vCloud.Windows.Utilities
{
    internal class CompressHelper
    {
        public static void CompressFolder(string sourceFolderPath, string saveFilePath, SevenZipNET.CompressionLevel compressionLevel)
        {
            SevenZipNET.SevenZipCompressor sevenZipCompressor = new SevenZipNET.SevenZipCompressor(saveFilePath);
            sevenZipCompressor.CompressDirectory(sourceFolderPath, compressionLevel);
        }

        public static void DeCompressAll(string sourcePath, string destinionPath)
        {
            if (!System.IO.File.Exists(sourcePath))
            {
                throw new ArgumentException($"Can't find decompress source path {sourcePath}");
            }

            SevenZipNET.SevenZipExtractor extractor = new SevenZipNET.SevenZipExtractor(sourcePath);
            // The two true flags are passed unchanged to SevenZipNET, whose own rules define them.
            extractor.ExtractAll(destinionPath, true, true);
        }

        public static void DeCompressWildCard(string sourcePath, string destinionPath, string wildcard)
        {
            if (!System.IO.File.Exists(sourcePath))
            {
                throw new ArgumentException($"Can't find decompress source path {sourcePath}");
            }

            SevenZipNET.SevenZipExtractor extractor = new SevenZipNET.SevenZipExtractor(sourcePath);
            // Only entries matching wildcard are written under destinionPath.
            extractor.ExtractWildcard(destinionPath, wildcard, true, true);
        }
    }
}
