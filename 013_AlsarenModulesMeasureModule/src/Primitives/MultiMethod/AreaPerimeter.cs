/*
 * A multi-method measure item shared by three measure types, AreaPerimeter, HC and AC, with all
 * behavior inherited from MultiMethodItem.
 */
using System;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;

///<summary>
///测量项
///面积周长
///
///</summary>
namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod
{
   internal class AreaPerimeter:MultiMethodItem
   {
       public AreaPerimeter(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
       {
            // Any BaseType outside those three, or a null meta, throws ArgumentException; Create
            // simply forwards here, so the same check applies to both paths.
            if (meta == null || ( meta.BaseType != MeasureTypes.AreaPerimeter 
                && meta.BaseType != MeasureTypes.HC && meta.BaseType != MeasureTypes.AC))
                throw new ArgumentException();
       }
      

       public static AreaPerimeter Create(ItemMeta meta, IMeasureItem parent)
       {
           return new AreaPerimeter(meta, parent);
       }
   }

  
  
}
