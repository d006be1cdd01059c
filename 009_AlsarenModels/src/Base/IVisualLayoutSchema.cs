/*
 * A widget that computes and returns a visual's layout as a size and padding.
 */
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
    public interface IVisualLayoutSchema : IWidget
    {
        VisualLayout UpdateLayout();
    }
}
