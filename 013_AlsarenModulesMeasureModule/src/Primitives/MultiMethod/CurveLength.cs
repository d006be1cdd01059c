/*
 * A multi-method measure item for the CurveLength type; its behavior comes from MultiMethodItem,
 * and this class only guards its meta.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;

///<summary>
///测量项
///曲线长度
///
///</summary>
namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod
{
    internal class CurveLength : MultiMethodItem
    {
        public CurveLength(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // Throws ArgumentException for a null meta or a BaseType other than CurveLength;
            // parent may be omitted and defaults to null.
            if (meta == null || meta.BaseType != MeasureTypes.CurveLength)
                throw new ArgumentException();
        }

        public static CurveLength Create(ItemMeta meta, IMeasureItem parent)
        {
            return new CurveLength(meta, parent);
        }
    }
}
