/*
 * Static helpers for patient data: per-patient folder names with path-invalid characters stripped,
 * a default patient key and a list of obsolete patient directories kept in files under the service
 * root, and gestational-age and due-date arithmetic. Folder names take the form
 * [name]-[id]-[pkey]. The obsolete-directory file grows one line per append and is drained in one
 * go by ReadAndDeleteObsoletePatientDirectoriesFile. The date helpers work in days, treat a GA
 * from 0 to 308 days as valid, and read the AddOneWeekToEddCalc setting to choose a 280- or
 * 287-day term.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Alsaren.Infrastructure;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.ExamInfoModule
{
    public class PatientUtilities
    {
        #region Static Properties

        private static string _patientKeyFilePath;
        private static string _obsoletePatientDirectoriesFilePath;

        /// <summary>
        /// Built on first use from ServiceManager paths and cached; an empty result would be
        /// rebuilt on the next access.
        /// </summary>
        private static string PatientKeyFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_patientKeyFilePath))
                {
                    _patientKeyFilePath = Path.Combine(ServiceManager.RootPath, ServiceManager.UserDefinedPath, "TempSave.idb");
                }
                return _patientKeyFilePath;
            }
        }

        private static string ObsoletePatientDirectoriesFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_obsoletePatientDirectoriesFilePath))
                {
                    _obsoletePatientDirectoriesFilePath = Path.Combine(ServiceManager.RootPath, ServiceManager.UserDefinedPath, "ObsoleteDirectories");
                }
                return _obsoletePatientDirectoriesFilePath;
            }
        }

        #endregion

        #region Constants

        private static readonly Regex InvalidCharRegex = CreateRegex();

        /// <summary>
        /// GA limits in days: 308 is 44 weeks and 280 is 40 weeks; InvalidGA is a sentinel far
        /// outside the valid range.
        /// </summary>
        public static readonly int MaxGA = 308;
        public static readonly int MinGA = 0;
        public static readonly int InvalidGA = int.MinValue;
        public static readonly int NormalGA = 280;

        /// <summary>
        /// Builds one character class from the union of invalid path and file-name characters,
        /// escaped so any regex metacharacters among them stay literal.
        /// </summary>
        private static Regex CreateRegex()
        {
            var invalidFileChars = Path.GetInvalidPathChars().Union(Path.GetInvalidFileNameChars());
            var invalidChars = string.Concat(invalidFileChars);
            return new Regex(string.Format("[{0}]", Regex.Escape(invalidChars)),
                RegexOptions.Compiled);
        }

        /// <summary>
        /// Drops only the characters listed below and keeps everything else in order; null or empty
        /// input gives an empty string.
        /// </summary>
        private static string RemoveInvalidChar(string patientName)
        {
            StringBuilder sb = new StringBuilder();
            string characters = @"\/:*?""<>|";
            if (!string.IsNullOrEmpty(patientName))
            {
                foreach (char c in patientName)
                {
                    if (!characters.Contains(c))
                    {
                        sb.Append(c);
                    }
                }
            }
            return sb.ToString();
        }

        #endregion

        #region Extension Methods

        public static string GetValidPatientName(string patientName)
        {
            return RemoveInvalidChar(patientName);
        }

        /// <summary>
        /// Get the folder name of specific patient's data
        /// </summary>
        /// <remarks>format is "Full Name"-"ID"-"Pkey"</remarks>
        /// <param name="patient">Patient crude data</param>
        public static string GetPatientDataFolder(PatientInfo patient)
        {
            // Null names and ID become empty, so a patient with nothing set yields "[]-[]-[pkey]".
            string firstName = patient.FirstName ?? string.Empty;
            string familyName = patient.FamilyName ?? string.Empty;

            // First and family names are trimmed and joined with no separator, so " Ann " and
            // "Lee" give "AnnLee". The result is then stripped twice, first of the fixed list and
            // then of every platform-invalid character.
            string fullName = GetValidPatientName(string.Format("{0}{1}", firstName.Trim(), familyName.Trim()));

            fullName = InvalidCharRegex.Replace(fullName, string.Empty);

            string pid = patient.PatientId ?? string.Empty;
            pid = InvalidCharRegex.Replace(pid.Trim(), string.Empty);

            // Brackets and hyphens are in neither removal set, so the separators survive; an ID "
            // 12/3 " becomes "123" after trimming and the regex pass.
            string folederName = string.Format("[{0}]-[{1}]-[{2}]", fullName, pid, patient.Pkey);
            return folederName;
        }

        /// <summary>
        /// Uses the same format as the PatientInfo overload but takes separate values; here the
        /// fixed-list removal runs over the finished name and leaves the bracket structure intact.
        /// </summary>
        public static string GetPatientDataFolder(Guid patientPkey, string patientId, string patientFirstName, string patientFamilyName)
        {
            string firstName = patientFirstName ?? string.Empty;
            string familyName = patientFamilyName ?? string.Empty;

            string fullName = string.Format("{0}{1}", firstName.Trim(), familyName.Trim());

            fullName = InvalidCharRegex.Replace(fullName, string.Empty);

            string pid = patientId ?? string.Empty;
            pid = InvalidCharRegex.Replace(pid.Trim(), string.Empty);

            string folederName = string.Format("[{0}]-[{1}]-[{2}]", fullName, pid, patientPkey);
            return RemoveInvalidChar(folederName);
        }        

        public static void WriteDefaultPatientKey(string key)
        {
            try
            {
                // Creates the directory if missing and overwrites the file with the single key
                // line; any failure is logged rather than thrown.
                string path = Path.GetDirectoryName(PatientKeyFilePath);
                if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                using (StreamWriter sw = new StreamWriter(PatientKeyFilePath))
                {
                    sw.WriteLine(key);
                }
            }
            catch (Exception ex)
            {                
                Logger.WriteLineError("Failed to update default patient key. File path:{0}, key:{1}, details:{2}.", PatientKeyFilePath, key, ex);                
            }
        }

        /// <summary>
        /// Appends one line per call, creating the file if needed but not its directory; failures
        /// are logged and the writer is closed in the finally block.
        /// </summary>
        public static void AppendObsoletePatientDirectory(string direcotoryPath)
        {
            StreamWriter sw = null;
            try
            {                
                sw = new StreamWriter(ObsoletePatientDirectoriesFilePath, true);
                sw.WriteLine(direcotoryPath);                
            }
            catch (Exception ex)
            {                                
                Logger.WriteLineError("Failed to save obsolete patient directory to file:{0}, directory:{1}, details:{2}.", ObsoletePatientDirectoriesFilePath, direcotoryPath, ex);                
            }            
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Returns every line of the file and then deletes it, so each entry is handed out once;
        /// with no file the list is empty.
        /// </summary>
        public static List<string> ReadAndDeleteObsoletePatientDirectoriesFile()
        {
            List<string> dirs = new List<string>();
            if (File.Exists(ObsoletePatientDirectoriesFilePath))
            {
                // If reading throws, the error is logged, the lines read so far are returned and
                // the file stays in place.
                try
                {
                    using (var sr = new StreamReader(ObsoletePatientDirectoriesFilePath))
                    {
                        while (!sr.EndOfStream)
                        {
                            dirs.Add(sr.ReadLine());
                        }
                    }
                    //Delete it when finished reading.
                    File.Delete(ObsoletePatientDirectoriesFilePath);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("{0}", ex);
                }
            }
            return dirs;
        }

        /// <summary>
        /// Returns the first line of the key file, or an empty string when the file is missing,
        /// empty or unreadable.
        /// </summary>
        public static string ReadDefaultPatientKey()
        {
            string key = string.Empty;
            if (File.Exists(PatientKeyFilePath))
            {
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PatientKeyFilePath);
                    key = sr.ReadLine() ?? string.Empty;
                }
                catch (Exception ex)
                {                    
                    Logger.WriteLineError("Failed to read default patient key, details:{0}.", ex);                    
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                }
            }
            return key;
        }


        /// <summary>
        /// Returns whole days from the LMP or BBT date to the exam date. TimeSpan.Days truncates,
        /// so 69 days and 23 hours gives 69, and a date after the exam gives a negative count. Null
        /// when the exam date is unset or no date is given.
        /// </summary>
        public static int? CalculateGAbyLMPorBBT(DateTime examDate, DateTime? date)
        {
            int? days = null;
            if (examDate != default(DateTime) &&
                date.HasValue)
            {
                days = (examDate - date.Value).Days;
            }
            return days;
        }

        /// <summary>
        /// Works back from the exam date by gaInDays to an LMP and then adds the term. For a GA of
        /// 70 days the EDD is the exam date plus 210 days, or plus 217 when a week is added.
        /// Without an explicit addOneWeek the system setting decides.
        /// </summary>
        public static DateTime? CalculateEDD(DateTime examDate, float? gaInDays, bool? addOneWeek = null)
        {
            DateTime? eddDate = null;
            if (IsValidDateTime(examDate) && 
                IsValidGA(gaInDays))
            {
                if (!addOneWeek.HasValue)
                {
                    var systemSettingsManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                    addOneWeek = systemSettingsManager.Parameters.GetItem<Alsaren.Models.Base.Parameters.BoolParameter>("AddOneWeekToEddCalc").Value;
                }

                // Date arithmetic that leaves the DateTime range throws, and that case returns
                // null.
                try
                {
                    var lmpDate = examDate - TimeSpan.FromDays(gaInDays.Value);
                    eddDate = lmpDate + (addOneWeek.Value ? TimeSpan.FromDays(287) : TimeSpan.FromDays(280));
                }
                catch (Exception)
                {
                    eddDate = null;
                }                
            }
            return eddDate;
        }

        /// <summary>
        /// Inverse of CalculateEDD under the same setting: the EDD minus 280 or 287 days. It always
        /// reads the setting and has no override.
        /// </summary>
        public static DateTime? CalculateLMP(DateTime? eddDate)
        {
            DateTime? lmp = null;
            if (eddDate.HasValue)
            {
                var systemSettingsManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                var addOneWeek = systemSettingsManager.Parameters.GetItem<Alsaren.Models.Base.Parameters.BoolParameter>("AddOneWeekToEddCalc").Value;
                lmp = addOneWeek ? eddDate.Value.AddDays(-287) : eddDate.Value.AddDays(-280);
            }
            return lmp;
        }

        /// <summary>
        /// Requires a set exam date and a whole-day gap that is a valid GA. When the gap is under a
        /// full day, the exam's year or month must also be later, or its day of month not earlier.
        /// A date at 01:00 the next day against an exam at 22:00 gives 0 days but fails, while two
        /// times on the same day pass.
        /// </summary>
        public static bool ValidateLMPorBBT(DateTime examDate, DateTime dateTime)
        {
            if (examDate != default(DateTime))
            {
                var delta = examDate - dateTime;
                if (IsValidGA(delta.Days))
                {
                    return (delta.Days != 0 || (examDate.Year > dateTime.Year || examDate.Month > dateTime.Month || examDate.Day >= dateTime.Day));
                }
            }
            return false;
        }
        
        /// <summary>
        /// Both overloads accept the closed range MinGA to MaxGA; null is invalid.
        /// </summary>
        public static bool IsValidGA(int? gaInDays)
        {
            return (gaInDays.HasValue && gaInDays <= MaxGA && gaInDays >= MinGA);
        }

        public static bool IsValidGA(float? gaInDays)
        {
            return (gaInDays.HasValue && gaInDays <= MaxGA && gaInDays >= MinGA);
        }

        public static bool IsValidDateTime(DateTime? examDate)
        {
            return (examDate.HasValue && examDate != default(DateTime) && examDate != DateTime.MinValue);
        }

        /// <summary>
        /// Valid only for a positive, non-NaN value; null and float.MinValue are rejected.
        /// </summary>
        public static bool IsValidEFW(float? efw)
        {
            return (efw.HasValue && efw != float.MinValue && !float.IsNaN(efw.Value) && efw > 0);
        }

        #endregion
    }
}
