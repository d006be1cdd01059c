using System;

namespace Alsaren.Infrastructure.Interfaces
{
    /// <summary>
    /// Portable is 0x81 (129); BigMachine follows as 0x82 (130).
    /// </summary>
    public enum MachineTypeEnum
    {
        // 便携机
        Portable = 0x81,  
        
        // 整机
       BigMachine
    }

    /// <summary>
    /// 滤波频率范围
    /// </summary>
    public enum FilterFrequencyRangeTypeEnum
    {
        /// <summary>
        /// Hz50 is 0x81 (129) and Hz60 follows as 0x82 (130). These are device codes, so keep the
        /// values.
        /// </summary>
        Hz50 = 0x81,
        Hz60
    }

    /// <summary>
    /// the enum of  External Hr Range Type
    /// </summary>
    public enum HrRangeTypeEnum
    {
        /// <summary>
        /// Human External Hr Range Type
        /// </summary>
        Human = 0x81,
        /// <summary>
        ///   Vert External Hr Range Type
        /// </summary>
        Vert = 0x83,
    }

    /// <summary>
    /// the enum of  Hr Range Level
    /// </summary>
    public enum HrRangeLevel
    {
        /// <summary>
        /// normal Hr Range Level.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// high Hr Range Level.
        /// </summary>
        High    
    }
    /// <summary>
    /// Contract for the heart-signal module, covering both ECG and heart-sound (PCG) devices, their
    /// ports, calibration and connection state.
    /// </summary>
    public interface IECGManager
    {
        event EventHandler EcgDataUpdated;

        event EventHandler<EcgConnectedChangedEventHandler> ConnectChanged;

        event EventHandler EcgConfigChanged;

        event EventHandler DeviceChanged;

        event EventHandler PreOpening;

        // 是否是本机心电模块
        bool IsInnerEcg { get; }

        // 是否是本机心音模块
        bool IsInnerPcg { get; }

        // PCG For Mouse 追踪线
        bool IsMouseEcg { get; set; }

        // 发生改变时这两个也会随着改变（自己测试）
        string EcgPortName { get; set; }
        /// <summary>
        /// PCG has its own port name, separate from the ECG port.
        /// </summary>
        string PcgPortName { get; set; }

        // 心电是否需要off （心音模式下响应心电热键时需判断）
        bool NeedEcgOff { get; set; }

        // 实际状态（非用户设置），兼容旧序列（心电和心音共用一个热键，需要通过标志位区分）
        bool IsPcg { get; set; }

        /// <summary>
        /// 心音仿真会用到路径
        /// </summary>
        bool IsAMASRunning { get; set; }

        // 心音软件是否连接
        bool IsPcgBox { get; }

        // 探头状态（用于处理引脚）
        bool EcgDeviceStateUsb { get; set; }
        bool PcgDeviceState { get; set; }

        // 版本号
        string Version { get; set; }

        /// <summary>
        /// 是否使用数字滤波
        /// </summary>
        bool NeedFilter { get; set; }

        /// <summary>
        ///  电极片脱落状态：0正常，1RA脱落，2LA脱落，3LL脱落
        /// </summary>
        byte LeadState { get; set; }

        // 是否是外置模块（整机跟心电之间的USB连接，或Onewire心电机上的整机）
        bool IsExternalEcg { get; }

        // 用户对心电时差的校准
        double UserTimeCalibrationDelta { get; }

        // 心电时差校准
        double TimeCalibrationDelta { get; }
        // 用户对基线的校准
        double BaselineDelta { get; }

        /// <summary>
        /// The filter level is read-only here; it is applied through SetEcgFilterState.
        /// </summary>
        int EcgFilterLevel { get; }

        /// <summary>
        ///  物理滤波频率类型
        /// </summary>
        FilterFrequencyRangeTypeEnum FilterFrequencyType { get; }
        /// <summary>
        /// With forceShow left false, implementations may decide not to show the message.
        /// </summary>
        void ShowEcgStateMessage(bool isPcgMode, bool forceShow=false);

        HrRangeTypeEnum HrRangeType { get; }

        MachineTypeEnum MachineType { get; set; }

        /// <summary>
        /// 设置心率综合范围
        /// </summary>
        HrRangeLevel HrRangeLevel { get; set; }
        /// <summary>
        /// Both flags default to false, giving a plain connection-change notice in ECG mode.
        /// </summary>
        void RaiseConnectChanged(bool isResetDevice=false,bool isPcgMode=false);

        void SetEcgFilterState();
        void UpdateTimeOffset();
        void CheckEcgDeviceChanged(string name);

        // 当前菜单状态和Workmode是否支持连接
        bool CanExecute();
    }

    /// <summary>
    /// 3D/4D模式
    /// </summary>
    public enum FourDModeEnum
    {
        /// <summary>
        /// Values follow declaration order: None 0 through FourDFCut 4, as the doc comments state.
        /// </summary>
        None,
        ThreeD,
        FourD,

        /// <summary>
        /// 4D Live MultiCut = 3
        /// </summary>
        FourDLiveMCut,

        /// <summary>
        /// 4D Live F-Cut = 4
        /// </summary>
        FourDFCut,
    }

    /// <summary>
    /// 3D/4D状态
    /// </summary>
    public enum FourDState
    {
        /// <summary>
        /// States are numbered 0 to 11 by declaration order. Inserting a member shifts every later
        /// value and makes the numbers in the doc comments wrong.
        /// </summary>
        None = 0,
        /// <summary>
        /// Pre3DInit = 1,
        /// </summary>
        Pre3D,

        /// <summary>
        /// 3DInProgress = 2,
        /// </summary>
        InProgress3D,

        /// <summary>
        /// Post3DInit = 3,
        /// </summary>
        Post3D,

        /// <summary>
        /// Post3DInit = 4
        /// </summary>
        Multicut3D,

        /// <summary>
        /// Pre4D = 5
        /// </summary>
        Pre4D,

        /// <summary>
        /// 4DLiveInit = 6,
        /// </summary>
        Live4D,

        /// <summary>
        /// 4DLiveInit = 7,
        /// </summary>
        VolumeCine4D,

        /// <summary>
        /// Post4DInit = 8,
        /// </summary>
        Multicut4D,

        /// <summary>
        /// PreLiveMCut4D = 9
        /// </summary>
        PreLiveMCut4D,

        /// <summary>
        /// LiveMCut4D = 10
        /// </summary>
        LiveMCut4D,

        /// <summary>
        /// LiveMCut4DVolumeCine = 11
        /// </summary>
        LiveMCut4DVolumeCine
    }

    /// <summary>
    /// 窗口类型
    /// </summary>
    public enum ViewPortType
    {
        /// <summary>
        /// TwoD is 0 and Render is 1 by declaration order.
        /// </summary>
        TwoD,
        Render,
    }

    /// <summary>
    /// 3D/4D管理服务
    /// </summary>
    public interface I3DManager
    {
        /// <summary>
        /// The state is read-only here; watch FourDStateChanged for changes.
        /// </summary>
        FourDState FourDState { get; }
        FourDModeEnum FourDMode { get; set; }
        bool Start4D { get; set; }
        bool Auto4DCine { get; set; }

        event EventHandler FourDStateChanged;
        void Start3DBuildRequest();
        bool MultiCut3D { get; set; }
        void Cancel3DBuild();
        bool MultiCut4D { get; set; }
        bool LiveMCut { get; set; }
        /// <summary>
        /// Returns whether the rotation was handled.
        /// </summary>
        bool Rotate(int delta);
        bool NeedMouseMove { get; }
    }
}
