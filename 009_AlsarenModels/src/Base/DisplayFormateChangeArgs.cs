/*
 * Read-only snapshot of a display-format change, pairing the previous multi-display format and
 * active reference area with the new ones so a handler can compare before and after.
 */
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Models.Base
{
    public class DisplayFormateChangeArgs
    {
        /// <summary>
        /// Arguments come in old-then-new order and are stored as given, so swapping them silently
        /// reverses the reported change.
        /// </summary>
        public DisplayFormateChangeArgs(MultiDisplayFormatEnum oldDisplayFormat, ReferenceAreaEnum oldActiveArea, MultiDisplayFormatEnum newDisplayFormat, ReferenceAreaEnum newActiveArea)
        {
            OldDisplayFormat = oldDisplayFormat;
            OldActiveArea = oldActiveArea;
            NewDisplayFormat = newDisplayFormat;
            NewActiveArea = newActiveArea;
        }

        public MultiDisplayFormatEnum OldDisplayFormat { get; private set; }
        public ReferenceAreaEnum OldActiveArea { get; private set; }
        public MultiDisplayFormatEnum NewDisplayFormat { get; private set; }
        public ReferenceAreaEnum NewActiveArea { get; private set; }
    }
}
