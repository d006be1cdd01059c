/*
 * Three refresh choices: normal, new flow with previous tissue, or new tissue with previous flow.
 */
namespace Alsaren.DataManager.Processing;

public enum FlowRefreshMode
{
    Normal,
    FlowWithPrevTissue,
    TissueWithPrevFlow,
}
