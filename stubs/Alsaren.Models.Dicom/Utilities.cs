// Stand-in for the in-house DICOM library's utilities (library start, UID generation) and its
// storage names. UIDs are made from a new GUID as the DICOM standard allows ("2.25." followed by
// the GUID as one decimal number). This build has no DICOM image writer: no DICOM image type is
// registered with the workstation's image types, so DicomImageType.Instance matches none of them.
using System;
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

    public sealed class DicomImageType
    {
        public static readonly object Instance = new DicomImageType();

        private DicomImageType()
        {
        }
    }
}
