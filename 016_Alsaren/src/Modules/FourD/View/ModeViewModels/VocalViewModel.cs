/*
 * View model for the vocal workflow of a 4D tissue mode, reached through the owning D4ModeVMBase.
 * Every button is routed to one handler, which drives the mode's VocalFunction between the Define,
 * Edit and Done states and moves between slices. The function's current state is mirrored into
 * three boolean flags for binding. LoadParameters adds named parameter view models to a list, and
 * the typed getters later read them back by the same names from the owner's Paras. Initialize
 * subscribes to state changes and Uninitialize detaches from a previous mode, so they are called
 * in pairs when modes change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.FourDMode;
using Alsaren.Models.SpecificImpl.FourDMode.Vocal;
using Alsaren.Services.MessageService;

namespace Alsaren.Modules.FourD.View.ModeViewModels
{
    public class VocalViewModel : ViewModel
    {
        /// <summary>
        /// Owner that supplies both the active Mode and the Paras dictionary read by the parameter
        /// getters.
        /// </summary>
        private readonly D4ModeVMBase _d4Vm;

        /// <summary>
        /// Histogram points bound by the view; refilled only when the histogram toggle is switched
        /// on.
        /// </summary>
        private readonly NotificationList<Point> _histogramData;

        /// <summary>
        /// Null when the owner's current mode is not a Tissue4DModeBase; the handlers and
        /// Initialize check for this before touching VocalFunction.
        /// </summary>
        private Tissue4DModeBase FourDMode
        {
            get { return _d4Vm.Mode as Tissue4DModeBase; }
        }

        /// <summary>
        /// Set together in FunctionOnStateChanged by comparing against VocalFunction.Current, so at
        /// most one of the three flags is true at a time.
        /// </summary>
        public bool IsVocalDefine { get; private set; }

        public bool IsVocalEdit { get; private set; }

        public bool IsVocalDone { get; private set; }

        public ButtonCommand VocalButtonReEdit { get; private set; }
        public ButtonCommand VocalButtonRedo { get; private set; }

        public ButtonCommand VocalButtonShowTissue { get; private set; }
        public ButtonCommand VocalButtonPrevious { get; private set; }
        public ButtonCommand VocalButtonNext { get; private set; }
        public ButtonCommand VocalButtonShowEdit { get; private set; }
        public ButtonCommand VocalButtonClear { get; private set; }
        public ButtonCommand VocalButtonDone { get; private set; }
        public ToggleCommand ShowHistogram { get; private set; }

        /// <summary>
        /// The key must match a name registered in LoadParameters, and the cast assumes the type
        /// registered there (ChoicesViewModel here).
        /// </summary>
        public ChoicesViewModel VocalAlgType
        {
            get { return (ChoicesViewModel)_d4Vm.Paras["VocalAlgType"]; }
        }

        public ChoicesViewModel VocalObjType
        {
            get { return (ChoicesViewModel)_d4Vm.Paras["VocalObjType"]; }
        }

        public ChoicesViewModel VocalEchoType
        {
            get { return (ChoicesViewModel)_d4Vm.Paras["VocalEchoType"]; }
        }

        public UpDownViewModel VocalLayers
        {
            get { return (UpDownViewModel)_d4Vm.Paras["VocalLayers"]; }
        }

        public UpDownViewModel VocalContourDist
        {
            get { return (UpDownViewModel)_d4Vm.Paras["VocalContourDist"]; }
        }

        public IReadableList<Point> HistogramData
        {
            get { return _histogramData; }
        }

        public VocalViewModel(D4ModeVMBase d4Vm)
        {
            _d4Vm = d4Vm;
            _histogramData = new NotificationList<Point>();

            VocalButtonShowEdit = new ButtonCommand("VocalShowEdit")
            {
                Icon = IconEnum.AdjustTISSUE
            };
            VocalButtonShowEdit.Executed += OnMyCommandExecuted;

            VocalButtonClear = new ButtonCommand("Clear")
            {
                Icon = IconEnum.Clear
            };
            VocalButtonClear.Executed += OnMyCommandExecuted;

            VocalButtonDone = new ButtonCommand("Done")
            {
                Icon = IconEnum.Done
            };
            VocalButtonDone.Executed += OnMyCommandExecuted;

            VocalButtonNext = new ButtonCommand("NextSlice")
            {
                Icon = IconEnum.Next
            };
            VocalButtonNext.Executed += OnMyCommandExecuted;

            VocalButtonPrevious = new ButtonCommand("PreviousSlice")
            {
                Icon = IconEnum.Previous
            };
            VocalButtonPrevious.Executed += OnMyCommandExecuted;

            VocalButtonReEdit = new ButtonCommand("ReEdit")
            {
                Icon = IconEnum.ReEditFourDModeKey
            };
            VocalButtonReEdit.Executed += OnMyCommandExecuted;

            VocalButtonRedo = new ButtonCommand("Redo")
            {
                Icon = IconEnum.RedoFourDModeKey
            };
            VocalButtonRedo.Executed += OnMyCommandExecuted;

            // Hidden from the start, unlike the other buttons.
            VocalButtonShowTissue = new ButtonCommand("ShowTissue")
            {
                IsVisible = false
            };
            VocalButtonShowTissue.Executed += OnMyCommandExecuted;

            // Hidden from the start; its execute handler flips IsChecked itself rather than
            // relying on the command.
            ShowHistogram = new ToggleCommand("Hist", OnShowHistogramExecute)
            {
                IsVisible = false
            };
        }

        /// <summary>
        /// Shared handler for every button created in the constructor; it tells them apart by
        /// comparing sender against each property by reference. Nothing happens if the current mode
        /// is not a tissue 4D mode.
        /// </summary>
        protected virtual void OnMyCommandExecuted(object sender, EventArgs e)
        {
            if (FourDMode == null) return;
            var vocalFun = FourDMode.VocalFunction;

            if (sender == VocalButtonClear)
            {
                vocalFun.Region.Clear();
            }
            else if (sender == VocalButtonDone)
            {
                vocalFun.GoToNext(VocalStatus.Done);
            }
            else if (sender == VocalButtonNext)
            {
                // On the last slice a warning box is shown instead of advancing, so EditNext is
                // only called when a later slice exists; the strings passed are keys, not literal
                // text.
                if (vocalFun.IsLastSlice())
                {
                    var msgService = ServiceManager.Instance.GetService<IMessageBoxService>();
                    msgService.ShowMessageBox("Warning", "VocalMessageLastLayer",
                        MessageBoxButtonEnum.OK);
                }
                else
                {
                    vocalFun.EditNext();
                }
            }
            else if (sender == VocalButtonPrevious)
            {
                vocalFun.EditPrevious();
            }
            else if (sender == VocalButtonReEdit)
            {
                // ReEdit and ShowEdit both move to Edit, while Redo returns to Define.
                vocalFun.GoToNext(VocalStatus.Edit);
            }
            else if (sender == VocalButtonRedo)
            {
                vocalFun.GoToNext(VocalStatus.Define);
            }
            else if (sender == VocalButtonShowEdit)
            {
                vocalFun.GoToNext(VocalStatus.Edit);
            }
            else if (sender == VocalButtonShowTissue)
            {
            }
        }

        private void OnShowHistogramExecute(object args)
        {
            // The toggle's state is flipped here; points are only rebuilt when it becomes checked,
            // and switching it off leaves the last points in the list.
            ShowHistogram.IsChecked = !ShowHistogram.IsChecked;
            if (ShowHistogram.IsChecked)
            {
                _histogramData.Clear();
                if (FourDMode != null)
                {
                    var data = FourDMode.Visual.GetParameter(null, RecordParams.HistDisp) as int[];
                    if (data != null)
                    {
                        for (int i = 0; i < data.Length; i++)
                        {
                            // X values are spaced by 10 starting at 10, Y is the raw bin value:
                            // for data {5, 8, 3} the points are (10,5), (20,8), (30,3). If the
                            // parameter is not an int[] the list stays empty.
                            _histogramData.Add(new Point(10 * (i + 1), data[i]));
                        }
                    }
                }

                // Raised even when no data was added, so the view also picks up the cleared list.
                RaisePropertyChanged(() => HistogramData);
            }
        }

        public void Initialize()
        {
            if (FourDMode != null)
            {
                FourDMode.VocalFunction.StateChanged += FunctionOnStateChanged;
                // Invoked once directly with null arguments so the flags match the current state
                // without waiting for the first StateChanged event.
                FunctionOnStateChanged(FourDMode.VocalFunction, null);
            }
        }

        private void FunctionOnStateChanged(object sender, EventArgs e)
        {
            // Assumes the sender is the VocalFunction; Initialize passes it explicitly and the
            // event supplies it otherwise.
            var func = (VocalFunction) sender;
            IsVocalDefine = func.Current == VocalStatus.Define;
            IsVocalDone = func.Current == VocalStatus.Done;
            IsVocalEdit = func.Current == VocalStatus.Edit;

            RaisePropertyChanged(() => IsVocalDefine);
            RaisePropertyChanged(() => IsVocalDone);
            RaisePropertyChanged(() => IsVocalEdit);
        }

        internal void Uninitialize(IMode oldMode)
        {
            // Uses the passed old mode rather than FourDMode, which reads the owner's current Mode
            // and may already point to a different mode.
            var mode = oldMode as Tissue4DModeBase;
            if (mode != null)
            {
                mode.VocalFunction.StateChanged -= FunctionOnStateChanged;
            }
        }

        /// <summary>
        /// Registers the five parameters read by the getters above; only VocalLayers is left
        /// visible.
        /// </summary>
        internal void LoadParameters(List<NamedViewModelBase> parameters)
        {
            parameters.Add(new ChoicesViewModel("VocalAlgType", false)
            {
                IsVisible = false,
            });
            parameters.Add(new ChoicesViewModel("VocalObjType", false)
            {
                IsVisible = false,
            });
            parameters.Add(new ChoicesViewModel("VocalEchoType", false)
            {
                IsVisible = false,
            });
            parameters.Add(new UpDownViewModel("VocalLayers"));
            parameters.Add(new UpDownViewModel("VocalContourDist")
            {
                IsVisible = false,
            });
        }
    }
}
