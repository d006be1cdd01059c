using System.Collections.Generic;

namespace Alsaren.Mode.Interfaces.ProbeAndApplications
{
    /// <summary>
    /// Preset storage and import for probe applications.
    /// </summary>
    public interface IParametersService
    {
        /// <summary>
        /// Version of the preset data currently loaded.
        /// </summary>
        string PresetVersion { get; }
        void SaveApplicationParameters(ParamsApplicationContext applicationContext);

        /// <summary>
        /// 获取应用程序对应的预设文件名
        /// </summary>
        /// <param name="probe">探头</param>
        /// <param name="categoryName">应用程序类名</param>
        /// <param name="applicationId">应用程序Id</param>
        /// <returns>预设文件名（不含文件扩展名）</returns>
        string GetPresetFileName(Models.Base.IProbe probe, string categoryName, string applicationId);

        /// <summary>
        /// The preset file name as 008's copy gives it; considerDR names the contrast-DR preset of
        /// the probe where it has one.
        /// </summary>
        string GetPresetFileName(Models.Base.IProbe probe, string categoryName, string applicationId, bool considerDR);

        /// <summary>
        /// Merges only the applications listed in selectedAppIds from the source file into the
        /// current file.
        /// </summary>
        void MergeImportProfessionalProbeApp(string currentFilePath, string sourceFilePath, IList<string> selectedAppIds);


        /// <summary>
        /// 合并导入EPIQ3精英版/精英Pro版预设，因为这两个版本下可预设的探头拓扑数量可能不一致，所以需要特殊处理
        /// </summary>
        /// <param name="currentFilePath">当前预设文件名</param>
        /// <param name="sourceFilePath">待导入外部预设文件名</param>
        /// <param name="selectedAppIds">允许导入的探头拓扑ID</param>
        /// <param name="applicationContexts">拓扑预设参数数据</param>
        void MergeImportSimpleProbeApp(string currentFilePath, string sourceFilePath, IList<string> selectedAppIds,
            out List<MergeImportApplicationContext> applicationContexts);

        /// <summary>
        /// 根据探头、探头拓扑 获取开机扫查预设模式（如果获取不到，则根据部位查询开机扫描模式）
        /// </summary>
        /// <param name="probe">探头类型</param>
        /// <param name="application">探头拓扑</param>
        /// <returns>扫描模式名称，获取失败返回null</returns>
        string GetPresetBootupScanMode(
            Models.Base.IProbe probe, Models.Base.ProbeAndApplications.ApplicationInfo application);

        /// <summary>
        /// 保存开机扫查预设模式的默认值（同时设置拓扑和部位对应的开机模式开关）
        /// </summary>
        /// <param name="probe">探头类型</param>
        /// <param name="application">探头拓扑</param>
        /// <param name="modeName">扫描模式名称</param>
        void SavePresetBootupScanMode(Models.Base.IProbe probe, Models.Base.ProbeAndApplications.ApplicationInfo application, string modeName);

        /// <summary>
        /// 删除预设文件
        /// </summary>
        /// <param name="app">拓扑类型信息,null-所有拓扑、普通腹部拓扑-所有普通腹部部位</param>
        void DeletePresets(string probeName, Models.Base.ProbeAndApplications.ApplicationInfo app = null);
        // 获取相对路径的文件列表
        Dictionary<Alsaren.Infrastructure.ResourceDefPriorityEnum, string> GetPresetFileList(ParameterContext contex);
    }
}
