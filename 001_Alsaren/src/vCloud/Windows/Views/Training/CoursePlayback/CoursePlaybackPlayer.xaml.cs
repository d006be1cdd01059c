/*
 * Hosts a Chromium browser inside a WindowsFormsHost to play course videos through an HTML player
 * page, and talks to that page through the JSBridge object it registers as "jsObj". Setting the
 * DataContext to one of three view model types builds the page URL with query options and creates
 * the browser. After that the page drives the control. It asks for the video address through
 * SetVideoUrl, which also grows the grid from a one-pixel cell to full size. It then reports
 * duration, play/pause and playback position, which raise VideoLoaded and VideoPlayStateChanged
 * and record views and completion for the VideoPlayerPageGuiPeiViewModel case. Dispose tears the
 * browser down once, guarded by _isClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CefSharp;
using CefSharp.WinForms;
using vCloud.Windows.Helpers;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using vCloud.Windows.Utilities;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using System.IO;
//using Alsaren.IUS.Common.Client.Extensions;
using System.Windows.Shell;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using MenuHandler = vCloud.Windows.Views.AgentSetting.MenuHandler;

namespace vCloud.Windows.Views.Training.CoursePlayback
{
    /// <summary>
    /// Interaction logic for CoursePlaybackPlayer.xaml
    /// </summary>
    public partial class CoursePlaybackPlayer
    {
        /// <summary>
        /// Static, so it is computed once per process and shared by every player; it is sent as the
        /// "t" query value, so each run requests the page under a different URL.
        /// </summary>
        private static string _htmlCacheTime = DateTime.Now.ToString("yyMMddHHmmssfff");

        /// <summary>
        /// Set by Dispose so that later Dispose calls do nothing.
        /// </summary>
        private bool _isClosed;

        private ChromiumWebBrowser _webBrowser;

        /// <summary>
        /// Only the field matching the current DataContext type is assigned in
        /// OnDataContextChanged; the others keep whatever value they had before.
        /// </summary>
        private VideoPlayerPageViewModel _dataContext;//继教视频播放ViewModel
        /// <summary>
        /// Public because JSBridge.setCurrentTime reads its UserId, _id and ifFinishedWatching
        /// directly.
        /// </summary>
        public VideoPlayerPageGuiPeiViewModel _dataContext2;//归培视频播放ViewModel
        private ChatPlayVideoViewModel _dataContext3;
        /// <summary>
        /// Holds the video address handed to the page in SetVideoUrl; LoadwebBrowser also uses it
        /// as the page address when the local player HTML file is absent.
        /// </summary>
        public static readonly DependencyProperty UrlProperty = DependencyProperty.Register("Url", typeof(string), typeof(CoursePlaybackPlayer), new PropertyMetadata(string.Empty));

        /// <summary>
        /// The argument is true for play and false for pause, as reported by the page through
        /// JSBridge.SetPlayed and SetPaused.
        /// </summary>
        public event EventHandler<bool> VideoPlayStateChanged;

        public event EventHandler VideoLoaded;

        /// <summary>
        /// Set by LoadVideo from the value the page reports; it is zero until the page has loaded a
        /// video.
        /// </summary>
        public double Duration { get; private set; }

        /// <summary>
        /// Read by the page through JSBridge.GetIsAutoPlayState.
        /// </summary>
        public bool IsAutoPlay { get; set; }

        /// <summary>
        /// Reads false and ignores writes unless the current DataContext is a
        /// VideoPlayerPageGuiPeiViewModel.
        /// </summary>
        public bool IfFinishedWatching
        {
            get
            {
                return _dataContext2 != null && _dataContext2.ifFinishedWatching;
            }
            set
            {
                if (_dataContext2 != null)
                {
                    _dataContext2.ifFinishedWatching = value;
                }
            }
        }


        /// <summary>
        /// 禁止快进
        /// </summary>
        public bool ForbiddenFastForward
        {
            get
            {
                return (bool)this.GetValue(ForbiddenFastForwardProperty);
            }
            set
            {
                this.SetValue(ForbiddenFastForwardProperty, value);
            }
        }
        public static readonly DependencyProperty ForbiddenFastForwardProperty = DependencyProperty.Register("ForbiddenFastForward", typeof(bool), typeof(CoursePlaybackPlayer), new PropertyMetadata(false));

        /// <summary>
        /// 禁止截屏
        /// </summary>
        public bool ForbiddenScreenShot
        {
            get
            {
                return (bool)this.GetValue(ForbiddenScreenShotProperty);
            }
            set
            {
                // Setting true starts the monitor, but setting false does not stop it here;
                // Dispose stops it only when this property is still true at that time.
                if (value)
                {
                    ScreenShotKiller.StartMonitor();
                }

                this.SetValue(ForbiddenScreenShotProperty, value);
            }
        }
        public static readonly DependencyProperty ForbiddenScreenShotProperty = DependencyProperty.Register("ForbiddenScreenShot", typeof(bool), typeof(CoursePlaybackPlayer), new PropertyMetadata(false));

        public string Url
        {
            get
            {
                return (string)this.GetValue(UrlProperty);
            }
            set
            {
                this.SetValue(UrlProperty, value);
            }
        }


        /// <summary>
        /// The browser is not created here but later, in OnDataContextChanged, once a supported
        /// view model is assigned.
        /// </summary>
        public CoursePlaybackPlayer()
        {
            this.InitializeComponent();
            ThirdPartDependencyInitializer.Initialize();
            DataContextChanged += OnDataContextChanged;
        }
        /// <summary>
        /// Builds the page URL, creates the browser and places it in the host. Example: with
        /// Chinese as the language and a GuiPei view model whose ForbiddenFastPlay is true, the URL
        /// becomes ".../webMediaPalyer.html?t=&lt;cache
        /// time&gt;&amp;isZh=true&amp;ForbiddenFastForward=True", because the bool is formatted as
        /// "True".
        /// </summary>
        private async void LoadwebBrowser()
        {
            var settings = new BrowserSettings(false)
            {
                UniversalAccessFromFileUrls = CefState.Enabled,
                WebSecurity = CefState.Disabled,
                Javascript = CefState.Enabled,
            };

            // Looks for the player page next to the executable; when that file does not exist, the
            // Url property itself is loaded instead.
            var url = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Displayers/WebDisplay/WebMediaPalyer", "webMediaPalyer.html");
            if (!File.Exists(url)) { url = Url; }
            var query = new List<(string key, string value)>
            {
                (key:"t",value:_htmlCacheTime)
            };

            if (TranslateHelper.CurrentLanguage == "Chinese")
            {
                query.Add((key: "isZh", value: "true"));
            }

            if (_dataContext != null)
            {
                query.Add((key: "ForbiddenFastForward", value: $"{_dataContext.ForbiddenFastPlay}"));
            }
            if (_dataContext2 != null)
            {
                query.Add((key: "ForbiddenFastForward", value: $"{_dataContext2.ForbiddenFastPlay}"));
            }

            // Always true, because "t" is added unconditionally.
            if (query.Any())
            {
                var queryStr = string.Join("&", query.Select(x => x.key + '=' + x.value));
                url = url + '?' + queryStr;

            }
            _webBrowser = new ChromiumWebBrowser(url);
            _webBrowser.Focus();
            _webBrowser.BackColor = System.Drawing.Color.Black;

            _webBrowser.MenuHandler = new MenuHandler();

            _webBrowser.DragHandler = new DragHandler();


            _webBrowser.BrowserSettings = settings;

            // Legacy binding exposes the registered object to the page without the page calling an
            // explicit bind step first.
            _webBrowser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            //register properly on the JS Side
            _webBrowser.JavascriptObjectRepository.Register("jsObj", new JSBridge(this), isAsync: true, options: null);
            WindowsFormsHost.Child = _webBrowser;
            // Keeps the grid cell at one pixel so the browser stays collapsed until the page
            // requests the video URL, which switches it to Star.
            this.SetGridSize(GridUnitType.Pixel);

        }

        /// <summary>
        /// Each change to a supported view model type creates a new browser through LoadwebBrowser
        /// and replaces _webBrowser; any other DataContext type leaves the control unchanged.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is VideoPlayerPageViewModel)//继教
            {
                _dataContext = this.DataContext as VideoPlayerPageViewModel;
                if (_dataContext.ForbiddenScreenShot)
                {
                    ScreenShotKiller.StartMonitor();
                }
                if (_dataContext != null)
                {

                    this.Dispatcher.Invoke(() =>
                    {
                        LoadwebBrowser();
                    });

                }
            }
            else if (DataContext is VideoPlayerPageGuiPeiViewModel)//归培
            {
                _dataContext2 = this.DataContext as VideoPlayerPageGuiPeiViewModel;
                if (_dataContext2.ForbiddenScreenShot)
                {
                    ScreenShotKiller.StartMonitor();
                }
                if (_dataContext2 != null)
                {
                    this.Dispatcher.Invoke(() =>
                    {

                        LoadwebBrowser();
                    });

                }
            }
            else if (DataContext is ChatPlayVideoViewModel)//聊天室分享视频实时播放
            {
                _dataContext3 = this.DataContext as ChatPlayVideoViewModel;

                if (_dataContext3 != null)
                {
                    this.Dispatcher.Invoke(() =>
                    {

                        LoadwebBrowser();
                    });

                }
            }
        }

        /// <summary>
        /// Sets the first row and column of the grid to a size of 1 in the given unit: Pixel
        /// collapses the cell to one pixel, and Star makes it fill the available space.
        /// </summary>
        public void SetGridSize(GridUnitType gridUnitType)
        {
            var rowHeight = new GridLength(1, gridUnitType);
            this.grid.RowDefinitions[0].Height = rowHeight;

            var columnHeight = new GridLength(1, gridUnitType);
            this.grid.ColumnDefinitions[0].Width = columnHeight;
        }

        /// <summary>
        /// Collapses the grid, navigates to about:blank and then disposes the browser. _isClosed is
        /// set before disposal, so a dispose that throws is only logged and is not attempted again.
        /// </summary>
        public async Task Dispose()
        {
            if (!_isClosed)
            {

                if (ForbiddenScreenShot)
                {
                    ScreenShotKiller.Stop();
                }

                SetGridSize(GridUnitType.Pixel);

                _webBrowser.Load("about:blank");
                _isClosed = true;
                try
                {
                    _webBrowser.Dispose();
                    _webBrowser = null;
                }
                catch (Exception ex)
                {
                    Logger.WriteLineInfo($"Play video  window closed error:{ex}");
                }
                finally
                {
                    Logger.WriteLineInfo($"Play video  window closed");
                }



            }
        }


        /// <summary>
        /// Passes Url to the page's callback, then switches the grid to Star size on the main
        /// dispatcher, so the player is shown only after the page has received its address.
        /// </summary>
        public async Task SetVideoUrl(IJavascriptCallback javascriptCallback)
        {
            await javascriptCallback.ExecuteAsync(Url);

            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
            {
                SetGridSize(GridUnitType.Star);
            });
        }

        /// <summary>
        /// Raises VideoPlayStateChanged for every play and pause. For a GuiPei view model, the
        /// first play also reports the view to the teaching manager; the call is not awaited, so
        /// this method returns before the report completes.
        /// </summary>
        public void ChangeVideoPlayState(bool play)
        {
            VideoPlayStateChanged?.Invoke(this, play);

            string userId = AppManager.Instance.GetManager<IvCloudClientManager>().Account.AccountId;

            if (_dataContext2 != null)
            {
                if (play && count == 0)
                {
                    ++count;
                    SetViewsOfGuiPeiAsync(_dataContext2._id, userId);
                }
            }
        }

        /// <summary>
        /// Counts recorded views; once it is 1, later plays of this player instance send no further
        /// BrowsedVideo calls.
        /// </summary>
        private int count;

        public async Task SetViewsOfGuiPeiAsync(string videoId, string userId)
        {
            await AppManager.Instance.GetManager<ITeachingManager>().BrowsedVideo(videoId, userId);
        }
        /// <summary>
        /// Stores the duration reported by the page and then notifies VideoLoaded listeners, so
        /// handlers can read Duration.
        /// </summary>
        public void LoadVideo(double duration)
        {
            Duration = duration;
            VideoLoaded?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Exposed to the player page as "jsObj"; the page calls these methods to request data and
    /// report playback events to the control.
    /// </summary>
    public class JSBridge
    {
        private readonly CoursePlaybackPlayer _coursePlaybackPlayer;
        /// <summary>
        /// Assigned only in SetVideoUrl, so setCurrentTime relies on the page having called
        /// SetVideoUrl first.
        /// </summary>
        ITeachingManager teachingManager;
        public JSBridge(CoursePlaybackPlayer coursePlaybackPlayer)
        {
            _coursePlaybackPlayer = coursePlaybackPlayer;
        }

        /// <summary>
        /// Runs the control's SetVideoUrl on the main dispatcher because bridge calls arrive off
        /// the UI thread; the returned Task is not awaited inside Invoke.
        /// </summary>
        public void SetVideoUrl(IJavascriptCallback javascriptCallback)
        {
            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            teachingManager = AppManager.Instance.GetManager<ITeachingManager>();
            platformManager.MainDispatcher.Invoke(() =>
            {
                _coursePlaybackPlayer.SetVideoUrl(javascriptCallback);
            });
        }

        public void SetDuration(double duration)
        {

            _coursePlaybackPlayer.LoadVideo(duration);
        }

        public void SetPlayed()
        {
            _coursePlaybackPlayer.ChangeVideoPlayState(true);
        }

        public void SetPaused()
        {
            _coursePlaybackPlayer.ChangeVideoPlayState(false);
        }

        public bool GetIsAutoPlayState()
        {
            return _coursePlaybackPlayer.IsAutoPlay;
        }

        /// <summary>
        /// Records completion once playback reaches the end. For example, currentTime 120 with
        /// duration 120 triggers the call, but 119.9 does not. The flag is set only when the server
        /// call succeeds, so a failed call is tried again on the next position update.
        /// </summary>
        public async void setCurrentTime(double currentTime, double duration)
        {
            if (!(_coursePlaybackPlayer.IfFinishedWatching) && currentTime >= duration)
            {
                if (_coursePlaybackPlayer._dataContext2 != null)
                {
                    var result = await teachingManager.AddFinishedVideoUserId(_coursePlaybackPlayer._dataContext2.UserId, _coursePlaybackPlayer._dataContext2._id);

                    if (result)
                    {
                        _coursePlaybackPlayer._dataContext2.ifFinishedWatching = true;
                    }
                }
            }
        }
    }
}
