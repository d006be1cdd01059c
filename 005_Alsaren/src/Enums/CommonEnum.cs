using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;

namespace Alsaren.Infrastructure.Enums
{
    /// <summary>
    /// 光标点出，显示结果坐标区域序号(A,B,C,D)
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum ReferenceAreaEnum
    {
        /// <summary>
        /// None is -1 so that A to D map straight onto indexes 0 to 3.
        /// </summary>
        None = -1,
        A = 0,
        B = 1,
        C = 2,
        D = 3
    }

    /// <summary>
    /// 单模信息的种类
    /// </summary>
    [Flags]
    public enum RealScanModeEnum : int
    {
        /// <summary>
        /// B is zero, so it is the absence of every other flag. Test for B with equality, not
        /// HasFlag, because HasFlag(B) is true for every value.
        /// </summary>
        B = 0x000,
        M = 0x001,
        CF = 0x002,
        PDI = 0x004,
        PW = 0x008,
        CW = 0x010,
        /// <summary>
        /// Combined members are bitwise ORs of single modes; for example PDIOnPW = 0x004 | 0x008 =
        /// 0x00C (12).
        /// </summary>
        PDIOnPW = PDI | PW,
        CFOnPW = CF | PW,
        PDIOnCW = PDI | CW,
        CFOnCW = CF | CW,
        CFOnM = CF | M,
        /// <summary>
        /// TD, TVI and EI take further single bits, so they never overlap the earlier modes.
        /// </summary>
        TD = 0x020,
        TVI = 0x040,
        EI = 0x080,
    }

    /// <summary>
    /// 单一扫描模式
    /// </summary>
    public enum SingleScanModeEnum : int
    {
        /// <summary>
        /// Single modes keep the same numbers as in RealScanModeEnum, so a cast keeps the value.
        /// Other = -1 stands for anything that is not a single mode.
        /// </summary>
        Other = -1,
        B = 0x000,
        M = 0x001,
        CF = 0x002,
        PDI = 0x004,
        PW = 0x008,
        CW = 0x010,
        TD = 0x020,
        TVI = 0x040,
        EI = 0x080,
    }

    /// <summary>
    /// 多幅显示模式
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum MultiDisplayFormatEnum
    {
        /// <summary>
        /// Values follow declaration order (0, 1, 2), so reordering changes stored numbers.
        /// </summary>
        Single,
        Dual,
        Quad,
        FormatOneVertical,
        Triplex,
        // Written for the build: no image shown (the render module's visuals show no active border then).
        NoDisplay,
    }
    /// <summary>
    /// 测量过程中的多重采样模式
    /// </summary>
    public enum TraceTypeEnum
    {
        /// <summary>
        /// Values follow declaration order: Ecg 0, CardicSound 1, Pulse 2.
        /// </summary>
        Ecg, // 心电图
        CardicSound, // 心音
        Pulse // 脉搏
    }
    /// <summary>
    /// 显示模式
    /// </summary>
    public enum DisplayModeEnum:int
    {
        /// <summary>
        /// 标准显示，多幅时，四等分显示
        /// </summary>
        Normal = -1,
        //----MXP touch----//
        /// <summary>
        /// 上下图幅单帧,B模式下超声图幅2/3，其他模式下超声图幅3/4
        /// </summary>
        UpDown13B = 0,
        /// <summary>
        /// 上下模式各一半
        /// </summary>
        UpDownHalfHalf = 1,
        /// <summary>
        /// 上下图幅显示，B模式下超声图幅1/3，其他模式下超声图幅1/4
        /// </summary>
        UpDown23B = 2,

        //----MXP others----//
        /// <summary>
        /// 截面模式 左右系统各占一半，左侧显示系统设置区和超声图，右侧显示在模拟扫描，频谱多普勒等模式下以图谱为主
        /// </summary>
        SideBySideHalfHalf = 3,
        /// <summary>
        /// 截面模式 左右系统占1/4，右侧显示在模拟扫描，频谱多普勒等模式下以图谱为主
        /// </summary>
        SideBySide14BOther = 4,
        /// <summary>
        /// 全屏模式
        /// </summary>
        FullOther = 5,
        /// <summary>
        /// TCD全屏显示一幅超声图像
        /// </summary>
        FullTissue = 6,
        Single = 7,
        Dual = 8,
        AssociateDual = 9,
        Freeze = 10,
        RFSingle = 11,
        RFFreeze = 12,
        RF2B4ISingle = 13,
        RF2B4IFreeze = 14,
        None = 15,
        // Written for the build: the 4D layouts, one render or several (the body mark keeps clear of their scale bar)
        Single4D = 16,
        Multi4D = 17,
    }

    /// <summary>
    /// 多普勒类型.
    /// </summary>
    public enum DopCombiType
    {
        /// <summary>
        /// Invalid is -1 so that 0 remains a real combination, DoublePW.
        /// </summary>
        Invalid = -1,
        /// <summary>
        /// 双脉冲
        /// </summary>
        DoublePW = 0,
        /// <summary>
        /// 脉冲与彩多
        /// </summary>
        PWTD = 1,
        /// <summary>
        /// 双彩多普勒
        /// </summary>
        DoubleTD = 2,
        /// <summary>
        /// 头尾图
        /// </summary>
        TDPW = 3,
    }

    /// <summary>
    /// AD采集通道是否短路，用于自检
    /// </summary>
    public enum TxRxTestEnum
    {
        /// <summary>
        /// None is 0, so a default value means no loop test.
        /// </summary>
        None = 0,
        /// <summary>
        /// TTx通道循环测试
        /// </summary>
        Tx = 1,
        /// <summary>
        /// RRx通道循环测试
        /// </summary>
        Rx = 2
    }
    /// <summary>
    /// the enum of 单位.
    /// </summary>
    /// <remarks>枚举值为压缩前的参考编码,为方便调试，不要改动</remarks>
    [DataContract]
    [Obfuscation(Exclude = true)]
    public enum Unit
    {
        //单位，无
        [EnumMember]
        [Description("")]
        None = 0,

        //单位，百分号
        [EnumMember]
        [Description("%")]
        percent = 1,

        //单位，分数
        [EnumMember]
        [Description(" ")]
        fraction = 2,

        //单位，厘米
        [EnumMember]
        [Description("cm")]
        cm = 10,

        //单位，毫米
        [EnumMember]
        [Description("mm")]
        mm = 11,

        //单位，英寸
        [EnumMember]
        [Description("in")]
        inch = 12,

        //单位，英尺
        [EnumMember]
        [Description("ft")]
        ft = 13,

        //单位，微米
        [EnumMember]
        [Description("μm")]
        um = 14,

        //单位，秒
        [EnumMember]
        [Description("s")]
        s = 20,

        //单位，分钟
        [EnumMember]
        [Description("min")]
        minute = 21,

        //单位，小时
        [EnumMember]
        [Description("h")]
        hour = 22,

        //单位，天
        [EnumMember]
        [Description("Day")]
        day = 23,

        //单位，周
        [EnumMember]
        [Description("Week")]
        week = 24,

        //单位，星期
        [EnumMember]
        [Description("WeekDay")]
        week_day = 25,

        //单位，ticks
        [EnumMember]
        [Description("")]
        Tick = 26,

        //单位，ms
        [EnumMember]
        [Description("ms")]
        msec = 27,

        //单位，年
        [EnumMember]
        [Description("Year")]
        year = 28,

        //单位，度
        [EnumMember]
        [Description("°")]
        degree = 30,

        //单位，弧度
        [EnumMember]
        [Description("rad")]
        radian = 31,

        //单位，克
        [EnumMember]
        [Description("g")]
        g = 40,

        //单位，毫克
        [EnumMember]
        [Description("mg")]
        mg = 41,

        //单位，纳克
        [EnumMember]
        [Description("ng")]
        ng = 42,

        //单位，千克
        [EnumMember]
        [Description("kg")]
        kg = 43,

        //单位，盎司
        [EnumMember]
        [Description("oz")]
        oz = 44,

        //单位，磅
        [EnumMember]
        [Description("lb")]
        lb = 45,

        //单位，磅盎司
        [EnumMember]
        [Description("lboz")]
        lb_oz = 46,

        //单位，平方厘米
        [EnumMember]
        [Description("cm²")]
        cm2 = 50,

        //单位，平方毫米
        [EnumMember]
        [Description("mm²")]
        mm2 = 51,

        //单位，平方米
        [EnumMember]
        [Description("m²")]
        m2 = 52,

        //单位，立方厘米
        [EnumMember]
        [Description("cm³")]
        cm3 = 60,

        //单位，立方毫米
        [EnumMember]
        [Description("mm³")]
        mm3 = 61,

        //单位，毫升
        [EnumMember]
        [Description("ml")]
        ml = 62,

        //单位，升
        [EnumMember]
        [Description("L")]
        L = 63,

        //单位，微升
        [EnumMember]
        [Description("μl")]
        mil = 64,

        //单位，厘米/秒
        [EnumMember]
        [Description("cm/s")]
        cms = 70,

        //单位，毫米/秒
        [EnumMember]
        [Description("mm/s")]
        mms = 71,

        //单位，米/秒
        [EnumMember]
        [Description("m/s")]
        ms = 72,

        //单位，厘米/秒²
        [EnumMember]
        [Description("cm/s²")]
        cms2 = 80,

        //单位，毫米/秒²
        [EnumMember]
        [Description("mm/s²")]
        mms2 = 81,

        //单位，立方厘米/秒
        [EnumMember]
        [Description("cm³/s")]
        cm3s = 90,

        //单位，毫升/秒
        [EnumMember]
        [Description("ml/s")]
        mls = 91,

        //单位，毫升/分
        [EnumMember]
        [Description("ml/min")]
        mlmin = 92,

        //单位，升/分
        [EnumMember]
        [Description("L/min")]
        Lmin = 93,

        //单位，微升/分
        [EnumMember]
        [Description("μl/min")]
        milmin = 94,

        //单位，微升/秒
        [EnumMember]
        [Description("μl/s")]
        mils = 95,

        //单位，克/
        [EnumMember]
        [Description("g/cm³")]
        gcm3 = 100,

        //单位，克/毫升
        [EnumMember]
        [Description("g/ml")]
        gml = 101,

        //单位，纳克/毫升
        [EnumMember]
        [Description("ng/ml")]
        ngml = 102,

        //单位，毫米汞柱
        [EnumMember]
        [Description("mmHg")]
        mmHg = 110,

        //单位，mV
        [EnumMember]
        [Description("mV")]
        mV = 120,

        //单位，Hz
        [EnumMember]
        [Description("Hz")]
        Hz = 130,

        //单位，KHz
        [EnumMember]
        [Description("kHz")]
        KHz = 131,

        //单位，心率
        [EnumMember]
        [Description("bpm")]
        HR = 132,

        //单位，立方厘米/平方米
        [EnumMember]
        [Description("cm³/m²")]
        cm3m2 = 140,

        //单位，毫升/平方米
        [EnumMember]
        [Description("ml/m²")]
        mlm2 = 141,

        //单位，立方厘米/秒/平方米
        [EnumMember]
        [Description("cm³/s/m²")]
        cm3sm2 = 150,

        //单位，毫升/秒/平方米
        [EnumMember]
        [Description("ml/s/m²")]
        mlsm2 = 151,

        //单位，立方厘米/分/平方米
        [EnumMember]
        [Description("cm³/min/m²")]
        cm3minm2 = 153,

        //单位，毫升/分/平方米，
        [EnumMember]
        [Description("ml/min/m²")]
        mlminm2 = 154,

        //单位，升/分/平方米，
        [EnumMember]
        [Description("L/min.m²")]
        Lminm2 = 155,

        //单位，毫升/分/平方厘米
        [EnumMember]
        [Description("ml/min.cm²")]
        mlmincm2 = 156,

        //单位，次/秒
        [EnumMember]
        [Description("circ/s")]
        circs = 160,

        //单位，毫升/心跳
        [EnumMember]
        [Description("ml/beat")]
        mlbeat = 170,

        //单位，平方毫米.帕
        [EnumMember]
        [Description("mm²/Pa")]
        mm2pa = 180,

        //单位，1/兆帕
        [EnumMember]
        [Description("1/MPa")]
        d1mpa = 181,

        //单位，千帕
        [EnumMember]
        [Description("kPa ")]
        kpa = 182,

        //单位，毫米汞柱/秒
        [EnumMember]
        [Description("mmHg/s")]
        mmHgs = 190,

        //单位，克/平方米
        [EnumMember]
        [Description("g/m²")]
        gm2 = 200,

        //单位，千克/平方米
        [EnumMember]
        [Description("kg/m²")]
        kgm2 = 201,

        //单位，平方厘米/平方米
        [EnumMember]
        [Description("cm²/m²")]
        cm2m2 = 210,

        //单位，厘米/平方米
        [EnumMember]
        [Description("cm/m²")]
        cmm2 = 220,

        //单位，毫米/平方米
        [EnumMember]
        [Description("mm/m²")]
        mmm2 = 221,

        //单位，1/秒
        [EnumMember]
        [Description("/s")]
        pers = 230,

        /// <summary>
        /// Codes are grouped by quantity in blocks of ten (lengths 10-14, times 20-28, and so on).
        /// Keep new members in their group's range and do not renumber existing ones. Description
        /// holds the display text.
        /// </summary>
        [EnumMember]
        [Description("℃")]
        Celsius = 250,

        /// <summary>
        /// Fahrenheit sits next to Celsius at 251 in the temperature block.
        /// </summary>
        [EnumMember]
        [Description("℉")]
        Fahrenheit = 251,

        //单位，Ohm
        [EnumMember]
        [Description("Ω")]
        Ohm = 260,

        //单位，
        [EnumMember]
        [Description("mmHg/ml")]
        mmHgml = 270,

        //单位，声强
        [EnumMember]
        [Description("dB")]
        db = 280,

        /// <summary>
        /// The Description text is the display string, here dB times seconds.
        /// </summary>
        [EnumMember]
        [Description("dB*s")]
        dbs = 281,

        /// <summary>
        /// These Descriptions use the ∙ sign rather than an ASCII character, so text matching must
        /// use the same sign.
        /// </summary>
        [EnumMember]
        [Description("cm∙s")]
        cmMs = 290,

        [EnumMember]
        [Description("mm∙s")]
        mmMs = 291,

        [EnumMember]
        [Description("cm∙ms")]
        cmMms = 292,

        [EnumMember]
        [Description("mm∙ms")]
        mmMms = 293,

        [EnumMember]
        [Description("dB/cm/MHz")]
        dbcmmhz = 282,

        // Written for the build: the units the measure module (013) names that the list lacks, as new members.
        [EnumMember] [Description("px")] Pixel = 300,
        [EnumMember] [Description("px²")] LOGICAL_SQUARE = 301,
        [EnumMember] [Description("ng/ml/cm³")] UnitMlSqcm = 302,
        [EnumMember] [Description("Day")] DAY_OF_YEAR = 303,
        [EnumMember] [Description("%ile")] p = 304,
        [EnumMember] [Description("ml/kg")] ml_per_kg = 305,
    }

    /// <summary>
    /// 检查报告来自工作列表还是已存储列表
    /// </summary>
    public enum ExamSourceEnum
    {
        /// <summary>
        /// The Description text equals the member name.
        /// </summary>
        [Description("Worklist")]
        Worklist,
        [Description("WorklistSaved")]
        WorklistSaved
    }
    /// <summary>
    /// visual区块类型，避免UISpec中采用字符串强绑定
    /// 与界面中设置的名称需保持一致，增加一个VisualName则需要相应增加类以VisualName为名称的类
    /// </summary>
    public enum VisualAreaTypeEnum
    {
        /// <summary>
        /// Names must match the visual names set in the UI, and each one needs a class of the same
        /// name. Renaming a member breaks that binding.
        /// </summary>
        Tissue,
        Flow,
        TimeMotion,
        Doppler,
        TissueTimeMotion,
        Trace,
        Colorbar,
        Tissue3D,
        SweiReliableColorBar,
        Ecg,
        DopplerTimeMotion,
        NONE,
        THREED_VIDEO,
        Image,
        Graphy,
        // Written for the build: the names the measure module (013) gives these areas (the 3D render,
        // the ECG trace, and the M-mode tissue strip its LV line groups are placed on).
        Render3D = Tissue3D, ECGTraceArea = Ecg, Static2DImage = TissueTimeMotion,
        // the render module's (016) names: its automatic time-motion area as a new member (after the last value), and the
        // 2D and 3D tissue, the M-mode strip, the plain time-motion area and the Doppler spectrum.
        TimeMotionAutoMode = Graphy + 1,
        // the title bar's (016) high-frequency image area of a dual-frequency replay, whose depth it shows (a new member).
        HF = TimeMotionAutoMode + 1,
        TwoD = Tissue, ThreeD = Tissue3D, TimeMotionMMode = TissueTimeMotion, TimeMotionTmaMode = TimeMotion, Spectrum = DopplerTimeMotion
    }
    /// <summary>
    /// 成患状态枚举
    /// </summary>
    public enum ProtectionStatusEnum
    {
        /// <summary>
        /// 不能获取状态
        /// </summary>
        Error,
        /// <summary>
        /// 允许
        /// </summary>
        Open,
        /// <summary>
        /// 禁止发射
        /// </summary>
        Close,
        /// <summary>
        /// 关闭功能
        /// </summary>
        Disable
    }
}
