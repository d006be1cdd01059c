/*
 * Finds the first optical recorder that the IMAPI2 data-writing format supports and reports
 * whether the disc in it looks blank. The constructor picks the recorder and binds a format object
 * to it, IsMediaEmpty queries that pair, and Dispose releases both COM objects. During the search,
 * each temporary COM object sits in a ComRelease wrapper, which releases it when its using block
 * ends unless ownership was handed out.
 */
using System;
using System.Runtime.InteropServices;
using Alsaren.Infrastructure;
using DiscMaster = IMAPI2InteropLib;

namespace Alsaren.Services.StorageVolumeService
{
    public class OpticalMediaDetector : IDisposable
    {
        #region Properties

        protected DiscMaster.IDiscRecorder2 DiscRecorder { get; private set; }

        protected DiscMaster.MsftDiscFormat2Data DiscFormatData { get; private set; }

        #endregion

        #region public methods

        /// <summary>
        /// If no supported recorder exists, both properties stay null and IsMediaEmpty returns
        /// false.
        /// </summary>
        public OpticalMediaDetector()
        {
            DiscRecorder = GetFirstSupportedRecorder();
            if (DiscRecorder != null)
            {
                DiscFormatData =
                    (DiscMaster.MsftDiscFormat2Data)(new DiscMaster.MsftDiscFormat2Data());
                // The format object checks support and blankness against this recorder.
                DiscFormatData.Recorder = DiscRecorder;
                /// ClientName这个属性对刻录封装来说是必须的
                DiscFormatData.ClientName = "AlsarenOpticalRecorder";
            }
        }

        /// <summary>
        /// True only when a format object exists, it supports the inserted media and the heuristic
        /// check reports blank; a COMException from that check counts as not empty.
        /// </summary>
        public bool IsMediaEmpty()
        {
            bool isMediaEmpty;

            if (DiscFormatData != null && DiscFormatData.IsCurrentMediaSupported(DiscRecorder))
            {
                try
                {
                    isMediaEmpty = DiscFormatData.MediaHeuristicallyBlank;
                }
                catch (COMException)
                {
                    isMediaEmpty = false;
                }
            }
            else
            {
                isMediaEmpty = false;
            }

            return isMediaEmpty;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases each COM object and nulls its property, so a second Dispose does nothing;
        /// failures are logged, not thrown.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                if (DiscFormatData != null)
                {
                    Marshal.ReleaseComObject(DiscFormatData);
                    DiscFormatData = null;
                }
                if (DiscRecorder != null)
                {
                    Marshal.ReleaseComObject(DiscRecorder);
                    DiscRecorder = null;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("OpticalMediaDetector.Dispose failed. ex:{0}.", ex);
            }
        }
        #endregion

        #region private methods

        private DiscMaster.IDiscRecorder2 GetFirstSupportedRecorder()
        {
            DiscMaster.IDiscRecorder2 firstSupportedRecorder = null;
            using (var discMaster = new ComRelease<DiscMaster.MsftDiscMaster2Class, DiscMaster.MsftDiscMaster2>())
            {
                // If IsSupportedEnvironment is false, null is returned without enumerating; the
                // master object is released when the using ends.
                if (discMaster.ComObject.IsSupportedEnvironment)
                {
                    // Enumerating the master yields each recorder's unique ID string.
                    foreach (string uniqueRecorderId in discMaster.ComObject)
                    {
                        using (var discRecorder = new ComRelease<DiscMaster.MsftDiscRecorder2Class
                        , DiscMaster.MsftDiscRecorder2>())
                        {
                            discRecorder.ComObject.InitializeDiscRecorder(uniqueRecorderId);

                            using (var discFormatData = new ComRelease<DiscMaster.MsftDiscFormat2DataClass
                            , DiscMaster.MsftDiscFormat2Data>())
                            {
                                if (discFormatData.ComObject.IsRecorderSupported(discRecorder.ComObject))
                                {
                                    // ReleaseOwnership nulls the wrapper's reference, so its
                                    // Dispose does not release the recorder being returned; the
                                    // caller now owns it, while the format object used for the
                                    // test is still released.
                                    firstSupportedRecorder = discRecorder.ReleaseOwnership();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return firstSupportedRecorder;
        }
        #endregion

        #region Nested Types

        /// <summary>
        /// Owns one COM object created from class T and viewed as interface TI. If T does not
        /// implement TI, ComObject is null and Dispose skips it.
        /// </summary>
        private class ComRelease<T, TI> : IDisposable where T : class, new()
        where TI : class
        {
            public TI ComObject { get; private set; }

            public ComRelease()
            {
                ComObject = new T() as TI;
            }

            public TI ReleaseOwnership()
            {
                var result = ComObject;
                ComObject = null;
                return result;
            }

            public void Dispose()
            {
                if (ComObject != null)
                {
                    Marshal.ReleaseComObject(ComObject);
                    ComObject = null;
                }
            }
        }

        #endregion
    }
}
