/*
 * Represents one patient record with its identifiers, veterinary details and the exams that belong
 * to it, all exposed as bindable properties. The mutable exam collection is private and handed out
 * read-only through ExamInfos; AddExam, DeleteExam and SyncExamScansInfo change it and then call
 * UpdateIndexedProperties to refresh LastDate and ImageSize. That refresh first offers the work to
 * the running-exam service and computes locally only when the service reports it did not handle
 * it. The text identifiers are trimmed on set and raise notifications only when the trimmed value
 * differs from the stored one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Mode.Interfaces ;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.ExamInfoModule
{
    public class PatientInfo : PersonBase, IPatientInfo
    {
        private DateTime _createTime;
        private readonly ObservableCollection<ExamInfo> _exams;
        /// <summary>
        /// Backing field for IsDefault; the setter also persists the default-patient key whenever
        /// this changes.
        /// </summary>
        private bool _isDefult;
        private string _patientId;
        private string _secondId;
        private Guid _primaryKey;
        private SpeciesType _speciesType;
        private string _breed;
        private string _owner;
        /// <summary>
        /// Initialized from product resource settings by the public constructor and stored as a
        /// plain integer.
        /// </summary>
        private int _sceneMode;

        /// <summary>
        /// Record creation time.
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return _createTime;
            }

            set
            {
                _createTime = value;
                // IsClosed depends on CreateTime, so it is announced, but only when the new time
                // leaves the record closed; CreateTime itself raises no notification.
                if (IsClosed)
                {
                    RaisePropertyChanged(() => IsClosed);
                }
            }
        }

        /// <summary>
        /// Returns the same collection that ExamInfos wraps, but writable; items added or removed
        /// through it skip AddExam's ExamId check and do not refresh LastDate or ImageSize.
        /// </summary>
        public ICollection<ExamInfo> ExamEntities  // for entity framework refactoring
        {
            get
            {
                return _exams;
            }
        }

        public ReadOnlyObservableCollection<ExamInfo> ExamInfos { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the record was created more than one day ago and is not the default patient.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // Computed from the current UTC clock on every read, so it changes over time
                // without any notification. Example: a record created 30 hours ago gives TotalDays
                // 1.25 and is closed; one created 20 hours ago is not. The default patient is
                // never closed.
                return !IsDefault && (DateTime.UtcNow - CreateTime).TotalDays > 1;    
            }
        }

        public bool IsDefault
        {
            get
            {
                return _isDefult;
            }

            set
            {
                // Returning early on an unchanged value avoids rewriting the stored
                // default-patient key and raising a redundant notification.
                if (_isDefult == value)
                    return;
               
                // Setting stores this patient's Pkey as the default key and clearing writes an
                // empty key; the key is written before the field changes, so Pkey must already be
                // assigned when this becomes true.
                if (value)
                {
                    PatientUtilities.WriteDefaultPatientKey(Pkey.ToString());
                }
                else
                {
                    PatientUtilities.WriteDefaultPatientKey(string.Empty);
                }
                _isDefult = value;
                RaisePropertyChanged(() => IsDefault);
            }
        }

        public DateTime? LastDate { get; set; }

        public string PatientId
        {
            get
            {
                return _patientId;
            }

            set
            {
                // The comparison uses the result of TrimInput, not the raw input, so only a change
                // in the normalized value is stored and announced.
                var patientIdTemp = Utility.TrimInput(value);
                if (patientIdTemp != _patientId)
                {
                    _patientId = patientIdTemp;
                    RaisePropertyChanged(() => PatientId);
                }
            }
        }

        /// <summary>
        /// Plain key with no notification; IsDefault reads it when writing the default-patient key.
        /// </summary>
        public Guid Pkey
        {
            get { return _primaryKey; }
            set { _primaryKey = value; }
        }

        public string SecondId
        {
            get
            {
                return _secondId;
            }

            set
            {
                // A null value stays null; otherwise surrounding white space is removed before
                // comparing, so re-entering the same id with extra spaces changes nothing.
                string secondIdTemp = value?.Trim();
                if (secondIdTemp != _secondId)
                {
                    _secondId = secondIdTemp;
                    RaisePropertyChanged(() => SecondId);
                }
            }
        }

        /// <summary>
        /// 兽用超声检查中去掉不适应外语（非中文）时产生的空间变窄问题
        /// </summary>
        public bool IsNotChinese
        {
            get
            {
                // The language setting is looked up on every read; when the setting manager
                // service is unavailable the property reports false.
                ISystemSettingManager systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                if (systemSettingManager != null)
                {
                    string language = systemSettingManager.Parameters["Language"].GetAsString();
                    // Only the exact text "Chinese" counts as Chinese; any other language value
                    // gives true.
                    return language != "Chinese";
                }
                return false;
            }
        }

        public Int64? HospitalId { get; set; }

        public SpeciesType Species
        {
            get
            {
                return _speciesType;
            }
            set
            {
                // SpeciesDb is announced too because it is derived from the same field.
                if (value != _speciesType)
                {
                    _speciesType = value;
                    RaisePropertyChanged("Species");
                    RaisePropertyChanged("SpeciesDb");
                }
            }
        }

        /// <summary>
        /// Value for Entity Framework Saving
        /// </summary>
        public int SpeciesDb
        {
            get
            {
                // Maps each species to a fixed stored integer, e.g. Swine stores 2 and Canine
                // stores 6; Bovine and any species not listed both store 0, so an unlisted species
                // reads back as Bovine.
                int speciesDb = 0;
                {
                    switch (_speciesType)
                    {
                        case SpeciesType.Bovine:
                            speciesDb = 0;
                            break;
                        case SpeciesType.Poultry:
                            speciesDb = 1;
                            break;
                        case SpeciesType.Swine:
                            speciesDb = 2;
                            break;
                        case SpeciesType.Ovine:
                            speciesDb = 3;
                            break;
                        case SpeciesType.Fish:
                            speciesDb = 4;
                            break;
                        case SpeciesType.Equine:
                            speciesDb = 5;
                            break;
                        case SpeciesType.Canine:
                            speciesDb = 6;
                            break;
                        default:
                            speciesDb = 0;
                            break;
                    }
                }
                return speciesDb;
            }

            set
            {
                // Inverse of the getter; values outside 0–6, such as 9 or −1, fall back to Bovine.
                // Assigning through Species means notifications follow its change check.
                switch (value)
                {
                    case 0:
                        Species = SpeciesType.Bovine;
                        break;
                    case 1:
                        Species = SpeciesType.Poultry;
                        break;
                    case 2:
                        Species = SpeciesType.Swine;
                        break;
                    case 3:
                        Species = SpeciesType.Ovine;
                        break;
                    case 4:
                        Species = SpeciesType.Fish;
                        break;
                    case 5:
                        Species = SpeciesType.Equine;
                        break;
                    case 6:
                        Species = SpeciesType.Canine;
                        break;
                    default:
                        Species = SpeciesType.Bovine;
                        break;
                }
            }
        }
      
        public string Breed
        {
            get
            {
                return _breed;
            }
            set
            {
                // Same trimming and change check as SecondId: null stays null and only a changed
                // trimmed value is stored and announced.
                string breedTemp = value?.Trim();
                if (breedTemp != _breed)
                {
                    _breed = breedTemp;
                    RaisePropertyChanged(()=>Breed);
                }
            }
        }

        public string Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                // Same trimming and change check as Breed.
                string ownerTemp = value?.Trim();
                if (ownerTemp != _owner)
                {
                    _owner = ownerTemp;
                    RaisePropertyChanged(() => Owner);
                }
            }
        }

        /// <summary>
        /// The last configuration of Scene Mode
        /// </summary>
        public int SceneMode
        {
            get
            {
                return _sceneMode;
            }

            set
            {
                // Notifies only on a real change.
                if (value != _sceneMode)
                {
                    _sceneMode = value;
                    RaisePropertyChanged(() => SceneMode);
                }
            }
        }
        

        /// <summary>
        /// 用于Linq Select
        /// </summary>
        private PatientInfo()
        {
            // Creates the exam collection and the read-only wrapper that tracks it, so both always
            // show the same items; the public constructor chains through here.
            _exams = new ObservableCollection<ExamInfo>();
            ExamInfos = _exams.AsReadOnly();
        }

        /// <param name="key">It will make a guid automaticaly if not specified</param>
        public PatientInfo(Guid key): this()
        {
            // The key is stored exactly as passed and the creation time is the current UTC time,
            // which starts the one-day window used by IsClosed.
            _primaryKey = key;
            _createTime = DateTime.UtcNow;
            // SceneMode is read from the product's general specification resource, with 0 passed
            // as the fallback value.
            SceneMode = ResourceManager.GetValue("Product-GeneralSpecification", "ApplicableSceneMode", 0);
        }

        public bool IsDemoPatient
        {
            get
            {
                // A demo id starts with "Demo" in any letter case and has '-' or '_' as its fifth
                // character: "demo_01" qualifies, while "Demo1" and "Demos-x" do not. The length
                // check comes first so indexing position 4 is always in range.
                return PatientId != null && PatientId.Length >= 5 && (PatientId[4] == '-' || PatientId[4] == '_') && PatientId.StartsWith("Demo", StringComparison.OrdinalIgnoreCase);
            }
        }

        public void DeleteExam(ExamInfo exam)
        {
            Validator.CheckArgumentNotNull(exam, "exam");

            // Matching is by ExamId, not by reference, so a different instance with the same id is
            // removed; only the first match goes, and indexes are refreshed only when something
            // was removed.
            for (int i = 0; i < _exams.Count; ++i)
            {
                if (_exams[i].ExamId == exam.ExamId)
                {
                    _exams.RemoveAt(i);
                    UpdateIndexedProperties();
                    break;
                }
            }
        }

        public bool ExistExam(ExamInfo exam)
        {
            // The comparer decides equality by ExamId alone, so two distinct objects with the same
            // id count as the same exam.
            return _exams.Contains(exam, new PropertyDeterminedEqualityComparer<ExamInfo, string>((examInfo) => examInfo.ExamId));
        }

        internal void AddExam(ExamInfo exam)
        {
            // An exam whose ExamId is already present is ignored, keeping ExamIds unique within
            // this patient.
            if (!ExistExam(exam))
            {
                _exams.Add(exam);
                UpdateIndexedProperties();
            }
        }

        public void SyncExamScansInfo(ExamInfo exam)
        {
            // Only an exam already held with the same ExamId is updated; for an unknown exam
            // nothing changes and no refresh happens.
            var dbExam = _exams.FirstOrDefault(x => x.ExamId == exam.ExamId);
            if (dbExam != null)
            {
                // The held exam takes the incoming exam date, has its source cleared, and is
                // passed every scan of the incoming exam through AddScan.
                dbExam.ExamDate = exam.ExamDate;
                dbExam.Source = string.Empty;
                var addedItems = exam.ScanInfos;
                foreach (var scanInfo in addedItems)
                {
                    dbExam.AddScan(scanInfo);
                }

                UpdateIndexedProperties();
            }
        }

        public IDictionary<string, object> UpdateIndexedProperties()
        {
            // When the running-exam service reports it handled the update, an empty dictionary is
            // returned and LastDate and ImageSize are left unchanged here.
            var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            if (!runningExam.UpdatePatientIndexProperties())
            {
                return ImplementUpdateIndexProperties();
            }
            return new Dictionary<string, object>();
        }

        private IDictionary<string, object> ImplementUpdateIndexProperties()
        {
            // LastDate is the latest exam date, or null when there are no exams.
            LastDate = _exams.Count != 0 ? _exams.Max(x => x.ExamDate) : (DateTime?)null;
            RaisePropertyChanged(() => LastDate);

            // ImageSize sums each exam's ImageSize from 0, so exams of 100 and 250 give 350 and no
            // exams give 0.
            ImageSize = _exams.Aggregate(0L, (sum, next) => sum + next.ImageSize);
            RaisePropertyChanged(() => ImageSize);

            // The returned dictionary carries the two new values keyed by their property names.
            return new Dictionary<string, object>()
                {
                    {"LastDate", LastDate},
                    {"ImageSize", ImageSize},
                };
        }

        /// <summary>
        /// Gets the image/thumbnail size of the patient
        /// </summary>
        public long ImageSize { get; set; }

        // The models' IPatientInfo also names a profile and a unit-bearing age: this patient is its
        // own record (no profile behind it), and its age is kept in whole years.
        IPatientProfile IPatientInfo.Profile { get { return null; } }

        /// <summary>
        /// Built anew on each read from DbAge, with 0 years when DbAge is null, and carries the
        /// birthday alongside.
        /// </summary>
        IAge IPatientInfo.Age { get { return new YearAge(DbAge ?? 0, BirthDay); } }

        /// <summary>
        /// Year-only age: month, week and day are fixed at zero and the unit is fixed at years.
        /// </summary>
        private class YearAge : IAge
        {
            public YearAge(int year, DateTime? birthDay)
            {
                Year = year;
                BirthDay = birthDay;
            }

            public int Year { get; private set; }
            public int Month { get { return 0; } }
            public int Week { get { return 0; } }
            public int Day { get { return 0; } }
            public AgeUnits Unit { get { return AgeUnits.Year; } }
            public DateTime? BirthDay { get; private set; }
        }
    }
}
