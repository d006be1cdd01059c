/*
 * Loads the layout XML once into a lazily created singleton and answers viewport rectangles for
 * display areas. The XML nests sections (attribute n), each holding Layout elements (attribute k).
 * Each Layout has a ViewPorts list whose children carry l, r, t, b and format attributes. Every
 * level's constructor parses its children and throws if there are none, so a malformed file fails
 * the first Instance access. GetRect maps an area type to a layout key, and MatchViewPort searches
 * the named section and then the first section. The chosen viewport's percentage edges become a
 * fractional rectangle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;


namespace Alsaren.DataManager.Process.Layout
{
    public class LayoutConfiguration
    {

        private static LayoutConfiguration _instance = null;
        private static readonly object SyncObject = new object();

        /// <summary>
        /// Creation runs under the lock, so only one instance is built. If the constructor throws,
        /// _instance stays null and the next access tries the load again.
        /// </summary>
        public static LayoutConfiguration Instance
        {
            get
            {
                lock (SyncObject)
                {
                    return _instance ?? (_instance = new LayoutConfiguration());
                }
            }
        }

        private readonly List<LayoutSection> _layoutSections;

        private LayoutConfiguration()
        {
            _layoutSections = new List<LayoutSection>();
            LoadData();
        }

        const string LayoutsFile = "Layouts.xml";
        /// <summary>
        /// Builds RootPath/configFolder/confileName. The folder comes from the
        /// PostProcessConfigFolder setting, or ../etc/Process when that setting is empty. The
        /// redirection is logged only when the setting is present.
        /// </summary>
        public static string GetConfigFullName(string confileName)
        {
            var configFolder = ResourceManager.AppSettings("Product-GeneralSpecification", "PostProcessConfigFolder", string.Empty);

            var hasOverride = !string.IsNullOrEmpty(configFolder);
            if (!hasOverride)
            {
                configFolder = "../etc/Process";
            }
            var configFullName = Path.Combine(ServiceManager.RootPath, configFolder, confileName);
            Logger.ForceWriteLineIf(hasOverride, "{0} redirected to {1}", confileName, configFullName);
            return configFullName;
        }

        private void LoadData()
        {
            var configFullName = GetConfigFullName(LayoutsFile);
            if (AlsarenFile.Exists(configFullName))
            {
                using (var stream = Models.Base.ParamMetas.ResourceStream.Read(configFullName))
                {
                    var document = XElement.Load(stream);
                    // Each top-level element becomes one section, in file order. Order matters
                    // because MatchViewPort falls back to the first section.
                    foreach (var element in document.Elements())
                    {
                        var section = new LayoutSection(element);
                        _layoutSections.Add(section);
                    }
                }
            }
            else
            {
                //跨平台兼容，先get appSetting,如果没有再读LayoutConfig;
                var layoutName = ResourceManager.GetValue("PathManager", "Layouts", LayoutsFile);
                // Used only when the config-folder file is absent. It opens the file named by
                // PathManager/Layouts (default Layouts.xml) under RootPath through a shared
                // read-only stream.
                var path = Path.Combine(ServiceManager.RootPath, layoutName);
                if (AlsarenFile.Exists(path))
                {
                    using (var stream = new AlsarenFileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.None))
                    {
                        var document = XElement.Load(stream);
                        foreach (var element in document.Elements())
                        {
                            var section = new LayoutSection(element);
                            _layoutSections.Add(section);
                        }
                    }
                }
            }
            // Also reached when neither file exists, so a missing layout file surfaces as this
            // exception.
            if (_layoutSections.Count < 1)
            {
                throw new InvalidOperationException("Layout configuration error: LayoutSection not found.");
            }
        }

        /// <summary>
        /// Tries the section whose key equals the enum name, then the first section. In the first
        /// of these that has a layout keyed layoutKey, it returns the viewport whose format
        /// matches, or else that layout's first viewport. If no candidate has the key, the default
        /// struct is returned, with every edge 0.
        /// </summary>
        private LayoutViewPort MatchViewPort(LayoutSections name, string layoutKey, DisplayModeEnum displayFormat)
        {
            // User Defined Layout Part
            LayoutViewPort udlViewPort = new LayoutViewPort();

            var candidateLayoutSections = new List<LayoutSection>();

            var directoryLayoutSection = _layoutSections.FirstOrDefault(x => x.Key == name.ToString());
            if (directoryLayoutSection != null)
            {
                candidateLayoutSections.Add(directoryLayoutSection);
            }

            // Added even when it is also the named section; in that case it is simply searched
            // twice.
            candidateLayoutSections.Add(_layoutSections[0]);//the defaut layout

            foreach (var layoutSection in candidateLayoutSections)
            {
                var layoutUnit = layoutSection.Layouts.FirstOrDefault(x => x.Key == layoutKey);
                if (layoutUnit != null)
                {
                    var index = -1;
                    // Leaves index equal to Count when no viewport matches the format.
                    while (++index < layoutUnit.ViewPorts.Count)
                    {
                        if (layoutUnit.ViewPorts[index].DisplayFormat == displayFormat)
                        {
                            break;
                        }
                    }
                    if (index == layoutUnit.ViewPorts.Count)//not found
                    {
                        index = 0;
                    }
                    udlViewPort = layoutUnit.ViewPorts[index];

                    break;
                }
            }

            return udlViewPort;
        }

        /// <summary>
        /// Area types not listed map to the empty key. That key matches only a layout whose k
        /// attribute is empty or absent, because such attributes read as the "" default.
        /// </summary>
        public DRect GetRect(LayoutSections section, VisualAreaTypeEnum areaType, DisplayModeEnum displayFormat)
        {
            string display = "";
            switch (areaType)
            {
                case VisualAreaTypeEnum.Tissue:
                case VisualAreaTypeEnum.Flow:
                    display = "B";
                    break;

                case VisualAreaTypeEnum.TimeMotion:
                case VisualAreaTypeEnum.TissueTimeMotion:
                    display = "TM";
                    break;

                case VisualAreaTypeEnum.Doppler:
                    display = "Doppler";
                    break;

                case VisualAreaTypeEnum.Trace:
                    display = "Trace";
                    break;

                case VisualAreaTypeEnum.Colorbar:
                    display = "pColorBar";
                    break;

                case VisualAreaTypeEnum.Tissue3D:
                    display = "4D";
                    break;

                case VisualAreaTypeEnum.SweiReliableColorBar:
                    display = "pSweiReliableColorBar";
                    break;

                default:
                    break;
            }
            var udlViewPort = MatchViewPort(section, display, displayFormat);
            // Edges are stored as percentages. For example, l=10, r=60, t=0, b=50 yields 0.1, 0,
            // 0.5, 0.5, where the last two are the width and height. A missing edge attribute is
            // NaN and carries into the result.
            return new DRect(udlViewPort.Left/100, udlViewPort.Top / 100, 
                (udlViewPort.Right - udlViewPort.Left) / 100, (udlViewPort.Bottom - udlViewPort.Top) / 100);
        }
    }

   

   

    /// <summary>
    /// One top-level element of the layout file, keyed by its n attribute, holding its Layout
    /// children in file order.
    /// </summary>
    class LayoutSection
    {
        public string Key { get; private set; }

        private readonly NotificationList<LayoutUnit> _layouts;
        public IReadableList<LayoutUnit> Layouts
        {
            get { return _layouts; }
        }

        public LayoutSection(XElement inner)
        {
            Key = inner.GetAttributeValue("n", "");
            _layouts = new NotificationList<LayoutUnit>();
            LoadData(inner);
        }

        private void LoadData(XElement inner)
        {
            foreach (var element in inner.Elements("Layout"))
            {
                var viewPort = new LayoutUnit(element);
                _layouts.Add(viewPort);
            }
            if (_layouts.Count < 1)
            {
                throw new InvalidOperationException("Layout configuration error: Layout element not found.");
            }
        }
    }

    /// <summary>
    /// One Layout element, keyed by its k attribute. Only the children of its ViewPorts element
    /// become viewports, and at least one is required.
    /// </summary>
    class LayoutUnit
    {
        public string Key { get; private set; }

        private readonly NotificationList<LayoutViewPort> _viewPorts;

        public IReadableList<LayoutViewPort> ViewPorts { get { return _viewPorts; } }


        public LayoutUnit(XElement inner)
        {
            Key = inner.GetAttributeValue("k", "");
            _viewPorts = new NotificationList<LayoutViewPort>();
            LoadData(inner);
        }
        private void LoadData(XElement inner)
        {
            var viewPorts = inner.Element("ViewPorts");
            if (viewPorts != null)
            {
                foreach (var element in viewPorts.Elements())
                {
                    var viewport = new LayoutViewPort(element);
                    _viewPorts.Add(viewport);
                }
            }
            if (_viewPorts.Count < 1)
            {
                throw new InvalidOperationException("Layout configuration error: ViewPort not found.");
            }
        }
    }

    /// <summary>
    /// Viewport edges in percent. A missing edge is NaN and a missing format is Normal. A format
    /// name not in DisplayModeEnum makes Enum.Parse throw, which aborts the whole load.
    /// </summary>
    struct LayoutViewPort
    {
        public double Left;
        public double Right;
        public double Top;
        public double Bottom;

        public DisplayModeEnum DisplayFormat;

        public LayoutViewPort(XElement inner)
        {
            Left = inner.GetAttributeValue("l", double.NaN);
            Right = inner.GetAttributeValue("r", double.NaN);
            Top = inner.GetAttributeValue("t", double.NaN);
            Bottom = inner.GetAttributeValue("b", double.NaN);

            DisplayFormat = inner.GetAttributeValue("format", DisplayModeEnum.Normal, true);
        }
    }
}
