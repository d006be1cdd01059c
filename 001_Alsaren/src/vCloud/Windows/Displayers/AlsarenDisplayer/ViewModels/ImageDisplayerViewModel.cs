/*
 * Wraps one scan image, picked by index from a probe manager, for display in a viewer. The
 * constructor builds one visual view model per reference area other than None. Activation hooks
 * the scan image's size and adorner events and the shared auxiliary line layer, and deactivation
 * unhooks them. The LoadDataByChannel overloads decode a recorded frame from a display channel and
 * bind each decoded visual to the matching replay visual and view model on the main dispatcher.
 * The frame range kept by one call is reused by later reloads, and AI results go out to listeners
 * as events.
 */
using Accord.Video.DirectShow;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.IUS.Common.Log;
using Logger = Alsaren.IUS.Common.Log.Logger;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
// using Alsaren.Models.SpecificImpl.Visuals; // no version holds this namespace
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Modules.RenderModule.View.Adorners.AuxiliaryLine;
using Alsaren.Modules.RenderModule.View.Containers.Common;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Models;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Common.Vid2.Visuals;
using Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Probes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.ScanImages;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Replay;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels
{
    public class ImageDisplayerViewModel : ActivableViewModel, IScanImageViewModel
    {
        public event EventHandler<DrawAIRectangleInfo> AIRecetangleChanged;
        public event EventHandler AIOutLineChanged;
        public double Width
        {
            // Falls back to 0 so bindings stay valid when there is no scan image.
            get { return _scanImage != null ? _scanImage.Size.Width : 0.0; }
        }
        public double Height
        {
            get { return _scanImage != null ? _scanImage.Size.Height : 0.0; }
        }
        public double TotalHeight
        {
            get { return Height; }
        }
        public IEnumerable<IAdornerViewModel> Adorners { get { return _adorners; } }

        public double Scale
        {
            get { return _scale; }
            private set
            {
                // The 0.000001 tolerance stops tiny floating-point differences from raising change
                // notifications.
                if (!_scale.AlmostEquals(value, 0.000001))
                {
                    _scale = value;
                    RaisePropertyChanged(() => Scale);
                }
            }
        }
        public double CoerciveOffset { get; private set; }
        public MultiDisplayFormatEnum DisplayFormat { get { return _scanImage.DisplayFormat; } }
        public bool IsOnTouch { get { return false; } }
        public IList<VisualViewModel> Visuals
        {
            get { return _visuals; }
        }
        public Alsaren.Modules.MeasureModule.View.ResultWindowVM Results { get; private set; }
        public ButtonCommand ChangeSizeCommand { get; private set; }

        public int StartFrameIndex { get; private set; }
        public int EndFrameIndex { get; private set; }
        public int Index { get; }
        private readonly ObservableCollection<IAdornerViewModel> _adorners = new ObservableCollection<IAdornerViewModel>();
        public bool IsHideAI { get; set; } = true;
        private readonly List<VisualViewModel> _visuals;
        private readonly LorvizoScanImage _scanImage;
        double _scale;
        private RdVisualViewModel _visualViewModel;
        /// <summary>
        /// Public backing field for AiVisibility; the property setter below raises a notification
        /// on every set, even when the value is unchanged.
        /// </summary>
        public bool _aiVisibility = true;
        public bool AiVisibility
        {
            get { return _aiVisibility; }
            set { _aiVisibility = value; RaisePropertyChanged(() => AiVisibility); }
        }

        private readonly IRenderService _renderService;
        public bool HasVisual
        {
            get
            {
                // True while any visual view model is bound; after Close sets every visual to null
                // this becomes false.
                return Visuals.Any(x => x.Visual != null);
            }
        }

        public IVisual ActiveVisual { get { return _scanImage.ActiveVisual; } }

        /// <summary>
        /// The index picks the scan image from probeManager.ScanImages, and Initialize runs before
        /// any view model is built on top of it.
        /// </summary>
        public ImageDisplayerViewModel(int index, LorvizoProbeManager probeManager)
        {
            ChangeSizeCommand = new ButtonCommand("ChangeSize", OnChangeSizeCommand) { IsVisible = false };
            Index = index;
            _scanImage = probeManager.ScanImages[index];
            _scanImage.Initialize();

            _visuals = new List<VisualViewModel>();
            // Each enum value except None gets its own RdVisualViewModel, in enum declaration
            // order, so _visuals is indexed by that position.
            foreach (ReferenceAreaEnum reference in Enum.GetValues(typeof(ReferenceAreaEnum)))
            {
                if (reference != ReferenceAreaEnum.None)
                {
                    _visuals.Add(new RdVisualViewModel(this, reference));
                }
            }

            _renderService = ServiceManager.Instance.GetService<IRenderService>();

            // _scale starts at 0, so setting 1.0 goes through the tolerance check and raises the
            // Scale notification.
            Scale = 1.0;
            Results = new Alsaren.Modules.MeasureModule.View.ResultWindowVM(ServiceManager.Instance.GetService<Alsaren.Modules.MeasureModule.IMeasureService>());
        }

        private void OnChangeSizeCommand(object obj)
        {
        }
        void OnScanImageSizeChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(() => Width);
            RaisePropertyChanged(() => Height);
            RaisePropertyChanged(() => TotalHeight);
        }

        protected override void OnIsActiveChanged()
        {
            // The auxiliary line layer is shared through the render service, so only the active
            // displayer points it at its scan image.
            AuxiliaryLineLayer auxiliaryLineLayer = _renderService.AuxiliaryLineLayer;
            if (IsActive)
            {
                _scanImage.Active = true;
                auxiliaryLineLayer.ScanImage = _scanImage;
                auxiliaryLineLayer.EnabledChanged += OnAuxiliaryLineLayerEnabledChanged;
                _scanImage.AdornerCollectionChanged += OnAdornerCollectionChanged;
                _scanImage.SizeChanged += OnScanImageSizeChanged;
                // Run the handlers once by hand so the current size, layer state and adorners are
                // picked up without waiting for the first event.
                OnScanImageSizeChanged(null, EventArgs.Empty);
                OnAuxiliaryLineLayerEnabledChanged(auxiliaryLineLayer, EventArgs.Empty);
                // Replays the scan image's current adorners through the change handler so view
                // models exist for adorners added before subscribing.
                OnAdornerCollectionChanged(_scanImage, new CollectionChangedArgs<IAdorner>(null, _scanImage.Adorners));
            }
            else
            {
                // The layer handler is removed before Enabled is set to false below; otherwise
                // OnAuxiliaryLineLayerEnabledChanged would turn the layer straight back on.
                auxiliaryLineLayer.EnabledChanged -= OnAuxiliaryLineLayerEnabledChanged;
                _scanImage.AdornerCollectionChanged -= OnAdornerCollectionChanged;
                _scanImage.SizeChanged -= OnScanImageSizeChanged;
                _scanImage.Active = false;

                auxiliaryLineLayer.Enabled = false;
                _adorners.Clear();
            }

            // Visual areas are shown only while this displayer is active.
            foreach (var item in Visuals)
            {
                foreach (VisualAreaViewModel visualAreaViewModel in item.VisualAreas)
                {
                    visualAreaViewModel.IsVisible = IsActive;
                }
            }
        }
        /// <summary>
        /// While subscribed, the layer cannot stay disabled: any switch to off is reversed at once.
        /// </summary>
        void OnAuxiliaryLineLayerEnabledChanged(object sender, EventArgs e)
        {
            AuxiliaryLineLayer auxiliaryLineLayer = (AuxiliaryLineLayer)sender;
            if (!auxiliaryLineLayer.Enabled)
            {
                auxiliaryLineLayer.Enabled = true;
            }
        }
        /// <summary>
        /// async void, so callers cannot await it; any exception, including one from the awaited QC
        /// handler, ends in the catch and is only logged.
        /// </summary>
        public async void LoadDataByChannel(IDisplayChannel displayChannel, int startframeIndex, int endFrameIndex, bool active)
        {
            try
            {
                StartFrameIndex = startframeIndex;
                EndFrameIndex = endFrameIndex;
                // Activated before loading; the finally block turns this back off when active is
                // false.
                _scanImage.Active = true;
                var imageBytes = displayChannel.GetImageData(startframeIndex);

                if (imageBytes == null)
                {
                    return;
                }

                // The QC handler is awaited before the bytes are decoded, so binding happens only
                // after it completes.
                await AppManager.Instance.GetManager<IExamDataManager>().ExamDataManager_OnSubmitQCHandler(this, null);
                AlsarenImage image = AlsarenImage.FromBytes(imageBytes);

                MainDispatcherInvoke(() =>
                {
                    int index = 0;

                    // The i-th decoded visual goes to CurrentVisuals keyed by (ReferenceAreaEnum)i
                    // and to _visuals[i], so image order decides which area gets which visual.
                    foreach (AlsarenVisual visual in image.Visuals)
                    {
                        LorvizoReplayVisual rdVisual = (LorvizoReplayVisual)_scanImage.CurrentVisuals[(ReferenceAreaEnum)index];
                        rdVisual.SetRecord(displayChannel, startframeIndex, endFrameIndex, visual);
                        RdVisualViewModel visualViewModel = (RdVisualViewModel)_visuals[index];
                        visualViewModel.UpdateRdVisual(rdVisual);
                        foreach (VisualAreaViewModel visualAreaViewModel in _visuals[index].VisualAreas)
                        {
                            // Visibility here follows the active argument, not IsActive.
                            visualAreaViewModel.IsVisible = active;
                        }
                        index++;
                    }
                    RaisePropertyChanged(() => HasVisual);
                    OnScanImageSizeChanged(null, EventArgs.Empty);
                });
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("ImageDisplayer load data exception: {0}", e));

            }
            finally
            {
                // Runs on every path, including the early return for null bytes and after an
                // exception. With active false, the scan image is deactivated and HasVisual is
                // raised again.
                if (!active)
                {
                    MainDispatcherInvoke(() => { _scanImage.Active = false; RaisePropertyChanged(() => HasVisual); });
                }
            }
        }
        /// <summary>
        /// Reload that reuses the StartFrameIndex and EndFrameIndex stored by the other overload or
        /// by WaitingForImageAchieved. Unlike that overload, it skips the QC step, binds through
        /// UpdateVisual and takes visibility from IsActive.
        /// </summary>
        public void LoadDataByChannel(IDisplayChannel displayChannel)
        {
            try
            {
                _scanImage.Active = true;
                var imageBytes = displayChannel.GetImageData(StartFrameIndex);

                if (imageBytes == null)
                {
                    return;
                }

                AlsarenImage image = AlsarenImage.FromBytes(imageBytes);

                MainDispatcherInvoke(() =>
                {
                    int index = 0;

                    foreach (AlsarenVisual visual in image.Visuals)
                    {
                        LorvizoReplayVisual rdVisual = (LorvizoReplayVisual)_scanImage.CurrentVisuals[(ReferenceAreaEnum)index];
                        rdVisual.SetRecord(displayChannel, StartFrameIndex, EndFrameIndex, visual);
                        // index is advanced here, so the next decoded visual binds to the next
                        // view model.
                        VisualViewModel visualViewModel = _visuals[index++];
                        visualViewModel.UpdateVisual(rdVisual);
                        foreach (VisualAreaViewModel visualAreaViewModel in visualViewModel.VisualAreas)
                        {
                            visualAreaViewModel.IsVisible = IsActive;
                        }
                    }

                    RaisePropertyChanged(() => HasVisual);
                    OnScanImageSizeChanged(null, EventArgs.Empty);
                });
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("ImageDisplayer load data exception: {0}", e));
            }
            finally
            {
                if (!IsActive)
                {
                    MainDispatcherInvoke(() => { _scanImage.Active = false; });
                }
            }
        }

        /// <summary>
        /// Runs the action inline when already on the main dispatcher thread, otherwise with a
        /// synchronous Invoke, so the caller waits until the action has finished either way.
        /// </summary>
        void MainDispatcherInvoke(Action action)
        {
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                ServiceManager.MainDispatcher.Invoke(action);
            }
        }
        private void OnAdornerCollectionChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            // Each removed adorner's view model is deactivated before it is dropped; when none
            // matches, Remove gets null and the collection stays unchanged.
            foreach (var removedItem in e.RemovedItems)
            {
                IAdornerViewModel viewModle = _adorners.FirstOrDefault(x => x.Adorner == removedItem);
                if (viewModle != null)
                {
                    viewModle.IsActive = false;
                }
                _adorners.Remove(viewModle);
            }

            foreach (var addedItem in e.AddedItems)
            {
                // An existing view model for the same adorner is deactivated and removed first, so
                // a repeated add replaces it rather than duplicating it.
                IAdornerViewModel viewModle = _adorners.FirstOrDefault(x => x.Adorner == addedItem);
                if (viewModle != null)
                {
                    viewModle.IsActive = false;
                }
                _adorners.Remove(viewModle);

                // The factory result is cast with as, so both a null result and a result that is
                // not an IAdornerViewModel end up in the logged skip below.
                IAdornerViewModel newViewModel = _renderService.AdornerFactory.CreatScanImageAdornerViewModel(addedItem, _scanImage) as IAdornerViewModel;
                if (newViewModel == null)
                {
                    Logger.WriteLineError(string.Format("Failed create view model for adoner:{0}", addedItem.GetType()));
                    continue;
                }
                newViewModel.IsActive = true;
                if (newViewModel is AuxiliaryLineViewModel)
                {
                    newViewModel.IsActive = true;
                }
                _adorners.Add(newViewModel);
            }
        }
        /// <summary>
        /// Clears the stored frame range, so a later parameterless reload reads frame 0 unless a
        /// new range is set. Playback is paused before the visuals are unbound on the main
        /// dispatcher.
        /// </summary>
        public void Close()
        {
            StartFrameIndex = 0;
            EndFrameIndex = 0;
            if (_scanImage.ActiveVisual != null)
            {
                _scanImage.ActiveVisual.CinePlayer.Pause();
            }

            MainDispatcherInvoke(() =>
            {
                foreach (VisualViewModel visual in Visuals)
                {
                    visual.UpdateVisual(null);
                }
                RaisePropertyChanged(() => HasVisual);
            });
        }

        /// <summary>
        /// Reloads the frame at StartFrameIndex and rebinds only the active replay visual, chosen
        /// by its area indicator; other areas are left as they are.
        /// </summary>
        public void ResetCurrentFrame(IDisplayChannel displayChannel)
        {
            // A null channel, a non-replay active visual or empty image bytes leave the current
            // visual untouched.
            if (displayChannel == null)
            {
                return;
            }

            LorvizoReplayVisual rdVisual = _scanImage.ActiveVisual as LorvizoReplayVisual;
            if (rdVisual == null)
            {
                return;
            }

            var imageBytes = displayChannel.GetImageData(StartFrameIndex);
            if (imageBytes == null || imageBytes.Length == 0)
            {
                return;
            }

            AlsarenImage image = AlsarenImage.FromBytes(imageBytes);
            // An area outside A to D keeps indicator 0, and FirstOrDefault returns null when
            // no visual carries that indicator. In that case SetRecord receives null.
            AlsarenVisualIndicator indicator = 0;
            switch (rdVisual.AreaIndicator)
            {
                case ReferenceAreaEnum.A:
                    indicator = AlsarenVisualIndicator.A; break;
                case ReferenceAreaEnum.B:
                    indicator = AlsarenVisualIndicator.B; break;
                case ReferenceAreaEnum.C:
                    indicator = AlsarenVisualIndicator.C; break;
                case ReferenceAreaEnum.D:
                    indicator = AlsarenVisualIndicator.D; break;
                default:
                    break;
            }
            AlsarenVisual visual = image.Visuals.FirstOrDefault(x => x.Indicator == indicator);

            rdVisual.SetRecord(displayChannel, StartFrameIndex, EndFrameIndex, visual);
        }

        /// <summary>
        /// Only stores the range; nothing is loaded until a later LoadDataByChannel or
        /// ResetCurrentFrame reads it.
        /// </summary>
        public void WaitingForImageAchieved(int startframeIndex, int endFrameIndex)
        {
            StartFrameIndex = startframeIndex;
            EndFrameIndex = endFrameIndex;
        }

        /// <summary>
        /// A null result or image raises AIRecetangleChanged with null arguments. Otherwise
        /// listeners get the image size, the result and the length per pixel, which defaults to 1.
        /// </summary>
        public void DrawAIRectangle(AIDiagResultInfo aiResut, AlsarenImage image, double lengthPerPixel = 1)
        {
            if (aiResut == null || image == null)
            {
                AIRecetangleChanged?.Invoke(this, null);
                return;
            }
            AIRecetangleChanged?.Invoke(this, new DrawAIRectangleInfo()
            {
                ImageWidth = image.Width,
                ImageHeight = image.Height,
                AIDiagResultInfo = aiResut,
                LengthPerPixel = lengthPerPixel
            });
        }

        /// <summary>
        /// Carries no data; listeners read whatever they need from the sender.
        /// </summary>
        public void ChangeOutLine()
        {
            AIOutLineChanged?.Invoke(this, EventArgs.Empty);
        }

    }
}
