/*
 * A multi-method measure item for the Ef type; the item behavior comes from MultiMethodItem, and
 * Create forwards straight to the constructor.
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
///EF
///
///</summary>
namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod
{
    internal class Ef : MultiMethodItem
    {
        public Ef(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // Throws ArgumentException for a null meta or any BaseType other than MeasureTypes.Ef,
            // so a wrongly typed meta fails at construction time.
            if (meta == null || meta.BaseType != MeasureTypes.Ef)
                throw new ArgumentException();
        }

        internal static Ef Create(ItemMeta meta, IMeasureItem parent)
        {
           return new Ef(meta, parent);
        }


        internal sealed class EfCal : Calculator<Ef>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { "EF" }; }
            }

            protected override void OnCalculate()
            {

            }
        }
    }
}
