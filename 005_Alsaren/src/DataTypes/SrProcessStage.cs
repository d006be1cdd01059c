namespace Alsaren.DataTypes;

/// <summary>
/// The stages are listed in their order within the cycle.
/// </summary>
public enum SrProcessStage
{
    /// <summary>
    /// ED之前的阶段
    /// </summary>
    PreED,

    /// <summary>
    /// ED与ES之间的阶段
    /// </summary>
    ED2ED,

    /// <summary>
    /// ED帧之后，ES出现之前的阶段
    /// </summary>
    PostED,
}
