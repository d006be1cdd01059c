/*
 * String constants that name configuration sections and the parameters within them, each value
 * spelled exactly like its identifier. The regions group parameter names under the section names
 * declared first. GetAllSectionParameters keys its dictionary by parameter name alone, so a name
 * constant such as Port is enough to look a value up there without its section. For the same
 * reason, these names have to stay distinct from each other across sections.
 */
namespace Alsaren.IUS.Common.Utilities.ConfigHelper
{
    public class ParameterConstant
    {
        /// <summary>
        /// Section names, compared with ISerializableParameterSection.Name values as plain,
        /// case-sensitive strings.
        /// </summary>
        public const string ConnectInfo = "ConnectInfo";
        public const string GeneralInfo = "GeneralInfo";
        public const string SystemInfo = "SystemInfo";
        public const string ReportInfo = "ReportInfo";
        public const string UserCommonSetting = "UserCommonSetting";
        public const string UserSetting = "UserSetting";
        #region ConnectInfo
        /// <summary>
        /// Parameter names for the ConnectInfo region; the grouping is only textual and puts no
        /// value into any section.
        /// </summary>
        public const string Host = "Host";
        public const string Port = "Port";
        public const string Server = "Server";
        public const string ConnectionTimeout = "ConnectionTimeout";
        public const string AlwaysShowGuideWindowAfterLogon = "AlwaysShowGuideWindowAfterLogon";
        public const string AutoPlayCine = "AutoPlayCine";

        public const string CacheSize = "CacheSize";
        public const string CineInterval = "CineInterval";
        public const string CinePlayMode = "CinePlayMode";
        public const string PreviewImagesAutoGrouping = "PreviewImagesAutoGrouping";
        public const string SearchInterval = "SearchInterval";
        public const string DiagnoseTermSource = "DiagnoseTermSource";
        public const string ImageProcessingPriorType = "ImageProcessingPriorType";
        #endregion ConnectInfo
        #region GeneralInfo

        public const string Language = "Language";

        public const string StorageDisks = "StorageDisks";

        #endregion GeneralInfo
        #region SystemInfo
        public const string Contact = "Contact";
        public const string Copyright = "Copyright";
        public const string License = "License";
        #endregion SystemInfo
        #region ReportInfo
        public const string ReportExportFormat = "ReportExportFormat";
        public const string ReportStorage = "ReportStorage";
        #endregion ReportInfo
        #region UserCommonSetting 
        /// <summary>
        /// DateFormat and DateTimeFormat are separate keys, so a setting stored under one is not
        /// found under the other.
        /// </summary>
        public const string DateFormat = "DateFormat";
        #endregion UserCommonSetting 
        #region UserSetting

        public const string AutoFinishRecord = "AutoFinishRecord";
        public const string NoLongerShownSettingPage = "NoLongerShownSettingPage";
        public const string DateTimeFormat = "DateTimeFormat";
        public const string NameFormat = "NameFormat";
        public const string DefaultReportTemplate = "DefaultReportTemplate";
        
        public const string RetainLocalReportsAfterFinishRecord = "RetainLocalReportsAfterFinishRecord";

        public const string EnlargeImageWhenMoveOverImage = "EnlargeImageWhenMoveOverImage";
        #endregion UserSetting
    }
}
