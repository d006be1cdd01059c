/*
 * Implements Doppler trace measurements in three interaction styles (semi-automatic, automatic and
 * manual) behind one abstract geometry item, with a static factory that picks the subclass from
 * the meta's BaseType. Each subclass runs a state machine in OnExecute that moves the item through
 * Waiting, Running and Finished as pointer events arrive, storing points and the host area on a
 * shared DopplerTraceFeature. Each subclass is paired with its own calculator derived from
 * DopplerTraceCalBase. Calculate first runs the subclass hook, which builds the trace line on the
 * feature, and then the shared step, which rebuilds the feature's values from auto-measure results
 * between the start and end X. Undo either trims points or drops the feature and returns the item
 * to Waiting if it is still selected, or to Idle if not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alsaren.DataTypes;
using System.Windows;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Adorners.DopplerTraces;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Functions;
using Alsaren.Modules.RenderModule;

    /// <summary>
    /// Common base for the three trace kinds. Its constructor is private, so only the nested
    /// subclasses can derive from it, and new instances come only through CreateDopplerTraceItem.
    /// </summary>
    public abstract class DopplerTraceBase: GeoItem<DopplerTraceFeature>
    {
        #region Class Member and Construct

        /// <summary>
        /// Maps each supported measure BaseType to the creator of its matching private subclass. It
        /// is filled once in the static constructor and is read only by CreateDopplerTraceItem.
        /// </summary>
        private static readonly Dictionary<BaseType, Func<ItemMeta, IMeasureItem, DopplerTraceBase>> Factory;

        /// <summary>
        /// Whether the trace must be aligned to a heart cycle. It is resolved once at construction.
        /// The semi-automatic calculator uses it only when the item is Finished; the manual
        /// calculator uses it whenever it builds a trace.
        /// </summary>
        protected bool ValidHeartCycleNeeded { get; private set; }

        /// <summary>
        /// Resolves ValidHeartCycleNeeded in three layers: the default is true, then the parent's
        /// meta value applies if there is a parent, then this item's own meta value. Example: the
        /// parent meta sets false and the item meta lacks the key, so the result is false.
        /// </summary>
        private DopplerTraceBase(ItemMeta meta, IMeasureItem parent)
            : base(meta, parent)
        {
            ValidHeartCycleNeeded = true;
            if (Parent != null)
            {
                ValidHeartCycleNeeded = Parent.Meta.GetArgValue(MeasureParam.ValidHeartCycleNeededKey, ValidHeartCycleNeeded);
            }

            ValidHeartCycleNeeded = Meta.GetArgValue(MeasureParam.ValidHeartCycleNeededKey, ValidHeartCycleNeeded);
        }

        /// <summary>
        /// Registers the three creators. A trace kind without an entry here makes
        /// CreateDopplerTraceItem throw for its BaseType.
        /// </summary>
        static DopplerTraceBase()
        {
            Factory = new Dictionary<BaseType, Func<ItemMeta, IMeasureItem, DopplerTraceBase>>();
            Factory.Add(MeasureTypes.SemiautoTrace, SemiautoDopplerTrace.CreateDopplerTrace);
            Factory.Add(MeasureTypes.AutoDopplerTrace, AutoDopplerTrace.CreateDopplerTrace);
            Factory.Add(MeasureTypes.DopplerTrace, ManualDopplerTrace.CreateDopplerTrace);
        }
        #endregion

        /// <summary>
        /// Rebuilds a feature from stored values. The feature has a default point and no units, so
        /// it carries results but no drawn geometry. Values are written by key, so a repeated key
        /// keeps the last value seen.
        /// </summary>
        internal override Modules.MeasureModule.Results.MeasuredFeature CreateMeasureFeature(Alsaren.Infrastructure.Collections.IReadableDictionary<Alsaren.Modules.MeasureModule.Results.ValueBase> values)
        {
            var feature = new DopplerTraceFeature(this, default(Point), Unit.None, Unit.None);
            foreach (var item in values)
            {
                ((NotifyDictionary<string, ValueBase>)feature.Values)[item.Key] = item.Value;
            }
            return feature;
        }

        /// <summary>
        /// A non-null feature means an existing result is being shown, so the item starts Finished.
        /// A null feature leaves it Waiting for the first click. The result is true in both cases.
        /// </summary>
        protected override bool OnInitialize(DopplerTraceFeature measuredFeature)
        {
            GeoFeature = measuredFeature;
            State = GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting;
            return true;
        }

        /// <summary>
        /// Looks up the creator for meta.BaseType. An unregistered type, or a null creator, throws
        /// ArgumentException; each creator also checks the type again.
        /// </summary>
        internal static DopplerTraceBase CreateDopplerTraceItem(ItemMeta meta, IMeasureItem parent)
        {
            Func<ItemMeta, IMeasureItem, DopplerTraceBase> create;
            if (!Factory.TryGetValue(meta.BaseType, out create) || create == null)
            {
                throw new ArgumentException();
            }

            return create(meta, parent);
        }

        #region Measure Calculator Base
        /// <summary>
        /// Calculator shared by all three trace kinds. Subclasses override the
        /// OnCalculate(PointInfo) hook to build the trace line, and the parameterless OnCalculate
        /// then turns that line into output values.
        /// </summary>
        internal class DopplerTraceCalBase : Calculator<DopplerTraceBase>, IGeoCalculator
        {
            /// <summary>
            /// Every output key this calculator can fill; a new array is built on each read. Apart
            /// from the placeholder, values are matched by output name against the auto-measure
            /// results in OnCalculate.
            /// </summary>
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new string[]
                    {
                        MeasureParam.PlaceholderKey, "TAMAX", "TAMEAN", "PS", "ED", "MD", "HR", "Acceleration", "AT",
                        "PS/ED", "ED/PS", "PI", "PI(MD)", "RI", "RI(MD)", "Max PG", "Vmax", "Peak PG", "VTI",
                        "VTI(Mean)", "MPG", "MMPG", "Ti Env"
                    };
                }
            }

            internal DopplerTraceCalBase(DopplerTraceBase item)
                : base(item)
            {
            }

            internal DopplerTraceCalBase()
            {
            }

            /// <summary>
            /// Values are computed only when both end points are set and they differ in X.
            /// Otherwise a finished item has its geometry detached and goes back to Waiting. For
            /// example, a trace whose start and end share the same X is discarded instead of
            /// keeping results.
            /// </summary>
            protected override void OnCalculate()
            {
                var feature = RefItem.Feature as DopplerTraceFeature;
                if (feature != null && !feature.StartPoint.IsEmpty() && !feature.EndPoint.IsEmpty() && Math.Abs(feature.StartPoint.X - feature.EndPoint.X) > 0)
                {
                    ((NotifyDictionary<string, ValueBase>)feature.Values).Clear();

                    //占位结果
                    var placeholder = ((NamedList<string, OutputItem>)Outputs).TryGetItem(MeasureParam.PlaceholderKey) ?? PrimaryOutput;
                    // The named placeholder output is used, or the primary output if there is
                    // none. When one exists, a string entry named after it is stored, so the
                    // feature shows a labelled row even when no numeric value follows.
                    if (placeholder != null)
                    {
                        feature.UpdateValue(placeholder.Name, new StringValue(placeholder.Name)
                        {
                            Description = placeholder.Description,
                            BriefDescription = placeholder.BriefDescription
                        });
                    }

                    // Start and end are ordered by X, so a trace drawn right to left gives the
                    // same range. Example: start X 0.8 and end X 0.2 give the range 0.2 to 0.8.
                    var startX = Math.Min(feature.StartPoint.X, feature.EndPoint.X);
                    var endX = Math.Max(feature.StartPoint.X, feature.EndPoint.X);
                    // The whole auto-measure result is handed to the feature before single outputs
                    // are matched against it.
                    var autoValues = AutoMeasureProvider.CalculateDopplerTrace(feature, startX, endX);
                    feature.UpdateAutoMeasureValues(autoValues);
                    // Only outputs whose names appear in the auto results get a value. Each value
                    // is rounded with RoundValue and keeps the unit from the auto result. The
                    // values were cleared above, so outputs missing this round keep no old
                    // numbers.
                    if (autoValues != null && ((INamedList<string, FloatValue>)autoValues).Count > 0)
                    {
                        foreach (var output in Outputs)
                        {
                            if (output != null)
                            {
                                var value = ((INamedList<string, FloatValue>)autoValues).TryGetItem(output.Name);
                                if (value != null)
                                {
                                    feature.UpdateValue(output, RoundValue(value.Value), value.Unit, true);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached for a missing feature, a missing end point or zero X span. Only a
                    // Finished item with a feature is reset; Waiting and Running items are left as
                    // they are.
                    if (RefItem.State == ItemStates.Finished && RefItem.GeoFeature != null)
                    {
                        RefItem.GeoFeature.DetachGeometry();
                        RefItem.GeoFeature = null;
                        RefItem.State = ItemStates.Waiting;
                    }
                }
            }

            /// <summary>
            /// Point events enter here. The subclass hook runs first so that the trace line is
            /// current before the shared step reads it. A null pointInfo does nothing.
            /// </summary>
            public void Calculate(PointInfo pointInfo)
            {
                if (pointInfo != null)
                {
                    OnCalculate(pointInfo);
                    OnCalculate();
                }
            }

            /// <summary>
            /// The default hook does nothing. The automatic calculator still calls it through base
            /// before doing its own work.
            /// </summary>
            protected virtual void OnCalculate(PointInfo pointInfo)
            {
            }

            /// <summary>
            /// Reads the direction from the meta argument, passing Positive as the fallback. The
            /// semi-automatic calculator replaces this with a rule based on point signs; the
            /// automatic one flips the result for an inverted display.
            /// </summary>
            protected virtual ASEOrientation ParseTraceDirection(IMode dopplerMode)
            {
                return DopplerTraceEnums.ToTraceDirection(RefItem.Meta.GetArgValue(MeasureParam.DopplerTraceDirectionKey, string.Empty), ASEOrientation.Positive);
            }

            /// <summary>
            /// Reads the trace method from the meta argument, passing VaildSpeed as the fallback.
            /// </summary>
            protected ASEType ParseTraceMethod()
            {
                return DopplerTraceEnums.ToTraceMethod(RefItem.Meta.GetArgValue(MeasureParam.DopplerTraceModeKey, string.Empty), ASEType.VaildSpeed);
            }
        }
        #endregion

        #region SemiAuto Meausre
        /// <summary>
        /// Semi-automatic trace: one right-click sets the start, moving drags the end point, and a
        /// second right-click finishes. The Doppler trace function computes the line between the
        /// two points.
        /// </summary>
        private class SemiautoDopplerTrace : DopplerTraceBase
        {
            private SemiautoDopplerTrace(ItemMeta meta, IMeasureItem parent)
				: base(meta, parent)
			{

			}

            /// <summary>
            /// A right-click on a Finished item calls Initialize, passing either the current
            /// feature or null, and sets Waiting. The same click then falls into the Waiting block
            /// and starts a new trace at once. Moving and double-click are rejected in both Waiting
            /// and Finished.
            /// </summary>
            protected override bool OnExecute(PointInfo args)
			{
				#region 参数合理性判断
				if (args == null)
				{
					return false;
				}
                #endregion

                #region 如果当前的测量项目已经完成了，那么只有两种情况是允许的：创建新的测量项目
				if (State == ItemStates.Finished)
				{
					switch (args.Action)
					{
						case PointAction.Moving:
						case PointAction.LeftDoubleClick:   //开启编辑功能
							return false;
						case PointAction.RightButtonUp:     //创建新的测量项目
							Initialize(this.AllowRepeatedlyMeasure ? this.GeoFeature : null);   //只有当前测量项目允许Anchor项目重复测量时，在重新创建之前就地使用测量结果
							State = ItemStates.Waiting;     //允许测量新的项目    
							break;
					}
				}
				#endregion

				#region 跳扫线的测量，等待测量项目
				if (State == ItemStates.Waiting)
                {
					switch (args.Action)
					{
						case PointAction.Moving:
						case PointAction.LeftDoubleClick:   //开启编辑功能
							return false;
						case PointAction.RightButtonUp:     //开启测量过程 
                            // The old feature is reused only when the event's X and Y units match
                            // its own. A change of units creates a new feature in the new units.
                            if (GeoFeature != null && GeoFeature.XUnit == args.XUnit && GeoFeature.YUnit == args.YUnit)
                            {
                                GeoFeature.StartPoint = args.LogicPoint; //如果当前视窗的设定跟上一次相同，则重复使用上一次的结果
                            }
                            else
                            {
                                GeoFeature = new DopplerTraceFeature(this, args.LogicPoint, args.XUnit, args.YUnit);
                            }

                            //跳扫线的第一个点
                            GeoFeature.EndPoint = args.LogicPoint;
                            // The calculator calls GetTraceLine only while InnerDopplerTrace is
                            // null, so clearing it here makes the next update rebuild the line.
                            GeoFeature.InnerDopplerTrace = null;

							GeoFeature.HostArea = (args.VisualArea);  //绑定到目标区域.
                            State = ItemStates.Running;
							break;
					}
				}
				#endregion

				#region 跳扫线的测量，开始测量收尾步骤
				else if (State == ItemStates.Running)
				{
                    // While Running, events from any other visual area are ignored, so the trace
                    // stays on the area where it started.
                    if (GeoFeature.HostArea != args.VisualArea)
                    {
                        return false;
                    }

					switch (args.Action)
					{
						case PointAction.LeftDoubleClick:   //开启编辑功能
							//do nothing
							break;
						case PointAction.Moving:  //正在跟踪最后一个止点
                            // A negative product means the pointer crossed the zero line, so the
                            // cached trace is dropped and rebuilt for the new side. Example: end Y
                            // 0.3 and pointer Y -0.1 give -0.03. Moves that stay on one side keep
                            // the cached trace.
                            if (GeoFeature.EndPoint.Y * args.LogicPoint.Y < 0)
                            {
                                GeoFeature.InnerDopplerTrace = null;
                            }
                            GeoFeature.EndPoint = args.LogicPoint;  //更新最后一个特征点
                            GeoFeature.EndPoint.SynchToMainMonitorScreen(args.VisualArea);
							break;
						case PointAction.RightButtonUp:     //开启测量过程 
							//确定最后一个点 
                            GeoFeature.EndPoint = args.LogicPoint;  //更新最后一个特征点
                            // Clearing the trace lets the calculator, which also reacts to a
                            // finishing right-click, rebuild it with heart-cycle sync when that is
                            // required.
                            GeoFeature.InnerDopplerTrace = null;
							State = ItemStates.Finished; // finished.
							break;
					}
				}
				#endregion

				return true;
			}

			/// <summary>
			/// After the base handling, a finishing right-click moves the device-screen cursor to
			/// the final end point.
			/// </summary>
			protected override void OnExecuted(PointInfo args)
			{
				base.OnExecuted(args);
				if (
					State == ItemStates.Finished &&
					args != null && args.Action == PointAction.RightButtonUp &&
					GeoFeature != null && GeoFeature.EndPoint.IsEmpty() == false
				)   //如果是鼠标右键点击开始计算，需要把设备屏幕的光标移动设备坐标对应的最后一个点
				{
                    GeoFeature.EndPoint.SynchToMainMonitorScreen(args.VisualArea);
				}
			}

            /// <summary>
            /// Undo drops the whole trace when the item is Finished. While Running with more than
            /// ten points, the end point moves back to the point ten from the end; with ten or
            /// fewer points the trace is dropped. Example: with 25 points, EndPoint becomes
            /// Points[15].
            /// </summary>
            protected override void OnUnExecuteOneStep()
            {
                if (GeoFeature != null)
                {
                    if (State == ItemStates.Finished)
                    {
                        GeoFeature.DetachGeometry();
                        GeoFeature = null;
                        State = (Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
                    }
                    else if (State == ItemStates.Running)
                    {
                        int count = GeoFeature.Points.Count;
                        int ptCount = 10;
                        if (count <= ptCount)
                        {
                            GeoFeature.DetachGeometry();
                            GeoFeature = null;
                            State = (Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
                        }
                        else
                        {
                            var pt = GeoFeature.Points[count - ptCount];
                            GeoFeature.EndPoint = pt;
                            if (GeoFeature.HostArea != null)
                                pt.SynchToMainMonitorScreen(GeoFeature.HostArea);
                        }
                    }
                }
            }

            /// <summary>
            /// 创建一个周期线的测量
            /// </summary>
            /// <param name="meta"></param>
            /// <param name="parent"></param>
            /// <returns></returns>
            public static DopplerTraceBase CreateDopplerTrace(ItemMeta meta, IMeasureItem parent)
            {
                // Each creator accepts only its own BaseType, so a wrong entry in Factory fails
                // here rather than building the wrong kind.
                if (meta.BaseType != MeasureTypes.SemiautoTrace)
                {
                    throw new ArgumentException();
                }

                var calloutItem = new SemiautoDopplerTrace(meta, parent);
                // The calculator is bound to this new item, and RefItem refers to it from then on.
                calloutItem.Calculator = new DopplerTraceCal(calloutItem);
                return calloutItem;
            }

            #region SemiAuto Measure Calculator
            /// <summary>
            /// Calculator for the semi-automatic trace. It rebuilds the line through the Doppler
            /// trace function and infers the direction from the signs of the points.
            /// </summary>
            private class DopplerTraceCal : DopplerTraceCalBase
            {
                public DopplerTraceCal(SemiautoDopplerTrace item)
                    : base(item)
                {
                }

                /// <summary>
                /// Runs on a finishing right-click, or on a move while Running. Previews while
                /// moving use NoNeedSync, so the line follows the end point freely. The finishing
                /// pass uses cycle sync if ValidHeartCycleNeeded is set. In both cases the line is
                /// rebuilt only when InnerDopplerTrace is null.
                /// </summary>
                protected override void OnCalculate(PointInfo pointInfo)
                {
                    if ((RefItem.State == ItemStates.Finished && pointInfo.Action == PointAction.RightButtonUp) //手动测量每次需要更新最后一个点
                        || (RefItem.State == ItemStates.Running && pointInfo.Action == PointAction.Moving)) //正在跟踪线的最后一个点
                    {

                        ///TraceLine: 更新跳扫TraceLine上的状态
                        var feature = RefItem.Feature as DopplerTraceFeature;
                        var visualArea = pointInfo.VisualArea;
                        if (feature != null && visualArea != null)
                        {
                            var mtArea = visualArea as TimeMotionArea;
                            // Only time-motion areas whose mode is Doppler can produce a trace;
                            // other areas leave the feature untouched.
                            if (mtArea != null && mtArea.Mode is IDopplerTimeMotion)
                            {
                                //满足条件就进行一次跳扫线计算
                                var syncMethod = TraceLineStartEndSycnMethods.NoNeedSync;
                                if (RefItem.ValidHeartCycleNeeded && RefItem.State == ItemStates.Finished)  //手动跳扫线如果有需要，则跨心动周期
                                {
                                    syncMethod = TraceLineStartEndSycnMethods.TryToCycleStartEnd;
                                }
                                using (feature.CreateUpdateTraceLineTransaction(syncMethod))
                                {
                                    //更新跳扫线
                                    if (feature.InnerDopplerTrace == null)
                                    {
                                        // The trace function is looked up by name in the original
                                        // visual's supported functions. If it is absent, no line
                                        // is built.
                                        var dopplerFunction = mtArea.OriginalVisual.SupportedFunctions.TryGetItem("DopplerTraceFunction") as IDopplerTraceFunction;
                                        if (dopplerFunction != null)
                                        {
                                            feature.TraceType = ParseTraceMethod();
                                            feature.AvgHeartCycle = 1;// 默认为1次

                                            var direction = ParseTraceDirection(mtArea.Mode);
                                            if (!feature.StartPoint.IsEmpty() && !feature.EndPoint.IsEmpty())   //增加对起始或者终止值为空的判断
                                            {
                                                dopplerFunction.GetTraceLine(direction, feature);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Direction comes from the signs of the two points. Opposite signs give Both;
                /// otherwise any positive Y gives Positive, and any negative Y gives Negative.
                /// Example: Y 0.2 and -0.4 give a product of -0.08, so Both; Y 0 and -0.3 give
                /// Negative. Both zero, or a missing point, fall back to Positive.
                /// </summary>
                protected override ASEOrientation ParseTraceDirection(IMode dopplerMode)
                {
                    var feature = RefItem.Feature as DopplerTraceFeature;
                    if (feature != null && feature.StartPoint.IsEmpty() == false && feature.EndPoint.IsEmpty() == false)    //增加对起始或者终止值为空的判断
                    {
                        var mulY = feature.StartPoint.Y * feature.EndPoint.Y;
                        if (mulY < 0)
                        {
                            return ASEOrientation.Both;
                        }

                        if (feature.StartPoint.Y > 0 || feature.EndPoint.Y > 0)
                        {
                            return ASEOrientation.Positive;
                        }

                        if (feature.StartPoint.Y < 0 || feature.EndPoint.Y < 0)
                        {
                            return ASEOrientation.Negative;
                        }
                    }

                    return ASEOrientation.Positive;
                }
            }
            #endregion
        }
        #endregion

        #region Auto Measure

        /// <summary>
        /// Automatic trace: the trace function detects the heart cycles itself, so no points are
        /// placed and the start and end stay empty.
        /// </summary>
        private class AutoDopplerTrace : DopplerTraceBase
        {
            private AutoDopplerTrace(ItemMeta meta, IMeasureItem parent)
				: base(meta, parent)
			{

			}

            /// <summary>
            /// 自动跳扫线测量，不受外部鼠标点击提示
            /// </summary>
            public override void DownloadValueFromPreviousItem()
            {
                // Runs only when the item has no result yet. It binds a new feature to the first
                // Doppler time-motion area of the active visual, using that viewport's units. It
                // then marks the item Finished and runs OnExecuted for that area, so a trace is
                // produced without any click.
                var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
                if (probeManager != null && this.GeoFeature == null) //如果已经发生测量结果的话则不自动更新
                {
                    IVrdVisual visual = probeManager.ScanImage.ActiveVisual as IVrdVisual;
                    if (visual != null)
                    {
                        var visualArea = probeManager.ScanImage.ActiveVisual.VisualAreas.FirstOrDefault(x => x.Mode is IDopplerTimeMotion);
                        if (visualArea != null && visualArea.ViewPort != null)
                        {
                            this.GeoFeature = new DopplerTraceFeature(this, PointExtension.Empty, visualArea.ViewPort.XUnit, visualArea.ViewPort.YUnit);
                            this.GeoFeature.HostArea = visualArea;

                            this.State = ItemStates.Finished;
                            this.OnExecuted(new PointInfo(visualArea));

                            // Removing before adding leaves the item once in the list, placed at
                            // the end.
                            this.Root.SortedSelectedItems.Remove(this);
                            this.Root.SortedSelectedItems.Add(this); //最近选择的测量项目一定是排在最后的
                        }
                    }
                }
            }

            /// <summary>
            /// A right-click in Waiting creates or reuses the feature and sets Running. The final
            /// check then turns any right-click into Finished, so a single right-click goes from
            /// Waiting through Running to Finished. Moves in Running return true without change.
            /// </summary>
            protected override bool OnExecute(PointInfo args)
            {
                #region 参数的合理性检测
                if (args == null)
                {
                    return false;
                }

                // Only Waiting, Running and Finished are handled. For example, Idle returns false.
                if ((State != ItemStates.Waiting && State != ItemStates.Running) &&
                    State != ItemStates.Finished)
                {
                    return false;
                }
                #endregion

                #region 如果当前的测量项目已经完成了，那么只有两种情况是允许的：创建新的测量项目
                if (State == ItemStates.Finished)
                {
                    switch (args.Action)
                    {
                        case PointAction.Moving:
                        case PointAction.LeftDoubleClick:   //开启编辑功能
                            return false;
                        case PointAction.RightButtonUp:     //创建新的测量项目
                            Initialize(this.AllowRepeatedlyMeasure ? this.GeoFeature : null);   //只有当前测量项目允许Anchor项目重复测量时，在重新创建之前就地使用测量结果
                            State = ItemStates.Waiting;     //允许测量新的项目    
                            break;
                    }
                }
                #endregion

                #region 跳扫线的测量，等待测量项目
                if (State == ItemStates.Waiting)
                {
                    switch (args.Action)
                    {
                        case PointAction.Moving:
                        case PointAction.LeftDoubleClick:   //开启编辑功能
                            return false;
                        case PointAction.RightButtonUp:     //开启测量过程 
                            //如果当前视窗的设定跟上一次相同，则重复使用上一次的结果
                            if (GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit)
                            {
                                // The new feature has an empty start point because the bounds of
                                // the trace come from the detected heart cycles.
                                GeoFeature = new DopplerTraceFeature(this, PointExtension.Empty, args.XUnit, args.YUnit);
                            }

                            GeoFeature.HostArea = args.VisualArea;  //绑定到目标区域.
                            State = ItemStates.Running;   // fall to next condition
                            break;
                    }
                }
                #endregion

                if (args.Action == PointAction.RightButtonUp) //右键确定跳扫线的最后一个点
                {
                    State = ItemStates.Finished; // finished.
                }

                return true;
            }
            /// <summary>
            /// Undo only removes a finished trace. A Running item, or one with no feature, is left
            /// as it is.
            /// </summary>
            protected override void OnUnExecuteOneStep()
            {
                if (GeoFeature != null)
                {
                    if (State == ItemStates.Finished)
                    {
                        GeoFeature.DetachGeometry();
                        GeoFeature = null;
                        State = (Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
                    }
                }
            }
            public static DopplerTraceBase CreateDopplerTrace(ItemMeta meta, IMeasureItem parent)
            {
                if (meta.BaseType != MeasureTypes.AutoDopplerTrace)
                {
                    throw new ArgumentException();
                }

                var calloutItem = new AutoDopplerTrace(meta, parent);
                calloutItem.Calculator = new DopplerTraceCal(calloutItem);
                return calloutItem;
            }

            #region Auto Measure Calculator

            /// <summary>
            /// Calculator for the automatic trace. It runs the trace function over a configured
            /// number of heart cycles and reports when too few are found.
            /// </summary>
            private class DopplerTraceCal : DopplerTraceCalBase
            {
                public DopplerTraceCal(AutoDopplerTrace item)
                    : base(item)
                {
                }

                /// <summary>
                /// Runs for any point event once a feature and a Doppler area exist, whatever the
                /// item's state. The cycle count comes from the meta, with 2 as the default. The
                /// line is always built with ForceToCycleStartEnd.
                /// </summary>
                protected override void OnCalculate(PointInfo pointInfo)
                {
                    base.OnCalculate(pointInfo);
                    var feature = RefItem.Feature as DopplerTraceFeature;
                    var visualArea = pointInfo.VisualArea;

                    if (feature != null && visualArea != null)
                    {
                        var mtArea = visualArea as TimeMotionArea;
                        if (mtArea != null && mtArea.Mode is IDopplerTimeMotion)    //自动测量只需要是D模式体系都计算
                        {
                            var dopplerFunction = mtArea.OriginalVisual.SupportedFunctions.TryGetItem("DopplerTraceFunction") as IDopplerTraceFunction;
                            if (dopplerFunction != null)
                            {
                                var cycles = 2;
                                cycles = RefItem.Meta.GetArgValue(MeasureParam.HeartCycleKey, cycles);
                                feature.TraceType = ParseTraceMethod();
                                feature.AvgHeartCycle = cycles;
                                var direction = ParseTraceDirection(mtArea.Mode);
                                using (feature.CreateUpdateTraceLineTransaction(TraceLineStartEndSycnMethods.ForceToCycleStartEnd))
                                {
                                    dopplerFunction.GetTraceLine(direction, feature);
                                }

                                // Fewer detected cycles than requested shows a status message with
                                // the requested count. Example: 3 requested and 2 found shows the
                                // message with 3.
                                if (feature.CardiacCycles.Count < feature.AvgHeartCycle)
                                {
                                    var statusDisplay = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
                                    if (statusDisplay != null)
                                        statusDisplay.StatusText = string.Format(TranslateHelper.Translate("Measurement_AutoTraceFailed_ValidCycle", true), cycles);
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// When the BloodSpeedDirection parameter is true, the configured direction is
                /// flipped: Positive becomes Negative and Negative becomes Positive. Both, and any
                /// other value, pass through unchanged.
                /// </summary>
                protected override ASEOrientation ParseTraceDirection(IMode dopplerMode)
                {
                    var arg = base.ParseTraceDirection(dopplerMode);
                    var inverse = dopplerMode.Parameters.GetItem<BoolParameter>(RecordParams.BloodSpeedDirection).Value;
                    if (inverse) //如果是逆转显示的话那么跳扫线也需要从逆转的区域进行测量
                    {
                        if (arg == ASEOrientation.Positive)
                        {
                            arg = ASEOrientation.Negative;
                        }
                        else if (arg == ASEOrientation.Negative)
                        {
                            arg = ASEOrientation.Positive;
                        }
                    }
                    return arg;
                }
            }
            #endregion
        }

        #endregion

        #region Manual Measure

        /// <summary>
        /// Manual trace: the user draws the envelope by moving the pointer between two
        /// right-clicks, and the points collected become the trace geometry.
        /// </summary>
        private class ManualDopplerTrace : DopplerTraceBase
        {
            private ManualDopplerTrace(ItemMeta meta, IMeasureItem parent)
				: base(meta, parent)
			{

			}

            /// <summary>
            /// The caliper is shown on each initialization. It is hidden when drawing starts and
            /// shown again when the trace finishes, is undone to nothing, or the item is
            /// deactivated or unselected.
            /// </summary>
            protected override bool OnInitialize(DopplerTraceFeature measuredFeature)
            {
                CaliperExtension.ShowCaliper();
                return base.OnInitialize(measuredFeature);
            }

            /// <summary>
            /// A right-click in Waiting starts a new point list. The final block moves Waiting or
            /// Finished to Running on a right-click, and a right-click that arrives while already
            /// Running finishes the trace.
            /// </summary>
            protected override bool OnExecute(PointInfo args)
            {
                #region 参数的合理性检测
                if (args == null)
                {
                    return false;
                }

                if ((State != ItemStates.Waiting && State != ItemStates.Running) &&
                    State != ItemStates.Finished)
                {
                    return false;
                }
                #endregion

                // Set only by a right-click while Running, so the click that starts a trace cannot
                // also finish it.
                var done = false;

                #region 如果当前的测量项目已经完成了，那么只有两种情况是允许的：创建新的测量项目
                if (State == ItemStates.Finished)
                {
                    switch (args.Action)
                    {
                        case PointAction.Moving:
                        case PointAction.LeftDoubleClick:   //开启编辑功能
                            return false;
                        case PointAction.RightButtonUp:     //创建新的测量项目
                            Initialize(this.AllowRepeatedlyMeasure ? this.GeoFeature : null);   //只有当前测量项目允许Anchor项目重复测量时，在重新创建之前就地使用测量结果
                            State = ItemStates.Waiting;     //允许测量新的项目    
                            break;
                    }
                }
                #endregion

                #region 跳扫线的测量，等待测量项目
                if (State == ItemStates.Waiting)
                {
                    switch (args.Action)
                    {
                        case PointAction.Moving:
                        case PointAction.LeftDoubleClick:   //开启编辑功能
                            return false;
                        case PointAction.RightButtonUp:     //开启测量过程 
                            if (GeoFeature != null && GeoFeature.XUnit == args.XUnit && GeoFeature.YUnit == args.YUnit)
                            {
                                //如果当前视窗的设定跟上一次相同，则重复使用上一次的结果
                                GeoFeature.ClearPoints();
                                // Reusing the feature clears its points and resets the active
                                // point index.
                                GeoFeature.ActivePointIndex = -1;
                            }
                            else
                            {
                                GeoFeature = new DopplerTraceFeature(this, args.LogicPoint, args.XUnit, args.YUnit);
                            }

                            // The start is added twice. Because the list then has two points, the
                            // first move adds a third, and the X order of that third point against
                            // the first sets the drawing direction.
                            GeoFeature.AddPoint(args.LogicPoint);
                            GeoFeature.AddPoint(args.LogicPoint);

                            GeoFeature.HostArea = (args.VisualArea);  //绑定到目标区域.
                            CaliperExtension.HideCaliper();
                            break;
                    }
                }
                #endregion

                #region 跳扫线的测量，开始测量收尾步骤
                else if (State == ItemStates.Running)
                {
                    // Events from other visual areas are ignored while drawing.
                    if (GeoFeature.HostArea != args.VisualArea)
                    {
                        return false;
                    }

                    switch (args.Action)
                    {
                        case PointAction.RightButtonUp:     //确定最后一个点 
                            done = true;
                            break;
                        case PointAction.Moving:  //正在跟踪最后一个止点
                            #region 动态测量的时候当前点只允许移动到比上一个点离光标较短的位置
                            if (GeoFeature.Points.Count > 0)
                            {
                                var p1 = GeoFeature.Points.Last();
                                // Moves within 1e-6 of the last point are ignored, so repeated
                                // positions add no points.
                                if (!p1.AlmostEquals(args.LogicPoint, 1e-6))
                                {
                                    if (GeoFeature.Points.Count > 2)
                                    {
                                        var cur = GeoFeature.Points[2].X < GeoFeature.Points[0].X ? true : false;    //前两个点的方向是基准点
                                        // A move against the drawing direction removes trailing
                                        // points that lie beyond the pointer, keeping at least
                                        // two. Example: drawing rightwards with X 0.1, 0.1, 0.2,
                                        // 0.3, 0.4 and the pointer at 0.25 removes 0.4 and 0.3,
                                        // then stops at 0.2. The pointer position itself is not
                                        // added in that case.
                                        if (args.LogicPoint.X < p1.X != cur)
                                        {
                                            while (args.LogicPoint.X < p1.X != cur && GeoFeature.Points.Count > 2)  //如果光标比最后一个点离起始点更近的话那么移除最后一个点，直到找到比光标前的点为止
                                            {
                                                GeoFeature.RemoveLastPoint();
                                                p1 = GeoFeature.Points.Last();
                                            }
                                        }
                                        else
                                        {
                                            GeoFeature.AddPoint(args.LogicPoint);
                                        }

                                        p1 = GeoFeature.Points.Last();
                                        // The device cursor follows the last kept point, not the
                                        // raw pointer position.
                                        p1.SynchToMainMonitorScreen(args.VisualArea);   //让设备屏幕的光标跟当前的鼠标的坐标同步
                                    }
                                    else
                                    {
                                        GeoFeature.AddPoint(args.LogicPoint);
                                    }
                                }
                            }
                            #endregion
                            break;                          
                    }
                }
                #endregion

                if (args.Action == PointAction.RightButtonUp)   //光标点击的时候就跳过一个状态变量，这样做的目的是为了保证在RightButtonUp的状态下动态更新数据一定可以发生
                {
                    if (State == ItemStates.Waiting || State == ItemStates.Finished)
                    {
                        State = ItemStates.Running;
                    }

                    if ((State == ItemStates.Running) && done)
                    {
                        State = ItemStates.Finished; // finished.
                        // Resetting ActivePointIndex to -1 on finish matches the reset done when a
                        // new trace starts.
                        if (GeoFeature != null) GeoFeature.ActivePointIndex = -1;
                        CaliperExtension.ShowCaliper();
                    }
                }

                return true;
            }

            /// <summary>
            /// Undo on a Finished item drops the trace. While Running, exactly ten points drops the
            /// trace. Otherwise an ActivePointIndex of 10 or more removes the last ten points and
            /// syncs the cursor to the new last point, and any other index drops the trace. Each
            /// drop shows the caliper again.
            /// </summary>
            protected override void OnUnExecuteOneStep()
            {
                if (GeoFeature != null)
                {
                    if (State == ItemStates.Finished)
                    {
                        GeoFeature.DetachGeometry();
                        GeoFeature = null;
                        State = (Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
                        CaliperExtension.ShowCaliper();
                    }
                    else if (State == ItemStates.Running)
                    {
                        if (GeoFeature.Points.Count == 10)
                        {
                            GeoFeature.DetachGeometry();
                            GeoFeature = null;
                            State = (Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
                            CaliperExtension.ShowCaliper();
                        }
                        else
                        {
                            int index = GeoFeature.ActivePointIndex;
                            if (index >= 10)
                            {
                                int num = 10;
                                while (num > 0)
                                {
                                    GeoFeature.RemoveLastPoint();
                                    num--;
                                }
                                Point last = GeoFeature.Points.Last();
                                last.SynchToMainMonitorScreen(GeoFeature.HostArea);
                            }
                            else
                            {
                                GeoFeature.DetachGeometry();
                                GeoFeature = null;
                                State = (Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
                                CaliperExtension.ShowCaliper();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// 创建一个周期线的测量
            /// </summary>
            /// <param name="meta"></param>
            /// <param name="parent"></param>
            /// <returns></returns>
            public static DopplerTraceBase CreateDopplerTrace(ItemMeta meta, IMeasureItem parent)
            {
                // Accepts only the manual DopplerTrace type.
                if (meta.BaseType != MeasureTypes.DopplerTrace)
                {
                    throw new ArgumentException();
                }

                var calloutItem = new ManualDopplerTrace(meta, parent);
                calloutItem.Calculator = new DopplerTraceCal(calloutItem);
                return calloutItem;
            }

            /// <summary>
            /// Shows the caliper so it does not stay hidden if drawing is abandoned by
            /// deactivation.
            /// </summary>
            protected internal override void OnDeActivate()
            {
                base.OnDeActivate();
                CaliperExtension.ShowCaliper();
            }

            /// <summary>
            /// Shows the caliper when the item loses selection, for the same reason as on
            /// deactivation.
            /// </summary>
            protected internal override void OnUnSelected()
            {
                base.OnUnSelected();
                CaliperExtension.ShowCaliper();
            }

            #region Measure Calulator
            /// <summary>
            /// Calculator for the manual trace. It builds the geometry directly from the drawn
            /// points, without calling the trace function.
            /// </summary>
            private class DopplerTraceCal : DopplerTraceCalBase
            {
                public DopplerTraceCal(ManualDopplerTrace traceLine)
                    : base(traceLine)
                {
                }

                /// <summary>
                /// The finishing right-click only clears the drawn points. Other events, with more
                /// than two points on a Doppler time-motion area, turn the points into a trace
                /// geometry.
                /// </summary>
                protected override void OnCalculate(PointInfo pointInfo)
                {
                    if (RefItem.State == ItemStates.Finished && pointInfo.Action == PointAction.RightButtonUp) //手动测量每次需要更新最后一个点
                    {
                        var feature = RefItem.Feature as DopplerTraceFeature;
                        if (feature != null)
                        {
                            feature.ClearPoints();
                        }
                    }
                    else
                    {
                        ///TraceLine: 更新跳扫TraceLine上的状态
                        var feature = RefItem.Feature as DopplerTraceFeature;
                        var visualArea = pointInfo.VisualArea;

                        if (feature != null && visualArea != null && feature.Points.Count > 2)
                        {
                            var mtArea = visualArea as TimeMotionArea;
                            if (mtArea != null && mtArea.Mode is IDopplerTimeMotion)
                            {
                                var vmList = new List<Point>(feature.Points);
                                // Works on a copy, reversed when drawn right to left, so that X
                                // increases from the first point.
                                if (vmList[0].X > vmList[vmList.Count - 1].X)
                                {
                                    vmList.Reverse();
                                }
                                var prePt = vmList[0];
                                var tempPoints = new List<Point>(vmList.Count) { prePt };
                                // Keeps only points whose X is not less than the last kept X,
                                // within the tolerance of AlmostNotLessThan. Example: X 0.1, 0.3,
                                // 0.2, 0.4 keeps 0.1, 0.3 and 0.4.
                                for (int i = 1; i < vmList.Count; i++)
                                {
                                    var curPt = vmList[i];
                                    if (curPt.X.AlmostNotLessThan(prePt.X))
                                    {
                                        prePt = curPt;
                                        tempPoints.Add(curPt);
                                    }
                                }
                                // At least three points must survive the filter for a geometry to
                                // be built.
                                if (tempPoints.Count > 2)
                                {
                                    var sync = TraceLineStartEndSycnMethods.NoNeedSync;
                                    var cardicyList = new List<CardiacCycle>();
                                    //添加周期信息
                                    if (RefItem.ValidHeartCycleNeeded)   //手动跳扫线如果有需要，则跨心动周期
                                    {
                                        // The peak is the point with the largest absolute Y; the
                                        // search starts from index 1. The minimum is the smallest
                                        // absolute Y at or after the peak. Example: absolute Y
                                        // values 0, 0.8, 0.5, 0.2, 0.3 give peak index 1 and
                                        // minimum index 3.
                                        int mIndex = 1;
                                        for (int i = 0; i < tempPoints.Count; i++)
                                        {
                                            if (Math.Abs(tempPoints[mIndex].Y) < Math.Abs(tempPoints[i].Y))
                                                mIndex = i;
                                        }
                                        int dIdex = mIndex;
                                        for (int i = mIndex; i < tempPoints.Count; i++)
                                        {
                                            if (Math.Abs(tempPoints[dIdex].Y) > Math.Abs(tempPoints[i].Y))
                                                dIdex = i;
                                        }
                                        var end = tempPoints[0];
                                        var ms = tempPoints[mIndex];
                                        var md = tempPoints[dIdex];
                                        var start = tempPoints[tempPoints.Count - 1];
                                        // One cycle is built from the first kept point, the last
                                        // kept point, the peak, the minimum and 0, in that order.
                                        // Because a cycle exists, the start and end are then
                                        // forced to it.
                                        var cardicy = new CardiacCycle(end, start, ms, md, 0);
                                        cardicyList.Add(cardicy);
                                        sync = TraceLineStartEndSycnMethods.ForceToCycleStartEnd;
                                    }
                                    //添加方向信息
                                    var traceMethod = ParseTraceMethod();
                                    IList<Point> vlist = null;
                                    IList<Point> blist = null;
                                    // Points go to the velocity list or the backscatter list
                                    // according to the method. Any other method leaves both lists
                                    // null.
                                    switch (traceMethod)
                                    {
                                        case ASEType.VaildSpeed: vlist = tempPoints; break;
                                        case ASEType.Backscatter: blist = tempPoints; break;
                                        default: break;
                                    }
                                    feature.TraceType = traceMethod;
                                    feature.AvgHeartCycle = 1;
                                    ////更新跳扫线
                                    using (feature.CreateUpdateTraceLineTransaction(sync))
                                    {
                                        // The points are converted to DPoint lazily. The geometry
                                        // is set only inside the update transaction, and
                                        // InnerDopplerTrace is cleared again straight after it.
                                        feature.InnerDopplerTrace = new DopplerTraceGeometry(traceMethod,1, vlist?.Select(x => (DPoint)x), blist?.Select(x => (DPoint)x), cardicyList, false);
                                    }
                                    feature.InnerDopplerTrace = null;
                                }
                            }
                        }
                    }
                }
            }
            #endregion
        }

        #endregion
    }
}
