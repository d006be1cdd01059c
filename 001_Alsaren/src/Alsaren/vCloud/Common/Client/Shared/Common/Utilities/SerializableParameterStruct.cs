/*
 * Parses the text of three settings files into typed parameter sections. InitStruct builds a table
 * that names every known parameter with its file, section and value type. Each public Analysis
 * method rebuilds that table and filters it by file and section. It then hands each filtered
 * group, with the raw content and a section name, to AnalysisSerializableParamter.AnalyeseInfo.
 * Setting.conf yields four sections, and UserSetting.conf and UserCommonSetting.conf yield one
 * each. The public methods need no setup and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.ConfigModel.Serializable.ParademeterModels;
using Alsaren.IUS.Common.Utilities.ConfigHelper;
using Alsaren.IUS.Common.ConfigModel.Serializable.Interface;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    /// <summary>
    /// Every public method starts by replacing both static fields, so a result never depends on an
    /// earlier call. The class only picks the right subset of parameter descriptions; reading the
    /// content text is left to AnalyeseInfo.
    /// </summary>
    public class SerializableParameterStruct
    {
        #region Member
        /// <summary>
        /// Full parameter table from InitStruct, reassigned on each public call; only the Where
        /// filters in this class read it, within the same call that filled it.
        /// </summary>
        private static List<FileParameterStruct> _parameterStructs;
        /// <summary>
        /// Parser instance, created anew on each public call; AnalysisSettingInfo uses one instance
        /// for all four of its sections.
        /// </summary>
        private static AnalysisSerializableParamter _analysisHelper;
        #endregion

        #region HelpMethod
        /// <summary>
        /// Builds a fresh list of 53 parameter descriptions on every call: 33 for Setting.conf, 2
        /// for UserCommonSetting.conf and 18 for UserSetting.conf. A new parameter needs an entry
        /// here whose file and section strings exactly match the ones the Analysis filters compare
        /// against.
        /// </summary>
        private static List<FileParameterStruct> InitStruct()
        {
            // The grouping by file and section only helps the reader. The Analysis methods select
            // entries by exact, case-sensitive equality on SettingFileName and SectionName, so an
            // entry with a misspelled string is silently left out of every section.
            var list = new List<FileParameterStruct>
            {
                new FileParameterStruct()
                {
                    // The same parameter name can appear under several files with different value
                    // types. CacheSize is LongRangeValue in Setting.conf GeneralInfo but long in
                    // UserSetting.conf, and CineInterval is IntRangeValue against int.
                    // CinePlayMode and Language are SourceValue against string. The file and
                    // section filter keeps these apart, so each section receives only its own
                    // file's description. Setting.conf holds 4 ConnectInfo, 18 GeneralInfo, 3
                    // SystemInfo and 8 ReportInfo entries.
                    SettingFileName = "Setting.conf",
                    SectionName = "ConnectInfo",
                    ParameterName = "Server",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "ConnectInfo",
                    ParameterName = "ConnectionTimeout",
                    ValueType = typeof(int)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "ConnectInfo",
                    ParameterName = "RtmpIp",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "ConnectInfo",
                    ParameterName = "VelrilorService",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "AlwaysShowGuideWindowAfterLogon",
                    ValueType = typeof(bool)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "AutoPlayCine",
                    ValueType = typeof(bool)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "CacheSize",
                    ValueType = typeof(LongRangeValue)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "CineInterval",
                    ValueType = typeof(IntRangeValue)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "CinePlayMode",
                    ValueType = typeof(SourceValue)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "PreviewImagesAutoGrouping",
                    ValueType = typeof(bool)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "SearchInterval",
                    ValueType = typeof(SourceValue)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "DiagnoseTermSource",
                    ValueType = typeof(SourceValue)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "ImageProcessingPriorType",
                    ValueType = typeof(SourceValue)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "Language",
                    ValueType = typeof(SourceValue)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "StorageDisks",
                    ValueType = typeof(List<ISerializableParameter>)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "DateTimeFormat",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "NameFormat",
                    ValueType = typeof(SourceValue)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "SystemMIC",
                    ValueType = typeof(SourceValue)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "SystemSpeaker",
                    ValueType = typeof(SourceValue)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "SystemCamera",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "IgnoreVideoDevices",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "GeneralInfo",
                    ParameterName = "FrameRate",
                    ValueType = typeof(int)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "SystemInfo",
                    ParameterName = "Contact",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "SystemInfo",
                    ParameterName = "Copyright",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "SystemInfo",
                    ParameterName = "License",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "ReportInfo",
                    ParameterName = "ReportExportFormat",
                    ValueType = typeof(SourceValue)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "ReportInfo",
                    ParameterName = "ReportStorage",
                    ValueType = typeof(List<ISerializableParameter>)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "ReportInfo",
                    ParameterName = "DateFormat",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "ReportInfo",
                    ParameterName = "AutoFinishRecord",
                    ValueType = typeof(bool)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "ReportInfo",
                    ParameterName = "NoLongerShownSettingPage",
                    ValueType = typeof(bool)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "ReportInfo",
                    ParameterName = "DefaultReportTemplate",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "ReportInfo",
                    ParameterName = "RetainLocalReportsAfterFinishRecord",
                    ValueType = typeof(bool)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "Setting.conf",
                    SectionName = "ReportInfo",
                    ParameterName = "EnlargeImageWhenMoveOverImage",
                    ValueType = typeof(bool)
                },

                new FileParameterStruct()
                {
                    SettingFileName = "UserCommonSetting.conf",
                    SectionName = "UserCommonSetting",
                    ParameterName = "Language",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserCommonSetting.conf",
                    SectionName = "UserCommonSetting",
                    ParameterName = "StorageDisks",
                    ValueType = typeof(List<ISerializableParameter>)
                },

                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "AlwaysShowGuideWindowAfterLogon",
                    ValueType = typeof(bool)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "AutoPlayCine",
                    ValueType = typeof(bool)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "CacheSize",
                    ValueType = typeof(long)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "CineInterval",
                    ValueType = typeof(int)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "CinePlayMode",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "PreviewImagesAutoGrouping",
                    ValueType = typeof(bool)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "SearchInterval",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "DiagnoseTermSource",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "ImageProcessingPriorType",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "ReportExportFormat",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "ReportStorage",
                    ValueType = typeof(List<ISerializableParameter>)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "DateFormat",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "AutoFinishRecord",
                    ValueType = typeof(bool)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "NoLongerShownSettingPage",
                    ValueType = typeof(bool)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "NameFormat",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "DefaultReportTemplate",
                    ValueType = typeof(string)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "RetainLocalReportsAfterFinishRecord",
                    ValueType = typeof(bool)
                },
                new FileParameterStruct()
                {
                    SettingFileName = "UserSetting.conf",
                    SectionName = "UserSetting",
                    ParameterName = "EnlargeImageWhenMoveOverImage",
                    ValueType = typeof(bool)
                }
            };
            // Returned unfiltered; each caller narrows it with Where, so the full set of 53 never
            // reaches AnalyeseInfo in one piece.
            return list;
        }
        #endregion

        #region AnalyseMethod
        /// <summary>
        /// Parses UserSetting.conf content as its single section, UserSetting, and wraps the result
        /// in a one-element list so all three Analysis methods share a return type. The 18
        /// UserSetting entries are passed; Language and StorageDisks are not among them, because
        /// the table lists those under UserCommonSetting.conf.
        /// </summary>
        public static List<ISerializableParameterSection> AnalysisUserSettingInfo(string content)
        {
            _analysisHelper = new AnalysisSerializableParamter();
            // The Where below takes this new list as its source; Where is deferred, so the filter
            // itself runs only when AnalyeseInfo enumerates the sequence.
            _parameterStructs = InitStruct();

            // The section name argument and the SectionName in the filter are separate strings and
            // must agree. This filter selects 18 descriptions; a typo in either string would pass
            // a different or empty set, and this method raises no error for it.
            var userSettingInfo = _analysisHelper.AnalyeseInfo("UserSetting", content, 
                _parameterStructs.Where(x => x.SettingFileName == "UserSetting.conf" && x.SectionName == "UserSetting"));

            // The list holds whatever AnalyeseInfo returned, unchecked, so a null result would
            // appear as a null element.
            return new List<ISerializableParameterSection>()
            {
                userSettingInfo
            };
        }
        /// <summary>
        /// Same flow as AnalysisUserSettingInfo, for UserCommonSetting.conf. Its filter selects
        /// just two descriptions: Language as string, and StorageDisks as a List of
        /// ISerializableParameter. The one section comes back in a one-element list.
        /// </summary>
        public static List<ISerializableParameterSection> AnalysisUserCommonSettingInfo(string content)
        {
            // Each call builds its own parser and table, so this method does not rely on
            // AnalysisUserSettingInfo having run first.
            _analysisHelper = new AnalysisSerializableParamter();
            _parameterStructs = InitStruct();

            // Passes the section name UserCommonSetting with the two-entry subset; both strings
            // must exactly match the table entries.
            var userSettingInfo = _analysisHelper.AnalyeseInfo("UserCommonSetting", content,
                _parameterStructs.Where(x => x.SettingFileName == "UserCommonSetting.conf" && x.SectionName == "UserCommonSetting"));

            return new List<ISerializableParameterSection>()
            {
                userSettingInfo
            };
        }

        /// <summary>
        /// Parses Setting.conf content four times, once per section. Each time it hands the same
        /// full content string to the same parser instance, with a different section name and
        /// subset.
        /// </summary>
        public static List<ISerializableParameterSection> AnalysisSettingInfo(string content)
        {
            _analysisHelper = new AnalysisSerializableParamter();
            _parameterStructs = InitStruct();

            // ConnectInfo subset: 4 entries, namely Server, ConnectionTimeout, RtmpIp and
            // VelrilorService.
            var settingInfoSection = _analysisHelper.AnalyeseInfo("ConnectInfo", content,
                _parameterStructs.Where(x => x.SettingFileName == "Setting.conf" && x.SectionName == "ConnectInfo"));

            // GeneralInfo subset: 18 entries, the largest group, including the range and source
            // types used by CacheSize, CineInterval and CinePlayMode.
            var generalInfoSectoin = _analysisHelper.AnalyeseInfo("GeneralInfo", content,
                _parameterStructs.Where(x => x.SettingFileName == "Setting.conf" && x.SectionName == "GeneralInfo"));

            var systemInfoSection = _analysisHelper.AnalyeseInfo("SystemInfo", content,
                _parameterStructs.Where(x => x.SettingFileName == "Setting.conf" && x.SectionName == "SystemInfo"));

            // ReportInfo subset: 8 entries. ReportStorage is typed as a List of
            // ISerializableParameter, like StorageDisks in GeneralInfo.
            var reportInfoSection = _analysisHelper.AnalyeseInfo("ReportInfo", content,
                _parameterStructs.Where(x => x.SettingFileName == "Setting.conf" && x.SectionName == "ReportInfo"));

            // Fixed order: ConnectInfo, GeneralInfo, SystemInfo, ReportInfo. Callers that read
            // sections by position depend on it, and inserting a section anywhere but the end
            // shifts the index of every section after it.
            return new List<ISerializableParameterSection>()
            {
                settingInfoSection,generalInfoSectoin,systemInfoSection,reportInfoSection
            };
        }
        #endregion
    }
}
