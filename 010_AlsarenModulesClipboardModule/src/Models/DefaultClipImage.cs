/*
 * Concrete clip image with no scan info and instance number zero; its ids, paths and state all
 * come from the base class.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.ClipboardModule.Models
{
    public class DefaultClipImage : ClipImageSource
    {
        protected override IScanInfo ScanInfo
        {
            get { return null; }
        }

        protected override int InstanceNumber
        {
            get { return 0; }
        }
    }
}
