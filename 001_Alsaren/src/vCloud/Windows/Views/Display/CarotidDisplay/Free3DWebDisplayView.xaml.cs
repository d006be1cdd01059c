/*
 * Hosts a Chromium browser that shows a 3D carotid model page and connects it to the application's
 * managers. The constructor builds a localized load URL, creates the browser and subscribes to
 * model-release and image-parameter events, which it forwards to the page as JavaScript calls.
 * When a view model arrives as data context, it receives callbacks for loading the surface file
 * and announcing the mdl file. The page then reports load completion and measure-state changes
 * back to the view model. Clip information is pulled from the page on demand for the measure
 * manager, and the browser is disposed on unload and created again on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using CefSharp.JavascriptBinding;
using CefSharp.WinForms;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using vCloud.Windows.Displayers.CarotidDisplayer.Manager;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels;
using vCloud.Windows.Utilities;
using CefSettings = CefSharp.CefSettings;

namespace vCloud.Windows.Views.Display.CarotidDisplay
{
    /// <summary>
    /// Free3DWebDisplayView.xaml 的交互逻辑
    /// </summary>
    public partial class Free3DWebDisplayView : UserControl
    {
        private readonly string _loadUrl;
        private readonly IParse3DModelManager _parse3DModelManager;
        private readonly ICarotidModelAdjustManager _imageAdjusterManager;
        private readonly JsBindObject _jsBindObject;
        private ChromiumWebBrowser _chrome;
        private bool _isWebLoadEnd;
        private Free3DWebDisplayViewModel _viewModel;
        /// <summary>
        /// Set once the browser has been replaced after a failed initialization, so the timed retry
        /// in CreateBrowser happens at most once for this control.
        /// </summary>
        private bool _hasRetry;

        public Free3DWebDisplayView()
        {
            ThirdPartDependencyInitializer.Initialize();
            InitializeComponent();
            _jsBindObject = new JsBindObject();
            _parse3DModelManager = AppManager.Instance.GetManager<IParse3DModelManager>();
            _parse3DModelManager.On3DModelDataRelease += On3DModelDataRelease;
            // Lets the measure manager call GetCefInputDataAsync to read the current clip data
            // from the page when it needs it.
            AppManager.Instance.GetManager<IMeasureImageManager>().RegistGetClipInfoDataFunc(GetCefInputDataAsync);
            _imageAdjusterManager = AppManager.Instance.GetManager<ICarotidModelAdjustManager>();
            _imageAdjusterManager.ImageParameterChanged += On3DImageParameterChanged;
            // The URL must exist before CreateBrowser runs, because the browser is constructed
            // with it.
            _loadUrl = GenerateLoadContent();
            CreateBrowser();
            _jsBindObject.MeasureStateChanged += OnMeasureStateChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps exactly one subscription, since the constructor already
            // subscribed and Loaded can fire again after Unloaded.
            _parse3DModelManager.On3DModelDataRelease -= On3DModelDataRelease;
            _parse3DModelManager.On3DModelDataRelease += On3DModelDataRelease;
            _imageAdjusterManager.ImageParameterChanged -= On3DImageParameterChanged;
            _imageAdjusterManager.ImageParameterChanged += On3DImageParameterChanged;
            // OnUnloaded disposes the browser, so a control that is shown again needs a fresh one.
            if (_chrome.IsDisposed)
            {
                CreateBrowser();
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _parse3DModelManager.On3DModelDataRelease -= On3DModelDataRelease;
            _imageAdjusterManager.ImageParameterChanged -= On3DImageParameterChanged;
            _chrome.FrameLoadEnd -= OnCefLoadEndChanged;
            _chrome.Dispose();
        }

        private void OnMeasureStateChanged(object sender, bool e)
        {
            _viewModel.CanMeasure = e;
        }

        private string GenerateLoadContent()
        {
            // The translated labels are serialized to JSON and appended as the language query
            // value of the main page URL.
            var languageItem = new
            {
                RotateR = TranslateHelper.Translate(nameof(Res.RotateR)),
                RotateL = TranslateHelper.Translate(nameof(Res.RotateL)),
                Move = TranslateHelper.Translate(nameof(Res.Move)),
                Clip = TranslateHelper.Translate(nameof(Res.Clip)),
                AiClip = TranslateHelper.Translate(nameof(Res.AIClip)),
                AiClipFail =TranslateHelper.Translate(nameof(Res.AIClipFail)),
                Delete = TranslateHelper.Translate(nameof(Res.Delete)),
                Reset = TranslateHelper.Translate(nameof(Res.Reset)),
                Loading = TranslateHelper.Translate(nameof(Res.Loading)),
            };
            var content = Newtonsoft.Json.JsonConvert.SerializeObject(languageItem);
            return $"{CarotidConstant.MainHtml}?language={content}";
        }
     
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the first view model is taken, and later data-context changes are ignored.
            if (_viewModel == null)
            {
                if (e.NewValue is Free3DWebDisplayViewModel viewModel)
                {
                    _viewModel = viewModel;
                    // The view model gets LoadSurfaceFile plus a callback that tells the page the
                    // mdl file has loaded.
                    _viewModel.RegistLoadSurfaceFile(LoadSurfaceFile, () =>
                    {
                        _chrome.ExecuteScriptAsync("mdlFileLoaded()");
                    });
                }
            }
        }

        private void On3DModelDataRelease(object sender, EventArgs e)
        {
            // Script is sent only once the browser is initialized, so a release event that arrives
            // earlier is skipped.
            if (_chrome.IsBrowserInitialized)
            {
                _chrome.ExecuteScriptAsync("release()");
            }
        }

        private void On3DImageParameterChanged(object sender, Carotid3DImagesArgBase e)
        {
            if (e is Carotid3DWebImagesArg webArg)
            {
                // Backslashes become forward slashes, so Windows paths are written as URL-style
                // paths inside the JavaScript string literals.
                _chrome.ExecuteScriptAsync($"adjustedImage(\"{webArg.SurfaceFolder.Replace("\\", "/")}\",\"{webArg.MeshImagePath.Replace("\\", "/")}\");");
            }
        }

        private async void LoadSurfaceFile()
        {
            try
            {
                var folder = _imageAdjusterManager.GetSurfaceFolder().Replace("\\", "/");
                // Dimensions are passed as maximum indices: for example, a surface 256 wide is
                // sent as 255.
                var script =
                    $"setSurface({_parse3DModelManager.SurfaceFile.Width - 1}, {_parse3DModelManager.SurfaceFile.Depth - 1}, {_parse3DModelManager.SurfaceFile.Height - 1}, \"{folder}\");";
                var response = await _chrome.EvaluateScriptAsync(script);
                // Any boolean result marks the view model ready, whether it is true or false; a
                // non-boolean result leaves it unready.
                if (response.Result is bool result)
                {
                    _viewModel.IsReady();
                }
            }
            catch (Exception e)
            {
                // Failures are logged here because the method is async void, so an escaping
                // exception would not reach a caller.
                Logger.WriteLineError($"Load 3D model failed : {e}");
            }
        }

        private void OnCefLoadEndChanged(object sender, FrameLoadEndEventArgs e)
        {
            // FrameLoadEnd fires for each frame that finishes loading, so BrowserLoaded can run
            // more than once.
            _viewModel.BrowserLoaded();
        }
        private async Task<CefInputData> GetCefInputDataAsync()
        {
            try
            {
                // The page result comes back as a dynamic object whose members are read by name:
                // PointsList with X, Y and Z per point, Flip and ClipCategory.
                var response = await _chrome.GetMainFrame().EvaluateScriptAsync("getCurrentClipInformation()");
                if (response.Result != null)
                {
                    dynamic result = response.Result;
                    var pointList = result.PointsList;
                    var pointsList = new List<Vector3D>();
                    for (var i = 0; i < pointList.Count; i++)
                    {
                        pointsList.Add(new Vector3D(Convert.ToDouble(pointList[i].X), Convert.ToDouble(pointList[i].Y), Convert.ToDouble(pointList[i].Z)));
                    }

                    var data = new CefInputData
                    {
                        PointsList = pointsList,
                        Flip = (bool)result.Flip,
                        ClipCategory = (ClipCategory)result.ClipCategory
                    };
                    return data;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Load clip bitmap from browser failed : {e}");
            }
            // Null means no clip data, either because the page returned nothing or because the
            // read failed.
            return null;
        }

        private async void CreateBrowser()
        {
            _chrome = new ChromiumWebBrowser(_loadUrl)
            {
                BrowserSettings = new BrowserSettings
                {
                    WebSecurity = CefState.Disabled,
                }
            };
            CefSharpSettings.WcfEnabled = true;
            // Clearing the name converter keeps .NET member names unchanged on the JavaScript
            // side.
            _chrome.JavascriptObjectRepository.NameConverter = null;
            // Legacy binding exposes jsObj to the page without the page first calling
            // CefSharp.BindObjectAsync.
            _chrome.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            _chrome.JavascriptObjectRepository.Register("jsObj", _jsBindObject, false, new BindingOptions());
            _chrome.FrameLoadEnd += OnCefLoadEndChanged;
            // The browser is a WinForms control, so it is shown through the Host element's Child.
            Host.Child = _chrome;
            // After ten seconds, a browser that is still alive but uninitialized is disposed and
            // replaced once; a browser already disposed, as after unload, is left alone.
            await Task.Delay(TimeSpan.FromSeconds(10));
            if (!_chrome.IsDisposed && !_chrome.IsBrowserInitialized && !_hasRetry)
            {
                Logger.WriteLineError("Initialize free 3d web browser failed.");
                _chrome.Dispose();
                _hasRetry = true;
                CreateBrowser();
            }
        }
    }
}
