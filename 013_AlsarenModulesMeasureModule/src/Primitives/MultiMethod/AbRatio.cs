/*
 * A measure item for the AbRatio type that takes all its multi-method behavior from
 * MultiMethodItem.
 */
using System;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod
{
    internal class AbRatio : MultiMethodItem
    {
        public AbRatio(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // Rejects a null meta or any BaseType other than AbRatio with ArgumentException;
            // Create adds nothing beyond this check.
            if (meta == null || meta.BaseType != MeasureTypes.AbRatio)
                throw new ArgumentException();
        }

        internal static AbRatio Create(ItemMeta meta, IMeasureItem parent)
        {
            return new AbRatio(meta, parent);
        }
    }
}
