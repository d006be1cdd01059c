namespace Alsaren.DataTypes;

/// <summary>
/// Null means none of the listed structures.
/// </summary>
public enum AiEnumIVCType
{
    /// <summary>
    /// 其他
    /// </summary>
    Null,

    /// <summary>
    /// 下腔静脉
    /// </summary>
    InferiorVenaCava,

    /// <summary>
    /// 心脏
    /// </summary>
    Heart,

    /// <summary>
    /// 肝脏
    /// </summary>
    Liver,

    /// <summary>
    /// 膈肌
    /// </summary>
    Diaphragm,
}
