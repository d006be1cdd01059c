/*
 * A multi-method measure item for the ResistivityIndex type; MultiMethodItem supplies its
 * behavior.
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
///RI
///
///</summary>
namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod
{
    internal class ResistivityIndex : MultiMethodItem
    {
        public ResistivityIndex(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // Throws ArgumentException for a null meta or a BaseType other than ResistivityIndex;
            // the public Create forwards here, so both routes share this check.
            if (meta == null || meta.BaseType != MeasureTypes.ResistivityIndex)
                throw new ArgumentException();
        }

        public static ResistivityIndex Create(ItemMeta meta, IMeasureItem parent)
        {
            return new ResistivityIndex(meta, parent);
        }
    }
}
