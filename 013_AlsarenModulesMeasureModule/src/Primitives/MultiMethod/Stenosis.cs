/*
 * A multi-method measure item for the Stenosis type; MultiMethodItem provides its behavior, and
 * this class only validates the meta.
 */
using System;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;

///<summary>
///测量项
///Stenosis
///
///</summary>
namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod
{
    internal class Stenosis : MultiMethodItem
    {
        public Stenosis(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // Throws ArgumentException for a null meta or a BaseType other than Stenosis; Create
            // forwards here unchanged, so the check applies to both routes.
            if (meta == null || meta.BaseType != MeasureTypes.Stenosis)
                throw new ArgumentException();
        }

        internal static Stenosis Create(ItemMeta meta, IMeasureItem parent)
        {
            return new Stenosis(meta, parent);
        }
    }
}
