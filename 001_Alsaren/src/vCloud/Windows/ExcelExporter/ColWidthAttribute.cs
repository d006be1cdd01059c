using System;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics.Models
{
    /// <summary>
    /// Column width, in characters, of an exported model property (read by CarotidExcelExporter;
    /// declared nowhere in the sources).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColWidthAttribute : Attribute
    {
        public ColWidthAttribute(int width)
        {
            Width = width;
        }

        public int Width { get; }
    }
}
