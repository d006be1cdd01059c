/*
 * Describes one exam record: patient names and id, exam and accession ids, the organization and
 * terminal it came from, and when it was created, plus two display strings derived from those
 * fields.
 */
using System;
using System.Collections.Generic;
using Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class ExamRecord : LocalDbModelBase 
    {
        public DateTime CreateTime { get; set; }

        public string OrgnizationDescription { get; set; }

        public string TerminalDescription { get; set; }

        public string PatientId { get; set; }

        public string PatientFirstName { get; set; }

        public string PatientLastName { get; set; }

        /// <summary>
        /// Only when the current language is English and the NameFormat parameter is "First Family"
        /// does the first name lead; otherwise the last name comes first. Trim drops the separating
        /// space when one part is empty, so a first name "Ann" with a null last name gives "Ann".
        /// </summary>
        [CustomIgnore]
        public string PatientName
        {
            get
            {
                if (TranslateHelper.CurrentLanguage == @"English")
                {
                    var csNameFormat = AppManager.Instance.GetManager<ISystemManager>().GetParameter<EnumStringParameter>("NameFormat");
                    if (csNameFormat != null && csNameFormat.Value == "First Family")
                        return string.Format("{0} {1}", PatientFirstName, PatientLastName).Trim();
                }
                return string.Format("{0} {1}", PatientLastName, PatientFirstName).Trim();
            }
        }

        /// <summary>
        /// Joins the two descriptions with " - " and does not trim, so an empty terminal
        /// description leaves "Org - ".
        /// </summary>
        [CustomIgnore]
        public string WhereFrom
        {
            get { return string.Format("{0} - {1}", OrgnizationDescription, TerminalDescription); }
        }

        public string ExamId { get; set; }

        public string AccessionNumber { get; set; }

        public string ExpertId { get; set; }

        /// <summary>
        /// The record's AI diagnosis results, kept by the client (no protocol message carries them).
        /// </summary>
        [CustomIgnore]
        public List<AIDiagResultInfo> AIDiagnosisRecordInfos { get; set; }

        /// <summary>
        /// Where the record comes from; the display panels offer measuring only on records that are
        /// neither local nor forwarded.
        /// </summary>
        [CustomIgnore]
        public ExamDatasourceType ExamDatasource { get; set; }
    }

    /// <summary>
    /// Source kinds stored in ExamRecord.ExamDatasource.
    /// </summary>
    public enum ExamDatasourceType
    {
        Cloud,
        Local,
        Forward
    }
}
