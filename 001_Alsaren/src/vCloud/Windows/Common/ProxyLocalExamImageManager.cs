using DisplayPlugin.Managers.Interfaces;

namespace vCloud.Windows.Common
{
    /// <summary>
    /// The client's local exam images as a display plugin sees them.
    /// </summary>
    public class ProxyLocalExamImageManager : IExamImageManager
    {
    }
}
