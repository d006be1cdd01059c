// Stand-in for the in-house DICOM library's utilities (library start, UID generation) and its
// storage names. UIDs are made from a new GUID as the DICOM standard allows ("2.25." followed by
// the GUID as one decimal number). DICOM images are written from a picture's pixels by dcmtk's
// img2dcm (the image type itself, DicomImageType, is the workstation models').
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;

namespace Alsaren.Models.Dicom.Utilities
{
    public static class DicomUtility
    {
        /// <summary>Prepares the library before an SCU is used; the stand-in has nothing to prepare.</summary>
        public static void Initialize()
        {
        }

        public static string GenerateUid()
        {
            var bytes = Guid.NewGuid().ToByteArray();
            // Big-endian GUID value as an unsigned number.
            var ordered = new byte[17];
            var order = new[] { 3, 2, 1, 0, 5, 4, 7, 6, 8, 9, 10, 11, 12, 13, 14, 15 };
            for (var i = 0; i < 16; i++)
            {
                ordered[15 - i] = bytes[order[i]];
            }
            return "2.25." + new BigInteger(ordered);
        }
    }
}

namespace Alsaren.Models.Dicom.Storage
{
    public static class DicomConstants
    {
        /// <summary>Search pattern of the DICOM files an upload folder holds.</summary>
        public const string UploadFileSchema = "*.dcm";
    }

    /// <summary>Writes DICOM images (secondary capture) from pictures.</summary>
    public static class DicomImageWriter
    {
        /// <summary>
        /// Writes the picture (rows top first, 8 bits a pixel gray or 32 bits BGRA) as a DICOM
        /// file, with further attributes given as "Keyword=value" (img2dcm's keys).
        /// </summary>
        public static void Write(string fileName, int width, int height, int bitsPerPixel, byte[] pixels, params string[] keys)
        {
            var bitmap = fileName + ".bmp";
            var rowSize = width * bitsPerPixel / 8;
            var stride = (rowSize + 3) & ~3;
            var palette = bitsPerPixel == 8 ? 1024 : 0;
            using (var writer = new BinaryWriter(File.Create(bitmap)))
            {
                writer.Write((byte)'B');
                writer.Write((byte)'M');
                writer.Write(54 + palette + stride * height);
                writer.Write(0);
                writer.Write(54 + palette);
                // BITMAPINFOHEADER; a negative height stores the rows top first.
                writer.Write(40);
                writer.Write(width);
                writer.Write(-height);
                writer.Write((short)1);
                writer.Write((short)bitsPerPixel);
                writer.Write(0);
                writer.Write(stride * height);
                writer.Write(2835);
                writer.Write(2835);
                writer.Write(palette / 4);
                writer.Write(0);
                for (var i = 0; i < palette / 4; i++)
                {
                    writer.Write(new[] { (byte)i, (byte)i, (byte)i, (byte)0 });
                }
                for (var row = 0; row < height; row++)
                {
                    writer.Write(pixels, row * rowSize, rowSize);
                    writer.Write(new byte[stride - rowSize]);
                }
            }
            try
            {
                var args = new List<string> { "-i", "BMP" };
                foreach (var key in keys)
                {
                    args.Add("-k");
                    args.Add(key);
                }
                args.Add(bitmap);
                args.Add(fileName);
                Dcmtk.Check(null, "img2dcm", args);
            }
            finally
            {
                File.Delete(bitmap);
            }
        }
    }
}
