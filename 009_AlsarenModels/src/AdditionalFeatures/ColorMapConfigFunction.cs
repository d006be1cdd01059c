using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.AdditionalFeatures
{
    /// <summary>
    /// Written from its callers (the touch panel's colour map selector and adapters): the colour maps a mode
    /// works with (its ColorMap parameter, a comma-separated list), their shown names, the preset window
    /// that configures them and the map it previews meanwhile. A visual lists it under the name "ColorMapConfigFunction".
    /// </summary>
    public class ColorMapConfigFunction : FunctionBase
    {
        private bool _isColorMapConfigEnable = true;
        private string _currentDisplayColorMap;

        public ColorMapConfigFunction(IVisual visual)
        {
            Name = "ColorMapConfigFunction";
            Visual = visual;
        }

        public event EventHandler ColorMapConfigEnableChanged;

        public IVisual Visual { get; private set; }

        public bool IsColorMapConfigEnable
        {
            get { return _isColorMapConfigEnable; }
            set
            {
                if (_isColorMapConfigEnable == value) return;
                _isColorMapConfigEnable = value;
                var handler = ColorMapConfigEnableChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Set while the preset window edits the maps.
        /// </summary>
        public bool IsColorMapsConfiging { get; set; }

        /// <summary>
        /// The maps of the mode's ColorMap parameter, empty entries dropped.
        /// </summary>
        public List<string> GetWorkingColorMaps(IMode mode)
        {
            var parameter = GetColorMapParameter(mode);
            if (parameter == null || parameter.Value == null)
            {
                return new List<string>();
            }
            return parameter.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// The working maps of the visual's active mode.
        /// </summary>
        public List<string> GetWorkingColorMaps()
        {
            return GetWorkingColorMaps(Visual.ActiveMode);
        }

        /// <summary>
        /// Makes the given maps the working maps of the visual's active mode.
        /// </summary>
        public void UpdateWorkingModeColorMaps(List<string> colorMaps)
        {
            var parameter = GetColorMapParameter(Visual.ActiveMode);
            if (parameter != null)
            {
                parameter.Value = string.Join(",", colorMaps);
            }
        }

        /// <summary>
        /// The maps the active mode offers, under its name: the values of its ColorMap parameter's meta, or its
        /// working maps when the meta lists none.
        /// </summary>
        public Dictionary<string, IList<string>> GetColorMapsWithCategories()
        {
            var result = new Dictionary<string, IList<string>>();
            var mode = Visual.ActiveMode;
            var parameter = GetColorMapParameter(mode);
            if (parameter == null)
            {
                return result;
            }
            var meta = parameter.Meta as EnumMeta;
            result[mode.Name] = meta != null && meta.Values.Length > 0 ? meta.Values.ToList() : GetWorkingColorMaps(mode);
            return result;
        }

        /// <summary>
        /// Shows the given map on the image while the maps are configured.
        /// </summary>
        public void PreviewColorMap(string colorMap)
        {
            if (_currentDisplayColorMap == colorMap) return;
            _currentDisplayColorMap = colorMap;
            OnStateChanged();
        }

        /// <summary>
        /// The map the image shows: the one last previewed, else the first working map.
        /// </summary>
        public string GetCurrentDisplayColorMap()
        {
            return _currentDisplayColorMap ?? GetWorkingColorMaps().FirstOrDefault();
        }

        private static StringParameter GetColorMapParameter(IMode mode)
        {
            return mode == null ? null : mode.Parameters.TryGetItem(RecordParams.ColorMap) as StringParameter;
        }

        public void ShowColorMapPresetWindow(IMode mode)
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            uiService.ShowUi(uiService.CreateWindow("ColorMapConfigWindow", mode));
        }

        public static IList<string> TranslateColorMapDescription(IEnumerable<string> colorMaps)
        {
            return colorMaps.Select(TranslateHelper.Translate).ToList();
        }

        public static string TranslateColorMapDescription(string colorMap)
        {
            return TranslateHelper.Translate(colorMap);
        }
    }
}
