/*
 * Keeps three choice lists (display format, active image area and rotation) in two-way sync with
 * an IScanImage. The constructor fills the format and area choices from their enums. Initialize
 * must run before anything else, because it stores the scan image and makes every subscription.
 * The user's picks travel through OnDisplayFormatsSelectItemChanged,
 * OnImageReferencesSelectItemChanged and OnRotationChanged into the scan image, and the scan
 * image's events flow back into the selected indexes and into visibility. The rotation choice and
 * its subscriptions follow the layout schema's rotation-enabled flag, and a running
 * "PanoramaViewFunction" disables the format and area choices.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.SpecificImpl.Functions;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.Common.ViewModels
{
    public class ImageDisplayModeViewModel : ViewModel
    {
        /// <summary>
        /// Set once by Initialize. Most handlers read it without a null check, so they need
        /// Initialize to have run first.
        /// </summary>
        private IScanImage _scanImage;
        /// <summary>
        /// Tracks the function registered as "PanoramaViewFunction". Its callback,
        /// OnWideViewFunctionChanged, moves the StateChanged subscription from the old function to
        /// the new one.
        /// </summary>
        private FunctionFacade<IMutexDisplayFunction> _wideViewFunctionFacade;

        /// <summary>
        /// Holds Single, Dual and Quad in enum value order. The class converts between
        /// SelectedIndex and MultiDisplayFormatEnum by plain casts, so each item's position must
        /// equal its enum value; for example, Dual must sit at index 1 when Dual is 1.
        /// </summary>
        public ChoicesViewModel<IconSelectionItem> DisplayFormats { get; private set; }
        /// <summary>
        /// Holds areas A to D in enum value order. The casts and the B-to-D loop in
        /// OnDisplayFormatChanged index it by enum value, so positions must match values.
        /// </summary>
        public ChoicesViewModel<SelectionItemViewModel> ImageReferences { get; private set; }
        /// <summary>
        /// Starts hidden and empty; OnScanImageRotationEnableChanged fills it with 0, 90, 180 and
        /// 270.
        /// </summary>
        public ChoicesViewModel<double> Rotation { get; private set; }

        public ImageDisplayModeViewModel()
        {
            this.DisplayFormats = new ChoicesViewModel<IconSelectionItem>("DisplayFormat") { Columns=2,Rows=2 };
            var formats = System.Enum.GetValues(typeof(MultiDisplayFormatEnum));
            List<IconSelectionItem> imageMenuItems = new List<IconSelectionItem>();
            // Enum values other than the three cases below add no item.
            foreach (MultiDisplayFormatEnum item in formats)
            {
                switch (item)
                {
                    case MultiDisplayFormatEnum.Single:
                        imageMenuItems.Add(new IconSelectionItem(MultiDisplayFormatEnum.Single.ToString()) { Icon = Infrastructure.Enums.IconEnum.ImageAreaFormat_fw });
                        break;
                    case MultiDisplayFormatEnum.Dual:
                        imageMenuItems.Add(new IconSelectionItem(MultiDisplayFormatEnum.Dual.ToString()) { Icon = Infrastructure.Enums.IconEnum.ImageAreaFormat_bw });
                        break;
                    case MultiDisplayFormatEnum.Quad:
                        imageMenuItems.Add(new IconSelectionItem(MultiDisplayFormatEnum.Quad.ToString()) { Icon = Infrastructure.Enums.IconEnum.ImageAreaFormat_fbw });
                        break;
                }
            }
            this.DisplayFormats.UpdateItems(imageMenuItems.ToArray());
            // Starts on the first item; Initialize then overwrites it from the scan image's
            // current format.
            this.DisplayFormats.SelectedIndex = 0;

            this.ImageReferences = new ChoicesViewModel<SelectionItemViewModel>("ImageReference") { Columns=2,Rows=2 };
            var references = System.Enum.GetValues(typeof(ReferenceAreaEnum));
            List<SelectionItemViewModel> referenceMenuItems = new List<SelectionItemViewModel>();
            foreach (ReferenceAreaEnum item in references)
            {
                switch (item)
                {
                    case ReferenceAreaEnum.A:
                    case ReferenceAreaEnum.B:
                    case ReferenceAreaEnum.C:
                    case ReferenceAreaEnum.D:
                        referenceMenuItems.Add(new SelectionItemViewModel(item.ToString()));
                        break;
                }
            }
            this.ImageReferences.UpdateItems(referenceMenuItems.ToArray());
            this.ImageReferences.SelectedIndex = 0;

            this.Rotation = new ChoicesViewModel<double>("Rotation") { Columns = 2, Rows = 2, IsVisible = false };
        }

        public void Initialize(IScanImage scanImage)
        {
            Validator.CheckArgumentNotNull(scanImage, "scanImage");
            this._scanImage = scanImage;
            this._scanImage.DisplayFormatChanged += new System.EventHandler(this.OnDisplayFormatChanged);
            this._scanImage.ActiveImageAreaChanged += new System.EventHandler(this.OnActiveImageAreaChanged);
            this._scanImage.ActiveVisualChanged += new System.EventHandler(this.OnActiveVisualChanged);
            // Working-mode changes get the same visibility refresh as a visual change; the lambda
            // passes the sender through and replaces the args with EventArgs.Empty.
            this._scanImage.ActiveVisualWorkingModesChanged += (o, e) => this.OnActiveVisualChanged(o, System.EventArgs.Empty);
            this._scanImage.ImageAreaContentChanged += OnScanImageImageAreaContentChanged;
            this.DisplayFormats.SelectItemChanged += new System.EventHandler(this.OnDisplayFormatsSelectItemChanged);
            this.ImageReferences.SelectItemChanged += new System.EventHandler(this.OnImageReferencesSelectItemChanged);

            // On a function swap, the facade calls OnWideViewFunctionChanged, which also applies
            // the new function's running state at once.
            this._wideViewFunctionFacade = new FunctionFacade<IMutexDisplayFunction>("PanoramaViewFunction", this.OnWideViewFunctionChanged);
            this._wideViewFunctionFacade.Activate();

            // Both handlers ignore sender and args, so null is passed here just to pull the
            // current format and active area into the choices.
            this.OnDisplayFormatChanged(null, null);
            this.OnActiveImageAreaChanged(null, null);

            //Initialize rotation selection rank.
            this._scanImage.LayoutSchema.ScanImageRotationEnableChanged += OnScanImageRotationEnableChanged;
            // Called once by hand so the rotation choice matches a flag that was already set
            // before this subscription existed.
            OnScanImageRotationEnableChanged(this._scanImage.LayoutSchema, System.EventArgs.Empty);

            // Runs last, so visibility reflects both the rotation flag and the active visual after
            // the syncs above.
            this.SetDisplayFormatAndReferencesVisibility();
        }

        /// <summary>
        /// Both branches reload the same four values and select index 0. They differ in visibility
        /// and in which handlers are attached. The enabled branch attaches OnRotationChanged before
        /// the reset to index 0, while the disabled branch detaches it first.
        /// </summary>
        void OnScanImageRotationEnableChanged(object sender, System.EventArgs e)
        {
            if(this._scanImage.LayoutSchema.ScanImageRotationEnabled)
            {
                // SetDisplayFormatAndReferencesVisibility overwrites this visibility, because it
                // also requires the Single format.
                this.Rotation.IsVisible = true;
                this.Rotation.SelectItemChanged += OnRotationChanged;
                this.Rotation.UpdateItems(new double[] { 0, 90, 180, 270 });
                this.Rotation.SelectedIndex = 0;
                this._scanImage.LayoutSchema.RotationChanged += OnScanImageRotationChanged;
                this._scanImage.ActiveVisualProbeApplicationChanged += OnActiveProbeChanged;
            }
            else
            {
                this.Rotation.IsVisible = false;
                this.Rotation.SelectItemChanged -= OnRotationChanged;
                this.Rotation.UpdateItems(new double[] { 0, 90, 180, 270 });
                this.Rotation.SelectedIndex = 0;
                this._scanImage.LayoutSchema.RotationChanged -= OnScanImageRotationChanged;
                this._scanImage.ActiveVisualProbeApplicationChanged -= OnActiveProbeChanged;
            }
        }

        /// <summary>
        /// Attached only while rotation is enabled. Any change of the active visual's probe
        /// application resets the schema rotation to 0.
        /// </summary>
        void OnActiveProbeChanged(object sender, System.EventArgs e)
        {
            this._scanImage.LayoutSchema.Rotation = 0;
        }

        private void OnScanImageRotationChanged(object sender, System.EventArgs e)
        {
            // The flag is checked again, so a rotation event arriving after rotation has been
            // disabled leaves the choice as it is.
            if(this._scanImage.LayoutSchema.ScanImageRotationEnabled)
            {
                this.Rotation.SelectedItem = this._scanImage.LayoutSchema.Rotation;
            }
        }
        /// <summary>
        /// Attached only while rotation is enabled; it writes the picked value into the layout
        /// schema.
        /// </summary>
        private void OnRotationChanged(object sender, System.EventArgs e)
        {
            if (this._scanImage != null)
            {
                this._scanImage.LayoutSchema.Rotation = this.Rotation.SelectedValue;
            }
        }

        private void OnActiveVisualChanged(object sender, System.EventArgs e)
        {
            this.SetDisplayFormatAndReferencesVisibility();
        }

        private void OnScanImageImageAreaContentChanged(object sender, CollectionChangedArgs<ReferenceAreaEnum> e)
        {
            SetDisplayFormatAndReferencesVisibility();
        }

        /// <summary>
        /// Shows the format and area choices unless the active visual is an ISpecialReplayVisual,
        /// or an IReplayVisual whose active mode is IThreeD. Rotation shows only when it is enabled
        /// and the format is Single.
        /// </summary>
        private void SetDisplayFormatAndReferencesVisibility()
        {
            this.DisplayFormats.IsVisible = this._scanImage.ActiveVisual is ISpecialReplayVisual ? false : true;
            this.ImageReferences.IsVisible = this._scanImage.ActiveVisual is ISpecialReplayVisual ? false : true;

            //Special for 3D.
            var visual = this._scanImage.ActiveVisual as IReplayVisual;
            if (visual != null && visual.ActiveMode is IThreeD)
            {
                this.DisplayFormats.IsVisible = false;
                this.ImageReferences.IsVisible = false;
            }

            // For example, rotation enabled with the Dual format gives a hidden rotation choice;
            // rotation enabled with Single gives a visible one.
            this.Rotation.IsVisible = this._scanImage.LayoutSchema.ScanImageRotationEnabled && this._scanImage.DisplayFormat == MultiDisplayFormatEnum.Single;
        }

        /// <summary>
        /// The local first holds args.NewFunction, despite its name. The new function is subscribed
        /// and its state applied at once, then the old function is unsubscribed. Either function
        /// may be null.
        /// </summary>
        private void OnWideViewFunctionChanged(FunctionChangedArgs<Models.SpecificImpl.Functions.IMutexDisplayFunction> args)
        {
            IMutexDisplayFunction oldFunction = args.NewFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged += this.OnWideViewStateChanged;
                this.OnWideViewStateChanged(oldFunction, System.EventArgs.Empty);
            }
            oldFunction = args.OldFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged -= this.OnWideViewStateChanged;
            }
        }
        private void OnWideViewStateChanged(object sender, System.EventArgs e)
        {
            IMutexDisplayFunction function = (IMutexDisplayFunction)sender;
            // Both choices are enabled only when there is no function or it is not running. A
            // running panorama gives false for both, and a null sender casts to null, which gives
            // true.
            this.DisplayFormats.IsEnabled = this.ImageReferences.IsEnabled = (function == null || !function.Running);
        }

        /// <summary>
        /// Captures the active mode before switching area. If the switch leaves the active visual
        /// on a different mode, the captured mode is set active again.
        /// </summary>
        private void OnImageReferencesSelectItemChanged(object sender, System.EventArgs e)
        {
            IMode mode = null;
            if (this._scanImage.ActiveVisual != null)
            {
                mode = this._scanImage.ActiveVisual.ActiveMode;
            }
            // Index to area by plain cast; for example, index 2 selects C when C's value is 2.
            this._scanImage.ActiveImageArea = (ReferenceAreaEnum)this.ImageReferences.SelectedIndex;
            if (this._scanImage.ActiveVisual != null && mode != null)
            {
                if (this._scanImage.ActiveVisual.ActiveMode != mode)
                {
                    mode.Active = true;
                }
            }
        }

        private void OnDisplayFormatsSelectItemChanged(object sender, System.EventArgs e)
        {
            IMode mode = null;
            if (this._scanImage.ActiveVisual != null)
            {
                mode = this._scanImage.ActiveVisual.ActiveMode;
            }
            ReferenceAreaEnum area = this._scanImage.ActiveImageArea;
            MultiDisplayFormatEnum format = (MultiDisplayFormatEnum)this.DisplayFormats.SelectedIndex;
            // Single always uses area A.
            if (format == MultiDisplayFormatEnum.Single)
            {
                area = ReferenceAreaEnum.A;
            }
            else if (format == MultiDisplayFormatEnum.Dual)
            {
                // Dual keeps A or B, and C or D falls back to A; for example, a pick of Dual while
                // C is active gives area A. Quad keeps any area.
                if (!(area == ReferenceAreaEnum.A || area == ReferenceAreaEnum.B))
                {
                    area = ReferenceAreaEnum.A;
                }
            }
            this._scanImage.UpdateMultiDisplayFormat(format, area, true,true);
            // Same mode restore as in OnImageReferencesSelectItemChanged.
            if (this._scanImage.ActiveVisual != null && mode != null)
            {
                if (this._scanImage.ActiveVisual.ActiveMode != mode)
                {
                    mode.Active = true;
                }
            }
        }

        private void OnDisplayFormatChanged(object sender, System.EventArgs e)
        {
            int index = (int)this._scanImage.DisplayFormat;
            this.DisplayFormats.SelectedIndex = index;
            Alsaren.Infrastructure.Collections.IReadableList<SelectionItemViewModel> referenceItems = this.ImageReferences.Items;
            // B to D are visible only in Quad, Dual then shows B again, and A is never hidden. For
            // example, Dual shows A and B and hides C and D; Single shows only A.
            for (int i = (int)ReferenceAreaEnum.B; i <= (int)ReferenceAreaEnum.D; i++)
            {
                referenceItems[i].IsVisible = (this._scanImage.DisplayFormat == MultiDisplayFormatEnum.Quad);
            }
            if (this._scanImage.DisplayFormat == MultiDisplayFormatEnum.Dual)
            {
                referenceItems[(int)ReferenceAreaEnum.B].IsVisible = true;
            }

            ILiveVisual liveVisual = this._scanImage.LiveVisual;
            if (liveVisual != null)
            {
                // The TGC bar visibility is re-evaluated with its current ShownOnVisual value, but
                // only when the live visual offers "TgcBarFunction".
                Models.Adorners.TgcBars.TgcBarFunction tgcBarFunction = liveVisual.SupportedFunctions.TryGetItem("TgcBarFunction") as Models.Adorners.TgcBars.TgcBarFunction;
                if (tgcBarFunction != null) tgcBarFunction.DecideTgcBarVisibility(tgcBarFunction.ShownOnVisual);
            }
        }

        private void OnActiveImageAreaChanged(object sender, System.EventArgs e)
        {
            int index = (int)this._scanImage.ActiveImageArea;
            this.ImageReferences.SelectedIndex = index;
            // Each change of the active area also refreshes the DopplerEnterCalibration parameter
            // on the current visuals.
            UpdateDopAudioPlayEnable();
        }

        /// <summary>
        /// For each non-null visual in CurrentVisuals, sets DopplerEnterCalibration to that
        /// visual's Active flag, so only active visuals receive true.
        /// </summary>
        void UpdateDopAudioPlayEnable()
        {
            foreach (var item in this._scanImage.CurrentVisuals)
            {
                var liveVisual = item.Value;
                if (liveVisual != null)
                {
                    liveVisual.SetParameter(Alsaren.DataManager.Infrastructure.RecordParams.DopplerEnterCalibration, item.Value.Active);
                }
            }
        }
    }
}
