using System.Collections.Generic;

namespace Alsaren.Models.Base.Measure
{
    /// <summary>
    /// 每个应用项(RootSection)以名字(string)和对象(MeasureMetaSection) 的字典进行存储
    /// </summary>
    public class MeasureAppSections : Dictionary<string, MeasureMetaSection>
    {
    }
}
