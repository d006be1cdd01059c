/*
 * Tutorial page layouts, numbered 0 to 3.
 */
using System.Reflection;

namespace Alsaren.Models.SpecificImpl.Tutorials.Entities
{
    /// <summary>
    /// 教程页面格式
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum TutorialsPageFormatEnum
    {
        /// <summary>
        /// The explicit values keep each format's number fixed even if members are reordered.
        /// </summary>
        Text_Only = 0,
        Visual_And_Text = 1,
        AlsarenFormat = 2,
        Image_Only = 3,
    }
}
