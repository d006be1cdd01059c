using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices.UserManage;

namespace Alsaren.Services.SystemServices
{
    public interface ISystemSettingManager
    {
        NamedList<ParameterBase> Parameters { get; }
        void SaveModifiedParameters();
        void SaveModifiedMetaValues() ;
        UserRepository UserRepository { get; }
        void ShowSystemSettingWindow();
        void RestoreSettingParametersToFactory();
        string ParseUserFolderPath(string feature);
        event EventHandler ForceSaveModified;
        void RaiseForceSaveModified();
        /// <summary>
        /// Its TranformFilterConfiguration takes an ImportMannerEnum, where Replace is the same
        /// value as Merge (1) and None is 2. It also takes ConfigurationCategory flags: AppParam 1,
        /// Measure 2, Annotation 4, SystemSetting 8 and OBTables 16. So AppParam|Measure is 3 and
        /// all five together are 31.
        /// </summary>
        IConfigurationFileTransfer ConfigTransfer { get; }
        string GetTargetPrinterName(PrinterType targetPrinterType);
        bool IsParameterValueChanged();
        void ReloadParameters();
    }

    /// <summary>
    /// Specifies how indicates the dialog result, means that continue to operate. 
    /// </summary>
    public enum ImportMannerEnum
    {
        /// <summary>
        /// Cover the original by new when has same key.
        /// </summary>
        Cover,

        /// <summary>
        /// Merge the original by new when has same key.
        /// </summary>
        Merge,

        /// <summary>
        /// None method set. Used for filter .
        /// </summary>
        None,

        /// <summary>
        /// The name the preset filter gives Merge.
        /// </summary>
        Replace = Merge
    }

    /// <summary>
    /// Flags indicates the categories of application's configuration file(s) contains.
    /// </summary>
    [Flags]
    public enum ConfigurationCategory
    {
        /// <summary>
        /// No category.
        /// </summary>
        None = 0,

        /// <summary>
        /// Contains the standard application configurations file of each Mode.
        /// </summary>
        AppParam = (1 << 0),

        /// <summary>
        /// Contains the custom measure of each Mode.
        /// </summary>
        Measure = (1 << 1),

        /// <summary>
        /// Contains the custom annotation of each Mode.
        /// </summary>
        Annotation = (1 << 2),

        /// <summary>
        /// Contains the "SystemSetting.xml".
        /// </summary>
        SystemSetting = (1 << 3),

        /// <summary>
        /// OB related tables for exchanging
        /// </summary>
        OBTables = (1 << 4)

    }
}
