/*
 * Specializes a measure item for geometry features of type T. The base Feature property is routed
 * to a typed GeoFeature, and initialization and undo work on that typed feature. After each
 * executed point the calculator is run again. Caliper state is reset on initialization,
 * deactivation and unselection. Undo either steps back once and recalculates, or detaches the
 * geometry, with AllSteps also dropping the feature.
 */
using Alsaren.Infrastructure;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using ICalculator = Alsaren.Modules.MeasureModule.Calculators.ICalculator;

namespace Alsaren.Modules.MeasureModule.Items
{
    /// <summary>
    /// Represents a MeasureItem graphically displayed
    /// </summary>
    /// <typeparam name="T">The specified type of Feature</typeparam>
    public abstract class GeoItem<T> : MeasureItem where T : GeometryFeature
    {
        #region Constructors

        protected GeoItem(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
        }

        protected GeoItem()
        {

        }

        #endregion

        #region Properties

        protected internal T GeoFeature { get; set; }

        /// <summary>
        /// Setting a feature that is not a T stores null through the as cast, so reading Feature
        /// back then gives null rather than the object passed in.
        /// </summary>
        protected internal override MeasuredFeature Feature
        {
            get { return GeoFeature; }
            set { GeoFeature = value as T; }
        }

        #endregion

        #region Methods

        protected override bool OnInitialize(MeasuredFeature measuredFeature)
        {
            CaliperExtension.ResetCaliper();
            // A feature of another type, or null, still reaches the typed overload as default(T),
            // which is null because T is constrained to a class.
            if (measuredFeature is T)
            {
                return OnInitialize((T)measuredFeature);
            }
            else
            {
                return OnInitialize(default(T));
            }
        }

        /// <summary>
        /// The default typed initialization does not use the feature; it only moves to Waiting and
        /// reports success. Derived items override it to take up the feature.
        /// </summary>
        protected virtual bool OnInitialize(T measuredFeature)
        {
            State = ItemStates.Waiting;

            return true;
        }

        internal override void OnUnExecute(UnExecuteAction action)
        {
            switch (action)
            {
                case UnExecuteAction.None:
                    break;
                case UnExecuteAction.OneStep:
                    // The derived item removes its last step first. Recalculation then runs only
                    // when both a feature and a calculator exist, so results follow the shortened
                    // geometry.
                    this.OnUnExecuteOneStep();

                    if (this.GeoFeature != null && Calculator != null)
                    {
                        Calculator.Calculate();
                    }
                    break;
                case UnExecuteAction.AllSteps:
                    // AllSteps detaches the geometry and also drops the feature, while
                    // GeometryOnly below detaches but keeps the feature object.
                    if (this.GeoFeature != null)
                    {
                        GeoFeature.DetachGeometry();
                        this.GeoFeature = default(T);
                    }
                    break;
                case UnExecuteAction.GeometryOnly:
                    if (this.GeoFeature != null)
                    {
                        GeoFeature.DetachGeometry();
                    }
                    break;
            }
        }

        protected virtual void OnUnExecuteOneStep() { }

        protected internal override void OnDeActivate()
        {
            CaliperExtension.ResetCaliper();

            // The active point index is cleared before base.OnDeActivate runs, because the base
            // sets Feature to null and this reference would be lost afterwards.
            if (this.GeoFeature != null)
                this.GeoFeature.ActivePointIndex = -1;

            base.OnDeActivate();
        }

        protected internal override void OnUnSelected()
        {
            CaliperExtension.ResetCaliper();

            base.OnUnSelected();
        }

        protected override void OnExecuted(PointInfo args)
        {
            base.OnExecuted(args);

            if (this.GeoFeature != null && Calculator != null)
            {
                // A geometry-aware calculator receives the executed point and has its processors
                // run explicitly here; any other calculator gets a plain Calculate with no
                // processor call at this point.
                var geoCalculator = Calculator as IGeoCalculator;
                if (geoCalculator != null)
                {
                    geoCalculator.Calculate(args);
                    Calculator.ExecuteProcessors();
                }
                else
                {
                    Calculator.Calculate();
                }
            }
        }
        #endregion
    }
}
