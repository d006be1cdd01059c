// Written for the build: declared nowhere in the sources; the values are the ones the callers name.
namespace Alsaren.Modules.MeasureModule.Items
{
    /// <summary>
    /// What an undo of a measure item removes.
    /// </summary>
    public enum UnExecuteAction
    {
        None,
        OneStep,
        GeometryOnly,
        AllSteps,
    }
}
