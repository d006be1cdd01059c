/*
 * Builds and drives the touch-panel controls for the M mode, such as angle, color map, dynamic
 * range, acoustic power and the AMM sample lines. The base class stores the list from
 * PreLoadParameters in Paras, and the typed properties read that list back by key.
 * UpdateControlState sets which controls are shown from the live or frozen state of the scan image
 * and from the multi-angle M capabilities of the current mode. OnInitialized and OnUninitialized
 * attach and detach a state-change handler, so that handler always follows the mode the view model
 * is bound to.
 */
using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.TouchPanelModule.ColorMapPresetViewModels;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.TouchPanelModule.ModeViewModels
{
    public class MModeViewModel : ModeViewModelBase
    {
        #region Properties
        /// <summary>
        /// Each property looks up Paras by key and casts with "as", so it returns null if that
        /// entry holds another type; the keys must match the names given in PreLoadParameters.
        /// </summary>
        public UpDownViewModel Angle
        {
            get { return Paras["Angle"] as UpDownViewModel; }
        }

        public ColorMapChoicesViewModel ColorMap
        {
            get { return Paras["Map"] as ColorMapChoicesViewModel; }
        }

        public UpDownViewModel DynamicRange
        {
            get { return Paras["DynamicRange"] as UpDownViewModel; }
        }

        public UpDownViewModel VSharpen
        {
            get { return Paras["VSharpen"] as UpDownViewModel; }
        }

        public ChoicesViewModel DisplayFormat
        {
            get { return Paras["DisplayFormat"] as ChoicesViewModel; }
        }


        /// <summary>
        /// The key is "Invert", not the property name; MultipleAngleM reads "MultipleAngle" and
        /// ColorMap reads "Map" in the same way.
        /// </summary>
        public BoolViewModel MInvert
        {
            get { return Paras["Invert"] as BoolViewModel; }
        }


        public BoolViewModel MultipleAngleM
        {
            get { return Paras["MultipleAngle"] as BoolViewModel; }
        }


        public UpDownViewModel AcousticPower
        {
            get { return Paras["AcousticPower"] as UpDownViewModel; }
        }


        public UpDownViewModel GrayFilter
        {
            get { return Paras["GrayFilter"] as UpDownViewModel; }
        }


        public UpDownViewModel SweepSpeed
        {
            get { return Paras["SweepSpeed"] as UpDownViewModel; }
        }



        public ChoicesViewModel AMMSampleLines
        {
            get { return Paras["AMMSampleLines"] as ChoicesViewModel; }
        }

        public ChoicesViewModel ActiveAMMSampleLine
        {
            get { return Paras["ActiveAMMSampleLine"] as ChoicesViewModel; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Passes "M" to the base as the name of this mode view model.
        /// </summary>
        public MModeViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "M")
        {

        }

        #endregion
        /// <summary>
        /// Angle starts hidden, and the color map and display format adapters are bound to the
        /// matching RecordParams entries; every other entry is a plain control keyed by its name.
        /// </summary>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            List<NamedViewModelBase> result = new List<NamedViewModelBase>()
            {
                new UpDownViewModel("Angle") { Description = "Angle", IsVisible = false},
                new ColorMapChoicesViewModel("Map", this) { Adapter = new ColorMapAdapter(RecordParams.ColorMap) },
                new UpDownViewModel("SweepSpeed"),
                new ChoicesViewModel("DisplayFormat", false) { Adapter = new DisplayFormatAdapter(RecordParams.DisplayFormat) },
                new UpDownViewModel("DynamicRange"),
                new UpDownViewModel("AcousticPower"),
                new UpDownViewModel("GrayFilter"),
                new UpDownViewModel("VSharpen"),
                new BoolViewModel("Invert") { Icon = IconEnum.Invert },
                new BoolViewModel("MultipleAngle") { Icon = IconEnum.M_Mode},
            };

            // The sample-line list is built on its own first because the active-line adapter below
            // takes this same instance.
            ChoicesViewModel amm = new ChoicesViewModel("AMMSampleLines", false);
            result.Add(amm);
            ChoicesViewModel activeAmm = new ChoicesViewModel("ActiveAMMSampleLine", false) { IsCustomized = true, Adapter = new ActiveSampleLineIndexAdapter(amm, this) };
            result.Add(activeAmm);

            return result;
        }

        #region LifeCycle
        public override void UpdateBottomKeys()
        {
            // The keys are filled only while the collection is empty, so calling this again adds
            // no duplicates; the list order is the order in which the bottom keys appear.
            if (BottomKeys.Count == 0)
            {
                List<NamedViewModelBase> list = new List<NamedViewModelBase>() { DynamicRange, AcousticPower, SweepSpeed, GrayFilter,VSharpen };
                BottomKeys.AddRange(list);
            }
        }

        public override void UpdateControlState()
        {
            base.UpdateControlState();


            //Determine whether same to doppler, use freeze state, Feature 41873
            IProbeManager probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            IScanImage visual = probeManager.ScanImage;
            // This is true only when the active visual is the live visual and that visual is not
            // frozen; a frozen live visual or any other active visual gives false.
            bool visualOnLiveOrFreeze = (visual.ActiveVisual == visual.LiveVisual && !visual.LiveVisual.Freezed);
            
            // If the mode is not an IMultiAngleM, the four visibilities below keep whatever values
            // they already had.
            IMultiAngleM multiAngleM = Mode as IMultiAngleM;
            if (multiAngleM != null)
            {
                MultipleAngleM.IsVisible = multiAngleM.CanTurnOnMAM;
                // For example, when the image is live and unfrozen but MAM is on, acoustic power
                // is hidden; it shows only when the image is live, unfrozen and MAM is off.
                AcousticPower.IsVisible = visualOnLiveOrFreeze && !multiAngleM.MAMOn;
                ActiveAMMSampleLine.IsVisible
                    = AMMSampleLines.IsVisible
                    = multiAngleM.MultiLineSupports;
            }

            // Angle is disabled on every call, whatever the mode.
            Angle.IsEnabled = false;
        }

        protected override void OnUninitialized(IMode oldMode)
        {
            base.OnUninitialized(oldMode);

            // Detaching from the mode being left pairs with the subscription in OnInitialized, so
            // a replaced mode no longer triggers refreshes here.
            IMultiAngleM multiAngleM = oldMode as IMultiAngleM;
            if (multiAngleM != null)
            {
                multiAngleM.StateChanged -= OnMAMStateChanged;
            }
        }

        /// <summary>
        /// Any MAM state change reruns the full visibility evaluation, not just the MAM-related
        /// controls.
        /// </summary>
        private void OnMAMStateChanged(object sender, NotifyEventArgs<BaseState> e)
        {
            UpdateControlState();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            IMultiAngleM multiAngleM = Mode as IMultiAngleM;
            if (multiAngleM != null)
            {
                multiAngleM.StateChanged += OnMAMStateChanged;
            }
        }

        #endregion
    }

}
