/*
 * Backs the title bar. It shows the active image's probe, application, category and depth, the MI
 * and TI output readings, the hospital name, the logo sizes and the product logo path. The
 * constructor wires it to the scan image. Changes of the active visual, its probe application or
 * its working modes re-point a depth parameter subscriber, swap cine player subscriptions for
 * ISpecialReplayVisual visuals, and raise notifications for the derived text. Output readings come
 * from an OutputLevelFunction reached through a FunctionFacade, whose callback moves the
 * OutputLevelChanged subscription from the old function to the new one. Probe, Application and
 * ApplicationCategory are computed on read, so they refresh only when UpdateDisplay or a
 * name-change handler raises them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Functions;
using Alsaren.Modules.SimpleUIModule.View;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.StatusInfoModule.View.ViewModels
{
    public class TitlebarViewModel : ViewModel
    {
        /// <summary>
        /// Holds the live system setting once the full constructor runs; HospitalName reads through
        /// it, so the shown text follows later edits of that setting.
        /// </summary>
        private ParameterBase _hospitalNameItem;
        public double CompanyLogoHeight { get; private set; }
        public double CompanyLogoWidth { get; private set; }
        public double HospitalLabelWidth { get; private set; }
        private double _rightColumnWidth;
        public double RightColumnWidth
        {
            get { return this._rightColumnWidth; }
            set
            {
                // A width within 0.1 of the current value is ignored, so small layout jitter
                // raises no change; for example, 250.05 after 250 is dropped, while 250.2 is
                // stored.
                if (value.AlmostEquals(this._rightColumnWidth, 0.1))
                {
                    return;
                }

                this._rightColumnWidth = value;
                this.RaisePropertyChanged(() => this.RightColumnWidth);
            }
        }
        public string HospitalName
        {
            get
            {
                return this._hospitalNameItem == null ? string.Empty : this._hospitalNameItem.GetAsString();
            }
            protected set
            {
                // Only fills an empty slot; once an item is attached, assignments are ignored and
                // the value keeps coming from that item.
                if (this._hospitalNameItem != null)
                {
                    return;
                }

                // Builds a standalone parameter, used when the protected constructor left no
                // setting item attached.
                this._hospitalNameItem = new StringParameter(new StringMeta("HospitalName"));
                this._hospitalNameItem.SetFromString(value);
            }
        }
        
        /// <summary>
        /// Placeholder shown by Application when there is no visual, probe or application.
        /// </summary>
        private static string emptyAppliaction = "NoApplication";

        private static string emptyCategory = string.Empty;

        /// <summary>
        /// The MI, TI and TI-type placeholders are applied together by OnOutputLevelChanged when no
        /// output level function is present.
        /// </summary>
        private static string emptyMI = "MI --";

        private static string emptyTI = "--";

        private static string emptyTIType = "TI";

        /// <summary>
        /// Tracks the Combine_DepthEnd parameter of whichever tissue Update points it at, and calls
        /// OnDepthEndParameterValueChanged when that value changes.
        /// </summary>
        private readonly Alsaren.Models.Base.Utilities.ParameterSubscriber _depthParameter;
        private FunctionFacade<OutputLevelFunction> _outputLevelFunctionFacade;
        private Alsaren.Models.Base.Visuals.IVisual _activeVisual;
        private readonly Alsaren.Models.Base.IScanImage _scanImage;
        private Alsaren.Models.Base.ProbeAndApplications.ApplicationInfo _activeVisualApplication;
        /// <summary>
        /// Cine player of the current replay visual, kept so its frame event can be unsubscribed
        /// when the visual changes.
        /// </summary>
        private ICinePlayer _cinePlayer;

        public string Probe
        {
            get
            {
                if (this._activeVisual == null || this._activeVisual.Probe == null)
                {
                    // Returns a translated placeholder when there is no visual or no probe.
                    return Alsaren.Infrastructure.Utilities.TranslateHelper.Translate("NoProbe", true, false);
                }
                return this._activeVisual.Probe.Name;
            }
        }

        public string ApplicationCategory
        {
            get
            {
                // Returns empty when there is no visual, probe or application, and also in the
                // simple UI unless the product is the vet variant.
                return (this._activeVisual == null || this._activeVisual.Probe == null || this._activeVisual.Probe.Application == null)
                            ? TitlebarViewModel.emptyCategory
                            : (SimpleUiHelper.IsSimpleUi && !this._isVetProduct)
                                  ? string.Empty
                                  : this._activeVisual.Probe.Application.CategoryName;
            }
        }

        public string Application
        {
            get
            {
                if (this._activeVisual == null || this._activeVisual.Probe == null || this._activeVisual.Probe.Application == null)
                {
                    return TitlebarViewModel.emptyAppliaction;
                }

                ApplicationInfo applicationInfo = this._activeVisual.Probe.Application;
                // Falls back to the application Id when the name is null or empty.
                string name = string.IsNullOrEmpty(applicationInfo.Name) ? applicationInfo.Id : applicationInfo.Name;
                return string.Format(CultureInfo.CurrentCulture, "{0}", name);
            }
        }

        public string ProductLogo { get; private set; }

        private string _depth;
        public string Depth
        {
            get
            {
                return this._depth;
            }
            protected set
            {
                if (this._depth != value)
                {
                    this._depth = value;
                    this.RaisePropertyChanged(() => this.Depth);
                }
            }
        }

        private string _mI;
        public string MI
        {
            get { return this._mI; }
            protected set
            {
                if (this._mI != value)
                {
                    this._mI = value;
                    this.RaisePropertyChanged(() => this.MI);
                }
            }
        }

        private string _tI;
        public string TI
        {
            get { return this._tI; }
            protected set
            {
                if (this._tI != value)
                {
                    this._tI = value;
                    this.RaisePropertyChanged(() => this.TI);
                }
            }
        }

        private string _tiDescription;
        public string TIDescription
        {
            get { return this._tiDescription; }
            protected set
            {
                if (this._tiDescription != value)
                {
                    this._tiDescription = value;
                    this.RaisePropertyChanged(() => this.TIDescription);
                }
            }
        }
        
        private readonly bool _isVetProduct;

        public TitlebarViewModel(IScanImage scanImage) : this()
        {
            // A value of 1 for ApplicableSceneMode sets the vet flag; the lookup default is 0.
            this._isVetProduct = ResourceManager.GetValue("Product-GeneralSpecification", "ApplicableSceneMode", 0) == 1;
            
            this._scanImage = scanImage;
            // The subscriber must exist before OnActiveVisualChanged runs below, because that
            // handler calls Update on it.
            this._depthParameter = new ParameterSubscriber(RecordParams.Combine_DepthEnd, this.OnDepthEndParameterValueChanged);
            this.CompanyLogoWidth = scanImage.LayoutSchema.CompanyLogoWidth;
            this.CompanyLogoHeight = scanImage.LayoutSchema.CompanyLogoHeight;
            this.HospitalLabelWidth = scanImage.LayoutSchema.HospitalLabelWidth;
            scanImage.LayoutSchema.RightColumnWidthChanged += this.OnSchemaRightColumnWidthChanged;
            // Called once by hand with the schema as sender, so RightColumnWidth starts at the
            // schema's current value.
            this.OnSchemaRightColumnWidthChanged(scanImage.LayoutSchema, EventArgs.Empty);
            var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // When the setting exists, HospitalName reads from it and change notifications come
            // from its ValueChanged event.
            this._hospitalNameItem = systemSetting.Parameters["Hospitalname"];
            if (this._hospitalNameItem != null)
            {
                this._hospitalNameItem.ValueChanged += this.OnHospitalNameChanged;
            }

            // Run once before subscribing, so the active visual, depth and cine player state are
            // loaded at start.
            this.OnActiveVisualChanged(null, null);
            this._scanImage.ActiveVisualChanged += this.OnActiveVisualChanged;
            // A change of image area content is handled the same way as a switch of active visual.
            this._scanImage.ImageAreaContentChanged += this.OnActiveVisualChanged;
            this._scanImage.ActiveVisualProbeApplicationChanged += this.OnActiveVisualProbeApplicationChanged;
            this._scanImage.ActiveVisualWorkingModesChanged += this.OnScanImageActiveVisualWorkingModesChanged;
            this.OnScanImageActiveVisualWorkingModesChanged(null, null);
            this.UpdateDepth();
            // The facade receives OnRegisterFunctionEvents as its change callback, which gets both
            // the old and the new function.
            this._outputLevelFunctionFacade = new FunctionFacade<OutputLevelFunction>("OutputLevelFunction", this.OnRegisterFunctionEvents);
            this._outputLevelFunctionFacade.Activate();
            // With no function after activation, the MI and TI placeholders are set directly.
            if (this._outputLevelFunctionFacade.Function == null)
            {
                this.OnOutputLevelChanged(null, EventArgs.Empty);
            }

            String productLogo = ResourceManager.AppSettings("Product", "ProductLogoPath", string.Empty);
            
            var theme = systemSetting.Parameters.TryGetItem("Theme") as StringParameter;
            if (theme != null && !string.IsNullOrEmpty(productLogo))
            {
                // Removes the "Theme." prefix by its length and inserts the rest before the logo's
                // extension; for example, logo "a.png" with theme "Theme.X" becomes "a.X.png",
                // which is used only if that file exists.
                var themeValue = theme.Value.Remove(0, "Theme.".Length);
                var extension  = Path.GetExtension(productLogo);
                var newProductLogoPath = productLogo.Replace(extension, string.Format(".{0}{1}", themeValue, extension));
                if (File.Exists(newProductLogoPath))
                {
                    productLogo = newProductLogoPath;
                }
            }
            // If neither the themed nor the configured logo file exists, the pack URI of the
            // built-in logo is used.
            if (File.Exists(productLogo))
            {
                this.ProductLogo = productLogo;
            }
            else
            {
                this.ProductLogo = @"/Alsaren.V60.Resources;Component/Resources/Icons/Logo.png";
            }
        }
        
        protected TitlebarViewModel()
        {
        }

        private void OnSchemaRightColumnWidthChanged(object sender, EventArgs e)
        {
            // The sender is cast to ILayoutSchema, so any other sender type throws
            // InvalidCastException.
            this.RightColumnWidth = ((ILayoutSchema)sender).RightColumnWidth;
        }

        private void OnDepthEndParameterValueChanged(object sender, EventArgs e)
        {
            this.UpdateDepth();
        }

        private void OnScanImageActiveVisualWorkingModesChanged(object sender, Alsaren.Infrastructure.Collections.CollectionChangedArgs<IMode> e)
        {
            // Re-points the depth subscriber at the active visual's tissue, so later depth changes
            // come from the current tissue.
            this._depthParameter.Update(this._activeVisual.Tissue);
        }

        private void OnRegisterFunctionEvents(FunctionChangedArgs<OutputLevelFunction> args)
        {
            OutputLevelFunction outputLevelFunction = args.NewFunction;
            if (outputLevelFunction != null)
            {
                // The new function is subscribed before the old one is released, and the display
                // then refreshes from the new function; a null new function shows the
                // placeholders.
                outputLevelFunction.OutputLevelChanged += this.OnOutputLevelChanged;
            }

            outputLevelFunction = args.OldFunction;
            if (outputLevelFunction != null)
            {
                outputLevelFunction.OutputLevelChanged -= this.OnOutputLevelChanged;
            }

            this.OnOutputLevelChanged(args.NewFunction, EventArgs.Empty);
        }

        private void OnActiveVisualChanged(object sender, EventArgs e)
        {
            // Releases the frame subscription of the previous replay visual before the field is
            // overwritten.
            if (this._activeVisual is ISpecialReplayVisual &&
                this._cinePlayer != null)
            {
                this._cinePlayer.CurrentFrameChanged -= this.OnCurrentFrameChanged;
            }

            this._activeVisual = this._scanImage.ActiveVisual;
            
            // Replay visuals take depth from the cine player on every frame change; without a
            // player the depth is computed once here.
            if (this._activeVisual is ISpecialReplayVisual)
            {
                this._cinePlayer = this._activeVisual.CinePlayer;
                if (this._cinePlayer != null)
                {
                    this._cinePlayer.CurrentFrameChanged += this.OnCurrentFrameChanged;
                    this.OnCurrentFrameChanged(null, null);
                }
                else
                {
                    this.UpdateDepth();
                }
            }
            else if (this._activeVisual != null)
            {
                // Other visuals take depth from their tissue's Combine_DepthEnd parameter.
                this._depthParameter.Update(this._activeVisual.Tissue);
                this.UpdateDepth();
            }

            // Raised even when the active visual became null, so bindings re-read the placeholder
            // texts.
            this.UpdateDisplay();
        }

        private void OnCurrentFrameChanged(object sender, EventArgs e)
        {
            this.UpdateDepth();
        }

        private void OnActiveVisualProbeApplicationChanged(object sender, EventArgs e)
        {
            if (this._activeVisual != null)
            {
                ApplicationInfo activeApplication = null;

                if (this._activeVisual.Probe != null)
                {
                    activeApplication = this._activeVisual.Probe.Application;
                }

                // Moves the NameChanged subscription to the new application so renames refresh
                // Application; with a null visual the old subscription is left in place.
                if (this._activeVisualApplication != null)
                {
                    this._activeVisualApplication.NameChanged -= this.OnApplicationNameChanged;
                }

                this._activeVisualApplication = activeApplication;
                if (this._activeVisualApplication != null)
                {
                    this._activeVisualApplication.NameChanged += this.OnApplicationNameChanged;
                }
            }

            this.UpdateDisplay();
        }

        private void OnHospitalNameChanged(object sender, EventArgs eventArgs)
        {
            this.RaisePropertyChanged(() => this.HospitalName);
        }

        private void OnApplicationNameChanged(object sender, EventArgs e)
        {
            this.RaisePropertyChanged(() => this.Application);
        }

        private void UpdateDepth()
        {
            var dualFreqVisual = this._activeVisual as ISpecialReplayVisual;
            if (dualFreqVisual != null)
            {
                // Depth comes from the bottom-right Y of the HF area's viewport region; a missing
                // area or viewport, or a Y of 0 or less, shows "N/A".
                double depthEnd = 0;
                var visualArea = dualFreqVisual.GetVisualArea(VisualAreaTypeEnum.HF);
                if (visualArea != null && visualArea.ViewPort != null)
                {
                    depthEnd = visualArea.ViewPort.Region.BottomRight.Y;
                }

                if (depthEnd > 0)
                {
                    // For example, a Y of 12.345 shows as "12.35" in a culture that uses a dot
                    // separator.
                    this.Depth = String.Format(CultureInfo.CurrentCulture, "{0:f2}", Math.Abs(depthEnd));
                }
                else
                {
                    this.Depth = "N/A";
                }
            }
            else
            {
                var tissue = this._activeVisual.Tissue;
                if (tissue != null)
                {
                    // The parameter value is multiplied by 100 and shown as an absolute value with
                    // two decimals; for example, 0.125 becomes "12.50".
                    var depth = tissue.Parameters.GetItem<FloatParameter>(RecordParams.Combine_DepthEnd).Value * 100;
                    this.Depth = string.Format(CultureInfo.CurrentCulture, "{0:f2}", Math.Abs(depth));
                }
                else
                {
                    // With no tissue the depth text is empty, unlike the "N/A" of the replay path.
                    this.Depth = string.Empty;
                }
            }
        }

        private void OnOutputLevelChanged(object sender, EventArgs e)
        {
            // Any sender that is not an OutputLevelFunction, including null from the constructor,
            // shows the placeholder texts.
            var outputLevelFunction = sender as OutputLevelFunction;
            if (outputLevelFunction == null)
            {
                this.MI = TitlebarViewModel.emptyMI;
                this.TI = TitlebarViewModel.emptyTI;
                this.TIDescription = TitlebarViewModel.emptyTIType;
            }
            else
            {
                if (outputLevelFunction.Mi > 0)
                {
                    // When any working mode implements ICBI, MI shows two decimals of
                    // (Mi*100+0.9)/100; for example, Mi 0.5 gives 0.509, shown as "MI 0.51".
                    if (this._activeVisual.WorkingModes.Any(x => x is ICBI))
                    {
                        this.MI = string.Format("MI {0:F2}",
                                              (outputLevelFunction.Mi * 100 + 0.9f) / 100.0);
                    }
                    else
                    {
                        // Otherwise 0.9 tenths are added and the result is truncated to one
                        // decimal; for example, Mi 0.43 gives (int)(4.3+0.9)=5, shown as "MI 0.5".
                        this.MI = string.Format("MI {0:F1}",
                                                    (int)(outputLevelFunction.Mi * 10 + 0.9f) / 10f);
                    }
                }
                else
                {
                    // A zero or negative MI shows as "MI NA".
                    this.MI = "MI NA";
                }

                this.TIDescription = outputLevelFunction.TiDescription;
                if (outputLevelFunction.Ti > 0)
                {
                    // TI uses the same add-0.9-and-truncate step; for example, Ti 1.25 gives
                    // (int)13.4=13, shown as "1.3".
                    this.TI = string.Format("{0:F1}", (int)(outputLevelFunction.Ti * 10 + 0.9f) / 10f);
                }
                else
                {
                    this.TI = "NA";
                }
            }
        }
        
        private void UpdateDisplay()
        {
            // Re-announces all the computed text properties at once, because their getters read
            // the current visual directly.
            this.RaisePropertyChanged(() => this.Probe);
            this.RaisePropertyChanged(() => this.Application);
            this.RaisePropertyChanged(() => this.ApplicationCategory);
            this.RaisePropertyChanged(() => this.Depth);
        }
    }
}
