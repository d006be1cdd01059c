/*
 * A multi-method measure item for the GS type, relying on MultiMethodItem for its behavior.
 */
using System;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;

///<summary>
///测量项
///GS
///
///</summary>
namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod
{
    public class Gs : MultiMethodItem
    {
        /// <summary>
        /// The constructor and Create are internal although the class is public, so code outside
        /// this assembly cannot call either; parent has no default here.
        /// </summary>
        internal Gs(ItemMeta meta, IMeasureItem parent)
            : base(meta, parent)
        {
            // A null meta or a BaseType other than GS throws ArgumentException.
            if (meta == null || meta.BaseType != MeasureTypes.GS)
                throw new ArgumentException();
        }

        internal static Gs Create(ItemMeta meta, IMeasureItem parent)
        {
            return new Gs(meta, parent);
        }

        internal sealed class GsCal : Calculator<Gs>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { "Distance" }; }
            }

            protected override void OnCalculate()
            {

            }
        }
    }
}
