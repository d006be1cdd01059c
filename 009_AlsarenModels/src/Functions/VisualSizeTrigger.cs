/*
 * Keeps a visual's on-screen size in step with its working modes. It follows the visual's tissue
 * and time-motion modes. On tissue frame width or height uploads, and on time-motion
 * display-format uploads, it asks the scan image's layout schema to resize the visual. It also
 * resizes on a mode change that VisualSizeChangeRequire judges relevant, and on a layout-tune
 * request. A WidgetRegistry holds layout schemas; the base schema, which owns the
 * CompactLayoutTune, is registered at construction. Tune requests and transaction forwarding act
 * only while the registry yields that base schema. A ProcessingBreaker suppresses resizing while
 * the mode fields and their subscriptions are being swapped.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Utilities;

namespace Alsaren.Models.Functions
{
    /// <summary>
    /// An <see cref="IFunction"/> that is used to trigger the visual size changed.
    /// </summary>
    public class VisualSizeTrigger : FunctionBase
    {
        /// <summary>
        /// The identifier of this function.
        /// </summary>
        public const string Id = "VisualSizeTrigger";
        /// <summary>
        /// Holds the registered layout schemas; the working one is fetched with
        /// _visualLayoutSchemaToken.
        /// </summary>
        private readonly WidgetRegistry _registry;
        /// <summary>
        /// Token from registering _baseSchema, used by GetWorkingSchema.
        /// </summary>
        private readonly IToken _visualLayoutSchemaToken;
        /// <summary>
        /// Paused only inside OnVisualWorkingModesChanged; UpdateSize does nothing while it is
        /// paused.
        /// </summary>
        private readonly ProcessingBreaker _breaker;
        /// <summary>
        /// Backing fields, assigned only through the Tissue and TimeMotion properties so
        /// subscriptions follow the current mode.
        /// </summary>
        private IMode _tissue;
        private IMode _timeMotion;
        /// <summary>
        /// Owns the CompactLayoutTune. Tune requests and transactions take effect only while this
        /// exact instance is the working schema.
        /// </summary>
        private readonly VisualLayoutSchema _baseSchema;
        /// <summary>
        /// Decides whether a working-mode change needs a resize.
        /// </summary>
        private readonly IVisualSizeChangeRequire _visualSizeChangeRequire;

        /// <summary>
        /// Gets the visual.
        /// </summary>
        /// <value>
        /// The visual.
        /// </value>
        public IVisual Visual { get; private set; }

        /// <summary>
        /// Gets or sets the size of the visual.
        /// </summary>
        /// <value>
        /// The size of the visual.
        /// </value>
        public IntSize Size { get; set; }

        /// <summary>
        /// Gets or sets the padding.
        /// </summary>
        /// <value>
        /// The padding.
        /// </value>
        /// <remarks>The units is pixel.</remarks>
        public Int32Thickness Padding { get; set; }

        /// <summary>
        /// Gets or sets the region of the visual area.
        /// </summary>
        /// <value>
        /// The region.
        /// </value>
        /// <remarks>The units is pixel.</remarks>
        public IntRect Region { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisualSizeTrigger"/> class.
        /// </summary>
        /// <param name="visual">The visual.</param>
        /// <param name="vrdAccess">The vrd access.</param>
        /// <exception cref="T:System.ArgumentNullException"></exception>
        public VisualSizeTrigger(IVisual visual, IVrdDirectAccess vrdAccess = null)
        {
            // Checked first so a null visual fails before any subscription or registration is
            // made.
            if (visual == null)
            {
                throw new ArgumentNullException("visual");
            }
            else
            {
                //初始化从上到下固定变量
                _visualSizeChangeRequire = new VisualSizeChangeRequire();
                Name = Id;
                Size = IntSize.Empty;
                Padding = Int32Thickness.Empty;
                // The breaker must exist before the initial mode-change call, which pauses it.
                _breaker = new ProcessingBreaker();
                Visual = visual;

                //初始化Layout Tune后继续初始化visual，因为visual依赖layout的visual大小改变update，会造成循环依赖
                _registry = new WidgetRegistry();
                // Reads visual.Manager.ScanImage.LayoutSchema here, so these must be reachable
                // when the trigger is built.
                CompactLayoutTune layoutTune = new CompactLayoutTune(visual.Manager.ScanImage.LayoutSchema, visual, vrdAccess);
                _baseSchema = new VisualLayoutSchema(visual)
                {
                    LayoutTune = layoutTune
                };
                // Registered before the tune handler is attached, so GetWorkingSchema already has
                // a token when a request arrives.
                _visualLayoutSchemaToken = Register(_baseSchema);
                // Requests from the tune resize only while the base schema is working.
                layoutTune.UpdateLayoutRequest += OnLayoutTuneNeedFineTuningChanged;

                //这里没有进行模式切换,可能会存在Tissue或者Motion都没有发送变化的问题,从而导致初始没有执行一次模式切换

                //订阅模式切换
                Visual.WorkingModesChanged += OnVisualWorkingModesChanged;

                //触发一次模式切换以刷新大小
                OnVisualWorkingModesChanged(Visual, new CollectionChangedArgs<IMode>(null, null));
            }
        }

        private IMode Tissue
        {
            get
            {
                return _tissue;
            }

            // Moves the width and height upload subscriptions from the old tissue mode to the new
            // one.
            set
            {
                // Assigning the same mode is a no-op, so a repeated assignment never subscribes
                // twice.
                if (_tissue != value)
                {
                    if (_tissue != null)
                    {
                        // false removes the handler from the old mode; true below adds it to the
                        // new one.
                        _tissue.SubcribeOnUpload(RecordParams.FRAME_WIDTH, OnSizeRelatedParameterValueChanged, false);
                        _tissue.SubcribeOnUpload(RecordParams.FRAME_HEIGHT, OnSizeRelatedParameterValueChanged, false);
                    }
                    _tissue = value;
                    if (_tissue != null)
                    {
                        _tissue.SubcribeOnUpload(RecordParams.FRAME_WIDTH, OnSizeRelatedParameterValueChanged, true);
                        _tissue.SubcribeOnUpload(RecordParams.FRAME_HEIGHT, OnSizeRelatedParameterValueChanged, true);
                    }
                }
            }
        }

        private IMode TimeMotion
        {
            get
            {
                return _timeMotion;
            }

            // Moves the display-format subscriptions from the old time-motion mode to the new one,
            // including any extra parameter that depends on the mode's type.
            set
            {
                if (_timeMotion != value)
                {
                    if (_timeMotion != null)
                    {
                        _timeMotion.SubcribeOnUpload(RecordParams.DISPLAY_FORMAT, OnDisplayFormatParameterValueChanged, false);
                        // The type test is repeated on the old mode when unsubscribing, so the
                        // extra parameter removed matches the one added. A mode that is
                        // IMultiAngleM takes that branch even if it is also IMultiGateDoppler.
                        if (_timeMotion is IMultiAngleM)
                        {
                            _timeMotion.SubcribeOnUpload(RecordParams.MULTI_GATE_DISPLAY_TYPE, OnDisplayFormatParameterValueChanged, false);
                        }
                        else if (_timeMotion is IMultiGateDoppler)
                        {
                            _timeMotion.SubcribeOnUpload(RecordParams.MULTI_SAMPLE_VOLUME_DISPLAY_TYPE, OnDisplayFormatParameterValueChanged, false);
                        }
                    }
                    _timeMotion = value;
                    if (_timeMotion != null)
                    {
                        _timeMotion.SubcribeOnUpload(RecordParams.DISPLAY_FORMAT, OnDisplayFormatParameterValueChanged, true);
                        if (_timeMotion is IMultiAngleM)
                        {
                            _timeMotion.SubcribeOnUpload(RecordParams.MULTI_GATE_DISPLAY_TYPE, OnDisplayFormatParameterValueChanged, true);
                        }
                        else if (_timeMotion is IMultiGateDoppler)
                        {
                            _timeMotion.SubcribeOnUpload(RecordParams.MULTI_SAMPLE_VOLUME_DISPLAY_TYPE, OnDisplayFormatParameterValueChanged, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignored when the working schema is not _baseSchema, so only the base layout's tune
        /// drives resizing.
        /// </summary>
        private void OnLayoutTuneNeedFineTuningChanged(object sender, EventArgs e)
        {
            if (ReferenceEquals(GetWorkingSchema(), _baseSchema))
            {
                UpdateSize();
            }
        }

        private void OnSizeRelatedParameterValueChanged(object sender, EventArgs e)
        {
            // Skips the resize only for a live visual whose ZoomFunction is in WriteZoom. If no
            // ZoomFunction exists, or it is not an IZoomFunction, the comparison is false and the
            // resize goes ahead.
            bool ignoreCurrChange = (Visual is ILiveVisual) && ((Visual.SupportedFunctions.TryGetItem("ZoomFunction") as IZoomFunction)?.ZoomStatus == ZoomStatus.WriteZoom);
            if (!ignoreCurrChange)
            {
                UpdateSize();
            }
        }

        private void OnDisplayFormatParameterValueChanged(object sender, EventArgs e)
        {
            UpdateSize();
        }

        private void OnVisualWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            // UpdateSize calls made while the mode fields are reassigned are skipped; the single
            // decision below happens after the breaker resumes.
            using (_breaker.PauseProcessing())
            {
                //更新相关的tissue和time motion到字段变量
                Tissue = Visual.Tissue;
                // A null mode simply drops the old subscriptions.
                TimeMotion = Visual.TimeMotion;
            }

            //检查是否需要更新大小
            bool needUpdateSize = _visualSizeChangeRequire.CheckNeedUpdateSize(Visual, e);
            // The initial call from the constructor also passes through this check, with empty
            // change arguments.
            if (needUpdateSize)
            {
                UpdateSize();
            }
        }

        /// <summary>
        /// Does nothing while paused or when the visual has no tissue mode. Otherwise the layout
        /// schema decides the new size.
        /// </summary>
        private void UpdateSize()
        {
            if (!_breaker.Paused && Visual.Tissue != null)
            {
                ILayoutSchema layoutSchema = Visual.Manager.ScanImage.LayoutSchema;
                layoutSchema.TryUpdateVisualSize(Visual);
            }
        }

        /// <summary>
        /// Gets the working <see cref="IVisualLayoutSchema"/>.
        /// </summary>
        /// <returns>The working schema.</returns>
        public IVisualLayoutSchema GetWorkingSchema()
        {
            // Returns what the registry yields for the base schema's token. Callers compare it by
            // reference with _baseSchema to tell whether the base schema is the working one.
            return _registry.GetWidget<IVisualLayoutSchema>(_visualLayoutSchemaToken);
        }

        /// <summary>
        /// Register the specified schema.
        /// </summary>
        /// <param name="schema">The schema.</param>
        /// <returns>The token.</returns>
        public IToken Register(IVisualLayoutSchema schema)
        {
            // Adds a schema to the registry and returns the token needed to unregister it.
            return _registry.Register(schema);
        }

        /// <summary>
        /// Unregister the specified schema.
        /// </summary>
        /// <param name="visualLayoutSchemaToken">The schema token.</param>
        public void Unregister(IToken visualLayoutSchemaToken)
        {
            _registry.Unregister(visualLayoutSchemaToken);
        }

        /// <summary>
        /// Called when [visual transaction occurs].
        /// </summary>
        public override void OnVisualTransaction()
        {
            // The base handler runs first and outside the try, so only errors from the tune are
            // logged here.
            base.OnVisualTransaction();
            // Tune errors are logged and swallowed so a failing tune does not break the
            // transaction.
            try
            {
                CompactLayoutTune tune = _baseSchema.LayoutTune;
                if (tune != null)
                {
                    // Forwarded only while the base schema is working, like tune size requests.
                    if (ReferenceEquals(GetWorkingSchema(), _baseSchema))
                    {
                        tune.OnVisualTransaction();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("{0}", ex);
            }
        }
    }
}
