/*
 * The touch-panel mode page for the ECG trace. It declares the gain, position, sweep, lead and
 * trigger parameters and chooses the bottom keys for each panel layout. The six trigger parameters
 * are shown only when the "ECGAdvanced" feature is on and the active image is live or
 * tissue-frozen. Activating this page deactivates another active sibling page, and hiding it
 * reactivates the page whose mode is active. TraceViewModelProvider creates one instance lazily
 * and matches it to ECGMode.
 */
using Alsaren.Modules.ECG.Modes;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.TouchPanelModule.TraceMode
{
    public class TraceViewModel : ModeViewModelBase
    {
        /// <summary>
        /// These accessors look parameters up by name and cast them, so each name must match one
        /// created in PreLoadParameters.
        /// </summary>
        public UpDownViewModel ECGGain
        {
            get { return (UpDownViewModel)Paras["ECGGain"]; }
        }

        public UpDownViewModel ECGPosition
        {
            get { return (UpDownViewModel)Paras["ECGPosition"]; }
        }

        public UpDownViewModel ECGSweep
        {
            get { return (UpDownViewModel)Paras["ECGSweep"]; }
        }

        public UpDownViewModel ECGLead
        {
            get { return (UpDownViewModel)Paras["ECGLead"]; }
        }

        /// <summary>
        /// The trigger parameters whose visibility depends on the ECGAdvanced feature and on the
        /// image state.
        /// </summary>
        private static readonly string[] IgnoredParameters = new string[]
        {
            "ECGTimerTrigger",
            "ECGQRSTrigger",
            "ECGTimerTrigInterval",
            "ECGQRSTriggerDelayTime",
            "ECGQRSTriggerHRPeriod",
            "ECGTrigFramesCount"
        };

        /// <summary>
        /// Set in OnInitialized and read again by UpdateControlState; it stays false until
        /// initialization runs.
        /// </summary>
        private bool _isECGAdvanced = false;

        public TraceViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "Trace")
        {
        }

        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            var list = new List<NamedViewModelBase>()
            {
                new UpDownViewModel("ECGGain"),
                new UpDownViewModel("ECGPosition"),
                new UpDownViewModel("ECGSweep"),
                new UpDownViewModel("ECGLead"),

                new BoolViewModel("ECGTimerTrigger"),
                new BoolViewModel("ECGQRSTrigger"),
                new UpDownViewModel("ECGTimerTrigInterval"),
                new UpDownViewModel("ECGQRSTriggerDelayTime"),
                new UpDownViewModel("ECGQRSTriggerHRPeriod"),
                new UpDownViewModel("ECGTrigFramesCount")
            };

            return list;
        }

        /// <summary>
        /// The key list is rebuilt from empty on every call, so repeated calls never duplicate
        /// keys.
        /// </summary>
        public override void UpdateBottomKeys()
        {
            BottomKeys.Clear();

            IList<NamedViewModelBase> result = new List<NamedViewModelBase>();

            // Normal and LargeSize get three keys, and the two full layouts add ECGLead as a
            // fourth. Any other view mode leaves BottomKeys empty.
            switch (NormalView)
            {
                case PanelViewModeEnum.Normal:
                case PanelViewModeEnum.LargeSize:
                    result.Add(ECGGain);
                    result.Add(ECGPosition);
                    result.Add(ECGSweep);
                    break;
                case PanelViewModeEnum.LargeFull:
                case PanelViewModeEnum.NormalFull:
                    result.Add(ECGGain);
                    result.Add(ECGPosition);
                    result.Add(ECGSweep);
                    result.Add(ECGLead);
                    break;
            }

            BottomKeys.AddRange(result);
        }

        protected override void OnIsVisibleChanged()
        {
            base.OnIsVisibleChanged();

            if (!IsVisible)
            {
                // When this page hides, activation passes to the first sibling whose underlying
                // mode is active, if there is one.
                ModeViewModelBase active = Parent.Items.FirstOrDefault(x => (x.Mode != null) && x.Mode.Active);
                if (active != null)
                {
                    active.IsActive = true;
                }
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Only an exact "1" enables the feature. A missing setting defaults to "0", which
            // hides the trigger parameters.
            _isECGAdvanced = "1" == ResourceManager.AppSettings("Product-OptionalFeatures", "ECGAdvanced", "0");

            if (!_isECGAdvanced)
            {
                foreach (string item in IgnoredParameters)
                {
                    Paras[item].IsVisible = false;
                }
            }
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                // Only the first other active sibling is switched off. Any further active pages
                // are left as they are.
                var active = Parent.Items.FirstOrDefault(x => x.IsActive && x != this);
                if (active != null)
                {
                    active.IsActive = false;
                }
            }
        }

        public override void UpdateControlState()
        {
            base.UpdateControlState();

            IProbeManager pm = ServiceManager.Instance.GetService<IProbeManager>();
            IScanImage image = pm.ScanImage;

            BaseState state = image.ActiveVisual.State;

            // In Live or TissueFreeze the lead is shown, and the triggers are shown only when the
            // feature is on. For example, with the feature off in Live, the lead appears while the
            // triggers stay hidden from OnInitialized. Every other state hides the lead and all
            // triggers.
            if (state == VisualStates.Live || state == VisualStates.TissueFreeze)
            {
                ECGLead.IsVisible = true;
                if (_isECGAdvanced)
                {
                    foreach (string item in IgnoredParameters)
                    {
                        Paras[item].IsVisible = true;
                    }
                }
            }
            else
            {
                ECGLead.IsVisible = false;
                foreach (string item in IgnoredParameters)
                {
                    Paras[item].IsVisible = false;
                }
            }
        }
    }

    public class TraceViewModelProvider : IModeViewModelProvider, IAdditionalPanel
    {
        /// <summary>
        /// The view model is built once and reused for every later request.
        /// </summary>
        private TraceViewModel _viewModel;

        public ModeViewModelBase GetModeViewModel(ModesContainer parent)
        {
            if (null == _viewModel)
            {
                // The parent passed on the first call is kept. Parents passed on later calls are
                // ignored.
                _viewModel = new TraceViewModel(parent);
                _viewModel.InitializeViewModels();
            }

            return _viewModel;
        }

        public bool Match(IMode mode)
        {
            // The provider serves only ECG modes, tested by type.
            return mode is ECGMode;
        }
    }
}
