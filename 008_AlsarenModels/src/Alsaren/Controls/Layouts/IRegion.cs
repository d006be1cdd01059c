using Alsaren.Infrastructure.Collections;

namespace Alsaren.Controls.Layouts
{
    /// <summary>
    /// A named region of a sub panel.
    /// </summary>
    public interface IRegion : INamedObject<string>
    {
    }
}
