/*
 * Serializable patient record with optional detail blocks for obstetric, gynecological and urology
 * data, each able to copy itself. Nullable numbers let fields stay unset, while the date fields
 * start at a fixed parsed date instead of null. The display name depends on the UI language and a
 * system name-format parameter, both read on each access.
 */
using System;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;
using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    [DataContract]
    public class PatientInfo
    {
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// Not serialized, but Clone still copies it.
        /// </summary>
        [IgnoreDataMember]
        public string Description { get; set; }
        [DataMember]
        public string PatientId { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public bool? IsMale { get; set; }
        [DataMember]
        public float? Height { get; set; }
        [DataMember]
        public float? Weight { get; set; }
        [DataMember]
        public PatientOBInfo PatientObInfo { get; set; }
        [DataMember]
        public PatientGYNInfo PatientGynInfo { get; set; }
        [DataMember]
        public PatientURInfo PatientUrInfo { get; set; }

        /// <summary>
        /// Reads the NameFormat parameter only when the UI language is "English", and there "First
        /// Family" gives FirstName then LastName. Every other case, including a missing parameter
        /// or another language, gives LastName then FirstName. For example, FirstName "Ann" and
        /// LastName "Lee" yield "Lee Ann". A null part formats as empty, leaving a leading or
        /// trailing space.
        /// </summary>
        [CustomIgnore]
        public string PatientName
        {
            get
            {
                if (TranslateHelper.CurrentLanguage == "English")
                {
                    var nameParam = AppManager.Instance.GetManager<ISystemManager>().GetParameter<EnumStringParameter>("NameFormat");
                    if (nameParam != null)
                    {
                        if (nameParam.Value == "First Family")
                        {
                            return string.Format("{0} {1}", FirstName, LastName);
                        }
                    }
                }

                return string.Format("{1} {0}", FirstName, LastName);
            }
        }

        /// <summary>
        /// Starts as a date parsed from text rather than null, so an unset birthday reads as that
        /// date. The same default is used for LMP, BBT and EstimateDueDate. DateTime.Parse runs
        /// with the current culture each time an instance is constructed.
        /// </summary>
        [DataMember]
        public DateTime? Birthday { get; set; } = DateTime.Parse("1900-1-1");

        /// <summary>
        /// The copy calls Clone on each detail object that is set; a null one stays null in the
        /// copy. Strings are shared between the copies.
        /// </summary>
        public PatientInfo Clone()
        {
            return new PatientInfo()
            {
                Id = this.Id,
                Description = this.Description,
                PatientId = this.PatientId,
                FirstName = this.FirstName,
                LastName = this.LastName,
                Birthday = this.Birthday,
                IsMale = this.IsMale,
                Height = this.Height,
                Weight = this.Weight,
                PatientObInfo = this.PatientObInfo?.Clone(),
                PatientGynInfo = this.PatientGynInfo?.Clone(),
                PatientUrInfo = this.PatientUrInfo?.Clone()
            };
        }
    }

    /// <summary>
    /// Obstetric details extend the gynecological ones, so AB, Ectopic, Gravida, LMP and Para are
    /// shared. BBT and EstimateDueDate start at the same parsed default as the other dates.
    /// </summary>
    [DataContract]
    public class PatientOBInfo : PatientGYNInfo
    {
        [DataMember]
        public DateTime? BBT { get; set; } = DateTime.Parse("1900-1-1");
        [DataMember]
        public DateTime? EstimateDueDate { get; set; } = DateTime.Parse("1900-1-1");
        [DataMember]
        public int? FetusNumber { get; set; }
        [DataMember]
        public int? GestationalAge { get; set; }

        [DataMember]
        public int? GestationalAgeOrigin { get; set; }

        /// <summary>
        /// Hides rather than overrides the base Clone, so the static type of the reference chooses
        /// the method. Through a PatientGYNInfo reference, the copy is a plain PatientGYNInfo and
        /// the obstetric fields are dropped. PatientInfo.Clone calls it through a
        /// PatientOBInfo-typed property, so that path keeps them. This version copies every base
        /// field and every field of its own.
        /// </summary>
        public new PatientOBInfo Clone()
        {
            return new PatientOBInfo()
            {
                AB = this.AB,
                Ectopic = this.Ectopic,
                Gravida = this.Gravida,
                LMP = this.LMP,
                Para = this.Para,
                FetusNumber = this.FetusNumber,
                BBT = this.BBT,
                EstimateDueDate = this.EstimateDueDate,
                GestationalAge = this.GestationalAge,
                GestationalAgeOrigin = this.GestationalAgeOrigin,
            };
        }
    }

    [DataContract]
    public class PatientGYNInfo
    {
        [DataMember]
        public int? AB { get; set; }
        [DataMember]
        public string Ectopic { get; set; }
        [DataMember]
        public int? Gravida { get; set; }
        [DataMember]
        public DateTime? LMP { get; set; } = DateTime.Parse("1900-1-1");
        [DataMember]
        public int? Para { get; set; }

        /// <summary>
        /// Field-by-field copy. The values are nullable structs or a string, so the copy shares no
        /// mutable state with the source.
        /// </summary>
        public PatientGYNInfo Clone()
        {
            return new PatientGYNInfo()
            {
                AB = this.AB,
                Ectopic = this.Ectopic,
                Gravida = this.Gravida,
                LMP = this.LMP,
                Para = this.Para
            };
        }
    }
    
    /// <summary>
    /// Urology details: two optional floats, PPSACoefficient and PSA, both null until set.
    /// </summary>
    [DataContract]
    public class PatientURInfo
    {
        [DataMember]
        public float? PPSACoefficient { get; set; }
        [DataMember]
        public float? PSA { get; set; }

        /// <summary>
        /// Plain copy of both values; a null stays null.
        /// </summary>
        public PatientURInfo Clone()
        {
            return new PatientURInfo()
            {
                PPSACoefficient = this.PPSACoefficient,
                PSA = this.PSA
            };
        }
    }

}
