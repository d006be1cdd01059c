/*
 * A multi-method measure item for the Volume type whose behavior all comes from MultiMethodItem.
 */
using System;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;

///<summary>
///测量项
///Volume
///
///</summary>
namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod
{
    internal class Volume : MultiMethodItem
    {
        public Volume(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // A null meta or a BaseType other than Volume throws ArgumentException; parent is
            // optional and defaults to null.
            if (meta == null || meta.BaseType != MeasureTypes.Volume)
                throw new ArgumentException();
        }

        internal static Volume Create(ItemMeta meta, IMeasureItem parent)
        {
            return new Volume(meta, parent);
        }
    }
}
