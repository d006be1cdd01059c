/*
 * Extension methods that read the patient ID and the patient name from a DICOM file's dataset.
 * Each returns an empty string when the dataset is null or empty, lacks the tag, or reading
 * throws. Exceptions, including the one a null file causes, are logged and not passed on.
 */
using System;
using System.Linq;
using Dicom;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Helpers
{
    public static class DicomFileExtension
    {
        public static string GetPatientId(this DicomFile dicomFile)
        {
            string patientId = string.Empty;

            try
            {
                if (dicomFile.Dataset != null && dicomFile.Dataset.Any() && dicomFile.Dataset.Contains(DicomTag.PatientID))
                {
                    // GetSingleValue throws unless the tag yields a single value; that case lands
                    // in the catch and leaves the ID empty.
                    patientId = dicomFile.Dataset.GetSingleValue<string>(DicomTag.PatientID);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("vCloud.Windows.Helper DicomFileExtension Get Patient Id Error:{0}", ex));
            }

            return patientId;
        }

        public static string GetPatientName(this DicomFile dicomFile)
        {
            string patientName = string.Empty;
            try
            {
                if (dicomFile.Dataset != null && dicomFile.Dataset.Any()
                                          && dicomFile.Dataset.Contains(DicomTag.PatientName))
                {
                    // Once the tag is present, the default-returning getter uses "Unknown" where
                    // it would otherwise have no value to give.
                    patientName = dicomFile.Dataset.GetSingleValueOrDefault<string>(DicomTag.PatientName
                        , "Unknown");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Get Patient Name Error:{0}", ex));
            }

            return patientName;
        }
    }
}
