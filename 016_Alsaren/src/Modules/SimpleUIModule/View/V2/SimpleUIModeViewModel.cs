/*
 * Supplies simplified-UI mode view models: providers for replay modes (AVI, DICOM, image) and live
 * modes (M, tissue, Doppler, flow, EI) each build, initialize and cache one view model on first
 * request, and Match picks the mode it serves by type or name. The AVI, DICOM and Doppler view
 * models each own a ProbesPanelViewModel that listens to the shared probe-application view model.
 * A pre-connect event opens a state-changed breaker on the owner, and the connect event disposes
 * it. While the owner's breaker level is above zero, visibility changes still update IsEnabled and
 * IsVisible but leave panel State and NormalView alone. Selecting an application forces one state
 * refresh regardless of the level. The panel also syncs UI application lists when a category is
 * refreshed, and saves the selected application's parameters after disk, probe and confirmation
 * checks.
 */
using System;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Avi.Replay.Modes;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Dicom.Replay.Modes;
using Alsaren.Models.Dicom.ReplayV1.Modes;
using Alsaren.Models.Img.Replay.Modes;
using Alsaren.Models.SpecificImpl.Modes;
using Alsaren.Modules.ProbApplicationModule.View;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Mode.Interfaces.ProbeAndApplications;

namespace Alsaren.Modules.SimpleUIModule.View.V2
{
   /// <summary>
   /// Provider for AVI replay; like every provider here it holds one lazily created view model that
   /// shares the injected probe-application view model.
   /// </summary>
   public class SimpleUIAviViewModelProvider:ISpecialModeViewModelProvider
   {
      private readonly SimpleUIProbeApplicationViewModel _probeApplication; 
      
      private SimpleUIAviViewModel _viewModel;
      public SimpleUIAviViewModelProvider(SimpleUIProbeApplicationViewModel probeApplication)
      {
         _probeApplication = probeApplication;
      }

      #region IModeViewModelProvider

      /// <summary>
      /// The first call creates the view model and runs InitializeViewModels once; later calls
      /// return that same instance and ignore the parent passed in.
      /// </summary>
      public ModeViewModelBase GetModeViewModel(ModesContainer parent)
      {
         if (_viewModel == null)
         {
            _viewModel = new SimpleUIAviViewModel(parent, _probeApplication);
            _viewModel.InitializeViewModels();
         }
         return _viewModel;
      }

      public bool Match(IMode mode)
      {
         return mode is IAvi;
      }

      #endregion
   }
   public class SimpleUIDicomViewModelProvider : ISpecialModeViewModelProvider
   {
      private readonly SimpleUIProbeApplicationViewModel _probeApplication; 
      
      private SimpleUIDicomViewModel _viewModel;
      public SimpleUIDicomViewModelProvider(SimpleUIProbeApplicationViewModel probeApplication)
      {
         _probeApplication = probeApplication;
      }

      #region IModeViewModelProvider

      public ModeViewModelBase GetModeViewModel(ModesContainer parent)
      {
         if (_viewModel == null)
         {
            _viewModel = new SimpleUIDicomViewModel(parent, _probeApplication);
            _viewModel.InitializeViewModels();
         }
         return _viewModel;
      }

      /// <summary>
      /// Accepts both DICOM replay interfaces, so modes from either replay model namespace map to
      /// the same DICOM view model.
      /// </summary>
      public bool Match(IMode mode) { return mode is IDicom || mode is IDicomMode; }

      #endregion
   }
   public class SimpleUIImgViewModelProvider : ISpecialModeViewModelProvider
   {
      private readonly SimpleUIProbeApplicationViewModel _probeApplication;

      private SimpleUIImgViewModel _viewModel;
      public SimpleUIImgViewModelProvider(SimpleUIProbeApplicationViewModel probeApplication)
      {
         _probeApplication = probeApplication;
      }

      #region IModeViewModelProvider

      public ModeViewModelBase GetModeViewModel(ModesContainer parent)
      {
         if (_viewModel == null)
         {
            _viewModel = new SimpleUIImgViewModel(parent, _probeApplication);
            _viewModel.InitializeViewModels();
         }
         return _viewModel;
      }

      public bool Match(IMode mode)
      {
         return mode is IImg;
      }

      #endregion
   }
   public class SimpleUIMModeViewModelProvider : IModeViewModelProvider
   {
      private readonly SimpleUIProbeApplicationViewModel _probeApplication; 
      
      private SimpleUIMModeViewModel _viewModel;
      public SimpleUIMModeViewModelProvider(SimpleUIProbeApplicationViewModel probeApplication)
      {
         _probeApplication = probeApplication;
      }

      #region IModeViewModelProvider

      public ModeViewModelBase GetModeViewModel(ModesContainer parent)
      {
         if (_viewModel == null)
         {
            _viewModel = new SimpleUIMModeViewModel(parent, _probeApplication);
            _viewModel.InitializeViewModels();
         }
         return _viewModel;
      }

      public bool Match(IMode mode)
      {
         return mode is MMode;
      }

      #endregion
   }
   public class SimpleUITissueViewModelProvider:IModeViewModelProvider
   {
      private readonly SimpleUIProbeApplicationViewModel _probeApplication; 
      
      private SimpleUITissueViewModel _viewModel;
      public SimpleUITissueViewModelProvider(SimpleUIProbeApplicationViewModel probeApplication)
      {
         _probeApplication = probeApplication;
      }

      #region IModeViewModelProvider

      public ModeViewModelBase GetModeViewModel(ModesContainer parent)
      {
         if (_viewModel == null)
         {
            _viewModel = new SimpleUITissueViewModel(parent, _probeApplication);
            _viewModel.InitializeViewModels();
         }
         return _viewModel;
      }

      /// <summary>
      /// Tissue modes that also implement ICBI are excluded, so this provider does not claim them.
      /// </summary>
      public bool Match(IMode mode)
      {
         return mode is TissueMode && !(mode is ICBI);
      }

      #endregion
   }
   public class SimpleUIDopplerViewModelProvider : IModeViewModelProvider
   {
      private readonly SimpleUIProbeApplicationViewModel _probeApplication; 
      
      private SimpleUIDopplerViewModel _viewModel;
      public SimpleUIDopplerViewModelProvider(SimpleUIProbeApplicationViewModel probeApplication)
      {
         _probeApplication = probeApplication;
      }

      #region IModeViewModelProvider

      public ModeViewModelBase GetModeViewModel(ModesContainer parent)
      {
         if (_viewModel == null)
         {
            _viewModel = new SimpleUIDopplerViewModel(parent, _probeApplication);
            _viewModel.InitializeViewModels();
         }
         return _viewModel;
      }

      public bool Match(IMode mode)
      {
         return mode is DopplerMode;
      }

      #endregion
   }
   public class SimpleUIFlowViewModelProvider:IModeViewModelProvider
   {
      private readonly SimpleUIProbeApplicationViewModel _probeApplication; 
      
      private SimpleUIFlowViewModel _viewModel;
      public SimpleUIFlowViewModelProvider(SimpleUIProbeApplicationViewModel probeApplication)
      {
         _probeApplication = probeApplication;
      }
      #region IModeViewModelProvider

      public ModeViewModelBase GetModeViewModel(ModesContainer parent)
      {
         if (_viewModel == null)
         {
            _viewModel = new SimpleUIFlowViewModel(parent, _probeApplication);
            _viewModel.InitializeViewModels();
         }
         return _viewModel;
      }

      /// <summary>
      /// EIMode and TherapyIMode derive from FlowMode but are excluded here, so this provider does
      /// not claim them.
      /// </summary>
      public bool Match(IMode mode)
      {
         return mode is FlowMode && !(mode is EIMode) && !(mode is TherapyIMode);
      }

      #endregion
   }

   public class SimpleUIEIViewModelProvider : IModeViewModelProvider
   {
      private readonly SimpleUIProbeApplicationViewModel _probeApplication;

      private SimpleUIEIViewModel _viewModel;
      public SimpleUIEIViewModelProvider(SimpleUIProbeApplicationViewModel probeApplication)
      {
         _probeApplication = probeApplication;
      }

      #region IModeViewModelProvider

      public ModeViewModelBase GetModeViewModel(ModesContainer parent)
      {
         if (_viewModel == null)
         {
            _viewModel = new SimpleUIEIViewModel(parent, _probeApplication);
            _viewModel.InitializeViewModels();
         }
         return _viewModel;
      }

      /// <summary>
      /// Matches by mode name rather than type; a null mode returns false instead of throwing.
      /// </summary>
      public bool Match(Alsaren.Models.Base.Modes.IMode mode)
      {
         return mode != null && mode.Name == N.EI;
      }

      #endregion
   }

   /// <summary>
   /// Panel 里面的 二阶段专用 Probe Application.
   /// 目前主要处理切换 Probe 的操作.
   /// </summary>
   public class ProbesPanelViewModel : ViewModel
   {
      #region 公开属性和命令

      /// <summary>
      /// 底层 Probe Application 视图模型
      /// </summary>
      public ProbeApplicationViewModel ProbeApplication
      {
         // Exposes the injected SimpleUIProbeApplicationViewModel under its base type.
         get { return _probeApplication; }
      }

      /// <summary>
      /// 当前选中的 Application
      /// </summary>
      private ApplicationViewModel SelectedApplication
      {
         get
         {
            // Null when no slot is selected, so callers must check before reading ApplicationInfo.
            if (ProbeApplication.SelectedSlot != null)
               return ProbeApplication.SelectedSlot.SelectedApplication;
            return null;
         }
      }

      /// <summary>
      /// 保存当前用户设置
      /// </summary>
      public ButtonCommand Save { get; private set; }

      #endregion

      #region Fields
      /// <summary>
      /// 这个值不为空表示在切换 Probe
      /// </summary>
      private IDisposable _breaker;
      /// <summary>
      /// 拥有者 View Model
      /// </summary>
      private readonly ModeViewModelBase _owner;

      /// <summary>
      /// Probe Application ViewModel
      /// </summary>
      private readonly SimpleUIProbeApplicationViewModel _probeApplication;
      #endregion

      #region Constructor

      /// <summary>
      /// The owner is cast to IStateChangedBreaker in the event handlers, so it must implement that
      /// interface; every owner shown here does.
      /// </summary>
      public ProbesPanelViewModel(ModeViewModelBase owner, SimpleUIProbeApplicationViewModel probeApplication)
      {
         _owner = owner;
         
         Save = new ButtonCommand("SavePreset", OnSave)
         {
            Icon = IconEnum.Save,
         };

         _probeApplication = probeApplication;
         // Pre-connect and connect events bracket a probe switch: the first opens a breaker and
         // the second closes it, so the owner's panel state freezes during the switch.
         _probeApplication.PreConnectedProbeApplicationChanged += OnPreConnectedProbeApplicationChanged;
         _probeApplication.ConnectedProbeApplicationChanged += OnConnectedProbeApplicationChanged;
         // ApplicationsRefreshed is subscribed through the class name, not through an instance,
         // and no handler here unsubscribes from it or from the events above.
         _probeApplication.SelectApplicationExecuted += OnSelectApplicationExecuted;

         // 监听当前用户设置下最新的 Application 定义.
         ApplicationCategoryViewModel.ApplicationsRefreshed +=  CategoryApplicationsRefreshed;
      }

      #endregion

      #region 私有成员

      /// <summary>
      /// Walks every probe slot and every UI category whose Id matches the refreshed category, then
      /// updates each UI application from the refreshed definitions or removes it.
      /// </summary>
      private void CategoryApplicationsRefreshed(object sender, ApplicationsRefreshedEventArgs e)
      {
         var categoryInfo = e.CategoryInfo;

         var viewSlots = _probeApplication.ProbeSlots;
         foreach (var viewSlot in viewSlots)
         {
            var uiCategories = viewSlot.ApplicationCategories;
            foreach (var uiCategory in uiCategories)
            {
               if (uiCategory.CategoryInfo.Id == categoryInfo.Id)
               {
                  var uiApps = uiCategory.Applications;
                  var functionApps = categoryInfo.Applications;
                  // Iterates over a ToList copy because uiApps.Remove below changes the collection
                  // during the loop.
                  foreach (var application in uiApps.ToList())
                  {
                     // Matched by application Id; applications that exist only in the refreshed
                     // info are not added to the UI list here.
                     var functionApp = functionApps.FirstOrDefault(x => x.Id == application.ApplicationInfo.Id);
                     // 找到新的了.
                     if (functionApp != null)
                     {
                        application.SyncApplicationToUI(functionApp);                        
                     }
                        // 没找到, 去掉即可
                     else
                     {
                        uiApps.Remove(application);
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// 保存所有参数
      /// </summary>
      /// <param name="arg"></param>
      private void OnSave(object arg)
      {
         // Saving is skipped without feedback when the disk check fails.
         if (IsDiskAvailable())
         {
            SaveParameters();
         }
      }

      /// <summary>
      /// Is disk available
      /// </summary>
      /// <returns></returns>
      private bool IsDiskAvailable()
      {
         var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
         // Returns false when no IDeviceManager service is registered, so a missing service also
         // blocks saving.
         return deviceManager != null && !deviceManager.IsDiskFull(ServiceManager.UserDefinedPath, true);
      }
      /// <summary>
      /// 保存所有参数
      /// </summary>
      private void SaveParameters()
      {
         // 保存

         if (SelectedApplication != null && SelectedApplication.ApplicationInfo != null)
         {
            // The probe consistency check runs only when a probe manager is available; without
            // one, saving goes straight to the confirmation dialog.
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (probeManager != null)
            {
               var probe = probeManager.ScanImage.LiveVisual.Probe;
               // SelectedSlot is non-null here because SelectedApplication returned non-null only
               // through it.
               var selectedProbeSlot = ProbeApplication.SelectedSlot.ProbeSlot;
               if (selectedProbeSlot != null && probe != null)
               {
                  // Refuses to save when the selected slot's probe differs from the live visual's
                  // probe, so presets are not stored under the wrong probe.
                  if (selectedProbeSlot.ProbeName != probe.Name)
                  {
                     Logger.WriteLineInfo("Not execute saving preset. Selected Probe and LiveVisual Probe not match.");
                     return;
                  }
               }
            }
            // Without a message box service nothing is saved, because confirmation is mandatory.
            var service = ServiceManager.Instance.GetService<IMessageBoxService>();
            if (service != null)
            {
               var caption = TranslateHelper.Translate("Warning");
               var text = TranslateHelper.Translate("ConfirmSave");
               var result = service.ShowMessageBox(caption, text, MessageBoxButtonEnum.OkCancel, true);

               // Any result other than Ok, including a closed dialog, cancels the save.
               if (result != MessageBoxResultExtend.Ok)
                  return;

               var application = SelectedApplication.ApplicationInfo;
               var setter = ServiceManager.Instance.GetService<IParametersService>();
               // The context carries both the application's Id and its OriginalId.
               var parameterContext = new ParamsApplicationContext(application.Id, application.OriginalId);
               setter.SaveApplicationParameters(parameterContext);
            }
         }
      }

      #endregion

      #region Event handlers

      private void OnPreConnectedProbeApplicationChanged(object sender, EventArgs eventArgs)
      {
         if (_owner != null)
         {
            // Stores the breaker so the connect event can release it; the owner's level stays
            // raised until then.
            _breaker = ((IStateChangedBreaker)_owner).CreateStateChangedBreaker();
         }
      }
      private void OnConnectedProbeApplicationChanged(object sender, EventArgs e)
      {
         // Disposing once and clearing the field keeps a repeated connect event from lowering the
         // level twice.
         if (_breaker != null)
         {
            _breaker.Dispose();
            _breaker = null;
         }
      }

      /// <summary>
      /// 处理 Select Application Command 执行过后的消息
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      /// 
      private void OnSelectApplicationExecuted(object sender, EventArgs e)
      {
         // Forces a state recompute even during a probe switch, then refreshes the controls from
         // that new state.
         if (_owner != null)
         {
            ((IStateChangedBreaker)_owner).ForceChangeState();
            _owner.UpdateControlState();            
         }
      }

      #endregion
   }

   #region 二阶段专门使用的 ModeViewModel
   // 没办法, ModeViewModel 还存在第二阶段的模态 ModeViewModel 中, 所以只能通过这种方式将特定的功能模拟出来了.

   public class SimpleUIAviViewModel : ModeViewModelBase, IStateChangedBreaker, IProbeAppControlHost
   {
      public ProbesPanelViewModel ProbesPanel { get; private set; }

      /// <summary>
      /// The description is fixed to "AVI", and the constructor calls OnDescriptionChanged once to
      /// publish it.
      /// </summary>
      public SimpleUIAviViewModel(ModesContainer rootViewModel, SimpleUIProbeApplicationViewModel probeApplication)
         : base(rootViewModel, "AVI")
      {
         LiveView = PanelViewModeEnum.LiveD;
         ProbesPanel = new ProbesPanelViewModel(this, probeApplication);

         OnDescriptionChanged();
      }
      /// <summary>
      /// Resets Description to "AVI" whenever it differs and otherwise only raises the change
      /// notification, so the shown label stays "AVI".
      /// </summary>
      protected override void OnDescriptionChanged()
      {
         if (Description != "AVI")
         {
            Description = "AVI";
         }
         else
         {
            RaisePropertyChanged(() => Description);
         }
      }

      /// <summary>
      /// Returns an empty list, so no parameter view models are preloaded for this mode.
      /// </summary>
      protected override System.Collections.Generic.IList<NamedViewModelBase> PreLoadParameters()
      {
         return new System.Collections.Generic.List<NamedViewModelBase>();
      }
      #region IStateChangedBreaker

      public int StateChangedBreakerLevel { get; set; }

      #endregion

      /// <summary>
      /// Fills exactly six empty bottom-key slots, so the bar keeps its width but shows no
      /// controls.
      /// </summary>
      public override void UpdateBottomKeys()
      {
         BottomKeys.Clear();
         for (int i = 0; i < 6; i++)
         {
            BottomKeys.Add(null);
         }
      }
      #region 更新模式状态

      /// <summary>
      /// 更新模态的状态
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      protected override void OnModeVisibleChanged(object sender, EventArgs e)
      {
         // IsEnabled and IsVisible follow Mode.Visible even while a breaker is active; only State
         // and NormalView wait for level zero.
         if (Mode != null)
         {
            IsEnabled = Mode.Visible;
            IsVisible = IsEnabled;

            if (StateChangedBreakerLevel == 0)
            {
               if (IsVisible)
               {
                  // Visible and frozen gives FreezeDW with Freezed; visible and live gives LiveD
                  // with Live; hidden gives Hidden and leaves NormalView as it was.
                  if (Mode.Visual.IsFreezed)
                  {
                     NormalView = PanelViewModeEnum.FreezeDW;
                     State = ModePanelStates.Freezed;
                  }
                  else
                  {
                     NormalView = PanelViewModeEnum.LiveD;
                     State = ModePanelStates.Live;
                  }
               }
               else
               {
                  State = ModePanelStates.Hidden;
               }
            }
         }
      }

      #endregion

      #region IStateChangedBreaker

      /// <summary>
      /// Each call returns a new guard that raises this view model's level by one until it is
      /// disposed.
      /// </summary>
      public IDisposable CreateStateChangedBreaker()
      {
         return new SimpleUIModeViewModelStateChangedBreaker(this);
      }

      /// <summary>
      /// Temporarily sets the level to zero so OnModeVisibleChanged applies its state rules; for
      /// example, level 1 during a probe switch becomes 0 for the call and is restored to 1.
      /// </summary>
      public void ForceChangeState()
      {
         int level = StateChangedBreakerLevel;
         StateChangedBreakerLevel = 0;
         try
         {
            OnModeVisibleChanged(Mode, EventArgs.Empty);
         }
         finally
         {
            // Restored in finally, so an exception in the handler cannot leave the breaker
            // disabled.
            StateChangedBreakerLevel = level;
         }
      }

      #endregion
   }

   #endregion
   public class SimpleUIDicomViewModel : ModeViewModelBase, IStateChangedBreaker, IProbeAppControlHost
   {
      public ProbesPanelViewModel ProbesPanel { get; private set; }

      /// <summary>
      /// Same structure as the AVI view model, with the description fixed to "DICOM".
      /// </summary>
      public SimpleUIDicomViewModel(ModesContainer rootViewModel, SimpleUIProbeApplicationViewModel probeApplication)
         : base(rootViewModel, "DICOM")
      {
         LiveView = PanelViewModeEnum.LiveD;
         ProbesPanel = new ProbesPanelViewModel(this, probeApplication);

         OnDescriptionChanged();
      }
      protected override void OnDescriptionChanged()
      {
         if (Description != "DICOM")
         {
            Description = "DICOM";
         }
         else
         {
            RaisePropertyChanged(() => Description);
         }
      }

      protected override System.Collections.Generic.IList<NamedViewModelBase> PreLoadParameters()
      {
         return new System.Collections.Generic.List<NamedViewModelBase>();
      }
      #region IStateChangedBreaker

      public int StateChangedBreakerLevel { get; set; }

      #endregion

      public override void UpdateBottomKeys()
      {
         BottomKeys.Clear();


         // Bottom keys are the parent visual's image replay commands, in their existing order and
         // count.
         foreach (NamedViewModelBase command in Parent.Visual.ImageRePlayCommands)
         {
            BottomKeys.Add(command);
         }
      }

      #region 更新模式状态

      /// <summary>
      /// 更新模态的状态
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      protected override void OnModeVisibleChanged(object sender, EventArgs e)
      {
         // Same rules as the AVI view model: visibility always follows the mode, while State and
         // NormalView change only at breaker level zero.
         if (Mode != null)
         {
            IsEnabled = Mode.Visible;
            IsVisible = IsEnabled;

            if (StateChangedBreakerLevel == 0)
            {
               if (IsVisible)
               {
                  if (Mode.Visual.IsFreezed)
                  {
                     NormalView = PanelViewModeEnum.FreezeDW;
                     State = ModePanelStates.Freezed;
                  }
                  else
                  {
                     NormalView = PanelViewModeEnum.LiveD;
                     State = ModePanelStates.Live;
                  }
               }
               else
               {
                  State = ModePanelStates.Hidden;
               }
            }
         }
      }

      #endregion

      #region IStateChangedBreaker

      public IDisposable CreateStateChangedBreaker()
      {
         return new SimpleUIModeViewModelStateChangedBreaker(this);
      }

      /// <summary>
      /// Same level save, reset and restore sequence as the AVI view model.
      /// </summary>
      public void ForceChangeState()
      {
         int level = StateChangedBreakerLevel;
         StateChangedBreakerLevel = 0;
         try
         {
            OnModeVisibleChanged(Mode, EventArgs.Empty);
         }
         finally
         {
            StateChangedBreakerLevel = level;
         }
      }

      #endregion
   }

   /// <summary>
   /// Doppler view model that also follows the live visual's freeze state and rebuilds bottom keys
   /// to match the current NormalView.
   /// </summary>
   public class SimpleUIDopplerViewModel : DopplerViewModel, IStateChangedBreaker, IProbeAppControlHost
   {
      private ILiveVisual _liveVisual;

      public ProbesPanelViewModel ProbesPanel { get; private set; }

      /// <summary>
      /// Forwards the probes panel's save-preset command so the Doppler view can bind it directly.
      /// </summary>
      public ButtonCommand Save { get { return ProbesPanel.Save; } }

      public SimpleUIDopplerViewModel(ModesContainer rootViewModel, SimpleUIProbeApplicationViewModel probeApplication)
         : base(rootViewModel)
      {
         LiveView = PanelViewModeEnum.LiveD;
         ProbesPanel = new ProbesPanelViewModel(this, probeApplication);
      }
      #region IStateChangedBreaker

      public int StateChangedBreakerLevel { get; set; }
      /// <summary>
      /// Subscribes to StateChanged only for the first live visual seen; later mode changes keep
      /// that first visual and add no new handler.
      /// </summary>
      protected override void OnModeChanged()
      {
         base.OnModeChanged();

         if (Mode != null && Mode.Visual is ILiveVisual)
         {
            if (_liveVisual == null)
            {
               _liveVisual = (ILiveVisual)Mode.Visual;
               _liveVisual.StateChanged += OnLiveVisualStateChanged;
            }
         }
      }
      #endregion

      #region 更新模式状态

      /// <summary>
      /// 更新模态的状态
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      protected override void OnModeVisibleChanged(object sender, EventArgs e)
      {
         if (Mode != null)
         {
            IsEnabled = Mode.Visible;
            IsVisible = IsEnabled;

            if (StateChangedBreakerLevel == 0)
            {
               if (IsVisible)
               {
                  if (Mode.Visual.IsFreezed)
                  {
                     NormalView = PanelViewModeEnum.FreezeDW;
                     State = ModePanelStates.Freezed;
                  }
                  else
                  {
                     NormalView = PanelViewModeEnum.LiveD;
                     State = ModePanelStates.Live;
                  }
               }
               else
               {
                  State = ModePanelStates.Hidden;
               }
            }
         }
      }

      private void OnLiveVisualStateChanged(object sender, EventArgs e)
      {
         // Ignored entirely while a breaker is active, including the control refresh at the end.
         if (StateChangedBreakerLevel == 0)
         {
            var state = _liveVisual.State;

            // Live and both tissue states count as live and use LiveView, which the constructor
            // sets to LiveD; panel changes apply only when the view is visible.
            if (state == VisualStates.Live || state == VisualStates.TissueFreeze || state == VisualStates.TissueUpdating)
            {
               if (IsVisible)
               {
                  NormalView = LiveView;
                  State = ModePanelStates.Live;
               }

            }
            else if (state == VisualStates.FreezedCine || state == VisualStates.FreezedSingle)
            {
               if (IsVisible)
               {
                  NormalView = PanelViewModeEnum.FreezeDW;
                  State = ModePanelStates.Freezed;
               }
            }
            // Runs for every state at level zero, including states that matched neither branch, so
            // the bottom keys follow whatever NormalView is now.
            UpdateControlState();
         }
      }
      #endregion

      /// <summary>
      /// AngleCorrect is made visible after the base update, then the bottom keys are rebuilt for
      /// the current NormalView.
      /// </summary>
      public override void UpdateControlState()
      {
         base.UpdateControlState();
         AngleCorrect.IsVisible = true;
         UpdateBottomKeys();
      }
      public override void UpdateBottomKeys()
      {
         BottomKeys.Clear();
         // Keys are collected in a local list and added to BottomKeys in one call after Clear.
         var keys = new System.Collections.Generic.List<NamedViewModelBase>();
         switch (NormalView)
         {
            // Layouts with the spectrum in a smaller view: three empty slots, then BaseLine, the
            // PWSteer function and SweepSpeed.
            case PanelViewModeEnum.LiveDW:
            case PanelViewModeEnum.FreezeDW:
               for (int i = 0; i < 3; ++i)
               {
                  keys.Add(null);
               }
               keys.Add(BaseLine);
               keys.Add(Parent.Funtions.TryGetFuntions("PWSteer"));
               keys.Add(SweepSpeed);
               break;
            // Full Doppler view: slots 1 and 3 stay empty and slot 2 is PRF; a PWMode that is not
            // a TDMode gives null, PRF, null, BaseLine, PWSteer, SampleVolume.
            case PanelViewModeEnum.LiveD:
            case PanelViewModeEnum.FreezeD:
               keys.Add(null);
               keys.Add(PRF);
               keys.Add(null);
               // TDMode gets two empty slots instead of BaseLine and steering.
               if (!(Mode is TDMode))
               {
                  keys.Add(BaseLine);
                  keys.Add(Parent.Funtions.TryGetFuntions("PWSteer"));
               }
               else
               {
                  keys.Add(null);
                  keys.Add(null);
               }

               // Only PWMode shows SampleVolume; other Doppler modes get an empty slot, keeping
               // six keys.
               if (Mode is PWMode)
               {
                  keys.Add(SampleVolume);
               }
               else
               {
                  keys.Add(null);
               }
               break;
            // FreezeDP fills all six slots with Doppler controls.
            case PanelViewModeEnum.FreezeDP:
               keys.Add(Frequency);
               keys.Add(PRF);
               keys.Add(WallFilter);
               keys.Add(BaseLine);
               keys.Add(Parent.Funtions.TryGetFuntions("PWSteer"));
               keys.Add(SampleVolume);
               break;
            // Any other NormalView leaves the bottom bar empty.
            default:
               break;
         }
         BottomKeys.AddRange(keys);
      }
      #region IStateChangedBreaker

      public IDisposable CreateStateChangedBreaker()
      {
         return new SimpleUIModeViewModelStateChangedBreaker(this);
      }

      /// <summary>
      /// Same level save, reset and restore sequence as the AVI view model.
      /// </summary>
      public void ForceChangeState()
      {
         int level = StateChangedBreakerLevel;
         StateChangedBreakerLevel = 0;
         try
         {
            OnModeVisibleChanged(Mode, EventArgs.Empty);
         }
         finally
         {
            StateChangedBreakerLevel = level;
         }
      }

      #endregion
   }
}
