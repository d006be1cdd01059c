/*
 * A multi-method measure item whose DescriptionPostfix follows the description of whichever
 * working method is active.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using System.Windows.Resources;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    public class MultiSimpsonPath : MultiMethodItem
    {
        
        public MultiSimpsonPath(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // Subscribing first lets later method changes update DescriptionPostfix. The direct
            // call then sets it for the method active at construction.
            WorkingMethodChanged += new EventHandler(OnWorkingMethodChanged);
            OnWorkingMethodChanged(null, EventArgs.Empty);
        }

        void OnWorkingMethodChanged(object sender, EventArgs e)
        {
            // With no working method, the previous postfix is kept.
            if (WorkingMethod != null)
            {
                DescriptionPostfix = WorkingMethod.Description;
            }
        }

        /// <summary>
        /// Throws ArgumentException for a null meta or another base type; unlike the other
        /// factories here, no calculator is attached.
        /// </summary>
        internal static MultiSimpsonPath Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.MultiSimpsonPath)
            {
                throw new ArgumentException();
            }

            return new MultiSimpsonPath(meta, parent);
        }
    }
}
