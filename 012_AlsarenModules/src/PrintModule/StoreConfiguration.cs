/*
 * Holds storage settings: destination, file format, image type, several flags, and a time span
 * whose bounds depend on the format. After each change it raises ValueChanged with the entity that
 * changed. Setters only act when the value differs, and several of them cascade. The destination
 * sets the allowed format list and may force Dcm and keep-local. The format reloads the time span
 * bounds and clamps the span. Changing the min or max clamps the current span. ToString writes
 * ';'-separated "Name:value" pairs, and FromString reads them back through the setters, so the
 * same cascades and guards apply during parsing. StoreConfigurationBuilder creates instances from
 * such strings under the label "StoreConfiguration".
 */
using System;
using System.Collections.ObjectModel;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.PrintModule
{
    #region StoreConfiguration

    /// <summary>
    ///     存储配置
    /// </summary>
    public class StoreConfiguration
    {
        #region Private Fields

        private StoreDestinationEnum _storeDestination;

        private StoreFileFormat _fileFormat;

        private bool _keepFileOnLocalMachine;

        private bool _uploadAfterEndExam;

        private bool _includingPatientInfoOnSnapshot;

        private bool _alwaysStoreSingleFrameImage;

        private bool _alwaysStoreMultiFrameImage;

        private StoreImageTypeEnum _imageType;

        /// <summary>
        /// Static and shared by all instances. The first constructor fills it from StorerFactory.
        /// The SupportDestinations property reads the factory directly instead of this field.
        /// </summary>
        private static NotificationList<StoreDestinationEnum> _supportDestinations;

        /// <summary>
        /// Per instance. OnlyDicomFormat and NormalFormatMode change this list in place with Clear
        /// and Add, so anything holding SupportStoreFileFormats sees the change.
        /// </summary>
        private NotificationList<StoreFileFormat> _supportFileFormats = new NotificationList<StoreFileFormat>
        {
            StoreFileFormat.Vrd,
            StoreFileFormat.Dcm,
            StoreFileFormat.Mpg
        };

        private readonly NotificationList<StoreImageTypeEnum> _supportImageTypes = new NotificationList<StoreImageTypeEnum>
        {
            StoreImageTypeEnum.Png,
            StoreImageTypeEnum.Jpeg,
            StoreImageTypeEnum.Bmp
        };

        /// <summary>
        /// The constructor clamps this starting value into the Vrd bounds.
        /// </summary>
        private double _storageTimeSpan = 5d;

        private double _maxStorageTimeSpan;

        private double _minStorageTimeSpan;
        #endregion


        #region Event

        /// <summary>
        ///     Emits when this object has value changed.
        /// </summary>
        public event EventHandler<StoreConfigurationChangedEventArgs> ValueChanged;

        #endregion

        #region Public Properties

        public bool AlwaysStoreSingleFrameImage
        {
            get
            {
                return _alwaysStoreSingleFrameImage;
            }

            set
            {
                if (_alwaysStoreSingleFrameImage != value)
                {
                    _alwaysStoreSingleFrameImage = value;
                    OnValueChanged(StoreConfigurationEntity.AlwaysStoreSingleFrameImage);
                }
            }
        }

        public bool AlwaysStoreMultiFrameImage
        {
            get
            {
                return _alwaysStoreMultiFrameImage;
            }

            set
            {
                if (_alwaysStoreMultiFrameImage != value)
                {
                    _alwaysStoreMultiFrameImage = value;
                    OnValueChanged(StoreConfigurationEntity.AlwaysStoreMultiFrameImage);
                }
            }
        }

        public bool IncludingPatientInfoOnSnapshot
        {
            get
            {
                return _includingPatientInfoOnSnapshot;
            }

            set
            {
                if (_includingPatientInfoOnSnapshot != value)
                {
                    _includingPatientInfoOnSnapshot = value;
                    OnValueChanged(StoreConfigurationEntity.IncludingPatientInfoOnSnapshot);
                }
            }
        }

        public IReadableList<StoreImageTypeEnum> SupportStoreImageTypes
        {
            get
            {
                return _supportImageTypes;
            }
        }

        public bool UploadAfterEndExam
        {
            get
            {
                return _uploadAfterEndExam;
            }

            set
            {
                if (value != _uploadAfterEndExam)
                {
                    _uploadAfterEndExam = value;
                    OnValueChanged(StoreConfigurationEntity.UploadAfterEndExam);
                }
            }
        }

        public double StorageTimeSpan
        {
            get
            {
                return _storageTimeSpan;
            }

            set
            {
                // Values outside [MinStorageTimeSpan, MaxStorageTimeSpan], or within 1e-6 of the
                // current value, are silently ignored. With the Mpg bounds of 1 to 30, setting 45
                // leaves the span unchanged and raises no event.
                if (!NumericTools.AlmostEquals(_storageTimeSpan, value, 0.000001d) && value >= MinStorageTimeSpan && value <= MaxStorageTimeSpan)
                {
                    _storageTimeSpan = value;
                    OnValueChanged(StoreConfigurationEntity.StorageTimeSpan);
                }
            }
        }

        public double MaxStorageTimeSpan
        {
            get
            {
                return _maxStorageTimeSpan;
            }

            set
            {
                if (!NumericTools.AlmostEquals(_maxStorageTimeSpan, value, 0.000001d))
                {
                    _maxStorageTimeSpan = value;
                    OnValueChanged(StoreConfigurationEntity.MaxStorageTimeSpan);
                    // For example, a span of 20 with the max set to 10 becomes 10, and both
                    // MaxStorageTimeSpan and StorageTimeSpan events are raised. Nothing here
                    // checks the new max against the min.
                    if (_storageTimeSpan > _maxStorageTimeSpan)
                    {
                        _storageTimeSpan = _maxStorageTimeSpan;
                        OnValueChanged(StoreConfigurationEntity.StorageTimeSpan);
                    }
                }
            }
        }

        public double MinStorageTimeSpan
        {
            get
            {
                return _minStorageTimeSpan;
            }

            set
            {
                if (!NumericTools.AlmostEquals(_minStorageTimeSpan, value, 0.000001d))
                {
                    _minStorageTimeSpan = value;
                    OnValueChanged(StoreConfigurationEntity.MinStorageTimeSpan);
                    // Mirrors the max setter. A span of 2 with the min set to 5 becomes 5.
                    if (_storageTimeSpan < _minStorageTimeSpan)
                    {
                        _storageTimeSpan = _minStorageTimeSpan;
                        OnValueChanged(StoreConfigurationEntity.StorageTimeSpan);
                    }
                }
            }
        }

        public bool KeepFileOnLocalMachine
        {
            get
            {
                return _keepFileOnLocalMachine;
            }

            set
            {
                // While the destination is the local machine the flag can only be turned on, so it
                // stays true once StoreDestination sets it on entering that mode.
                if (value != _keepFileOnLocalMachine && (value || StoreDestination != StoreDestinationEnum.LocalMachine))
                {
                    _keepFileOnLocalMachine = value;
                    OnValueChanged(StoreConfigurationEntity.KeepFileOnLocalMachine);
                }
            }
        }

        /// <summary>
        /// Has no backing field. The StoreDestination setter raises its change event.
        /// </summary>
        public bool IsUploadAfterEndExamVisible
        {
            get
            {
                return StoreDestination == StoreDestinationEnum.DicomServer || StoreDestination == StoreDestinationEnum.VCloudServer;
            }
        }

        /// <summary>
        /// True only while FileFormat is Mpg.
        /// </summary>
        public bool IsImageTypeVisible
        {
            get
            {
                return FileFormat == StoreFileFormat.Mpg;
            }
        }

        public bool IsKeepFileOnLocalMachineVisible
        {
            get
            {
                return StoreDestination != StoreDestinationEnum.LocalMachine;
            }
        }

        public StoreDestinationEnum StoreDestination
        {
            get
            {
                return _storeDestination;
            }

            // Order matters: FileFormat is set to Dcm before the format list shrinks, and
            // KeepFileOnLocalMachine is set to true once the destination is local, which the guard
            // in its setter lets through.
            set
            {
                if (_storeDestination != value)
                {
                    _storeDestination = value;
                    // The FileFormat setter forces Dcm only for DicomServer. For DicomMwl it is
                    // this explicit assignment that makes the format Dcm.
                    if (_storeDestination == StoreDestinationEnum.DicomServer || _storeDestination == StoreDestinationEnum.DicomMwl)
                    {
                        FileFormat = StoreFileFormat.Dcm;
                        OnlyDicomFormat();
                    }
                    else
                    {
                        NormalFormatMode();
                    }

                    if (_storeDestination == StoreDestinationEnum.LocalMachine)
                    {
                        KeepFileOnLocalMachine = true;
                    }

                    // Both visibility events are raised on every destination change, even when
                    // visibility did not change.
                    OnValueChanged(StoreConfigurationEntity.IsUploadAfterEndExamVisible);
                    OnValueChanged(StoreConfigurationEntity.IsKeepFileOnLocalMachineVisible);
                    OnValueChanged(StoreConfigurationEntity.StorStoreDestination);
                }
            }
        }

        public StoreFileFormat FileFormat
        {
            get
            {
                return _fileFormat;
            }

            set
            {
                if (_fileFormat != value)
                {
                    // While the destination is DicomServer, any requested format is stored as Dcm.
                    // Setting Mpg there still runs RefreshStorageTimeSpan and raises the
                    // FileFormat event, even though the stored format is still Dcm.
                    _fileFormat = _storeDestination == StoreDestinationEnum.DicomServer ? StoreFileFormat.Dcm : value;

                    RefreshStorageTimeSpan(_fileFormat);

                    OnValueChanged(StoreConfigurationEntity.FileFormat);
                }
            }
        }

        public StoreImageTypeEnum ImageType
        {
            get
            {
                return _imageType;
            }

            set
            {
                if (_imageType != value)
                {
                    _imageType = value;
                    OnValueChanged(StoreConfigurationEntity.ImageType);
                }
            }
        }

        public ReadOnlyCollection<StoreDestinationEnum> SupportDestinations
        {
            get
            {
                return StorerFactory.SupportDestinations;
            }
        }

        public IReadableList<StoreFileFormat> SupportStoreFileFormats
        {
            get
            {
                return _supportFileFormats;
            }
        }
        #endregion

        /// <summary>
        /// Enums are written as their int values. Min and max are not written, because they are
        /// derived again from FileFormat when read.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "StoreDestination:{0};FileFormat:{1};KeepFileOnLocalMachine:{2};UploadAfterEndExam:{3};ImageType:{4};IncludingPatientInfoOnSnapshot:{5};AlwaysStoreSingleFrameImage:{6};StorageTimeSpan:{7};AlwaysStoreMultiFrameImage:{8}",
                (int)StoreDestination,
                (int)FileFormat,
                KeepFileOnLocalMachine,
                UploadAfterEndExam,
                (int)ImageType,
                IncludingPatientInfoOnSnapshot,
                AlwaysStoreSingleFrameImage,
                StorageTimeSpan,
                AlwaysStoreMultiFrameImage);
        }

        /// <summary>
        /// Fields are assigned directly, so no setter cascades run. The events raised by
        /// RefreshStorageTimeSpan have no subscribers yet. Two flags come from system settings, so
        /// ServiceManager must already provide ISystemSettingManager.
        /// </summary>
        public StoreConfiguration()
        {
            if (_supportDestinations == null)
            {
                _supportDestinations = new NotificationList<StoreDestinationEnum>(StorerFactory.SupportDestinations);
            }

            _storeDestination = StoreDestinationEnum.LocalMachine;
            _fileFormat = StoreFileFormat.Vrd;
            _imageType = StoreImageTypeEnum.Png;

            // The starting span of 5 is clamped into the Vrd bounds, which default to 1 and 1500,
            // so it stays 5.
            RefreshStorageTimeSpan(_fileFormat);

            _keepFileOnLocalMachine = true;
            _includingPatientInfoOnSnapshot = ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.GetItem<BoolParameter>("IncludingPatientInfoOnSnapshot").Value;
            _alwaysStoreSingleFrameImage = ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.GetItem<BoolParameter>("AlwaysStoreSingleFrameImage").Value;
        }

        /// <summary>
        ///     复制对象
        /// </summary>
        /// <returns>返回新配置对象</returns>
        public StoreConfiguration Clone()
        {
            // The initializer runs the setters in the order written. FileFormat is set while the
            // new object's destination is still LocalMachine, so DicomServer does not force Dcm
            // yet. StoreDestination then applies its cascade. A false KeepFileOnLocalMachine is
            // rejected when the destination is LocalMachine. The span is set last, so it must fall
            // within the bounds that the format reload produced, or it keeps its current value.
            return new StoreConfiguration
            {
                FileFormat = FileFormat,
                StoreDestination = StoreDestination,
                KeepFileOnLocalMachine = KeepFileOnLocalMachine,
                UploadAfterEndExam = UploadAfterEndExam,
                IncludingPatientInfoOnSnapshot = IncludingPatientInfoOnSnapshot,
                AlwaysStoreSingleFrameImage = AlwaysStoreSingleFrameImage,
                AlwaysStoreMultiFrameImage = AlwaysStoreMultiFrameImage,
                ImageType = ImageType,
                
                MinStorageTimeSpan = MinStorageTimeSpan,
                MaxStorageTimeSpan = MaxStorageTimeSpan,
                StorageTimeSpan = StorageTimeSpan
            };
        }

        /// <summary>
        /// Reads the bounds from the "StorageTimeSpan" resource section. The last arguments are 1
        /// to 1500 for Vrd, and 1 to 30 for Mpg (under the Avi keys) and for Dcm. Any other format
        /// keeps the previous bounds.
        /// </summary>
        private void RefreshStorageTimeSpan(StoreFileFormat storeFileFormat)
        {
            switch (storeFileFormat)
            {
                case StoreFileFormat.Vrd: // vrd
                    _minStorageTimeSpan = ResourceManager.GetValue("StorageTimeSpan", "VrdMinStorageTimeSpan", 1);
                    _maxStorageTimeSpan = ResourceManager.GetValue("StorageTimeSpan", "VrdMaxStorageTimeSpan", 1500);
                    break;
                case StoreFileFormat.Mpg: // Mpg
                    _minStorageTimeSpan = ResourceManager.GetValue("StorageTimeSpan", "AviMinStorageTimeSpan", 1);
                    _maxStorageTimeSpan = ResourceManager.GetValue("StorageTimeSpan", "AviMaxStorageTimeSpan", 30);
                    break;
                case StoreFileFormat.Dcm:
                    _minStorageTimeSpan = ResourceManager.GetValue("StorageTimeSpan", "DicomMinStorageTimeSpan", 1);
                    _maxStorageTimeSpan = ResourceManager.GetValue("StorageTimeSpan", "DicomMaxStorageTimeSpan", 30);
                    break;
            }

            // The span is clamped through the fields without raising a StorageTimeSpan event. For
            // example, a span of 100 under Vrd becomes 30 after switching to Mpg with the default
            // bounds.
            if (_storageTimeSpan > MaxStorageTimeSpan)
            {
                _storageTimeSpan = MaxStorageTimeSpan;
            }

            if (_storageTimeSpan < MinStorageTimeSpan)
            {
                _storageTimeSpan = MinStorageTimeSpan;
            }

            OnValueChanged(StoreConfigurationEntity.MinStorageTimeSpan);
            OnValueChanged(StoreConfigurationEntity.MaxStorageTimeSpan);
        }

        /// <summary>
        /// Parses ';'-separated "Name:value" pairs. Pairs that do not split into exactly two parts,
        /// and unknown names, are skipped. Setters run in string order. ToString writes
        /// StoreDestination before FileFormat, so the destination cascade comes first, and
        /// KeepFileOnLocalMachine is applied after the destination.
        /// </summary>
        public virtual void FromString(string value)
        {
            var parameters = value.Split(';');
            foreach (var parameter in parameters)
            {
                var keyValue = parameter.Split(':');
                if (keyValue.Length == 2)
                {
                    if (keyValue[0] == "StoreDestination")
                    {
                        StoreDestination = keyValue[1].ToEnum(StoreDestinationEnum.LocalMachine);
                    }

                    if (keyValue[0] == "ImageType")
                    {
                        ImageType = keyValue[1].ToEnum(StoreImageTypeEnum.Png);
                    }

                    if (keyValue[0] == "FileFormat")
                    {
                        // A stored FileFormat of "3" is read as "2" before the enum conversion.
                        if (!string.IsNullOrEmpty(keyValue[1]) && string.CompareOrdinal(keyValue[1], "3") == 0)
                        {
                            keyValue[1] = "2";
                        }

                        FileFormat = keyValue[1].ToEnum(StoreFileFormat.Vrd);
                    }

                    if (keyValue[0] == "ImageType")
                    {
                        ImageType = keyValue[1].ToEnum(StoreImageTypeEnum.Png);
                    }

                    if (keyValue[0] == "KeepFileOnLocalMachine")
                    {
                        KeepFileOnLocalMachine = keyValue[1].ToBoolean(true);
                    }

                    if (keyValue[0] == "IncludingPatientInfoOnSnapshot")
                    {
                        IncludingPatientInfoOnSnapshot = keyValue[1].ToBoolean(false);
                    }

                    if (keyValue[0] == "AlwaysStoreSingleFrameImage")
                    {
                        AlwaysStoreSingleFrameImage = keyValue[1].ToBoolean(false);
                    }

                    if (keyValue[0] == "AlwaysStoreMultiFrameImage")
                    {
                        AlwaysStoreMultiFrameImage = keyValue[1].ToBoolean(false);
                    }

                    if (keyValue[0] == "UploadAfterEndExam")
                    {
                        UploadAfterEndExam = keyValue[1].ToBoolean(false);
                    }

                    if (keyValue[0] == "StorageTimeSpan")
                    {
                        // Written straight to the field, which bypasses the range check and raises
                        // no event.
                        _storageTimeSpan = keyValue[1].ToDouble(5);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the same eleven values that GetHashCode combines, with a 1e-6 tolerance for the
        /// three time spans.
        /// </summary>
        public bool Equals(StoreConfiguration other)
        {
            return ImageType == other.ImageType 
                && FileFormat == other.FileFormat 
                && StoreDestination == other.StoreDestination 
                && KeepFileOnLocalMachine == other.KeepFileOnLocalMachine 
                && UploadAfterEndExam == other.UploadAfterEndExam 
                && IncludingPatientInfoOnSnapshot == other.IncludingPatientInfoOnSnapshot 
                && NumericTools.AlmostEquals(StorageTimeSpan, other.StorageTimeSpan, 0.000001d) 
                && NumericTools.AlmostEquals(MaxStorageTimeSpan, other.MaxStorageTimeSpan, 0.000001d) 
                && NumericTools.AlmostEquals(MinStorageTimeSpan, other.MinStorageTimeSpan, 0.000001d) 
                && AlwaysStoreSingleFrameImage == other.AlwaysStoreSingleFrameImage 
                && AlwaysStoreMultiFrameImage == other.AlwaysStoreMultiFrameImage;
        }

        public override int GetHashCode()
        {
            return ImageType.GetHashCode()
                   ^ FileFormat.GetHashCode()
                   ^ StoreDestination.GetHashCode()
                   ^ KeepFileOnLocalMachine.GetHashCode()
                   ^ UploadAfterEndExam.GetHashCode()
                   ^ IncludingPatientInfoOnSnapshot.GetHashCode()
                   ^ StorageTimeSpan.GetHashCode() 
                   ^ MaxStorageTimeSpan.GetHashCode() 
                   ^ MinStorageTimeSpan.GetHashCode()
                   ^ AlwaysStoreSingleFrameImage.GetHashCode()
                   ^ AlwaysStoreMultiFrameImage.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((StoreConfiguration)obj);
        }

        protected void OnValueChanged(StoreConfigurationEntity entity)
        {
            var args = new StoreConfigurationChangedEventArgs(entity);
            // Copying the handler to a local first keeps an unsubscribe between the null check and
            // the call from nulling it.
            var handler = ValueChanged;
            if (handler != null) handler(this, args);
        }

        private void OnlyDicomFormat()
        {
            if (_supportFileFormats == null)
            {
                _supportFileFormats = new NotificationList<StoreFileFormat>();
            }

            // The format list is cleared and refilled in place instead of being replaced.
            _supportFileFormats.Clear();
            _supportFileFormats.Add(StoreFileFormat.Dcm);
        }

        private void NormalFormatMode()
        {
            if (_supportFileFormats == null)
            {
                _supportFileFormats = new NotificationList<StoreFileFormat>();
            }

            _supportFileFormats.Clear();
            _supportFileFormats.Add(StoreFileFormat.Vrd);
            _supportFileFormats.Add(StoreFileFormat.Dcm);
            _supportFileFormats.Add(StoreFileFormat.Mpg);
        }
    }
    #endregion
    #region StoreConfigurationBuilder

    /// <summary>
    /// Label is the key used by RegisterStoreConfigurationBuilder and GetStoreConfigBuilder.
    /// Subclasses can set a different Label and override Create.
    /// </summary>
    public class StoreConfigurationBuilder
    {
        public string Label { get; protected set; }

        /// <summary>
        ///     构造一个存储配置对象
        /// </summary>
        public StoreConfigurationBuilder()
        {
            Label = "StoreConfiguration";
        }

        public virtual StoreConfiguration Create(string value)
        {
            // Starts from the defaults, so any key missing from the payload keeps its constructor
            // value.
            var config = new StoreConfiguration();
            config.FromString(value);
            return config;
        }
    }
    #endregion StoreConfigurationBuilder
}
