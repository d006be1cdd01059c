/*
 * Describes a float parameter whose allowed values are an explicit list, kept in the order given.
 * IRangeMeta sees the first element as Min and the last as Max. Parsed defaults become floats, and
 * each meta creates FloatParameter instances.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// 等离散元素集合: [v1 v2 ...]
    /// </summary>
    public class ArrayMeta : ParameterMeta, IRangeMeta
    {
        float IRangeMeta.Max
        {
            // The last element is taken as the maximum without sorting; an empty list reports
            // float.MaxValue.
            get { return Values.Length != 0 ? Values[Values.Length - 1] : float.MaxValue; }
        }

        float IRangeMeta.Min
        {
            // Likewise the first element is the minimum, or float.MinValue when the list is empty.
            get { return Values.Length != 0 ? Values[0] : float.MinValue; }
        }

        float[] IRangeMeta.Values
        {
            get { return Values; }
        }

        /// <summary>
        /// Values数组,[v1,v2,v3,......]
        /// </summary>
        public float[] Values { get; private set; }

        public ArrayMeta(string name, float[] values)
        {
            Values = values;
            Name = name;
        }

        public override string ToString()
        {
            var paras = new StringBuilder();
            paras.Append(Name + " [");
            foreach (var value in Values)
            {
                paras.AppendFormat("{0} ", value);
            }
            paras.Append("]");
            return paras.ToString();
        }

        public override object GetDefault(string defaultValue)
        {
            var value = 0.0f;
            // Accepts invariant-culture text with exponents and thousands separators, so "1,000.5"
            // gives 1000.5; unparsable text gives null instead of a float.
            if (float.TryParse(defaultValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return null;
        }

        public override ParameterBase CreateParameter()
        {
            var param = new FloatParameter(this);
            return param;
        }

        /// <summary>
        /// 返回数组元素和value最近的元素索引,如果RangeMeta的起止点同大小顺序相反，表示就近取索引
        /// </summary>
        public int NearIndexOf(float value)
        {
            // Shares the nearest-index search with LinearMeta, so an empty list returns -1.
            return LinearMeta.GetNearestIndex(Values, value);
        }

        public override int GetSteps()
        {
            return Values.Length;
        }

        public void Update(float[] values)
        {
            Values = values;
        }
    }

}
