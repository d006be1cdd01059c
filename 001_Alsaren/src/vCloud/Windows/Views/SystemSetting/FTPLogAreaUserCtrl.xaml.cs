/*
 * Step positions: the first step, a normal middle step, or the end.
 */
namespace vCloud.Windows.Views.SystemSetting
{
    public enum StepType
    {
        First,
        Normal,
        End
    }
}
