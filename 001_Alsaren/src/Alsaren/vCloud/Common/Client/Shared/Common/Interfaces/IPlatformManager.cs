using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Platform services root: folders, helpers, dispatcher and app lifecycle for each OS.
    /// </summary>
    public interface IPlatformManager : IClientManager
    {
        /// <summary>
        /// Which OS this build runs on, used to branch on platform-specific behaviour.
        /// </summary>
        OSType OSType { get; }

        LoginSource LoginSource { get; }

        string ImageResourceFolder { get; }

        string VCloudFolder { get; }

        string RootFolderPath { get; }

        string TermsFolder { get; }

        string FontFolder { get; }

        string UserDefinedXmlTermsFolder { get; }

        /// <summary>
        /// Per-account folder, settable because it changes with the logged-in account.
        /// </summary>
        string AccountIdFolder { get; set; }

        string DefaultReportTemplatePath { get; set; }

        string DefaultReportTemplateFolder { get; set; }
        
        /// <summary>
        /// Setter only; turns screen brightness locking on or off.
        /// </summary>
        bool LockScreenBright { set; }

        /// <summary>
        /// Display scale factor applied to layout.
        /// </summary>
        float Scale { get; }

        /// <summary>
        /// Dispatcher that all UI-thread work should go through.
        /// </summary>
        IMainDispatcher MainDispatcher { get;  }

        /// <summary>
        /// Dictation: turns the microphone's speech into text.
        /// </summary>
        IInteligentAudioManager InteligentAudioManager { get; }

        IDbHelper DbHelper { get;  }
        
        IImageHelper ImageHelper { get;  }
        
        ISettingHelper SettingHelper { get;  }

        IUserSettingHelper UserCommonSettingHelper { get;  }

        IContactsHelper ContactsHelper { get; }

        IDialogHelper DialogHelper { get; }

        IKeyboardHelper KeyboardHelper { get; }

        IQrCodeImageCreator QrCodeImageCreator { get; }

        IPushHelper PushHelper { get; }

        ILivePlayManager LivePlayManager { get; }

        /// <summary>
        /// Sets up the shared services that the other members depend on.
        /// </summary>
        void InitializeCommon();

        /// <summary>
        /// Show splash window.
        /// </summary>
        void ShowSplashWindow();

        /// <summary>
        /// Loads the theme resources needed before the views are shown.
        /// </summary>
        void LoadThemesResources();

        /// <summary>
        /// Register PluginContorl creators.
        /// </summary>
        void RegisterPluginCreators();

        /// <summary>
        /// Register PageContorl creators.
        /// </summary>
        void RegisterPageCreators();

        /// <summary>
        /// Get system icon.
        /// </summary>
        byte[] GetSystemIcon(SystemIcon systemIcon);

        /// <summary>
        /// Get storage disk.
        /// </summary>
        IEnumerable<string> GetStorageDisk();

        /// <summary>
        /// Application shutdown.
        /// </summary>
        void ApplicationShutdown();

        /// <summary>
        /// Application move to background.
        /// </summary>
        void ApplicationMoveToBackground();

        /// <summary>
        /// Ends this client and starts it again.
        /// </summary>
        void ApplicationRestart();

        /// <summary>
        /// The cameras, microphones and speakers of this computer.
        /// </summary>
        global::vCloud.Windows.Utilities.IDeviceManager DeviceManager { get; }

        /// <summary>
        /// Whether this is the carotid build.
        /// </summary>
        bool IsCarotidOem { get; }
    }
}
