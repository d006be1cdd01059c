// Stand-in for the vCloud SDK's image data converters (Alsaren.vCloud.Common.Lorvizo.ImageData):
// turning the workstation's private image data of a DICOM file into the server's VID data. The VID
// encoder is the cloud's codec and is not rebuilt: conversion fails with NotSupportedException.
using System;
using System.IO;

namespace Alsaren.vCloud.Common.Lorvizo.ImageData
{
    public static class AlsarenImageDataConverter
    {
        public static Stream ConvertAlsarenDicom(Stream destination, string privateData, Converters.AlsarenPrivateImage privateImage, object options)
        {
            throw new NotSupportedException("VID encoding: no vCloud image codec in this build");
        }
    }
}

namespace Alsaren.vCloud.Common.Lorvizo.ImageData.Converters
{
    /// <summary>The workstation's private image bytes of a DICOM file.</summary>
    public sealed class AlsarenPrivateImage : IDisposable
    {
        public AlsarenPrivateImage(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }

        public void Dispose()
        {
            Data = null;
        }
    }
}
