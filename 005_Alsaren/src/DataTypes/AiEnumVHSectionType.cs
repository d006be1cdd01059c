namespace Alsaren.DataTypes;

/// <summary>
/// Others is 0 and is the default for a section that is not recognised.
/// </summary>
public enum AiEnumVHSectionType
{
    /// <summary>
    /// 其他
    /// </summary>
    Others,

    /// <summary>
    /// 右心长轴四腔心切面
    /// </summary>
    RightLongAxisFourChamberSection,

    /// <summary>
    /// 右左心室流出道切面
    /// </summary>
    RightLeftCardiacOutflowPathwaySection,

    /// <summary>
    /// 右心短轴乳头肌切面
    /// </summary>
    RightShortAxisPapillaryMuscleSection,

    /// <summary>
    /// 右心短轴二尖瓣瓣口切面
    /// </summary>
    RightShortAxisMitralValveSection,

    /// <summary>
    /// 五腔心切面
    /// </summary>
    ShortAxisFiveChambersSection,
}
