/*
 * Holds three settable strings, Assembly, Name and Type, with no logic of its own.
 */
namespace Alsaren.Models.Base.ParamMetas
{
    public class ProcessorMeta
    {
        public string Assembly
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Type
        {
            get;
            set;
        }
    }
}
