/*
 * A multi-method measure item for the HipTwoAngle type that adds growth-type handling. It has six
 * label constants, a candidate list emptied on each initialization, and UpdateGrowthType, which
 * writes a chosen label into the working method's Type output. OnExecute also refuses point input
 * from visual areas whose mode the base type does not support.
 */
using System;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;

///<summary>
///测量项
///两角-分度
///
///</summary>
namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod
{
    public class HipTwoAngle : MultiMethodItem
    {
        #region Fields

        /// <summary>
        /// The labels are plain strings; UpdateGrowthType accepts any text and does not check it
        /// against them.
        /// </summary>
        public const string TypeI = "Type I";
        public const string TypeIIa = "Type IIa";
        public const string TypeIIb = "Type IIb";
        public const string TypeIIIa = "Type IIIa";
        public const string TypeIIIb = "Type IIIb";
        public const string TypeIV = "Type IV";

        #endregion

        #region Properties

        public NotificationList<string> GrowthTypeCandidates { get; private set; }

        #endregion

        #region Functions

        public void UpdateGrowthType(string type)
        {
            // No-op while there is no working method or it has no feature yet; a missing Type
            // output is skipped the same way.
            if (WorkingMethod != null && WorkingMethod.Feature != null)
            {
                var output = WorkingMethod.Calculator.Outputs.FirstOrDefault(x => x.Name == "Type");
                if (output != null)
                {
                    WorkingMethod.Feature.UpdateValue(output, type);
                }
            }
        }

        protected override bool OnExecute(PointInfo args)
        {
            // Checked before the base call, so an unsupported mode returns false without the base
            // handling the point.
            if (!BaseType.SupportedModes.Contains(args.VisualArea.Mode.ModeType))
                return false;
            bool result = base.OnExecute(args);

            return result;
        }

        #endregion

        #region Constructor

        internal HipTwoAngle(ItemMeta meta, IMeasureItem parent)
            : base(meta, parent)
        {
            GrowthTypeCandidates = new NotificationList<string>();
        }

        protected override bool OnInitialize(MeasuredFeature measuredFeature)
        {
            // Cleared first so candidates from a previous measurement do not carry over into the
            // new one.
            GrowthTypeCandidates.Clear();

            return base.OnInitialize(measuredFeature);
        }

        #endregion

        #region Static Functions

        internal static HipTwoAngle Create(ItemMeta meta, IMeasureItem parent)
        {
            // The meta check is in Create only, so calling the constructor directly skips it.
            if (meta == null || meta.BaseType != MeasureTypes.HipTwoAngle)
                throw new ArgumentException();
            var twoAngle = new HipTwoAngle(meta, parent);
           
            return twoAngle;
        }

        #endregion
    }
}
