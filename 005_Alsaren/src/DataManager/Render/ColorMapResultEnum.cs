/*
 * Outcomes for a ColorMapFilter: success, failure, continue with the next line, or finish.
 */
namespace Alsaren.DataManager.Render;

public enum ColorMapResultEnum
{
    Success,
    Failed,
    ContinueNextLine,
    Finish
}
