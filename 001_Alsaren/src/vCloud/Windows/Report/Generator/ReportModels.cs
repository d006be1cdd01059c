// Written from its callers (the template report editor and preview windows): a report made from a
// template, the template's blocks and their elements, and the values the report holds for them,
// each under its element's tag.
using System.Collections.Generic;
using Alsaren.vCloud.Report.Interfaces;

namespace Alsaren.vCloud.Report.Models
{
    public class ReportInfo
    {
        public string Id { get; set; }

        public ReportTemplate Template { get; set; } = new ReportTemplate();

        public Dictionary<ElementTag, IElementValue> ElementValues { get; } = new Dictionary<ElementTag, IElementValue>();
    }

    /// <summary>
    /// A report made from a template in a consultation, kept as a file under its home path.
    /// </summary>
    public class ConsultationReportInfo : ReportInfo
    {
    }

    public class ReportTemplate
    {
        public List<Block> Blocks { get; } = new List<Block>();
    }

    public class Block
    {
        public List<Element> Elements { get; } = new List<Element>();
    }

    public class Element
    {
        public ElementTag Tag { get; set; }
    }

    /// <summary>
    /// An element whose value is one of its items.
    /// </summary>
    public class SingleSelected : Element
    {
        public List<string> Items { get; } = new List<string>();
    }

    public abstract class ElementValue : IElementValue
    {
        public abstract object GetValue();
    }

    public class TextElementValue : ElementValue
    {
        public string Value { get; set; }

        public override object GetValue()
        {
            return Value;
        }
    }
}
