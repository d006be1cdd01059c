/*
 * Three report image sizes, numbered 0 to 2, smallest first.
 */
using Alsaren.Infrastructure.Collections;
using System.Windows;

namespace Alsaren.Modules.ArchiveModule.View.Reports.Templates
{
    public enum ReportImageSizeEnum
    {
        Small = 0,
        Middle = 1,
        Large = 2
    }
}
