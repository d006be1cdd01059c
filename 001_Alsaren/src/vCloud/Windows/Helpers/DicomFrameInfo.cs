namespace vCloud.Windows.Helpers
{
    /// <summary>
    /// Dicom file frame info struct
    /// </summary>
    public struct DicomFrameInfo
    {
        /// <summary>
        /// Typed as object. A default instance has null data and a FrameCount of 0.
        /// </summary>
        public object DicomFirstFrameData;
        public int FrameCount;
    }
}
