/*
 * Read-only display state of a scan image: its multi-display format, a scale and a coercive
 * offset.
 */
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    public interface IScanImageViewModel
    {
        MultiDisplayFormatEnum DisplayFormat { get; }

        double Scale { get; }

        double CoerciveOffset { get; }
    }
}
