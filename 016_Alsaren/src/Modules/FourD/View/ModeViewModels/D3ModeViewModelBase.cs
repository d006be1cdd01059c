/*
 * A view model for a 3D ultrasound-style mode page. It creates the mode's buttons and parameter
 * view models, sends button presses to the Tissue3DModeImpl behind Mode, and rebuilds a six-slot
 * bottom key bar from the mode state and the selected render type. PreLoadParameters builds the
 * render choice lists and four composite render groups, and it hooks render-type and perspective
 * selection changes. OnRenderTypeChanged puts one group into RenderMode, whose setter uploads the
 * selected parameter, and then it refreshes the bottom keys. State changes reach the same path
 * through OnFourDStateChanged. OnInitialized and OnUninitialized pair the subscription that keeps
 * the Undo, Redo and Reset buttons in step with the magic cut status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
//using Alsaren.Infrastructure.Configuration;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.FourDMode;
using Alsaren.Models.SpecificImpl;

namespace Alsaren.Modules.FourD.View.ModeViewModels
{
    public class D3ModeViewModelBase : D4ModeVMBase
    {
        /// <summary>
        /// When true, PreLoadParameters sets the Description of the base parameter named
        /// ContinuePlayback to that same name. The constructor turns it on.
        /// </summary>
        protected bool OverrideContinuePlaybackDescription { get; set; }

        public ButtonCommand StartEnd { get; private set; }

        public ButtonCommand BackTo3D { get; private set; }

        public ButtonCommand Srv { get; private set; }

        public ButtonCommand CancelSrv { get; private set; }

        public ButtonCommand FreeView { get; private set; }

        public ButtonCommand CancelFreeView { get; private set; }

        public ButtonCommand MagicCutView { get; private set; }

        public ButtonCommand CancelMagicCutView { get; private set; }

        /// <summary>
        /// Each accessor looks up Paras by key on every call and casts the result, so
        /// PreLoadParameters must register a view model of the matching type under exactly that
        /// key.
        /// </summary>
        public ChoicesViewModel FreeViewActiveImageReference { get { return (ChoicesViewModel)Paras["FreeViewImageReference"]; } }

        public UpDownViewModel SliceThickness { get { return (UpDownViewModel)Paras["SliceThickness"]; } }

        public UpDownViewModel SrvASlicePosition { get { return (UpDownViewModel)Paras["SrvASlicePosition"]; } }

        public UpDownViewModel SrvBSlicePosition { get { return (UpDownViewModel)Paras["SrvBSlicePosition"]; } }

        public UpDownViewModel SrvCSlicePosition { get { return (UpDownViewModel)Paras["SrvCSlicePosition"]; } }

        public ChoicesViewModel FreeViewDirection { get { return (ChoicesViewModel)Paras["FreeViewDirection"]; } }

        public ChoicesViewModel FreeViewRoute { get { return (ChoicesViewModel)Paras["FreeViewRoute"]; } }

        public UpDownViewModel FreeViewThickness { get { return (UpDownViewModel)Paras["FreeViewThickness"]; } }

        public ChoicesViewModel EraseMode { get { return (ChoicesViewModel)Paras["EraseMode"]; } }

        /// <summary>
        /// Its key is VolByVol, not VolumeByVolume. UpdateControlState hides this control on every
        /// update.
        /// </summary>
        public UpDownViewModel VolumeByVolume { get { return (UpDownViewModel)Paras["VolByVol"]; } }

        public ButtonCommand Undo { get; private set; }

        public ButtonCommand Reset { get; private set; }

       

        public ButtonCommand Redo { get; private set; }

        public ButtonCommand BackTo4D { get; private set; }


        private double _build3DProgress;
        /// <summary>
        /// Progress of the current 3D build. The setter raises PropertyChanged only when the value
        /// really differs, and pressing StartEnd resets it to 0 before the build request.
        /// </summary>
        public double Build3DProgress
        {
            get { return _build3DProgress; }
            set
            {
                if (_build3DProgress != value)
                {
                    _build3DProgress = value;
                    RaisePropertyChanged("Build3DProgress");
                }
            }
        }

        /// <summary>
        /// PreLoadParameters creates these four composite groups, and RenderMode always points at
        /// one of them. The SRV gray group has the surface list for SRV plus the shared perspective
        /// list, but no mix list.
        /// </summary>
        private CompositeChoicesViewModel _grayRenderMode;

        private CompositeChoicesViewModel _srvGrayRenderMode;

        private CompositeChoicesViewModel _colorRenderMode;

        private CompositeChoicesViewModel _grayColorRenderMode;

        private CompositeChoicesViewModel _renderMode;

        /// <summary>
        /// The render group that is currently shown, chosen by OnRenderTypeChanged.
        /// </summary>
        public CompositeChoicesViewModel RenderMode
        {
            get
            {
                return _renderMode;
            }
            // Assigning the same instance does nothing. A new group raises PropertyChanged and
            // then pushes its selected child to the mode: the child's name is looked up in
            // UiParamMetas, its ParamId is turned into a parameter key, and Mode.UploadValue sends
            // that parameter. If the group or its selection is null, nothing is uploaded.
            set
            {
                if (_renderMode != value)
                {
                    _renderMode = value;
                    RaisePropertyChanged(() => RenderMode);

                    if (_renderMode != null && _renderMode.SelectedItem != null)
                    {
                        var meta = Mode.Meta.UiParamMetas.GetItem(_renderMode.SelectedItem.Name);
                        var para = Mode.Parameters.GetItem(VName.ToEnum(meta.ParamId));
                        Mode.UploadValue(para);
                    }
                }
            }
        }

        /// <summary>
        /// Parsed from the string selected in ColorRenderType. It decides whether Mix gets a bottom
        /// key slot and whether Speed is visible.
        /// </summary>
        internal RenderTypeEnum _renderType;

        /// <summary>
        /// Creates every command and hooks most of them to the shared OnMyCommandExecuted
        /// dispatcher. The Srv, FreeView and MagicCut buttons start visible only when their
        /// sub-function is supported, and UpdateControlState later adds the state condition.
        /// </summary>
        public D3ModeViewModelBase(FourDModesContainer rootViewModel, string name)
            : base(rootViewModel, name)
        {
            OverrideContinuePlaybackDescription = true;

            StartEnd = new ButtonCommand("Start3D")
            {
                Icon = IconEnum.C3DSart
            };
            StartEnd.Executed += OnMyCommandExecuted;

            BackTo3D = new ButtonCommand("BackTo3D");
            BackTo3D.Icon = IconEnum.C3DSart;
            BackTo3D.Executed += OnMyCommandExecuted;

            Srv = new ButtonCommand("Srv");
            Srv.Icon = IconEnum.SRV;
            Srv.Executed += OnMyCommandExecuted;
            Srv.IsVisible = Is3DSubFunctionSupport("D3Srv");

            CancelSrv = new ButtonCommand("CancelSrv");
            CancelSrv.Icon = IconEnum.C3DSart;
            CancelSrv.Executed += OnMyCommandExecuted;
            CancelSrv.Description = "BackTo3D";

            FreeView = new ButtonCommand("FreeView");
            FreeView.Icon = IconEnum.FreeView;
            FreeView.Executed += OnMyCommandExecuted;
            FreeView.IsVisible = Is3DSubFunctionSupport("Free view");

            CancelFreeView = new ButtonCommand("CancelFreeView");
            CancelFreeView.Icon = IconEnum.C3DSart;
            CancelFreeView.Executed += OnMyCommandExecuted;
            CancelFreeView.Description = "BackTo3D";

            MagicCutView = new ButtonCommand("MagicCut");
            MagicCutView.Icon = IconEnum.MagicCut;
            MagicCutView.Executed += OnMyCommandExecuted;
            MagicCutView.IsVisible = Is3DSubFunctionSupport("Magic cut");

            CancelMagicCutView = new ButtonCommand("CancelMagicCutView");
            CancelMagicCutView.Icon = IconEnum.C3DSart;
            CancelMagicCutView.Executed += OnMyCommandExecuted;
            CancelMagicCutView.Description = "BackTo3D";

            Undo = new ButtonCommand("Undo")
            {
                Icon = IconEnum.Revocation
            };
            Undo.Executed += OnMyCommandExecuted;

            Reset = new ButtonCommand("Reset")
            {
                Icon = IconEnum.Renew
            };
            Reset.Executed += OnMyCommandExecuted;

            Redo = new ButtonCommand("Redo")
            {
                Icon = IconEnum.Rebuild
            };
            Redo.Executed += OnMyCommandExecuted;

            // CancelMultiCut belongs to the base view model. Only its label is changed here, to
            // match the other return-to-3D buttons.
            CancelMultiCut.Description = "BackTo3D";

            TouchRotateBackToPrevious = new ButtonCommand("TouchRotateBackTo3D")
            {
                Icon = IconEnum.Rotate,
                Description = "BackTo3D"
            };

            BackTo4D = new ButtonCommand("BackTo4D")
            {
                IsVisible = false
            };
        }

        /// <summary>
        /// Null whenever Mode is not a Tissue3DModeImpl. In that case command handling stops early
        /// and the bottom key bar stays empty.
        /// </summary>
        protected Tissue3DModeImpl ThreeDMode { get { return Mode as Tissue3DModeImpl; } }

        /// <summary>
        /// Finds the pressed button by reference equality against each command and sets the
        /// matching flag or operation on the 3D mode. The base handler then runs for every sender,
        /// including ones not matched here. Nothing runs at all, base included, when ThreeDMode is
        /// null.
        /// </summary>
        protected override void OnMyCommandExecuted(object sender, EventArgs e)
        {
            if (ThreeDMode == null)
                return;

            if (sender == StartEnd)
            {
                Build3DProgress = 0;
                ThreeDMode.Start3DBuildRequest();
            }
            else if (sender == MultiCut)
            {
                ThreeDMode.MultiCut3D = true;
            }
            else if (sender == CancelMultiCut)
            {
                ThreeDMode.MultiCut3D = false;
            }
            else if (sender == Srv)
            {
                ThreeDMode.Srv3D = true;
                // Srv adds this handler and CancelSrv removes it. Every Srv press adds one more
                // subscription, so the presses must stay paired.
                ActiveImageReference.SelectItemChanged += ActiveImageReference_SelectItemChanged;
            }
            else if (sender == CancelSrv)
            {
                ThreeDMode.Srv3D = false;
                ActiveImageReference.SelectItemChanged -= ActiveImageReference_SelectItemChanged;
            }
            else if (sender == FreeView)
            {
                // The cursor is forced visible before free view starts. Magic cut does the same
                // below.
                ForceShowCursor();
                ThreeDMode.FreeView = true;
            }
            else if (sender == CancelFreeView)
            {
                ThreeDMode.FreeView = false;
            }
            else if (sender == MagicCutView)
            {
                ForceShowCursor();
                // The magic cut status is refreshed before magic cut is switched on.
                FourDFunction.UpdateMagicCutStatus();
                ThreeDMode.MagicCut = true;
            }
            else if (sender == CancelMagicCutView)
            {
                ThreeDMode.MagicCut = false;
            }
            else if (sender == Undo)
            {
                // Undo and Reset call the same operation. Only the flag differs: false for Undo,
                // true for Reset.
                FourDFunction.UndoMagicCutOperation(false);
            }
            else if (sender == Reset)
            {
                FourDFunction.UndoMagicCutOperation(true);
            }


            else if (sender == Redo)
            {
                FourDFunction.RedoMagicCutOperation();
            }

            base.OnMyCommandExecuted(sender, e);

        }

        /// <summary>
        /// Runs on a ColorRenderType selection change, and also with null arguments after every
        /// state change. An empty list or an out-of-range index returns without touching
        /// RenderMode. Enum.Parse needs the selected string to be a RenderTypeEnum name. Example:
        /// Values {"Gray","Color","GrayColor"} with SelectedIndex 2 gives GrayColor, so
        /// _grayColorRenderMode is chosen and Mix gets a key slot.
        /// </summary>
        private void OnRenderTypeChanged(object sender, EventArgs eventArgs)
        {
            if (ColorRenderType.Values == null || ColorRenderType.SelectedIndex < 0 || ColorRenderType.SelectedIndex >= ColorRenderType.Values.Count)
                return;

            _renderType = (RenderTypeEnum)Enum.Parse(typeof(RenderTypeEnum), ColorRenderType.Values[ColorRenderType.SelectedIndex]);

            switch (_renderType)
            {
                case RenderTypeEnum.Gray:
                    // Gray is the only type whose group depends on state. In SRV it uses the SRV
                    // gray group, which has no mix list.
                    if (FourDState == ThreeDModeStates.Srv3D)
                    {
                        RenderMode = _srvGrayRenderMode;
                    }
                    else
                    {
                        RenderMode = _grayRenderMode;
                    }
                    break;
                case RenderTypeEnum.GrayInv:
                    // The inverted gray type reuses the normal gray group.
                    RenderMode = _grayRenderMode;
                    break;
                case RenderTypeEnum.Color:
                    RenderMode = _colorRenderMode;
                    break;
                case RenderTypeEnum.GrayColor:
                    RenderMode = _grayColorRenderMode;
                    break;
            }

            // The keys are rebuilt even if RenderMode stayed the same, because the state or the
            // Mix slot may have changed.
            UpdateBottomKeys();
        }

        /// <summary>
        /// Clears the bar, then adds keys in slot order for the current state, using nulls as
        /// placeholders so that each key keeps its position. The result is padded to six entries.
        /// Example: Render3D, no perspective mode, GrayColor gives null, Threshold, Transparency,
        /// Mix, null, Smooth, which is six entries, so no padding is added.
        /// </summary>
        public override void UpdateBottomKeys()
        {
            BottomKeys.Clear();

            var vm3D = ThreeDMode;
            if (vm3D == null)
                return;
            // While the build is in progress, the method returns before the padding loop, so the
            // bar is left with zero entries, not six nulls.
            if (FourDState == ThreeDModeStates.InProgress3D)
                return;

            if (vm3D.FourDState == ThreeDModeStates.Pre3D)
            {
                BottomKeys.Add(SR);

                // Perspective render modes hide Threshold and Transparency. The two nulls hold
                // their slots so that the later keys keep their positions.
                if (IsSpecificPerspectiveRenderModesSelected() == true)
                {
                    BottomKeys.Add((NamedViewModelBase)null);
                    BottomKeys.Add((NamedViewModelBase)null);
                }
                else
                {
                    BottomKeys.Add(Threshold);
                    BottomKeys.Add(Transparency);
                }

                BottomKeys.Add(VolumeAngle);
                BottomKeys.Add(Quality);
            }
            else if (vm3D.FourDState == ThreeDModeStates.Render3D || vm3D.FourDState == FourDModeStates.Render34DLoaded)
            {
                BottomKeys.Add(null);

                if (IsSpecificPerspectiveRenderModesSelected() == true)
                {
                    BottomKeys.Add((NamedViewModelBase)null);
                    BottomKeys.Add((NamedViewModelBase)null);
                }
                else
                {
                    BottomKeys.Add(Threshold);
                    BottomKeys.Add(Transparency);
                }

                // The gray-and-color render type is the only one with a Mix control. Speed is
                // hidden under the same condition, so the two are shown in turn.
                if (_renderType == RenderTypeEnum.GrayColor)
                {
                    BottomKeys.Add(Mix);
                }
                else
                {
                    BottomKeys.Add(null);
                }

                BottomKeys.Add(null);

                BottomKeys.Add(Smooth);
            }
            else if (vm3D.FourDState == ThreeDModeStates.FreeView)
            {
                BottomKeys.Add(null);
                BottomKeys.Add(Threshold);
                BottomKeys.Add(Transparency);
                BottomKeys.Add(Mix);
            }
            else if (vm3D.FourDState == ThreeDModeStates.Multicut3D)
            {
                BottomKeys.Add(null);
                BottomKeys.Add(PrevNextSlice);
                BottomKeys.Add(Interval);
            }
            else if (vm3D.FourDState == ThreeDModeStates.Srv3D)
            {
                // Only three keys are added here. The reference handler then appends the single
                // slice-position key for area A, B or C. Example: area B gives Threshold,
                // Transparency, SliceThickness, SrvBSlicePosition, and the loop adds two nulls.
                BottomKeys.Add(Threshold);
                BottomKeys.Add(Transparency);
                BottomKeys.Add(SliceThickness);

                ActiveImageReference_SelectItemChanged(null, null);
            }
            else if (FourDState == FourDModeStates.Pre34DLoaded)
            {
                foreach (var command in Parent.Visual.ImageRePlayCommands)
                {
                    BottomKeys.Add(command);
                }
            }

            // Pads the bar up to six slots. A list that already has six or more entries is left as
            // it is.
            for (int i = BottomKeys.Count; i < 6; i++)
            {
                BottomKeys.Add(null);
            }
        }

        /// <summary>
        /// The base state handling runs first. The render type handler then reselects the group,
        /// which differs for Gray in SRV, and rebuilds the keys.
        /// </summary>
        protected override void OnFourDStateChanged(object sender, EventArgs e)
        {
            base.OnFourDStateChanged(sender, e);

            OnRenderTypeChanged(null, null);
        }


        /// <summary>
        /// Trims choice lists to the enabled optional features, then ties the magic cut buttons to
        /// the status.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            // HQSurface stays in the surface render list only when the HQ3D setting is exactly
            // "1". The default "0" removes it.
            if (ResourceManager.AppSettings("Product-OptionalFeatures", "HQ3D", "0") != "1")
            {
                var list = (ChoicesViewModel)Paras["RenderGrayMaps_Surface"];
                list.UpdateValues(((ChoicesViewModel)list).Values.Where(value => value != "HQSurface").ToArray());
            }

            // The inverted gray type is offered only when the inversion option equals 1. Taking it
            // out shortens the list.
            if (!(1 == ResourceManager.GetValue<int>("Product-OptionalFeatures", "Inversion mode", 0)))
            {
                var list = (ChoicesViewModel)Paras["ColorRenderType"];
                list.UpdateValues(((ChoicesViewModel)list).Values.Where(value => value != "GrayInv").ToArray());
            }

            // If the page opens already in magic cut, the status is refreshed at once.
            if (FourDFunction != null)
            {
                FourDFunction.MagicCutStatus.StatusChanged += MagicCutStatusOnStatusChanged;
                if (FourDState == ThreeDModeStates.MagicCut)
                {
                    FourDFunction.UpdateMagicCutStatus();
                }
            }
            // Called directly so that Undo, Redo and Reset show the current status. When
            // FourDFunction is null, all three are disabled.
            MagicCutStatusOnStatusChanged(null, null);
        }

        /// <summary>
        /// Removes the subscription that OnInitialized added before the base teardown runs, so the
        /// status event no longer reaches this instance.
        /// </summary>
        protected override void OnUninitialized(IMode oldMode)
        {
            if (FourDFunction != null)
            {
                FourDFunction.MagicCutStatus.StatusChanged -= MagicCutStatusOnStatusChanged;
            }

            base.OnUninitialized(oldMode);
        }

        /// <summary>
        /// Each button is enabled only when FourDFunction exists and its status flag allows the
        /// action.
        /// </summary>
        private void MagicCutStatusOnStatusChanged(object sender, EventArgs e)
        {
            Undo.IsEnabled = FourDFunction != null && FourDFunction.MagicCutStatus.CanUndo;
            Redo.IsEnabled = FourDFunction != null && FourDFunction.MagicCutStatus.CanRedo;
            Reset.IsEnabled = FourDFunction != null && FourDFunction.MagicCutStatus.CanReset;
        }

        /// <summary>
        /// Builds this mode's parameter view models and groups, then appends them after the base
        /// list so that the Paras lookups above can find them by key.
        /// </summary>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            var colorRenderType = new ChoicesViewModel("ColorRenderType", false);
            colorRenderType.SelectItemChanged += OnRenderTypeChanged;

            var renderGrayMaps_Gray = new ChoicesViewModel("RenderGrayMaps_Surface", false)
            {
                Description = "Surface"
            };

            var srvRenderGrayMaps_Gray = new ChoicesViewModel("SrvRenderGrayMaps_Surface", false)
            {
                Description = "Surface"
            };

            var renderGrayMaps_Perspective = new ChoicesViewModel("RenderGrayMaps_Perspective", false)
            {
                Description = "PerspectiveRender"
            };
            // A perspective selection change affects which bottom key slots are blanked, so it
            // triggers a rebuild.
            renderGrayMaps_Perspective.SelectItemChanged += RenderGrayMapsPerspectiveOnSelectItemChanged;
            var renderGrayMaps_Mix = new ChoicesViewModel("RenderGrayMaps_Mix", false)
            {
                Description = "MixRender"
            };

            _grayRenderMode = new CompositeChoicesViewModel("Render",
                new ChoicesViewModel[]
                {
                    renderGrayMaps_Gray,
                    renderGrayMaps_Perspective, 
                    renderGrayMaps_Mix
                }, true);

            // The perspective list instance is shared with the gray group, so its selection is the
            // same in both groups.
            _srvGrayRenderMode = new CompositeChoicesViewModel("Render",
            new ChoicesViewModel[]
                {
                    srvRenderGrayMaps_Gray,
                    renderGrayMaps_Perspective, 
                }, true);

            var renderColorMaps = new ChoicesViewModel("RenderColorMaps", false);

            _colorRenderMode = new CompositeChoicesViewModel("Render",
                new ChoicesViewModel[]
                {
                    renderColorMaps,
                }, true);

            var renderGrayColorMaps_Gray = new ChoicesViewModel("RenderGrayColorMaps_Gray", false)
            {
                Description = "ColorRenderTypeGray"
            };

            var renderGrayColorMaps_Color = new ChoicesViewModel("RenderGrayColorMaps_Color", false)
            {
                Description = "ColorRenderTypeColor"
            };

            _grayColorRenderMode = new CompositeChoicesViewModel("Render",
                new ChoicesViewModel[]
                {
                    renderGrayColorMaps_Gray,
                    renderGrayColorMaps_Color,
                }, true);

            // Assigned to the field, not the property, so no change notification or parameter
            // upload happens at load time.
            _renderMode = _grayRenderMode;

            var sliceThickness = new UpDownViewModel("SliceThickness");

            var srvASlicePosition = new UpDownViewModel("SrvASlicePosition")
            {
                Description = "SlicePosition"
            };

            var srvBSlicePosition = new UpDownViewModel("SrvBSlicePosition")
            {
                Description = "SlicePosition"
            };

            var srvCSlicePosition = new UpDownViewModel("SrvCSlicePosition")
            {
                Description = "SlicePosition"
            };



            var volumeByVolume = new UpDownViewModel("VolByVol")
            {
                Adapter = new VolByVolAdapter()
            };

            // The cast requires the base method to return a List of NamedViewModelBase.
            var list = (List<NamedViewModelBase>)base.PreLoadParameters();

            if (OverrideContinuePlaybackDescription)
            {
                var vm = list.FirstOrDefault(x => x.Name == "ContinuePlayback");

                if (vm != null)
                {
                    vm.Description = "ContinuePlayback";
                }
            }

            list.AddRange(new NamedViewModelBase[] 
            {
                colorRenderType,
                renderGrayMaps_Gray,
                srvRenderGrayMaps_Gray,
                renderGrayMaps_Perspective,
                renderColorMaps,
                renderGrayColorMaps_Gray,
                renderGrayColorMaps_Color,

                sliceThickness,
                srvASlicePosition,
                srvBSlicePosition,
                srvCSlicePosition,
                volumeByVolume,
            });

            return list;
        }

        /// <summary>
        /// Rebuilds the bottom keys so that Threshold and Transparency appear or become
        /// placeholders.
        /// </summary>
        private void RenderGrayMapsPerspectiveOnSelectItemChanged(object sender, EventArgs eventArgs)
        {
            UpdateBottomKeys();
        }

        /// <summary>
        /// Removes any SRV slice-position key first, so at most one of the three is present. It
        /// then appends the key for the active reference area at the end of the bar. Index values
        /// other than A, B or C add nothing. UpdateBottomKeys calls it with null arguments.
        /// </summary>
        private void ActiveImageReference_SelectItemChanged(object sender, EventArgs eventArgs)
        {
            if (BottomKeys.Contains(SrvASlicePosition) == true)
            {
                BottomKeys.Remove(SrvASlicePosition);
            }

            if (BottomKeys.Contains(SrvBSlicePosition) == true)
            {
                BottomKeys.Remove(SrvBSlicePosition);
            }

            if (BottomKeys.Contains(SrvCSlicePosition) == true)
            {
                BottomKeys.Remove(SrvCSlicePosition);
            }

            switch ((ReferenceAreaEnum)ActiveImageReference.Index)
            {
                case ReferenceAreaEnum.A:
                    BottomKeys.Add(SrvASlicePosition);
                    break;

                case ReferenceAreaEnum.B:
                    BottomKeys.Add(SrvBSlicePosition);
                    break;

                case ReferenceAreaEnum.C:
                    BottomKeys.Add(SrvCSlicePosition);
                    break;
            }
        }

        public override void UpdateControlState()
        {
            base.UpdateControlState();

            // Most view controls are enabled only in states whose StateValue is above
            // InProgress3D, or during replay.
            bool isEnable = FourDState.StateValue > ThreeDModeStates.InProgress3D.StateValue || IsReplay;
            // Continue playback is hidden while in multicut, even when enabled.
            ContinuePlayback.IsVisible = isEnable && !(FourDState.StateValue == ThreeDModeStates.Multicut3D.StateValue);
            MultiCut.IsVisible = isEnable;
            RotateReset.IsVisible = isEnable;
            FreeView.IsVisible = Is3DSubFunctionSupport("Free view") && isEnable;
            VocalView.IsVisible = Is3DSubFunctionSupport("Smart 3D Volume Calculation") && isEnable;
            MagicCutView.IsVisible = Is3DSubFunctionSupport("Magic cut") && isEnable;

            // The start button appears only before a build and never during replay.
            StartEnd.IsVisible = FourDState == ThreeDModeStates.Pre3D && !IsReplay;
            CancelMultiCut.IsVisible = FourDState == ThreeDModeStates.Multicut3D;
            CancelFreeView.IsVisible = FourDState == ThreeDModeStates.FreeView;
            CancelMagicCutView.IsVisible = FourDState == ThreeDModeStates.MagicCut;
            PrevNextSlice.IsVisible = FourDState == ThreeDModeStates.Multicut3D;

            VolumeByVolume.IsVisible = false;

            // Speed follows the opposite rule to the Mix slot in UpdateBottomKeys. In a render
            // state it is visible except with the gray-and-color type.
            Speed.IsVisible = ThreeDMode != null &&
                 (ThreeDMode.FourDState == ThreeDModeStates.Render3D || ThreeDMode.FourDState == FourDModeStates.Render34DLoaded)
                && _renderType != RenderTypeEnum.GrayColor;

            RotationAngle.IsVisible = isEnable;
            MoveStep.IsVisible = isEnable;
        }
    }
}
