namespace UtilityService
{
    public interface IHostManager
    {
        /// <summary>
        /// Whether this software can support reboot.
        /// </summary>
        bool CanRestartSoftware { get; }

        /// <summary>
        /// the version of kz firemware
        /// if kz is null or upgrading, return -1, otherwise return real value
        /// </summary>
        int KzFirmwareVersion { get; }

        /// <summary>
        /// the version of kz firemware
        /// if kz is null or upgrading, return -1, otherwise return real value
        /// </summary>
        double KzFirmwareVersionSmall { get; }

        /// <summary>
        /// scriptParameter defaults to an empty argument.
        /// </summary>
        void RunScript(string scriptName, string scriptParameter = "");
        string PrintRunScript(string scriptName, string scriptParameter);

        int PowerVersion { get; }

        /// <summary>
        /// 动力版本是否有效，目前用于0.9压电感知版本TT表标定
        /// </summary>
        bool IsValidPowerVersion { get; }
        /// <summary>
        /// isNotify chooses whether the dump result is reported.
        /// </summary>
        bool DumpPCIEStatus(bool isNotify);
        /// <summary>
        /// 是否调试过程中可以调用PCIE A版本dump函数
        /// </summary>
        bool CanDumpPCIEStatus { get; }
    }
}
