/*
 * Holds the touch panel's image-side view models: the display-mode view model, a list of parameter
 * entries and, after initialization, four cineloop replay controls. Initialize must run once with
 * an IProbeManager before the replay commands or the freeze flag are read, since both rely on the
 * scan image it stores.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Modules.Common.ViewModels;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;

namespace Alsaren.Modules.TouchPanelModule
{
    public class VisualViewModel : NotificationObject
    {
        #region Constructions

        public VisualViewModel()
        {
            _paras = new NamedList<NamedViewModelBase>();
            DisplayMode = new ImageDisplayModeViewModel();
        }

        #endregion

        #region Initialize

        public void Initialize(IProbeManager manager)
        {
            // _scanImage doubles as the initialized flag; a second call only logs an error and
            // changes nothing.
            if (_scanImage == null)
            {
                // A null manager on the first call throws and leaves the model uninitialized, so a
                // later call can still succeed.
                if (manager == null)
                {
                    throw new ArgumentNullException("manager",
                        string.Format("Can't initialize VisualViewModel from null reference IProbeManager!"));
                }
                {
                    _scanImage = manager.ScanImage;
                    // Each replay control is an UpDownViewModel whose adapter links it to cineloop
                    // start, end, speed or frame stepping. Its name, reused as its description, is
                    // its key in the list.
                    _imageRePlayCommands = new NamedList<NamedViewModelBase>
                    {
                        new
                            UpDownViewModel("StartImage")
                        {
                            Description = "StartImage",
                            Adapter = new CineloopStartAdapter()
                        },
                        new
                            UpDownViewModel("EndImage")
                        {
                            Description = "EndImage",
                            Adapter = new CineloopEndAdapter()
                        },
                        new
                            UpDownViewModel("Speed")
                        {
                            Description = "Speed",
                            Adapter = new CineloopSpeedAdapter()
                        },
                        new
                            UpDownViewModel("FrameByFrame")
                        {
                            Description = "FrameByFrame",
                            Adapter = new CineloopByFrameAdapter()
                        }
                    };
                    _scanImage.ActiveVisualChanged += OnActiveVisualChanged;

                    // Display mode is tied to the same scan image.
                    DisplayMode.Initialize(_scanImage);
                }
            }
            else
                Logger.WriteLineError("Can't initialize VisualViewModel twice!");
        }

        #endregion

        #region Properties

        public ImageDisplayModeViewModel DisplayMode { get; private set; }


        public INamedList<NamedViewModelBase> Paras
        {
            get { return _paras; }
        }

        /// <summary>
        /// Reads the live visual's freeze state on each access; before Initialize, _scanImage is
        /// null, so the flag can't be read yet.
        /// </summary>
        public bool LiveVisualFreezed { get { return _scanImage.LiveVisual.Freezed; } }

        public INamedList<NamedViewModelBase> ImageRePlayCommands
        {
            // Null until Initialize builds the list.
            get { return _imageRePlayCommands; }
        }

        #endregion

        #region Methods

        private void OnActiveVisualChanged(object sender, EventArgs e)
        {
        }

        #endregion

        #region Fields

        private IScanImage _scanImage;
        /// <summary>
        /// Created empty in the constructor; only the reference is read-only, not the list's
        /// contents.
        /// </summary>
        private readonly NamedList<NamedViewModelBase> _paras;
        private NamedList<NamedViewModelBase> _imageRePlayCommands;

        #endregion
    }
}
