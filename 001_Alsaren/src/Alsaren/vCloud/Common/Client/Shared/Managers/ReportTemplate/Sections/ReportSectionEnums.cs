/*
 * Enums describing report templates: how a section is displayed, which patient field it holds, the
 * kinds of section, the parts of a title and the style properties that can be set.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections
{
    public enum DisplayType
    {
        Text,
        Image,
        Mixed
    }

    public enum PatientInfoType
    {
        Id,
        Name,
        Age,
        Gender,
        Nation,
        ExamDate,
        BBT,
        LMP,
        GA,
        EDD,
        PerfPhysician,
        RefPhysician,
        Operator,
        /// <summary>
        /// UserDefined also appears in ReportSectionType; the two are distinct enums, so qualify
        /// the name wherever both are imported.
        /// </summary>
        UserDefined
    }

    public enum ReportSectionType
    {
        ReportTitle,
        PatientInfo,
        Image,
        OBGraph, //特需的章节
        Worksheet, //工作表，特需的章节
        Description,
        Summary,
        UserDefined,
        /// <summary>
        /// Members carry no explicit values, so inserting one before DigitalSignature changes the
        /// number of every member after it for any code that stores or compares the numbers.
        /// </summary>
        DigitalSignature
    }

    /// <summary>
    /// 报告的标题字段
    /// </summary>
    public enum ReportTitleType
    {
        Title,
        SubTitle,
        OtherWords,
        Logo
    }

    /// <summary>
    /// 报告的样式类型
    /// </summary>
    public enum StyleTyle
    {
        FontFamily, 
        FontSize, 
        FontStyle, 
        FontWeight,
        FontColor,
        Horization,
        Vertical
    }
}
