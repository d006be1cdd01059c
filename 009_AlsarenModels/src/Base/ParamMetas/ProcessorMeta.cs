/*
 * Holds an assembly, a name and a type as plain settable text.
 */
using System;

namespace Alsaren.Models.Base.ParamMetas
{
    public class ProcessorMeta
    {
        public string Assembly { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }
    }
}
