using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.AdditionalFeatures
{
    /// <summary>
    /// Written from its callers (the touch panel's colour map selector and adapters): the colour maps a mode
    /// works with (its ColorMap parameter, a comma-separated list), their shown names, and the preset window
    /// that configures them. A visual lists it under the name "ColorMapConfigFunction".
    /// </summary>
    public class ColorMapConfigFunction : FunctionBase
    {
        private bool _isColorMapConfigEnable = true;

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
        public IList<string> GetWorkingColorMaps(IMode mode)
        {
            var parameter = mode == null ? null : mode.Parameters.TryGetItem(RecordParams.ColorMap) as StringParameter;
            if (parameter == null || parameter.Value == null)
            {
                return new List<string>();
            }
            return parameter.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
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
    }
}
